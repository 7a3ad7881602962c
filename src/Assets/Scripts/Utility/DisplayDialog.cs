/*
 * Starts an Ink story through the dialog manager when activated, and registers the speaker so the
 * manager can find its transform. VirtualActivate registers the speaker under its AI name and an
 * optional alternative name, then calls ShowDialog. ShowDialog picks the StartStory overload from
 * whether a paragraph is given and which camera applies, and can teach the player a scent.
 */
using UnityEngine;
using Ink.Runtime;


public class DisplayDialog : Activatable
{
    [Tooltip("Hopefully the transform with the AI and/or character animation script on it")]
    public Transform speakerTransform;

    [SerializeField]
    private string inkParagraph = "default";

    [SerializeField]
    private string inkChapter;

    [Tooltip("An alternate name that ink would use to refer to this character")]
    public string alternativeSpeakerName;

    [Tooltip("After talking to this person, automatically learn the scent referenced here")]
    public ScentObject autoLearnScent;

    [Tooltip("If unchecked, simply freeze the player camera during dialog")]
    public bool useCustomDialogCamera;

    [Tooltip("If this is blank, use the default Custom Dialog Camera as assigned in the Dialog Manager")]
    public DialogCameraOperator customCamera;

    /// <summary>
    /// Trims both names, so a paragraph of only whitespace becomes empty and takes the chapter-only
    /// path. An unset speaker falls back to this object's own transform.
    /// </summary>
    private void Start()
    {
        inkChapter = inkChapter.Trim();
        inkParagraph = inkParagraph.Trim();

        if (debug) Debug.Log("DialogLevelStart(" + name + ")");

        if (speakerTransform == null)
        {
            speakerTransform = transform;
        }
    }

    protected override void VirtualActivate()
    {
        if (debug) Debug.Log("DisplayDialog.VirtualActivate()", this);
        if (Singleton<DialogManager>.instance_Initialised)
        {
            // Registration only happens when the manager is initialised. A speaker without
            // Refugee_AI is registered only under the alternative name, if one is set.
            Refugee_AI rAi = null;

            if (speakerTransform != null)
            {
                rAi = speakerTransform.GetComponent<Refugee_AI>();
            }

            if (rAi != null)
            {
                Singleton<DialogManager>.instance.RegisterCharacterTransform(rAi.AIName, speakerTransform);
            }

            if (!string.IsNullOrEmpty(alternativeSpeakerName))
            {
                Singleton<DialogManager>.instance.RegisterCharacterTransform(alternativeSpeakerName, speakerTransform);
            }
        }

        ShowDialog();
    }

    public void ShowDialog()
    {
        if (debug)
        {
            if (speakerTransform != null)
            {
                Debug.Log(speakerTransform.name + " has a valid transform reference", this);
            }
            else
            {
                Debug.Log(transform.name + " has no valid transform reference", this);
            }
        }

        if (Singleton<DialogManager>.instance_Initialised)
        {
            // Nothing starts without a chapter. With useCustomDialogCamera on, customCamera is
            // used if set and the manager's defaultDialogCamera if not; with it off, no camera
            // argument is passed.
            if (!string.IsNullOrEmpty(inkChapter))
            {
                if (!string.IsNullOrEmpty(inkParagraph))
                {
                    if (useCustomDialogCamera)
                    {
                        if (customCamera != null)
                        {
                            Singleton<DialogManager>.instance.StartStory(inkChapter, inkParagraph, speakerTransform, customCamera);
                        }
                        else
                        {
                            Singleton<DialogManager>.instance.StartStory(inkChapter, inkParagraph, speakerTransform, Singleton<DialogManager>.instance.defaultDialogCamera);
                        }
                    }
                    else
                    {
                        Singleton<DialogManager>.instance.StartStory(inkChapter, inkParagraph, speakerTransform);
                    }
                }
                else
                {
                    if (useCustomDialogCamera)
                    {
                        if (customCamera != null)
                        {
                            Singleton<DialogManager>.instance.StartStory(inkChapter, speakerTransform, customCamera);
                        }
                        else
                        {
                            Singleton<DialogManager>.instance.StartStory(inkChapter, speakerTransform, Singleton<DialogManager>.instance.defaultDialogCamera);
                        }
                    }
                    else
                    {
                        Singleton<DialogManager>.instance.StartStory(inkChapter, speakerTransform);
                    }
                }
                // The scent is learned right after the story starts and only on this path, so a
                // missing chapter or manager means no scent is learned.
                if (autoLearnScent != null)
                {
                    Singleton<ScentManager>.instance.LearnScent(autoLearnScent.myType);
                }
            }
        }
        else if (!Singleton<DialogManager>.instance_Initialised)
        {
            Debug.LogWarning("Dialog Manager not initialised");
        }
    }
}
