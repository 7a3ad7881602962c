/*
 * Plays or stops every Animation in a list when activated, as chosen by myType.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationControlActivatable : Activatable
{
    public enum Type
    {
        Play, Stop
    }
    public Type myType;

    public List<Animation> myAnimations;

    protected override void VirtualActivate()
    {
        if (debug) Debug.Log("AnimationControlActivatable.VirtualActivate()", this);

        // A null list does nothing. Null entries are skipped, with a warning in debug mode, and
        // the other entries are still handled.
        if (myAnimations != null)
        {
            foreach (Animation anim in myAnimations)
            {
                if (anim != null)
                {
                    // Every entry gets the same command, and Play and Stop are the only two cases.
                    switch (myType)
                    {
                        case Type.Play:
                            anim.Play();
                            break;

                        case Type.Stop:
                            anim.Stop();
                            break;
                    }

                    if (debug) Debug.Log(string.Format("AnimationControlActivatable told animation {0} to {1}", anim.name, myType), this);
                }
                else
                {
                    if (debug) Debug.LogWarning("AnimationControlActivatable encountered a null entry in it's animation list!", this);
                }
            }
        }
    }
}
