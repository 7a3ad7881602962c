/*
 * On activation, passes newStatus to SetActiveStatus on each listed maze rat; every entry must be
 * assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class SetMazeRatsActiveStatus : Activatable
{
    public List<Rat_Maze_AI> myFakeRats;
    public bool newStatus;

    protected override void VirtualActivate()
    {
        if ( debug )
        	Debug.Log ("SetFakeRatsActiveStatus.VirtualActivate()", this);

        foreach (Rat_Maze_AI rat in myFakeRats)
        {
            rat.SetActiveStatus(newStatus);
        }
    }
}
