/*
 * Holds a level's subtitles keyed by code and shows the chosen language's text in a UI Text with a
 * background Image. The static instance is set in Awake. Because the component runs in edit mode,
 * the instance is also refreshed on each editor Update, so it is set outside play mode too. A
 * second manager destroys its GameObject only while playing. Text comes either from a code lookup
 * or directly as Ink text, and HideSubtitle clears it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SubtitleManager : MonoBehaviour {

	public List<Subtitle> levelSubtitles;

	public static SubtitleManager instance;

	public int languageIndex;

	public Image subtitleBackground;
	public Text subtitleText;

	// Update is called once per frame
	void Update () {
		// Outside the editor Update does nothing, since Awake has already set the instance.
		if (!Application.isEditor)
			return;
		
		InstanceMe();
	}

	void Awake () {
		InstanceMe();
	}

	public void InstanceMe()
	{
		if (instance == null)
			instance = this;
		else if(instance != this && Application.isPlaying)
			Destroy(gameObject);
	}

    public List<string> GetSubtitleCodes()
    {
        List<string> codeList = new List<string>();
        foreach (Subtitle st in levelSubtitles)
        {
            codeList.Add(st.subtitleCode);
        }

        return codeList;
    }

	public string ShowSubtitle(string currentSubtitle)
	{
		string tempString = "";

        for (int i = 0; i < levelSubtitles.Count; i++)
        {
            if (currentSubtitle == levelSubtitles[i].subtitleCode)
            {
                // Only the first subtitle with a matching code is used, and an out-of-range
                // languageIndex leaves the UI unchanged.
                if (0 > languageIndex || languageIndex >= levelSubtitles[i].languages.Count)
                    break;
                
                Debug.Log(levelSubtitles[i].languages[languageIndex].subtext);
                if(subtitleText != null)
                {
                    subtitleText.text = levelSubtitles[i].languages[languageIndex].subtext;
                }
                if(subtitleBackground != null)
                {
                    subtitleBackground.gameObject.SetActive(true);
                }
                
                break;
            }
		}
		
        return tempString;
    }

    public string ShowInkSubtitle(string inkSubtitle)
    {
        string tempString = "";

        if (subtitleText != null)
        {
            subtitleText.text = inkSubtitle;
        }
        if (subtitleBackground != null)
        {
            subtitleBackground.gameObject.SetActive(true);
        }

        return tempString;
    }

    public void HideSubtitle(bool hideBackground)
	{
		if(subtitleText != null)
		{
			subtitleText.text = "";
		}
		// The background stays visible unless hideBackground is true, so it can remain between
		// subtitles.
		if(subtitleBackground != null && hideBackground)
		{
			subtitleBackground.gameObject.SetActive(false);
		}
	}

	[ContextMenu ("Trim Subtitles")]
	void TrimSubtitles()
	{
        // Removes leading and trailing whitespace from every language text of every subtitle.
        foreach (Subtitle st in levelSubtitles)
        {
            for (int i = 0; i < st.languages.Count; i++)
			{
                st.languages[i].subtext = st.languages[i].subtext.Trim();
            }
        }
	}
}
