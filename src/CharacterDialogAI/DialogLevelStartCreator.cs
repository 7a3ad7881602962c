/*
 * Starts a dialog when enabled. If an ink chapter is set it runs that ink story, and otherwise it
 * shows plain text in the dialog box. It can also add a refugee approach waypoint.
 */
using UnityEngine;

public class DialogLevelStartCreator : MonoBehaviour
{
	public Transform speakerTransform;
	[TextArea]
	public string dialogText;
	public bool debug;

	[SerializeField]
	private string inkChapter; 
	[SerializeField]
	private string inkParagraph;

	[SerializeField]
	private bool generateRefugeeWaypoint;
	[SerializeField]
	private Vector3 generateRefugeeWaypointLocation;
	void OnEnable()
    {
		if (debug)
		{
			Debug.Log("DialogLevelStart(" + name + ")");
		}
		

		if (!string.IsNullOrEmpty(inkChapter))
		{
			// With no paragraph set, the chapter is started through the overload that takes only
			// the chapter and the speaker.
			if (!string.IsNullOrEmpty(inkParagraph))
			{
				Singleton<DialogManager>.instance.StartStory(inkChapter, inkParagraph, speakerTransform);
			}
			else
			{
				Singleton<DialogManager>.instance.StartStory(inkChapter, speakerTransform);
			}
		}
		else
		{
			// dialogText is used only when no ink chapter is set, and speakerTransform plays no
			// part on this path.
			Singleton<DialogBox>.instance.NewDialog(dialogText);
		}

        if (generateRefugeeWaypoint)
        {
			Singleton<RefugeeManager>.instance.AddNewWaypoint(generateRefugeeWaypointLocation, RefugeeManager.WaypointType.Approach);
		}
	}
}
