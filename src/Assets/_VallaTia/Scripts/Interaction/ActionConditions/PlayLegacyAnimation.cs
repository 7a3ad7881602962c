/*
 * Plays a clip on a legacy Animation component when activated. If animationToPlay is set, it is
 * registered on the component under its own name when absent and then played by that name.
 * Otherwise the component's default clip is played. A component with no clips only logs a warning,
 * and only when debug is set.
 */
using UnityEngine;

public class PlayLegacyAnimation : Activatable
{
	public Animation component;
	[Tooltip("Use this if there's multiple animations on the componenet, otherwise it will just play the default animation")]
	public AnimationClip animationToPlay;

	protected override void VirtualActivate()
	{
		base.VirtualActivate();

		if (component != null)
		{
			if (animationToPlay != null)
			{
				// Clips are matched by name only, so if another clip is already stored under this
				// name, AddClip is skipped and that stored clip plays.
				if (component.GetClip(animationToPlay.name) == null)
				{
					component.AddClip(animationToPlay, animationToPlay.name);
				}
				if (component.GetClip(animationToPlay.name) != null)
				{
					component.Play(animationToPlay.name);
				}
				else
				{
					if (component.GetClipCount() > 0)
					{
						Debug.LogError("Somehow I assigned the animation but it didn't take. Animation name: " + animationToPlay.name, this);
						component.Play();
					}
					else
					{
						if (debug)
						{
							Debug.LogWarning("No animations on target Animation Component", this); 
						}
					}
					return;
				}
			}
			else
			{
				if (component.GetClipCount() > 0 && component.clip != null)
				{
					component.Play();
				}
				else
				{
					if (debug)
					{
						Debug.LogWarning("No animations on target Animation Component", this);
					}
				}
			}
		}
	}
}
