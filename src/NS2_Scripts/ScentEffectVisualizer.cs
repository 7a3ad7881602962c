/*
 * A Saveable component that shows a pickle or flour effect through its renderers' materials and
 * its particle lists. Without a duration, the effect loops at the gradient or curve mid-value
 * (0.5). With a duration, a coroutine fades from value 1 toward 0. Only one effect runs at a time:
 * each start first calls StopEffects, which stops coroutines, resets materials to value 0 and
 * stops emission. SaveMe and LoadMe persist the remaining time and type, so a timed effect resumes
 * after loading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CMSimpleJSON;

public class ScentEffectVisualizer : Saveable {
	private string pickleColor = "_Color";
	private string flourValue = "_EffectAmount";

	private float timeLeft;

	public Renderer[] myRenderers;
	public List<Material> myMaterials;

	public Gradient pickleGradient;
	public List<ParticleSystem> pickleSystem;
	ParticleSystem.MainModule pickleMain;

	public AnimationCurve flourCurve;
	public List<ParticleSystem> flourSystem;
	ParticleSystem.MainModule flourMain;

	float percentage;

	/// <summary>
	/// Holds the ScentObjectType as an int, with -1 meaning no effect.
	/// </summary>
	int currentType;

	public override void Start()
    {
		base.Start();

		UpdateMaterialsList();
	}

	public void UpdateMaterialsList()
    {
		// Reading Renderer.materials in play mode gives per-renderer instances, so changes don't
		// touch shared assets. Entries are appended each call, never cleared.
		if (Application.isPlaying)
		{
			foreach (Renderer myRenderer in myRenderers)
			{
				myMaterials.AddRange(myRenderer.materials);
			}
		}
	}

	public void StartEffect(ScentManager.ScentObjectType newType)
    {
		if(newType == ScentManager.ScentObjectType.Pickle)
        {
			StopEffects();
			currentType = (int)ScentManager.ScentObjectType.Pickle;
			StartPickleEffect(-1);
        }
		else if(newType == ScentManager.ScentObjectType.Flour)
        {
			StopEffects();
			currentType = (int)ScentManager.ScentObjectType.Flour;
			StartFlourEffect(-1);
        }
	}

	public void StartEffect(ScentManager.ScentObjectType newType, float duration)
	{
		if (newType == ScentManager.ScentObjectType.Pickle)
		{
			StopEffects();
			currentType = (int)ScentManager.ScentObjectType.Pickle;
			StartCoroutine(PickleEffect(duration));
		}
		else if (newType == ScentManager.ScentObjectType.Flour)
		{
			StopEffects();
			currentType = (int)ScentManager.ScentObjectType.Flour;
			StartCoroutine(FlourEffect(duration));
		}
	}

	IEnumerator PickleEffect(float duration)
	{
		timeLeft = duration;
		StartPickleEffect(duration);

		while (timeLeft > 0)
		{
			// The fade runs from 1 down to 0. Example: duration 4 with 1 s left evaluates the
			// gradient at 0.25. duration must be positive, since it is the divisor.
			percentage = timeLeft / duration;
			foreach (Material myMaterial in myMaterials)
			{
				if (myMaterial.HasProperty(pickleColor))
				{
					myMaterial.SetColor(pickleColor, pickleGradient.Evaluate(percentage));
				}
			}

			yield return new WaitForEndOfFrame();
			timeLeft -= Time.deltaTime;
		}

		foreach (Material myMaterial in myMaterials)
		{
			if (myMaterial.HasProperty(pickleColor))
			{
				myMaterial.SetColor(pickleColor, pickleGradient.Evaluate(0));
			}
		}

		StopEffects();
		currentType = -1;
	}

	void StartPickleEffect(float duration)
    {
		if (pickleSystem != null)
		{
			foreach (ParticleSystem myParticles in pickleSystem)
			{
				if (myParticles.isPlaying)
				{
					myParticles.Stop(true);
				}

				pickleMain = myParticles.main;
				// A negative duration, as passed by the untimed StartEffect, means a 10 s looping
				// system. A timed call matches the system's duration and turns looping off.
				if (duration >= 0)
				{
					pickleMain.duration = duration;
					pickleMain.loop = false;
				}
				else
				{
					pickleMain.duration = 10;
					pickleMain.loop = true;

					foreach (Material myMaterial in myMaterials)
					{
						if (myMaterial.HasProperty(pickleColor))
						{
							myMaterial.SetColor(pickleColor, pickleGradient.Evaluate(0.5f));
						}
					}
				}

				myParticles.Play(true);
			}
		}
	}

	IEnumerator FlourEffect(float duration)
	{
		timeLeft = duration;
		StartFlourEffect(duration);

		while (timeLeft > 0)
		{
			percentage = timeLeft / duration;
			foreach (Material myMaterial in myMaterials)
			{
				if (myMaterial.HasProperty(flourValue))
				{
					myMaterial.SetFloat(flourValue, flourCurve.Evaluate(percentage));
				}
			}

			yield return new WaitForEndOfFrame();
			timeLeft -= Time.deltaTime;
		}

		foreach (Material myMaterial in myMaterials)
		{
			if (myMaterial.HasProperty(flourValue))
			{
				myMaterial.SetFloat(flourValue, flourCurve.Evaluate(0));
			}
		}

		StopEffects();
		currentType = -1;
	}

	void StartFlourEffect(float duration)
    {
		if (flourSystem != null)
		{
			foreach (ParticleSystem myParticles in flourSystem)
			{
				// Stop() with default arguments also stops child systems, like the explicit
				// Stop(true) on the pickle path.
				myParticles.Stop();

				flourMain = myParticles.main;
				if (duration >= 0)
				{
					flourMain.duration = duration;
					flourMain.loop = false;
				}
				else
				{
					flourMain.duration = 10;
					flourMain.loop = true;
					foreach (Material myMaterial in myMaterials)
					{
						if (myMaterial.HasProperty(flourValue))
						{
							myMaterial.SetFloat(flourValue, flourCurve.Evaluate(0.5f));
						}
					}
				}

				myParticles.Play();
			}
		}
	}

	public void StopEffects()
	{
		StopAllCoroutines();
		currentType = -1;

		foreach (Material myMaterial in myMaterials)
		{
			if (myMaterial.HasProperty(flourValue))
			{
				myMaterial.SetFloat(flourValue, flourCurve.Evaluate(0));
			}
			if (myMaterial.HasProperty(pickleColor))
			{
				myMaterial.SetColor(pickleColor, pickleGradient.Evaluate(0));
			}
		}

		// Both particle lists must be assigned here, because they are used without a null check.
		// StopEmitting lets particles already alive finish instead of vanishing.
		foreach (ParticleSystem myParticles in flourSystem)
		{
			myParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}
		foreach (ParticleSystem myParticles in pickleSystem)
		{
			myParticles.Stop(true, ParticleSystemStopBehavior.StopEmitting);
		}
	}

	public override JSONClass SaveMe()
    {
		JSONClass effectInfo = base.SaveMe();

		try
        {
			// Values are stored as strings, and LoadMe parses them back.
			effectInfo["time_left"] = timeLeft.ToString();
			effectInfo["current_type"] = currentType.ToString();
		}
		catch (Exception e)
        {
			throw e;
        }

		return effectInfo;
    }

	public override void LoadMe(JSONNode loadedData)
    {
		base.LoadMe(loadedData);

		try
        {
			StopEffects();
			// Unreadable values fall back to no time and no type, so nothing restarts.
			if(!float.TryParse(loadedData["time_left"].Value, out timeLeft))
            {
				timeLeft = 0;
            }
			if (!int.TryParse(loadedData["current_type"].Value, out currentType))
			{
				currentType = -1;
			}

			if(timeLeft > 0 && currentType != -1)
            {
				// The remaining time becomes the new full duration, so the fade restarts from
				// value 1. Example: saved with 2 of 5 s left, it resumes as a 2 s effect starting
				// at full strength.
				StartEffect((ScentManager.ScentObjectType)currentType, timeLeft);
            }
		}
		catch (Exception e)
        {
			throw e;
        }
    }
}
