/*
 * Handles the particle trigger callback for the ParticleSystem on the same object: particles
 * entering a trigger volume become fully opaque and particles leaving it become fully transparent.
 * Start and Update defer to the PlayerAbility base, and the other overrides add nothing of their
 * own.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.Rendering.PostProcessing;

public class Smell_TriggerPrototype : PlayerAbility
{

    public bool activeSmelling;
    public GameObject scentLevelOneRoot;

    public GameObject scentLevelTwoRoot;

    public DumbNavMeshAI myAI;

    public ScentIndicator scentIndicatorPrefab;
    public int maxScentIndicators;

    //How strong must a scent be to see it
    public float minStrengthToShowIndicators;
    public float indicatorFadeTime;

    public List<ScentIndicator> myScentIndicators;

    public Transform scentIndicatorIconParent;
    public Image scentIndicatorIconPrefab;
    public List<Image> myScentIndicatorIcons;

    public List<ScentManager.ScentData> myScentData;

    public float scentStrengthDecay;

    public float scentStrengthPerDetection;
    public float scentStrengthMaximum;

    public float scentDetectCooldown;

    public float sortInterval;
    float nextSortTime;

    public float indicatorRotationIncrements;

    public float scentLearnDistance;
    public delegate void PlayerActiveSmell(bool turnOn);
    public event PlayerActiveSmell playerActiveSmell;

    protected override void Start()
    {
        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    private void FixedUpdate()
    {
    }

    protected override void UseAbility()
    {

    }

    public ParticleSystem[] allSystems;

    void OnParticleTrigger()
    {
        if (debug) { Debug.Log("PARTCLE TRIGGER"); }
        ParticleSystem ps = GetComponent<ParticleSystem>();

        List<ParticleSystem.Particle> enter = new List<ParticleSystem.Particle>();
        List<ParticleSystem.Particle> exit = new List<ParticleSystem.Particle>();

        // GetTriggerParticles fills each list and returns how many particles it wrote, which
        // bounds the loops below.
        int enterCount = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);
        int exitCount = ps.GetTriggerParticles(ParticleSystemTriggerEventType.Exit, exit);
        if (debug) { Debug.Log("PARTCLES TRIGGERED: " + enterCount + " UNTRIG:" + exitCount); }
        for (int i = 0; i < enterCount; i++)
        {
            // Particle is a struct, so the edited copy must be stored back into the list, and the
            // lists must be passed to SetTriggerParticles for the change to reach the system.
            ParticleSystem.Particle p = enter[i];
            Color32 updatedColor = p.startColor;
            // Alpha 255 shows an entering particle; the exit loop sets 0 to hide a leaving one.
            updatedColor.a = 255;
            p.startColor = updatedColor;
            enter[i] = p;
        }

        for (int i = 0; i < exitCount; i++)
        {
            ParticleSystem.Particle p = exit[i];
            Color32 updatedColor = p.startColor;
            updatedColor.a = 0;
            p.startColor = updatedColor;
            exit[i] = p;
        }

        // Each list is written back under its own event type, so the Enter edits reach only
        // entering particles and the Exit edits only leaving ones.
        ps.SetTriggerParticles(ParticleSystemTriggerEventType.Enter, enter);
        ps.SetTriggerParticles(ParticleSystemTriggerEventType.Exit, exit);
    }
}
