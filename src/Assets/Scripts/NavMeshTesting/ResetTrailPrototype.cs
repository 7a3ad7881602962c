/*
 * Runs a repeatable lap around one level. Each time the player touches this object's trigger, it
 * counts a win and raises every listed enemy agent's speed by a fixed step. It then sends the
 * player back to the start, clears all trails and refreshes the on-screen labels and camera.
 * ResetLevel takes the same path but returns the count and speed bonus to zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static InteractPlayer;

public class ResetTrailPrototype : MonoBehaviour
{
    public Transform playerTransform;
    public Transform levelStart;
    public List<DumbNavMeshAI> enemyAIs;

    public float speedIncrement;
    /// <summary>
    /// Extra speed added on top of each enemy's own patrolSpeed, grown by speedIncrement per win;
    /// e.g. patrolSpeed 3 and increment 0.5 give agents speed 4 after two wins.
    /// </summary>
    float currentSpeedBonus;

    int timesBeaten;
    public Text timesBeatenLabel;
    public Text enemySpeedLabel;

    public Camera startCamera;

    // Start is called before the first frame update
    void Start()
    {
        timesBeaten = 0;
        currentSpeedBonus = 0f;
        if (playerTransform == null)
        {
            // Only searched when no transform was assigned in the inspector.
            playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
        }

        foreach(DumbNavMeshAI each in enemyAIs)
        {
            // Sets agent speeds at start so they match patrolSpeed plus the (zero) bonus, the same
            // formula UpdateLevel uses later.
            each.myAgent.speed = each.patrolSpeed + currentSpeedBonus;
        }

        if(timesBeatenLabel != null)
        {
            timesBeatenLabel.text = timesBeaten.ToString();
        }
        if(enemySpeedLabel != null && enemyAIs.Count > 0)
        {
            // Shows the first enemy's speed only; the others may differ if their patrolSpeed
            // differs.
            enemySpeedLabel.text = (enemyAIs[0].patrolSpeed + currentSpeedBonus).ToString();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        Debug.Log("ResetTrailPrototype.OnCollisionEnter(Collision collision)");
        // Touching this trigger counts as beating the level.
        if(other.tag == "Player")
        {
            NextLevel();
        }
    }


    public void NextLevel()
    {
        Debug.Log("Next Level");
        timesBeaten++;

        currentSpeedBonus += speedIncrement;

        UpdateLevel();
    }

    public void ResetLevel()
    {
        Debug.Log("Resetting Level!");
        timesBeaten = 0;
        currentSpeedBonus = 0f;

        UpdateLevel();
    }

    void UpdateLevel()
    {
        Debug.Log("UpdateLevel!");
        if (playerTransform != null)
        {
            playerTransform.position = levelStart.position;
            CharacterMaybe cm = playerTransform.GetComponent<CharacterMaybe>();
            if (cm != null)
            {
                // Forces the player back to Standing with no interaction so a state held at the
                // moment of teleport does not carry into the new lap.
                cm.myCharacterState = CharacterState.Standing;
                cm.myInteractionState = InteractionState.None;
            }
        }
        foreach (DumbNavMeshAI each in enemyAIs)
        {
            each.myAgent.speed = each.patrolSpeed + currentSpeedBonus;
        }

        // Fires releaseAllTrails so every TrailMaker drops its current trail, then empties all
        // trails and particle systems, so the new lap starts with no breadcrumbs left.
        TrailManager.instance.DecayAllTrails();

        if (timesBeatenLabel != null)
        {
            timesBeatenLabel.text = timesBeaten.ToString();
        }
        if (enemySpeedLabel != null && enemyAIs.Count > 0)
        {
            enemySpeedLabel.text = (enemyAIs[0].patrolSpeed + currentSpeedBonus).ToString();
        }

        if (startCamera != null)
        {
            // Switches back to the start camera.
            FixedCameraManager.instance.ActivateCamera(startCamera);
        }
        Debug.Log("Reset Finished!");
    }
}
