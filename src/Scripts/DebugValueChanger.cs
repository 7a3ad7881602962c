/*
 * Binds one UI input field to a single tunable gameplay value, chosen by myType, so that several
 * of these can form a runtime tuning panel. LoadBoxes finds the matching scene component and
 * copies its current value into the field as text. It runs again whenever the active scene
 * changes, because the components it reads belong to the scene. ValueChanged goes the other way:
 * it parses the field as a float and writes the result back. Player and movement values go to the
 * single instance found, while AI speed and vision values are pushed to every matching instance.
 */
using UnityEngine;
using Cinemachine;
using UnityEngine.UI;
using UnityEngine.Audio;
using System;
using UnityEngine.SceneManagement;

public class DebugValueChanger : MonoBehaviour
{
    /// <summary>
    /// Each member maps to one field on PlayerCharacter, Rat_AI, AIVision, NewDash or MobilityMode
    /// in LoadBoxes and ValueChanged. none matches no branch, so a changer set to it is never
    /// filled or written. Unity stores enum fields by their integer value, so inserting members in
    /// the middle shifts what existing changers point at.
    /// </summary>
    public enum ValueType
    {
        none,
        DefaultNoiseRange,
        SneakSoundModifier,
        SprintSoundModifier,
        PlayerSpeedModifier,
        AISlowSpeedMofier,
        AINormalSpeedModifier,
        AIFastSpeedModifier,
        AIVisionRange,
        DashDistance,
        DashDuration,
        DashCooldown,
        ClimbUpDistance,
        JumpPower,
        JumpSpeed,
        PlayerMass,
        DismountVerticalPower,
        DismountSpeedPower,
        minimumDashDistance,
        DashSpeedMultiplier,
        ScrambleCheckDistance,
        MinimumScrambleVelocity,
        ScrambleHeight,
        ScrambleTime,
        MaxClimbHeight
    }


    /// <summary>
    /// Set per instance in the Inspector; one changer handles one value.
    /// </summary>
    public ValueType myType;

    /// <summary>
    /// LoadBoxes writes into this field and ValueChanged parses it, and neither checks it for null,
    /// so it must be assigned.
    /// </summary>
    public InputField input;

    /// <summary>
    /// Subscribing here and removing the handler in OnDisable keeps the subscription balanced. A
    /// disabled changer is not refreshed on scene changes, and re-enabling it does not add a second
    /// handler. LoadBoxes runs at once, so the field shows the current value as soon as the panel
    /// appears.
    /// </summary>
    private void OnEnable()
    {
        SceneManager.activeSceneChanged += ActiveSceneChanged;

        LoadBoxes();
    }

    private void OnDisable()
    {
        SceneManager.activeSceneChanged -= ActiveSceneChanged;
    }

    /// <summary>
    /// Components from the previous scene are gone after a switch, so the field is reloaded from
    /// the new scene's instances. If the new scene lacks the component, the box keeps its old text.
    /// </summary>
    private void ActiveSceneChanged(Scene oldScene, Scene newScene)
    {
        LoadBoxes();
    }

