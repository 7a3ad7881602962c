/*
 * Saves a door's open and inverted-open flags, plus the animator's "Open Positive" parameter when
 * an animator exists, and on load opens or closes the door to match the saved open flag.
 */
using CMSimpleJSON;
using UnityEngine;

public class DoorSaveable : Saveable {
    public Door theDoor;

    override public JSONClass SaveMe() {
        JSONClass thisData = base.SaveMe();

        try {
            if (theDoor != null) {
                thisData["open"] = theDoor.open == true ? "tr" : "fa";
                thisData["invert"] = theDoor.invertedOpen == true ? "tr" : "fa";

                if (theDoor.myAnimator != null) {
                    thisData["animatorPositive"] = theDoor.myAnimator.GetBool("Open Positive") == true ? "tr" : "fa";
                }
            }
        } catch (System.Exception err) {
            throw err;
        }

        return thisData;
    }

    override public void LoadMe(JSONNode loadedData) {
        base.LoadMe(loadedData);

        try {
            if ((string)loadedData["uniqueId"] == uniqueId &&
                theDoor != null) {
                bool open = loadedData["open"].Value == "tr" ? true : false;
                bool invert = loadedData["invert"].Value == "tr" ? true : false;

                // Open or Close runs only when the current state differs, so a door already in the
                // saved state is left alone; the saved invert flag is passed only when opening.
                if (open == true) {
                    if (theDoor.open == false) theDoor.Open(invert, false);
                } else {
                    if (theDoor.open == true) theDoor.Close(false);
                }
            }
        } catch (System.Exception err) {
            throw err;
        }
    }
}
