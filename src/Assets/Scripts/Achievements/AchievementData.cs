/*
 * Attaches one achievement type to a game object, editable in the Inspector.
 */
using System;
using UnityEngine;

public class AchievementData : MonoBehaviour
{
    public Achievement.Type achievementType;
}
