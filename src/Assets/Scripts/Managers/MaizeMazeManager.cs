/*
 * Restarts the maze by loading the last soft checkpoint and, when a reason is given, showing it as
 * a popup. restartingMaze ignores further restart calls for twice delayRestartTime, which is 6
 * seconds at the default of 3.
 */
using UnityEngine;
using System.Collections;

public class MaizeMazeManager : Singleton<MaizeMazeManager> {
    public bool restartingMaze;
    public float delayRestartTime = 3f;

    public void RestartMaze() {
        RestartMaze("");
    }

    public void RestartMaze(string reason) {
        if (false == restartingMaze) {
            restartingMaze = true;
            if ("" != reason) {
                Singleton<JournalManager>.instance.NewPopupText(reason);
            }

            Singleton<SaveManager>.instance.LoadLastSoftCheckpoint();

            StartCoroutine(ResetMaizeMazeBool(delayRestartTime * 2.0f));
        }
    }

    IEnumerator ResetMaizeMazeBool (float waitTime) {
        yield return new WaitForSeconds(waitTime);
        restartingMaze = false;
    }
}
