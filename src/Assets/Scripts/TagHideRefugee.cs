/*
 * A player ability that only holds a list of capture-location AI targets.
 */
using System.Collections.Generic;
using UnityEngine;

public class TagHideRefugee : PlayerAbility
{
  public List<AITarget> captureLocations;
}
