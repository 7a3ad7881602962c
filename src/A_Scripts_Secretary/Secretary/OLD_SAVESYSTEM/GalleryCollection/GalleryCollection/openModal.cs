/*
 * Lets a menu button open a confirmation dialog on manageModalPanel. Each modalOptions method
 * first calls Leave, which makes this button's CanvasGroup non-interactive and stores this
 * component as the panel's returnModalButton. It then asks the panel to show the matching dialog.
 * Return undoes Leave by re-enabling the group and selecting returnSelectable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.AI;

public class openModal : MonoBehaviour
{

    public CanvasGroup    myCanvasGroup;

    public Selectable returnSelectable;

    private manageModalPanel modalPanel;



    /// <summary>
    /// The panel is fetched in Awake, so it must already exist in the scene. When returnSelectable
    /// is unassigned, it falls back to a Selectable on this object.
    /// </summary>
    void Awake ()
    {
        modalPanel = manageModalPanel.Instance ();

        if (returnSelectable == null)
        {
            returnSelectable = GetComponent<Selectable>();
        }
    }


    public void modalOptionsFeedback (){
        Leave();
        modalPanel.ChoiceFeedback ();
    }

    public void modalOptionsQuitPanel ()
    {
        Leave();
        modalPanel.ChoiceQuit ();
    }


        public void modalOptionsApplySettings (string applyWhat)
    {
        Leave();
        modalPanel.ChoiceApply (applyWhat);
    }
    public void modalOptionsDefaultSettings (string resetWhat)
    {
        Leave();
        modalPanel.ChoiceDefault (resetWhat);
    }

    public void modalOptionsQuitToMain (){
        Leave();
        modalPanel.ChoiceQuitToMain ();
    }

        public void modalOptionsLoadCheckpoint ()
    {
        Leave();
        modalPanel.ChoiceLoadCheckpoint ();
    }

    void modalSelectYes ()
    {
        print("You selected yes");
    }

    void modalSelectNo ()
    {
        print("You selected no");
    }

    public void modalSelectConfirm ()
    {
        modalPanel.ChoiceConfirm ();
    }

    public void modalSelectCancel ()
    {
        modalPanel.ChoiceCancel ();
    }

    /// <summary>
    /// Leave must run before the panel call so that the panel has a return target when the dialog
    /// closes.
    /// </summary>
    public void Leave()
    {
        if (myCanvasGroup != null)
        {
            myCanvasGroup.interactable = false;
        }
        
        modalPanel.returnModalButton = this;
    }
    public void Return()
    {
        if (myCanvasGroup != null)
        {
            myCanvasGroup.interactable = true;
        }

        if (returnSelectable != null)
        {
            returnSelectable.Select();
        }
    }
}
