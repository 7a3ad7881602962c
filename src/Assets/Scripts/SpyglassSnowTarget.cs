/*
 * While the spyglass view is active, casts a ray each frame from the centre of its camera against
 * the layer mask to choose a ground point, and shows a range decal there sized to the owl's attack
 * range. Using the ability orders the owl to attack that point if the latest raycast hit, plays an
 * optional 3D sound, and takes the decal's material. Update then tints that material red while the
 * owl reports it is attacking and white once it stops. The mobility icon is switched on and off
 * with the spyglass view.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using UnityEngine.Events;
using ch.sycoforge.Decal;

public class SpyglassSnowTarget : PlayerAbility
{
    public Vector3 targetPoint;
    public Wayglass mySpyglass;
    public Owl_AI captSnow;
    public LayerMask myLayerMask;
    public EasyDecal rangeIndicator;
    /// <summary>
    /// True only when this frame's raycast hit; UseAbility checks it, so an old targetPoint left
    /// from an earlier hit is not attacked.
    /// </summary>
    bool validPosition;
    [SoundGroupAttribute]
    public string attackSound;
    /// <summary>
    /// Set by UseAbility and cleared when the attack ends, so the tint follows one attack at a
    /// time.
    /// </summary>
    Material materialToChange;
    bool attackingNow;

    protected override void Start()
    {
        base.Start();
        if(captSnow == null)
        {
            captSnow = FindObjectOfType<Owl_AI>();
        }

        if (rangeIndicator != null && captSnow != null)
        {
            // Dividing by lossyScale cancels the parent scale, and the factor 2 turns the range (a
            // radius) into a diameter: with attackRange 5 and lossyScale 1 the local scale becomes
            // (10, 10, 10).
            rangeIndicator.transform.localScale = new Vector3(captSnow.attackRange / rangeIndicator.transform.lossyScale.x, captSnow.attackRange / rangeIndicator.transform.lossyScale.y, captSnow.attackRange / rangeIndicator.transform.lossyScale.z) * 2;
        }
    }

    protected override void Update()
    {
        base.Update();
        if (mySpyglass != null && mySpyglass.wayglassActive && mySpyglass.myCamera != null)
        {
            // Ray through the centre pixel of the spyglass camera, limited to 100 units, ignoring
            // trigger colliders.
            Ray ray = mySpyglass.myCamera.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
            RaycastHit myHit;
            if (Physics.Raycast(ray, out myHit, 100, myLayerMask, QueryTriggerInteraction.Ignore))
            {
                if (debug)
                {
                    Debug.Log("Raycast hit, Capt. Snow Atacking");
                    Debug.DrawLine(ray.origin, myHit.point, Color.yellow, 5); //visual
                }
                targetPoint = myHit.point;
                validPosition = true;
            }
            else
            {
                validPosition = false;
            }
            Singleton<WorldspaceIconManager>.instance.ToggleMobilityIcon(true);
        }
        else
        {
            validPosition = false;
            Singleton<WorldspaceIconManager>.instance.ToggleMobilityIcon(false);
        }

        if (rangeIndicator != null)
        {
            if (validPosition)
            {
                if (!rangeIndicator.gameObject.activeSelf)
                {
                    rangeIndicator.gameObject.SetActive(true);
                }
                // Placed one unit above the hit point.
                rangeIndicator.transform.position = targetPoint + Vector3.up;
            }
            else
            {
                if (rangeIndicator.gameObject.activeSelf)
                {
                    rangeIndicator.gameObject.SetActive(false);
                }
            }
        }

        if(materialToChange != null && captSnow != null)
        {
            // Edge detection: red on the first frame the owl reports attacking, white on the first
            // frame after it stops. The material reference is then dropped, so later attacks are
            // not tinted until UseAbility runs again.
            if (!attackingNow && captSnow.currentlyAttacking)
            {
                materialToChange.color = Color.red;
                attackingNow = true;
            }
            else if (attackingNow && !captSnow.currentlyAttacking)
            {
                materialToChange.color = Color.white;
                attackingNow = false;
                materialToChange = null;
            }
        }
    }


    protected override void UseAbility()
    {
        base.UseAbility();
        if (captSnow != null && validPosition)
        {
            captSnow.AttackPosition(targetPoint);

            if (!string.IsNullOrEmpty(attackSound))
            {
                MasterAudio.PlaySound3DAtTransformAndForget(attackSound, transform);
            }
        }

        // The material is taken even when no attack was ordered; resetting attackingNow lets
        // Update catch the next attack start.
        if(rangeIndicator != null && rangeIndicator.DecalMaterial != null)
        {
            materialToChange = rangeIndicator.DecalMaterial;
            attackingNow = false;
        }

    }
}
