/*
 * Remembers the player object while it is inside this spot's trigger. Provides a coroutine that
 * slides that player to moveTo over lerpTime seconds.
 */
using UnityEngine;
using System.Collections;

public class MobilitySpot_MoveIntoHideable : MobilitySpot
{
    public float lerpTime = 1.0f;
    public GameObject moveTo;
    public GameObject thePlayer;
    public bool lerping;

    public override void Activate()
    {
    }

    /// <summary>
    /// Steps in fixed 0.05 second increments rather than frame time. With lerpTime 1 that is about
    /// 20 steps, from t = 0 up to roughly 0.95. The loop stops short of t = 1, so the final
    /// assignment snaps the player to the end.
    /// </summary>
    IEnumerator LerpToMove()
    {
        // Keeps its own reference, so thePlayer being cleared on trigger exit mid-move does not
        // interrupt the slide.
        GameObject tempPlayer = thePlayer;
        Vector3 startPosition = tempPlayer.transform.position;
        Vector3 endPosition = moveTo.transform.position;

        float currentTime = 0;

        while (currentTime < lerpTime)
        {
            tempPlayer.transform.position = Vector3.Lerp(startPosition, endPosition, currentTime / lerpTime);
            currentTime += 0.05f;
            yield return new WaitForSeconds(0.05f);
        }

        tempPlayer.transform.position = endPosition;

        yield return new WaitForEndOfFrame();
    }

    public override void OnTriggerEnter(Collider other)
    {
        base.OnTriggerEnter(other);
        if(other.tag == "Player")
        {
            thePlayer = other.gameObject;
        }

    }

    public override void OnTriggerExit(Collider other)
    {
        base.OnTriggerExit(other);
        if (other.tag == "Player")
        {
            thePlayer = null;
        }
    }
}
