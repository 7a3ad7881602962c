using UnityEngine;

/// <summary>
/// Animator script for the stoat NPCs. Adjusts animations to the stoat's special animations.
/// 
/// But the stoat has no special animations yet.
/// </summary>
/// 
[ExecuteAlways]
public class NPCStoatAnimation : NPCAnimation
{
}
