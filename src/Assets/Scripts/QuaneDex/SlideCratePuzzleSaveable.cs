/*
 * Saves and restores which puzzle nodes are blockers by storing one key for each blocked cell and
 * reading the set back onto the same grid coordinates.
 */
using UnityEngine;

public class SlideCratePuzzleSaveable : Saveable
{
    public SlideCratePuzzle mySlideCratePuzzle;

    public override CMSimpleJSON.JSONClass SaveMe()
    {
        CMSimpleJSON.JSONClass saveData = base.SaveMe();

        try{
            if(mySlideCratePuzzle != null){
                // The loop bounds come from the node array, so it must already be built, for
                // example by RefreshNodeList on enable. A blocker at [1,2] is written as
                // blockedNode_1,2 = t, and open cells write nothing.
                for(int i = 0; i < mySlideCratePuzzle.slideCratePuzzleNodes.GetLength(0); i++){
                    for(int j = 0; j < mySlideCratePuzzle.slideCratePuzzleNodes.GetLength(1); j++){
                        if(mySlideCratePuzzle.slideCratePuzzleNodes[i,j] != null && mySlideCratePuzzle.slideCratePuzzleNodes[i,j].blocker){
                            saveData[string.Format("blockedNode_{0},{1}", i, j)] = "t";
                        }
                    }
                }
            }
            
        }catch (System.Exception e){
		    throw e;
        }

        return saveData;
    }

    public override void LoadMe(CMSimpleJSON.JSONNode loadedData)
    {
        base.LoadMe(loadedData);

        try{
            if((string)loadedData["uniqueId"] == uniqueId){ // Now check if this is actually us
                if(mySlideCratePuzzle != null){
                    for(int i = 0; i < mySlideCratePuzzle.slideCratePuzzleNodes.GetLength(0); i++){
                        for(int j = 0; j < mySlideCratePuzzle.slideCratePuzzleNodes.GetLength(1); j++){
                            if(mySlideCratePuzzle.slideCratePuzzleNodes[i,j] != null){
                                // Only the key's presence matters, not its value. A missing key
                                // clears the blocker, so cells saved as open become open again.
                                mySlideCratePuzzle.slideCratePuzzleNodes[i,j].blocker = (loadedData[string.Format("blockedNode_{0},{1}", i, j)] != null);
                            }
                        }
                    }
                }
            }
        }catch (System.Exception e){
		    throw e;
        }
    }
}
