/*
 * Holds one character's notebook biography: its text, two temperaments, a love language, two core
 * values, lists of liked and disliked sprites, a portrait and an icon, plus an unlock flag for
 * each trait that the notebook UI can check before revealing that part. The nested enums list the
 * possible values, and each starts with Unspecified. The extension methods map a trait value to
 * the matching sprite held on NotebookManager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BiographyData {

	public Character character;
	[TextArea(3, 20)] public string biographyText;
	public Temperament temperament1;
	public Temperament temperament2;
	public LoveLanguage loveLanguage;
	public CoreValue coreValue1;
	public CoreValue coreValue2;
	public List<UnlockableSprite> likes;
	public List<UnlockableSprite> dislikes;
	public Sprite portrait;
	public Sprite icon;
	/// <summary>
	/// Gates the whole record: the biography panel fills in a list row only when this is true.
	/// </summary>
	public bool unlockedBiography;
	public bool unlockedTemperament1;
	public bool unlockedTemperament2;
	public bool unlockedLoveLanguage;
	public bool unlockedCoreValue1;
	public bool unlockedCoreValue2;

	[Serializable]
	public class UnlockableSprite {
		public Sprite mySprite;
		public bool unlocked;
	}

	/// <summary>
	/// Display code replaces underscores with spaces or line breaks, so the underscore marks where
	/// a name splits.
	/// </summary>
	public enum Character {
		Unspecified,
		Sophia_Ryemaid,
		Liam_Rivermouse, 
		Robin_Springhunter, 
		Coyle_Twiddlebin, 
		Fraybie_Nutworth, 
		Laban_Rushwittles, 
		Tussa_Pawsnettle, 
		Rootsworth_Rushstalk, 
		Thomas_Beechwhite, 
		Dorabella_Ivywain, 
		Belladora_Ivywain, 
		Ichabod_Cornsilk, 
		Albert_Fallbrown, 
		Foxglove_Brooker, 
		Brunach_Wheelwright, 
		Columbine_Thatchling, 
		Cloverdown_Whistleleaf, 
		Oleander_Lightstep, 
		Pickerel_Starthistle, 
		Jebediah_Starthistle, 
		Glimber, 
		Valo_Scrimpaw, 
		Bolo_Scrimpaw, 
		Mila_Scrimpaw, 
		Methuselah, 
		Matthias
	}

	public enum Temperament {
		Unspecified,
		Jester,
		Knight,
		Philosopher,
		Warden
	}

	public enum LoveLanguage {
		Unspecified,
		ActsOfService,
		Gifts,
		QualityTime,
		WordsOfAffirmation
	}

	public enum CoreValue {
		Unspecified,
		King,
		Sage,
		Scholar,
		Shepherd
	}
}

public static class BiographyDataExtensions {
	/// <summary>
	/// Returns null for Unspecified or any value without a case, so callers must handle a missing
	/// sprite; NotebookManager.instance must exist when this is called.
	/// </summary>
	public static Sprite GetSprite(this BiographyData.Temperament temperament) {
		switch (temperament) {
			case BiographyData.Temperament.Jester: {
					return NotebookManager.instance.jesterSprite;
				}
			case BiographyData.Temperament.Knight: {
					return NotebookManager.instance.knightSprite;
				}
			case BiographyData.Temperament.Philosopher: {
					return NotebookManager.instance.philosopherSprite;
				}
			case BiographyData.Temperament.Warden: {
					return NotebookManager.instance.wardenSprite;
				}
			default: {
					return null;
				}
		}
	}

	/// <summary>
	/// Follows the same mapping as the temperament overload, returning null for Unspecified.
	/// </summary>
	public static Sprite GetSprite(this BiographyData.LoveLanguage loveLanguage) {
		switch (loveLanguage) {
			case BiographyData.LoveLanguage.ActsOfService: {
					return NotebookManager.instance.actsOfServiceSprite;
				}
			case BiographyData.LoveLanguage.Gifts: {
					return NotebookManager.instance.giftsSprite;
				}
			case BiographyData.LoveLanguage.QualityTime: {
					return NotebookManager.instance.qualityTimeSprite;
				}
			case BiographyData.LoveLanguage.WordsOfAffirmation: {
					return NotebookManager.instance.wordsOfAffirmationSprite;
				}
			default: {
					return null;
				}
		}
	}

	/// <summary>
	/// Follows the same mapping as the temperament overload, returning null for Unspecified.
	/// </summary>
	public static Sprite GetSprite(this BiographyData.CoreValue coreValue) {
		switch (coreValue) {
			case BiographyData.CoreValue.King: {
					return NotebookManager.instance.kingSprite;
				}
			case BiographyData.CoreValue.Sage: {
					return NotebookManager.instance.sageSprite;
				}
			case BiographyData.CoreValue.Scholar: {
					return NotebookManager.instance.scholarSprite;
				}
			case BiographyData.CoreValue.Shepherd: {
					return NotebookManager.instance.shepherdSprite;
				}
			default: {
					return null;
				}
		}
	}
}
