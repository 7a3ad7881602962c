/*
 * Draws a highlight over a set of source renderers by copying their meshes onto a pool of child
 * objects that all use one highlight material, then fading that material's _Fade value. Each pool
 * entry is an object with a MeshFilter and MeshRenderer plus a child SkinnedMeshRenderer, held at
 * the same index in three parallel lists that AddRenderers keeps in step. UpdateMeshes sizes the
 * pool, parents each copy to its source, assigns materials and starts the fade in. Deactivate
 * fades out, and Finish returns the copies under this object and deactivates it. Both fade
 * routines share currentFadeAmount, so a fade out continues from wherever the fade in stopped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HighlightMaterialOperator : MonoBehaviour
{
    public Renderer[] myRenderers;
    /// <summary>
    /// Highlight material put into every slot of every copy; it is also the shared material whose
    /// fade value is animated.
    /// </summary>
    public Material myMaterial;

    public List<MeshFilter> myFilters;
    public List<MeshRenderer> myMeshRenderers;
    public List<SkinnedMeshRenderer> mySkinnedMeshRenderers;

    /// <summary>
    /// Last fade value written; the fade out starts from it.
    /// </summary>
    private float currentFadeAmount;
    private string fadeVarName = "_Fade";

    [ContextMenuItem("Add New Children", "AddTestRenderers")]
    public int testNewValue;

    private float effectTime = 0.5f;

    public void OnEnable()
    {
        if(myMaterial == null)
        {
            if(myRenderers == null)
            {
                GetComponent<MeshRenderer>();
            }

            // With no material assigned, the first pooled mesh renderer's material is used, so the
            // pool needs at least one entry here.
            myMaterial = myMeshRenderers[0].material;
        }
    }

    public void OnDisable()
    {
        StopAllCoroutines();
    }

    public void UpdateMeshes(Renderer[] copyTargets)
    {
        UpdateMeshes(copyTargets, myMaterial, 0f);
    }

    public void UpdateMeshes(Renderer[] copyTargets, Material permanentMaterial, float waitTime)
    {
        myMaterial = permanentMaterial;
        // Grow the pool when there are more sources than copies; surplus copies are switched off
        // instead of destroyed.
        if (copyTargets.Length > myMeshRenderers.Count)
        {
            AddRenderers(copyTargets.Length - myMeshRenderers.Count);
        }
        else if(myMeshRenderers.Count > copyTargets.Length)
        {
            // Turns off the last surplus entries: with 5 copies and 3 sources, i runs 2 then 1 and
            // deactivates indices 3 and 4.
            for(int i = myMeshRenderers.Count - copyTargets.Length; i > 0; i--)
            {
                myMeshRenderers[myMeshRenderers.Count - i].gameObject.SetActive(false);
            }
        }

        Renderer newRenderer;
        for (int i = 0; i < copyTargets.Length; i++)
        {
            if (copyTargets[i] != null)
            {
                newRenderer = copyTargets[i];

                myMeshRenderers[i].gameObject.SetActive(true);
                // Exact type comparison, so subclasses of these two renderer types fall to the
                // warning branch.
                if (newRenderer.GetType() == typeof(MeshRenderer))
                {
                    myMeshRenderers[i].enabled = true;
                    mySkinnedMeshRenderers[i].enabled = false;
                    // Keeping local values leaves the copy at the local offset AddRenderers gave
                    // it, so it overlays its source and follows it.
                    myMeshRenderers[i].transform.SetParent(newRenderer.transform, false);
                    myFilters[i].mesh = ((MeshRenderer)newRenderer).GetComponent<MeshFilter>().mesh;
                    // A new array is built only when the slot count differs, with one highlight
                    // slot per source material so every submesh is covered; if the count matches
                    // but the first slot is not the highlight material, all copies are refreshed.
                    if (myMeshRenderers[i].sharedMaterials.Length != newRenderer.materials.Length)
                    {
                        Material[] mats = new Material[newRenderer.materials.Length];
                        for (int j = 0; j < mats.Length; j++)
                        {
                            mats[j] = myMaterial;
                        }
                        myMeshRenderers[i].sharedMaterials = mats;
                    }
                    else if (myMeshRenderers[i].materials[0] != myMaterial)
                    {
						UpdateMaterials();
                    }
                }
                else if (newRenderer.GetType() == typeof(SkinnedMeshRenderer))
                {
                    myMeshRenderers[i].enabled = false;
                    mySkinnedMeshRenderers[i].enabled = true;
                    myMeshRenderers[i].transform.SetParent(newRenderer.transform, false);
                    mySkinnedMeshRenderers[i].sharedMesh = ((SkinnedMeshRenderer)newRenderer).GetComponent<SkinnedMeshRenderer>().sharedMesh;
                    if (mySkinnedMeshRenderers[i].sharedMaterials.Length != newRenderer.materials.Length)
                    {
                        Material[] mats = new Material[newRenderer.materials.Length];
                        for (int j = 0; j < mats.Length; j++)
                        {
                            mats[j] = myMaterial;
                        }
                        mySkinnedMeshRenderers[i].sharedMaterials = mats;
                    }
                    else if(mySkinnedMeshRenderers[i].materials[0] != myMaterial)
                    {
						UpdateMaterials();
					}
                }
                else
                {
                    Debug.LogWarning("Highlight renderer copy target has non-matching type: " + newRenderer.GetType(), this);
                    // A null or unsupported source ends the highlight through Finish, which
                    // deactivates this object.
                    Finish();
                }
            }
            else 
            {
                Debug.LogWarning("Highlight renderer copy target is null", this);
                Finish();
            }
        }

        StopCoroutine(FadeInOverTime(effectTime, waitTime));

        if (gameObject.activeInHierarchy)
        {
            // StartCoroutine cannot run on an inactive object, so the fade only starts while this
            // object is active in the hierarchy.
            StartCoroutine(FadeInOverTime(effectTime, waitTime));
        }
    }

    public IEnumerator FadeInOverTime(float transitionTime, float waitTime)
    {
        float timeLeft = transitionTime;
        currentFadeAmount = 0f;

        // The first copy's enabled renderer stands for all copies, because they share the
        // highlight material and its fade value.
        Renderer target = myMeshRenderers[0];
        if (!myMeshRenderers[0].enabled)
        {
            target = mySkinnedMeshRenderers[0];
        }

        if (target != null)
        {
            if (myMeshRenderers[0].gameObject.activeInHierarchy)
            {
                if (target.sharedMaterial != null)
                {
                    if (target.sharedMaterial.GetFloat(fadeVarName) != currentFadeAmount)
                    {
                        target.sharedMaterial.SetFloat(fadeVarName, currentFadeAmount);
                    }
                }
                else
                {
                    Debug.LogWarning("No Shared Material found!", target);
                }
            }
            else
            {
                // If the first copy is inactive, the fade counts as complete and the loop is
                // skipped.
                currentFadeAmount = 1;
            }


            while (currentFadeAmount < 1f)
            {
                yield return new WaitForEndOfFrame();

                timeLeft -= Time.deltaTime;
                // The fade follows elapsed time: with transitionTime 0.5 and 0.2 seconds gone,
                // timeLeft is 0.3 and the fade is 1 - 0.6 = 0.4.
                currentFadeAmount = 1f - (timeLeft / transitionTime);

                if (target.sharedMaterial.GetFloat(fadeVarName) != currentFadeAmount)
                {
                    target.sharedMaterial.SetFloat(fadeVarName, currentFadeAmount);
                }
            }

            currentFadeAmount = 1;
        }
    }

    private IEnumerator FadeOutRoutine(float transitionTime, float waitTime)
    {
        float timeLeft = transitionTime;

        Renderer target = myMeshRenderers[0];
        if (!myMeshRenderers[0].enabled)
        {
            target = mySkinnedMeshRenderers[0];
        }

        if (target != null)
        {
            if (myMeshRenderers[0].gameObject.activeInHierarchy)
            {
                if (target.sharedMaterial != null)
                {
                    if (target.sharedMaterial.GetFloat(fadeVarName) != currentFadeAmount)
                    {
                        target.sharedMaterial.SetFloat(fadeVarName, currentFadeAmount);
                    }
                }
                else
                {
                    Debug.LogWarning("No Shared Material found!", target);
                }
            }
            else
            {
                // If the first copy is inactive, the fade out counts as done and only Finish runs.
                currentFadeAmount = 0;
            }

            while (currentFadeAmount > 0f)
            {
                yield return new WaitForEndOfFrame();

                timeLeft -= Time.deltaTime;
                // Each frame removes deltaTime / transitionTime from the current value: from 1
                // with transitionTime 0.5, it reaches 0 after about 0.5 seconds; from 0.4, after
                // about 0.2 seconds.
                currentFadeAmount -= Mathf.Max(0f, Time.deltaTime / transitionTime);
                if (target.sharedMaterial != null && target.sharedMaterial.GetFloat(fadeVarName) != currentFadeAmount)
                {
                    target.sharedMaterial.SetFloat(fadeVarName, currentFadeAmount);
                }
            }
        }
        currentFadeAmount = 0f;
        Finish();
    }

    public void UpdateMaterials()
    {
		for (int i = 0; i < myMeshRenderers.Count; i++)
		{
			// The existing array only supplies the slot count; every slot is replaced with the
			// highlight material across the whole pool, inactive copies included.
			Material[] mats = myMeshRenderers[i].materials;
			for (int j = 0; j < mats.Length; j++)
			{
				mats[j] = myMaterial;
			}
			myMeshRenderers[i].sharedMaterials = mats;
		}

		for (int i = 0; i < mySkinnedMeshRenderers.Count; i++)
		{
			Material[] mats = mySkinnedMeshRenderers[i].materials;
			for (int j = 0; j < mats.Length; j++)
			{
				mats[j] = myMaterial;
			}
			mySkinnedMeshRenderers[i].sharedMaterials = mats;
		}
	}

	[ContextMenu("Add New Child")]
    public void AddRenderer()
    {
        AddRenderers(1);
    }

	private void AddTestRenderers()
    {
        AddRenderers(testNewValue);
    }

    public void AddRenderers(int newCount)
    {
        if (newCount < 1)
        {
            newCount = 1;
        }

        while (newCount > 0)
        {
            // Clones the first pool entry, so the pool must already hold one entry, and that
            // entry's first child is expected to carry the SkinnedMeshRenderer.
            GameObject makeRend = Instantiate(myFilters[0].gameObject);

            makeRend.transform.SetParent(transform);

            makeRend.transform.localPosition = Vector3.zero;
            makeRend.transform.localRotation = Quaternion.identity;
            makeRend.transform.localScale = Vector3.one;

            myFilters.Add(makeRend.GetComponent<MeshFilter>());
            myMeshRenderers.Add(makeRend.GetComponent<MeshRenderer>());
            mySkinnedMeshRenderers.Add(makeRend.transform.GetChild(0).GetComponent<SkinnedMeshRenderer>());

            newCount--;
        }
    }

    public void Deactivate(float maxRange)
    {
        // Nearer copies get a larger value: distance 4 with maxRange 10 gives (1 - 0.4) * 0.5 =
        // 0.3, which is passed as the fade out's wait value.
        float effectFactor = (1f - GetDistanceFactor(myMeshRenderers[0].transform, maxRange)) * 0.5f;

        // Stops a running fade in so the two routines do not both write the fade value.
        StopAllCoroutines();

        StartCoroutine(FadeOutRoutine(effectTime, effectFactor));
    }

    public float GetDistanceFactor(Transform target, float maxRange)
    {
        float retVal = 0f;

        if (target != null)
        {
            // maxRange must be non-zero; a null target gives 0.
            retVal = Vector3.Distance(target.position, transform.position) / maxRange;
        }

        return retVal;
    }

    public void Finish()
    {
        for (int i = 0; i < myMeshRenderers.Count; i++)
        {
            if (myMeshRenderers[i].transform.parent != this)
            {
                // Reparenting with false keeps local values, so copies return to their local
                // offsets under this object.
                myMeshRenderers[i].transform.SetParent(transform, false);
            }

            if (!myMeshRenderers[i].gameObject.activeSelf)
            {
                myMeshRenderers[i].gameObject.SetActive(false);
            }

            // Deactivating this object hides every copy under it and stops its coroutines.
            gameObject.SetActive(false);
        }
    }
}
