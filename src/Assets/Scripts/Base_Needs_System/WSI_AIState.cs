using UnityEngine;
using UnityEngine.UI;

// World-space label over an AI showing its current state and behaviour; frees itself when its AI is gone.
public class WSI_AIState : MonoBehaviour
{
    public Transform targetTransform;
    public Vector3 offset = new Vector3(0f, 1.5f, 0f);

    [SerializeField] private Text myText;

    public void NewStateToShow(Base_AI readTarget, AIEnum.AIState newState, AIEnum.AIBehaviours newBehaviour)
    {
        targetTransform = readTarget.transform;
        myText.text = readTarget.AIName + "\n" + newState.ToString() + "\n" + newBehaviour.ToString();
        myText.gameObject.SetActive(newState != AIEnum.AIState.none);
    }

    public void LateUpdate()
    {
        if (targetTransform != null)
        {
            transform.position = targetTransform.position + offset;
        }
        else
        {
            gameObject.SetActive(false);
        }
    }
}
