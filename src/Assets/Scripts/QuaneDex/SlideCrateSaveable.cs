/*
 * Saves the grid coordinates of the node a crate occupies. On load, it puts the crate back on the
 * node at those coordinates in the linked puzzle.
 */
using UnityEngine;

public class SlideCrateSaveable : Saveable
{
    public SlideCrate mySlideCrate;
    public SlideCratePuzzle mySlideCratePuzzle;

    public override CMSimpleJSON.JSONClass SaveMe()
    {
        CMSimpleJSON.JSONClass saveData = base.SaveMe();

        try{
            if(mySlideCratePuzzle != null && mySlideCrate != null){
                Vector2 nodeLoc = mySlideCratePuzzle.GetNodeIndex(mySlideCrate.GetCurrentNode());
                // GetNodeIndex gives (-1, -1) when the crate's node is not in the grid; in that
                // case no coordinates are saved.
                if(nodeLoc.x >= 0){ // Then it's valid
                    saveData["node_x"] = nodeLoc.x.ToString();
                    saveData["node_y"] = nodeLoc.y.ToString();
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
                if(mySlideCratePuzzle != null && mySlideCrate != null){
                    Debug.Log("Slide Crate Loading: " + loadedData.ToString(), this);
                    // Starts at (-1, -1), so missing or empty keys leave the crate where it is.
                    // Saved values node_x "2" and node_y "0" put it back on node [2,0].
                    Vector2 nodeLoc = new Vector2(-1, -1);
                    if(!string.IsNullOrEmpty((string)loadedData["node_x"]) && !string.IsNullOrEmpty((string)loadedData["node_y"])){
                        nodeLoc.x = loadedData["node_x"].AsInt;
                        nodeLoc.y = loadedData["node_y"].AsInt;
                    }
                    if(nodeLoc.x >= 0 && nodeLoc.y >= 0){ // Then it's valid
                        mySlideCrate.SetCurrentNode(mySlideCratePuzzle.GetNodeAtIndex((int)nodeLoc.x, (int)nodeLoc.y));
                    }
                }
            }
        }catch (System.Exception e){
		    throw e;
        }
    }
}
