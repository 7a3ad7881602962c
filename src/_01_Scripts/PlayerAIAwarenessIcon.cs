/*
 * Shows an icon whenever any Rat_AI raises awareOfSomething and hides it after timeShown seconds.
 * A new event while the icon is shown restarts the full countdown.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerAIAwarenessIcon : MonoBehaviour
{
    public Image iconSprite;
    public float timeShown = 1f;

    float showTimer;

    private void OnEnable()
    {
        Rat_AI.awareOfSomething += Rat_AI_awareOfSomething;
    }

    private void OnDisable()
    {
        Rat_AI.awareOfSomething -= Rat_AI_awareOfSomething;
    }

    private void Rat_AI_awareOfSomething(Rat_AI rat)
    {
        iconSprite.gameObject.SetActive(true);
        showTimer = timeShown;
    }

    void Update()
    {
        // A timer of 0 means the icon is idle. It is clamped to 0 on expiry so it doesn't count
        // further below zero.
        if(showTimer > 0)
        {
            showTimer -= Time.deltaTime;

            if (showTimer <= 0)
            {
                showTimer = 0;
                iconSprite.gameObject.SetActive(false);
            }
        }
    }
}