    /// <summary>
    /// Every search runs whatever myType is, and only the branch that matches myType writes the
    /// text. Later assignments replace earlier ones: for JumpPower and JumpSpeed the NewDash value
    /// is written first and then overwritten by the MobilityMode value when one exists. That
    /// matches ValueChanged, which writes those two to MobilityMode. If no matching component is
    /// found, the text is left unchanged.
    /// </summary>
    public void LoadBoxes()
    {
        // FindObjectOfType returns one active instance or null, so with several players only one
        // is shown.
        PlayerCharacter tempCharacter = FindObjectOfType<PlayerCharacter>();

        if(tempCharacter != null)
        {
            if(myType == ValueType.DefaultNoiseRange)
            {
                input.text = tempCharacter.normalVolume.ToString();
            }
            else if(myType == ValueType.SneakSoundModifier)
            {
                input.text = tempCharacter.sneakSoundMultiplier.ToString();
            }
            else if (myType == ValueType.SprintSoundModifier)
            {
                input.text = tempCharacter.sprintSoundMultiplier.ToString();
            }
            else if (myType == ValueType.PlayerSpeedModifier)
            {
                input.text = tempCharacter.m_MoveSpeedMultiplier.ToString();
            }
        }

        // Only one rat is read for display, although ValueChanged sets every rat, so the box
        // reflects a shared value only while all rats agree.
        Rat_AI tempAI = FindObjectOfType<Rat_AI>();

        if(tempAI != null)
        {
            if(myType == ValueType.AISlowSpeedMofier)
            {
                input.text = tempAI.AISlowSpeedModifier.ToString();
            }
            else if (myType == ValueType.AINormalSpeedModifier)
            {
                input.text = tempAI.AINormalSpeedModifier.ToString();
            }
            else if (myType == ValueType.AIFastSpeedModifier)
            {
                input.text = tempAI.AIFastSpeedModifier.ToString();
            }
        }


        // Vision range is read back as the x scale of the first vision collider, not as a
        // distance. UpdateAIVisionCollider turns a typed distance d into scale 30 * d / 20, so
        // entering 20 shows 30 on the next load.
        AIVision aiVision = (AIVision)FindObjectOfType(typeof(AIVision));
        // The Count check keeps the [0] index from running on an AIVision with no colliders.
        if(aiVision != null && myType == ValueType.AIVisionRange && aiVision.myVisionColliders.Count > 0)
        {
            input.text = aiVision.myVisionColliders[0].transform.localScale.x.ToString();
        }

        NewDash dashScript = FindObjectOfType<NewDash>();
        if (dashScript != null)
        {
            if (myType == ValueType.DashDistance)
            {
                input.text = dashScript.dashDistance.ToString();
            }
            else if (myType == ValueType.DashDuration)
            {
                input.text = dashScript.dashDuration.ToString();
            }
            else if (myType == ValueType.DashCooldown)
            {
                input.text = dashScript.dashCooldownTime.ToString();
            }
            else if (myType == ValueType.ClimbUpDistance)
            {
                input.text = dashScript.scrambleUpDistance.ToString();
            }
            else if (myType == ValueType.JumpPower)
            {
                input.text = dashScript.jumpPower.ToString();
            }
            else if (myType == ValueType.JumpSpeed)
            {
                input.text = dashScript.jumpSpeed.ToString();
            }
            else if (myType == ValueType.PlayerMass)
            {
                input.text = dashScript.myRigidbody.mass.ToString();
            }
            else if (myType == ValueType.DismountVerticalPower)
            {
            }
            else if (myType == ValueType.DismountSpeedPower)
            {
            }
            else if (myType == ValueType.minimumDashDistance)
            {
                input.text = dashScript.minimumDashSpace.ToString();
            }
        }

        MobilityMode mode = FindObjectOfType<MobilityMode>();
        if(mode != null)
        {
            if (myType == ValueType.DashSpeedMultiplier)
            {
                input.text = mode.dashSpeedMultiplier.ToString();
            }
            else if (myType == ValueType.ScrambleCheckDistance)
            {
                input.text = mode.distanceOfOpportunity.ToString();
            }
            else if (myType == ValueType.MinimumScrambleVelocity)
            {
                input.text = mode.minimumVelocityTest.ToString();
            }
            else if (myType == ValueType.ScrambleHeight)
            {
                input.text = mode.scrambleHeight.ToString();
            }
            else if (myType == ValueType.ScrambleTime)
            {
                input.text = mode.scrambleTime.ToString();
            }
            // Max climb height is shown as the midpoint of testHeights[1] and [2], so testHeights
            // needs at least three entries. ValueChanged sets them to the value minus and plus
            // 0.1, so the midpoint gives back the typed value: 2 becomes 1.9 and 2.1, which
            // average to 2.
            if (myType == ValueType.MaxClimbHeight)
            {
                input.text = ((mode.testHeights[1] + mode.testHeights[2]) / 2f).ToString();
            }
            // These plain ifs run after the else-if chain and overwrite any text the NewDash block
            // wrote for the same type.
            if (myType == ValueType.JumpPower)
            {
                input.text = mode.jumpPower.ToString();
            }
            if (myType == ValueType.JumpSpeed)
            {
                input.text = mode.jumpSpeed.ToString();
            }
            if (myType == ValueType.DismountVerticalPower)
            {
                input.text = mode.dismountPower.ToString();
            }
            if (myType == ValueType.DismountSpeedPower)
            {
                input.text = mode.dismountSpeed.ToString();
            }
        }        
    }

    void Update()
    {
    }

