/*
 * Turns mouse wheel input into moves of a ScrollRect's vertical scrollbar, but only while an
 * optional panel is shown. Update reads the wheel each frame and calls Scroll with a signed step.
 * Scroll converts that step to the rect's local units, divides it by half the view height, reduces
 * it by a share tied to how much content fits in view, and adds the result to the scrollbar value.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollBarHelper : MonoBehaviour {

    public ScrollRect myScrollRect;

    public Panel myPanel;

    /// <summary>
    /// Magnitude of each wheel step in world units; the wheel direction supplies the sign.
    /// </summary>
    public float sensitivity;

    private float testInput;

    private Vector3 newPosition;

    private Vector2 currentPositionInScroll;

    private Vector2 currentNormalizedPositionInScroll;

    private Vector2 newNormalizedPositionInScroll;

    private Vector2 screenPercetangeOfScroll;

    private float myScrollPostion;

    private float scrollPercentage;

    private float myOffsetPercentage;

    private float newScrollPostion;

    private void Update () {
        // With no panel assigned, scrolling is always active.
        if (myPanel == null || myPanel.amShowing == true) {
            testInput = Input.GetAxis("Mouse Wheel");
            // Axis values within float.Epsilon of zero count as no input.
            if (testInput > float.Epsilon) {
                Scroll(sensitivity);
            } else if (testInput < -float.Epsilon) {
                Scroll(-sensitivity);
            }
        }
    }

    private void Scroll (float value) {
        newPosition = myScrollRect.transform.position;
        newPosition.y += value;
        // Moving the rect's own position by value and mapping it back yields the step in local
        // units, scaled by the transform.
        currentPositionInScroll = myScrollRect.transform.InverseTransformPoint(newPosition);
        currentNormalizedPositionInScroll = myScrollRect.transform.GetComponent<RectTransform>().rect.size * 0.5f;
        newNormalizedPositionInScroll = Vector2.zero;
        screenPercetangeOfScroll = Vector2.zero;
        // Viewport-to-content ratio, capped at 1 when all content fits.
        screenPercetangeOfScroll.x = Mathf.Min(1.0f, myScrollRect.transform.GetComponent<RectTransform>().rect.size.x / myScrollRect.content.rect.size.x);
        screenPercetangeOfScroll.y = Mathf.Min(1.0f, myScrollRect.transform.GetComponent<RectTransform>().rect.size.y / myScrollRect.content.rect.size.y);
        newNormalizedPositionInScroll.x = currentPositionInScroll.x / currentNormalizedPositionInScroll.x;
        newNormalizedPositionInScroll.y = currentPositionInScroll.y / currentNormalizedPositionInScroll.y;
        Debug.Log("Current Position: " + currentPositionInScroll.ToString() + " Normalized: " + currentNormalizedPositionInScroll.ToString() + " New: " + newNormalizedPositionInScroll.ToString() + " Size: " + myScrollRect.transform.GetComponent<RectTransform>().rect.size.ToString() + " Percent: " + screenPercetangeOfScroll.ToString());
        // Only the vertical scrollbar is driven; the x values above feed only the log.
        if (myScrollRect.verticalScrollbar != null) {
            myScrollPostion = myScrollRect.verticalScrollbar.value;
            scrollPercentage = 0.1f * screenPercetangeOfScroll.y;
            // Example: a step of 10 local units in a 200-high view gives 0.1; with 400-high
            // content the ratio is 0.5, so 0.05 is pulled toward zero, leaving 0.05.
            myOffsetPercentage = newNormalizedPositionInScroll.y + (newNormalizedPositionInScroll.y > 0.0f ? -scrollPercentage : scrollPercentage);
            newScrollPostion = myScrollRect.verticalScrollbar.value + myOffsetPercentage;
            myScrollRect.verticalScrollbar.value = newScrollPostion;
            Debug.Log("ScrollPo: " + myScrollPostion + " Offset: " + myOffsetPercentage + " NewScroll: " + newScrollPostion);
        }
    }
}
