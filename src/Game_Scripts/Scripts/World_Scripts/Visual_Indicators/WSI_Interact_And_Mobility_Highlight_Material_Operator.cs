/*
 * Drives the highlight copy used by the interact, mobility and group icons: UpdateMeshes makes
 * this object's renderer mirror a target's mesh, FadeIn and FadeOut run coroutines that move
 * currentFadeAmount between 0 and 1, and LateUpdate pushes that value into the materials' _Fade
 * property. The updating flag links the coroutines to LateUpdate, so materials are written only
 * during fades. When a fade-out ends, or the copy target is missing or of another type, each
 * assigned icon home is shut down. The player's movement and character are tracked through
 * PlayerManager's set event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WSI_Interact_And_Mobility_Highlight_Material_Operator : MonoBehaviour
{
    public WSI_InteractIcon interactIconHome;
    public WSI_MobilityActionIcon mobilityActionIconHome;
    public WSI_GroupIcon groupIconHome;

    public PlayerCharacter myPC;
    public PlayerMovement_Base myPM;
    public Interactable targetInteractable;
    public MobilitySpot targetSpot;
    public MeshFilter myFilter;
    /// <summary>
    /// Used to copy meshes that do not need skeletal support.
    /// </summary>
    public MeshRenderer myRenderer;
    /// <summary>
    /// Used to copy skinned meshes needed for skeletal support.
    /// </summary>
    public SkinnedMeshRenderer mySkinnedMeshRenderer;
    /// <summary>
    /// Cannot call this field "material" because Unity. Stores a reference to the shared material found in either the MeshRenderer (myRenderer) or SkinnedMeshRenderer (mySkinnedMeshRenderer)
    /// Whichever one is not null at the outset of the game.
    /// </summary>
    public Material myMaterial;
    /// <summary>
    /// Number of seconds that the material takes to fade in/out.
    /// </summary>
    public float fadeTime;
    /// <summary>
    /// float that stores the current amount out of 1 that the special effects should be added at.
    /// </summary>
    public float currentFadeAmount;

    private const string fadeVarName = "_Fade";
    private const string useVarName = "_Wrongness";

    public void OnEnable()
    {
        if (myMaterial == null)
        {
            if (myRenderer == null)
            {
                myRenderer = GetComponent<MeshRenderer>();
            }

            myMaterial = myRenderer.sharedMaterial;
        }

        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;

        // Covers a player set before this subscription, for whom the event will not fire again.
        if (Singleton<PlayerManager>.instance_Initialised)
        {
            PlayerManager_playerCharacterSet(Singleton<PlayerManager>.instance.playerCharacter, Singleton<PlayerManager>.instance.playerMovement);
        }
    }

    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        myPM = playerMovement;

        // myPC is replaced only when the movement object carries a PlayerCharacter, so a null
        // movement keeps the previous character.
        if (myPM != null && myPM.GetComponent<PlayerCharacter>() != null)
        {
            myPC = myPM.GetComponent<PlayerCharacter>();
        }
    }

    public void OnDisable()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
        StopAllCoroutines();
    }

    public void UpdateMeshes(Renderer copyTarget, Material permanentMaterial)
    {
        if (copyTarget != null)
        {
            // Exact type checks pick the branch: a MeshRenderer target shows myRenderer and hides
            // the skinned one, and a SkinnedMeshRenderer target does the reverse.
            if (copyTarget.GetType() == typeof(MeshRenderer))
            {
                myRenderer.enabled = true;
                mySkinnedMeshRenderer.enabled = false;

                myFilter.mesh = ((MeshRenderer)copyTarget).GetComponent<MeshFilter>().mesh;
                //Account for differences in the number of materials, which can occur.
                if (myRenderer.materials.Length != copyTarget.materials.Length)
                {
                    // When the slot count differs, every slot is refilled with permanentMaterial,
                    // so a three-material target gives three copies of it; when the counts match,
                    // the existing materials stay.
                    Material[] tempMaterials = new Material[copyTarget.materials.Length];

                    for (int i = 0; i < tempMaterials.Length; i++)
                    {
                        tempMaterials[i] = permanentMaterial;
                    }

                    myRenderer.materials = tempMaterials;
                }
            }
            else if (copyTarget.GetType() == typeof(SkinnedMeshRenderer))
            {
                myRenderer.enabled = false;
                mySkinnedMeshRenderer.enabled = true;

                mySkinnedMeshRenderer.sharedMesh = ((SkinnedMeshRenderer)copyTarget).GetComponent<SkinnedMeshRenderer>().sharedMesh;
                //account for difference in materials between skeletal and static meshes, which can occur.
                if (mySkinnedMeshRenderer.materials.Length != copyTarget.materials.Length)
                {
                    Material[] tempMaterials = new Material[copyTarget.materials.Length];

                    for (int i = 0; i < tempMaterials.Length; i++)
                    {
                        tempMaterials[i] = permanentMaterial;
                    }

                    mySkinnedMeshRenderer.materials = tempMaterials;
                }
            }
            else
            {
                // Any other renderer type, like a null target below, ends the highlight by
                // shutting down every assigned icon home.
                Debug.LogWarning("Interact / Mobility / Group highlight copy target has non-matching type: " + copyTarget.GetType(), this);

                if (interactIconHome != null)
                {
                    interactIconHome.ShutDown();
                }

                if (mobilityActionIconHome != null)
                {
                    mobilityActionIconHome.ShutDown();
                }

                if (groupIconHome != null)
                {
                    groupIconHome.ShutDown();
                }
            }
        }
        else
        {
            Debug.LogWarning("Interact / Mobility / Group highlight copy target is null", this);

            if (interactIconHome != null)
            {
                interactIconHome.ShutDown();
            }

            if (mobilityActionIconHome != null)
            {
                mobilityActionIconHome.ShutDown();
            }

            if (groupIconHome != null)
            {
                groupIconHome.ShutDown();
            }
        }
    }

    public void FadeIn()
    {
        if (myMaterial == null)
        {
            if (myRenderer == null)
            {
                myRenderer = GetComponent<MeshRenderer>();
            }

            // Unlike OnEnable, this fallback reads material, the renderer's own instance, rather
            // than sharedMaterial.
            myMaterial = myRenderer.material;
        }

        StopAllCoroutines();

        // The object is activated first because coroutines only start on an active object; if a
        // parent is inactive, no fade starts.
        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FadeInRoutine());
        }
    }

    /// <summary>
    /// True while a fade coroutine runs; LateUpdate writes material values only then.
    /// </summary>
    public bool updating = false;

    private IEnumerator FadeInRoutine()
    {
        float timeLeft = fadeTime;
        updating = true;
        
        while (currentFadeAmount < 1f)
        {
            yield return new WaitForEndOfFrame();
            timeLeft -= Time.deltaTime;
            // Progress is measured from the full fadeTime: with fadeTime 0.5 and frames of 0.1
            // seconds, the amount reads 0.2, 0.4 and so on until it reaches at least 1, then is
            // set to exactly 1.
            currentFadeAmount = 1 - timeLeft / fadeTime;
        }

        updating = false;
        currentFadeAmount = 1f;
    }

    public void FadeOut()
    {
        StopAllCoroutines();

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(FadeOutRoutine());
        }
    }

    private IEnumerator FadeOutRoutine()
    {
        float timeLeft = fadeTime;
        float fadeStartTime = Time.time;
        updating = true;

        while (currentFadeAmount > 0f)
        {
            yield return new WaitForEndOfFrame();
            timeLeft -= Time.deltaTime;
            // Steps down from the current amount rather than from 1: at 0.5 with fadeTime 1 it
            // reaches 0 after about half a second.
            currentFadeAmount -= (Time.deltaTime / fadeTime);
        }

        // Then waits until a full fadeTime has passed since the fade-out began, so the shutdown
        // never comes sooner than that.
        while (Time.time - fadeStartTime < fadeTime)
        {
            yield return new WaitForEndOfFrame();
        }

        currentFadeAmount = 0f;

        // One more frame with updating still true lets LateUpdate write the final 0 to the
        // materials before updating is cleared.
        yield return new WaitForEndOfFrame();

        updating = false;

        if (interactIconHome != null)
        {
            interactIconHome.ShutDown();
        }

        if (mobilityActionIconHome != null)
        {
            mobilityActionIconHome.ShutDown();
        }

        if (groupIconHome != null)
        {
            groupIconHome.ShutDown();
        }
    }

    public void LateUpdate()
    {
        if (updating)
        {
            if (myRenderer != null)
            {
                // Reading materials gives this renderer its own instances, so the values set here
                // stay on this renderer.
                foreach (Material m in myRenderer.materials)
                {
                    // _Fade is written only when it differs from currentFadeAmount, while
                    // _Wrongness is set to 1 on every pass.
                    if (System.Math.Abs(m.GetFloat(fadeVarName) - currentFadeAmount) > float.Epsilon)
                    {
                        m.SetFloat(fadeVarName, currentFadeAmount);
                    }

                    m.SetFloat(useVarName, 1f);
                }
            }

            if (mySkinnedMeshRenderer != null)
            {
                foreach (Material m in mySkinnedMeshRenderer.materials)
                {
                    if (System.Math.Abs(m.GetFloat(fadeVarName) - currentFadeAmount) > float.Epsilon)
                    {
                        m.SetFloat(fadeVarName, currentFadeAmount);
                    }

                    m.SetFloat(useVarName, 1f);
                }
            }
        }
    }
}
