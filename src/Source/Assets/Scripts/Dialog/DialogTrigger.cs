/*
 * When a collider tagged Player enters this trigger, starts the Ink chapter or shows plain dialog
 * text, activates every listed Activatable, and optionally removes itself.
 */
using UnityEngine;

public class DialogTrigger : MonoBehaviour {
    public bool removeOnTrigger;
    public bool onlyTrigger;

    public Transform speakerTransform;
    [TextArea]
    public string dialogText;

    public bool debug;

    [SerializeField]
    private string inkChapter;
    [SerializeField]
    private string inkParagraph;

    public Activatable [] activatables;

    void OnTriggerEnter(Collider other)
    {
        // Logs every entering collider, not only the player.
        if(debug)
        {
            Debug.Log("DialogTrigger.OnTriggerEnter(" + other.name + ")");
        }

        if (other.tag == "Player")
            {
            if(!string.IsNullOrEmpty(inkChapter))
            {
                if(!string.IsNullOrEmpty(inkParagraph))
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
                Singleton<DialogBox>.instance.NewDialog(dialogText);
            }

            foreach (Activatable a in activatables)
            {
                a.Activate();
            }

            // removeOnTrigger alone destroys the whole GameObject; with onlyTrigger also set, only
            // this component is destroyed and the object stays in the scene.
            if (removeOnTrigger)
            {
                if (!onlyTrigger)
                {
                    Destroy(gameObject); 
                    return;
                }

                Destroy(this);
            }
        }   
    }
}
