/*
 * Adds nothing of its own and behaves exactly as the inherited active-status setter.
 */
using UnityEngine;

public class ToggleActiveObjects : SetObjectActiveStatus
{
}