    /// <summary>
    /// float.TryParse and the ToString calls in LoadBoxes both use the current culture, so
    /// displayed values parse back. Text that does not parse, including empty text, writes nothing.
    /// The player and dash branches look up a single instance and expect it to exist in the scene.
    /// </summary>
    public void ValueChanged()
    {
        if(myType == ValueType.DefaultNoiseRange)
        {
            float newValue = 0f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<PlayerCharacter>().normalVolume = newValue;
            }
        }
        else if(myType == ValueType.SneakSoundModifier)
        {
            float newValue = 0f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<PlayerCharacter>().sneakSoundMultiplier = newValue;
            }
        }
        else if (myType == ValueType.SprintSoundModifier)
        {
            float newValue = 0f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<PlayerCharacter>().sprintSoundMultiplier = newValue;
            }
        }
        else if (myType == ValueType.PlayerSpeedModifier)
        {
            float newValue = 0f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<PlayerCharacter>().m_MoveSpeedMultiplier = newValue;
            }
        }
        else if (myType == ValueType.AISlowSpeedMofier || myType == ValueType.AINormalSpeedModifier || myType == ValueType.AIFastSpeedModifier)
        {
            float newValue = 0f;
            if (float.TryParse(input.text, out newValue))
            {
                UpdateAISpeedModifier(newValue, myType);
            }
        }
        else if (myType == ValueType.AIVisionRange)
        {
            float newValue = 0f;
            if (float.TryParse(input.text, out newValue))
            {
                UpdateAIVisionCollider(newValue);
            }
        }
        else if (myType == ValueType.DashDistance)
        {
            float newValue = 20f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<NewDash>().dashDistance = newValue;
            }
        }
        else if (myType == ValueType.DashDuration)
        {
            float newValue = 1f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<NewDash>().dashDuration = newValue;
            }
        }
        else if (myType == ValueType.DashCooldown)
        {
            float newValue = .5f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<NewDash>().dashCooldownTime = newValue;
            }
        }
        else if (myType == ValueType.ClimbUpDistance)
        {
            float newValue = 7f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<NewDash>().scrambleUpDistance = newValue;
            }
        }
        else if (myType == ValueType.JumpPower)
        {
            // JumpPower and JumpSpeed go to MobilityMode, not NewDash, even though NewDash is read
            // for the same types in LoadBoxes.
            float newValue = 5f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().jumpPower = newValue;
            }
        }
        else if (myType == ValueType.JumpSpeed)
        {
            float newValue = 10f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().jumpSpeed = newValue;
            }
        }
        else if (myType == ValueType.PlayerMass)
        {
            // Mass is written straight to the Rigidbody that NewDash references, so it changes the
            // physics body itself rather than a tuning field.
            float newValue = 1f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<NewDash>().myRigidbody.mass = newValue;
            }
        }
        else if (myType == ValueType.DismountVerticalPower)
        {
            float newValue = 1.2f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().dismountPower = newValue;
            }
        }
        else if (myType == ValueType.DismountSpeedPower)
        {
            float newValue = .3f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().dismountSpeed = newValue;
            }
        }
        else if (myType == ValueType.minimumDashDistance)
        {
            float newValue = .3f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<NewDash>().minimumDashSpace = newValue;
            }
        }
        else if (myType == ValueType.DashSpeedMultiplier)
        {
            float newValue = 3f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().dashSpeedMultiplier = newValue;
            }
        }
        else if (myType == ValueType.ScrambleCheckDistance)
        {
            float newValue = 3f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().distanceOfOpportunity = newValue;
            }
        }
        else if (myType == ValueType.MinimumScrambleVelocity)
        {
            float newValue = 3f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().minimumVelocityTest = newValue;
            }
        }
        else if (myType == ValueType.ScrambleHeight)
        {
            float newValue = 3f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().scrambleHeight = newValue;
            }
        }
        else if (myType == ValueType.ScrambleTime)
        {
            float newValue = 3f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().scrambleTime = newValue;
            }
        }
        else if (myType == ValueType.MaxClimbHeight)
        {
            // The value v is split into testHeights[1] = v - 0.1 and testHeights[2] = v + 0.1. For
            // example, 1.5 gives 1.4 and 1.6, and LoadBoxes averages them back to 1.5.
            float newValue = 3f;
            if (float.TryParse(input.text, out newValue))
            {
                FindObjectOfType<MobilityMode>().testHeights[1] = newValue - .1f;
                FindObjectOfType<MobilityMode>().testHeights[2] = newValue + .1f;
            }
        }
    }

    /// <summary>
    /// Every Rat_AI found gets the same value in the field selected by speedType. Other ValueType
    /// members change nothing, and with no rats the loop does nothing.
    /// </summary>
    public void UpdateAISpeedModifier(float speed, ValueType speedType)
    {
        Rat_AI[] ratAIArray = FindObjectsOfType<Rat_AI>();

        foreach (Rat_AI rat in ratAIArray)
        {
            if (speedType == ValueType.AISlowSpeedMofier)
            {
                rat.AISlowSpeedModifier = speed;
            }
            else if (speedType == ValueType.AINormalSpeedModifier)
            {
                rat.AINormalSpeedModifier = speed;
            }
            else if (speedType == ValueType.AIFastSpeedModifier)
            {
                rat.AIFastSpeedModifier = speed;
            }
        }
    }

    /// <summary>
    /// Every vision collider on every AIVision gets the same scale, built from a base of (30, 2.5,
    /// 6) with x multiplied by visionDistance / 20. So 20 keeps 30, 10 gives 15 and 40 gives 60.
    /// The y and z scales stay at 2.5 and 6, and earlier scales are replaced, not multiplied.
    /// </summary>
    public void UpdateAIVisionCollider(float visionDistance)
    {
        AIVision[] aiVisions = FindObjectsOfType<AIVision>();

        Vector3 newVisionSize = new Vector3(30f, 2.5f, 6f);
        newVisionSize.x *= visionDistance / 20f;

        foreach (AIVision ai in aiVisions)
        {
            foreach (Collider coll in ai.myVisionColliders)
            {
                coll.transform.localScale = newVisionSize;
            }
        }
    }
}
