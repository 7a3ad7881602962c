/*
 * Builds the notebook's grid of known scents and the detail panel for a single scent. When the
 * notebook reports that its Scents panel opened, LoadMyEntities clears the list and rebuilds it
 * from ScentManager's scentTypeNotes, four entries per horizontal row. Each entry gets a reference
 * to this component and its scent data. ShowScent fills the detail panel, and HideScent closes it.
 * The two share NotebookManager's scentShowing flag and lastSelectedScentEntry, so the UI
 * selection that ShowScent clears is given back on close. GetTrailColor supplies every wisp and
 * note colour from the trail materials.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;

public class KnownScentsIconDisplay : MonoBehaviour {

	public GameObject scentEntry;
	public GameObject horizontalLayout;
	public RectTransform listParent;
	
	/// <summary>
	/// Indexed through scentTypeToSpriteIndex, so it must reach the highest mapped index: Pineapple
	/// maps to 63, so at least 64 sprites are needed.
	/// </summary>
	public List<Sprite> scentSprites;
	/// <summary>
	/// Indexed through scentTypeToMaterialIndex, whose values run from 0 to 15, so 16 materials are
	/// needed.
	/// </summary>
	public List<Material> scentTrailMaterials;
	
	public GameObject scentDetailsRoot;
	public ScentDetailsUI scentDetailsUI;

	public ScrollToDynamicElement mySTDE;

	/// <summary>
	/// Reused as the loop variable in LoadMyEntities, so after a rebuild it holds the last entry
	/// scanned.
	/// </summary>
	private ScentManager.ScentObjectData sod;

	/// <summary>
	/// The lookup in LoadMyEntities is guarded by ContainsKey, so a scent type missing here keeps
	/// the sprite already on the entry prefab.
	/// </summary>
	Dictionary<ScentManager.ScentObjectType, int> scentTypeToSpriteIndex = new Dictionary<ScentManager.ScentObjectType, int>() {
		{ ScentManager.ScentObjectType.Cedar,        0 },
		{ ScentManager.ScentObjectType.Foxglove,     1 },
		{ ScentManager.ScentObjectType.Dirt,         2 },
		{ ScentManager.ScentObjectType.Lilac,        3 },
		{ ScentManager.ScentObjectType.Methane,      4 },
		{ ScentManager.ScentObjectType.Pine,         5 },
		{ ScentManager.ScentObjectType.Rose,         7 },
		{ ScentManager.ScentObjectType.Smoke,        8 },
		{ ScentManager.ScentObjectType.Ale,          9 },
		{ ScentManager.ScentObjectType.Apple,        10 },
		{ ScentManager.ScentObjectType.Beet,         11 },
		{ ScentManager.ScentObjectType.Blackberry,   12 },
		{ ScentManager.ScentObjectType.Bread,        13 },
		{ ScentManager.ScentObjectType.Butter,       14 },
		{ ScentManager.ScentObjectType.Carrot,       15 },
		{ ScentManager.ScentObjectType.Cattail,      16 },
		{ ScentManager.ScentObjectType.Cheese,       17 },
		{ ScentManager.ScentObjectType.Corn,         18 },
		{ ScentManager.ScentObjectType.Fish,         19 },
		{ ScentManager.ScentObjectType.Honey,        20 },
		{ ScentManager.ScentObjectType.Mushroom,     21 },
		{ ScentManager.ScentObjectType.Onion,        22 },
		{ ScentManager.ScentObjectType.Pickle,       23 },
		{ ScentManager.ScentObjectType.Potato,       24 },
		{ ScentManager.ScentObjectType.Pumpkin,      25 },
		{ ScentManager.ScentObjectType.Sauerkraut,   26 },
		{ ScentManager.ScentObjectType.Shrimp,       27 },
		{ ScentManager.ScentObjectType.Tomato,       28 },
		{ ScentManager.ScentObjectType.Vinegar,      29 },
		{ ScentManager.ScentObjectType.Oil,          32 },
		{ ScentManager.ScentObjectType.Tobacco,      33 },
		{ ScentManager.ScentObjectType.Liam,         34 },
		{ ScentManager.ScentObjectType.Sophia,       35 },
		{ ScentManager.ScentObjectType.Badger,       36 },
		{ ScentManager.ScentObjectType.Bat,          37 },
		{ ScentManager.ScentObjectType.Cat,          38 },
		{ ScentManager.ScentObjectType.Radish,       39 },
		{ ScentManager.ScentObjectType.Hare,         40 },
		{ ScentManager.ScentObjectType.Hedgehog,     41 },
		{ ScentManager.ScentObjectType.Mole,         42 },
		{ ScentManager.ScentObjectType.Mouse,        43 },
		{ ScentManager.ScentObjectType.Owl,          44 },
		{ ScentManager.ScentObjectType.Rat,          45 },
		{ ScentManager.ScentObjectType.Shrew,        46 },
		{ ScentManager.ScentObjectType.Snake,        47 },
		{ ScentManager.ScentObjectType.Squirrel,     48 },
		{ ScentManager.ScentObjectType.Stoat,        49 },
		{ ScentManager.ScentObjectType.Weret,        50 },
		{ ScentManager.ScentObjectType.Chamomile,    51 },
		{ ScentManager.ScentObjectType.Cinnamon,     52 },
		{ ScentManager.ScentObjectType.Garlic,       53 },
		{ ScentManager.ScentObjectType.Ginkgo,       54 },
		{ ScentManager.ScentObjectType.Hotroot,      55 },
		{ ScentManager.ScentObjectType.Mint,         56 },
		{ ScentManager.ScentObjectType.Nasturtium,   57 },
		{ ScentManager.ScentObjectType.ChiliPepper,  58 },
		{ ScentManager.ScentObjectType.Rosemary,     59 },
		{ ScentManager.ScentObjectType.Valerian,     60 },
		{ ScentManager.ScentObjectType.Vanilla,      61 },
		{ ScentManager.ScentObjectType.Eggplant,     62 },
        { ScentManager.ScentObjectType.Pineapple,    63 },
	};
	
	/// <summary>
	/// GetTrailColor looks up this map without a guard, so a note type missing here throws
	/// KeyNotFoundException when a scent is shown.
	/// </summary>
	Dictionary<ScentManager.ScentNoteType, int> scentTypeToMaterialIndex = new Dictionary<ScentManager.ScentNoteType, int>() {
		{ ScentManager.ScentNoteType.Earthy,    0 },
		{ ScentManager.ScentNoteType.Nutty,     1 },
		{ ScentManager.ScentNoteType.Vegetable, 2 },
		{ ScentManager.ScentNoteType.Herby,     3 },
		{ ScentManager.ScentNoteType.Floral,    4 },
		{ ScentManager.ScentNoteType.Pungent,   5 },
		{ ScentManager.ScentNoteType.Mineral,   6 },
		{ ScentManager.ScentNoteType.Briny,     7 },
		{ ScentManager.ScentNoteType.Clammy,    8 },
		{ ScentManager.ScentNoteType.Fishy,     9 },
		{ ScentManager.ScentNoteType.Animal,   10 },
		{ ScentManager.ScentNoteType.Musky,    11 },
		{ ScentManager.ScentNoteType.Spicy,    12 },
		{ ScentManager.ScentNoteType.Fruity,   13 },
		{ ScentManager.ScentNoteType.Organic,  14 },
		{ ScentManager.ScentNoteType.Woody,    15 },
	};

	Sprite mySprite;

	/// <summary>
	/// Set by ShowScent and reselected by HideScent, so focus returns to the entry that opened the
	/// panel.
	/// </summary>
	Selectable lastSelectedScentEntry;

	/// <summary>
	/// Subscribes only while enabled, so a Scents panel that opens while this component is disabled
	/// does not rebuild the list.
	/// </summary>
	void OnEnable() {
		NotebookManager.notebookPanelOpened += HandleNotebookPanelOpened;
	}

	void OnDisable() {
		NotebookManager.notebookPanelOpened -= HandleNotebookPanelOpened;
	}

	void HandleNotebookPanelOpened (NotebookManager.NotebookPanel panel) {
		if (panel == NotebookManager.NotebookPanel.Scents) {
			LoadMyEntities ();
		}
	}

	void LoadMyEntities(){
		int i;
		// Destroy is deferred to the end of the frame, so the old rows stay children of listParent
		// while the new ones are added in this same frame.
		for (i = listParent.childCount - 1; i >= 0; i--) {
			Destroy(listParent.GetChild(i).gameObject);
		}
		listParent.anchoredPosition = Vector2.zero;
		// If ScentManager is not initialised yet, the list is left empty and is only rebuilt on
		// the next panel open.
		if (Singleton<ScentManager>.instance_Initialised) {
			GameObject myHorizontalLayoutObj = null;
			Text myText = null;
			GameObject o;
			int index = 0;
			string myTag;
			if (scentEntry != null && listParent != null) {
				bool first = true;
				for (i = 0; i < Singleton<ScentManager>.instance.scentTypeNotes.Count; i++) {
					sod = Singleton<ScentManager>.instance.scentTypeNotes [i];
					// These two types are skipped before the row counter advances, so they take no
					// cell in the grid.
					if (sod.myType != ScentManager.ScentObjectType.UnknownFriendlyAnimal &&
						sod.myType != ScentManager.ScentObjectType.Player_Character)
					{
						// The counter advances for every entry that passes the filter, known or
						// not, and a new row starts at entries 0, 4, 8 and so on; six entries give
						// one row of four and one of two.
						if (index++ % 4 == 0) {
							myHorizontalLayoutObj = Instantiate (horizontalLayout);
							myHorizontalLayoutObj.transform.SetParent (listParent, false);
							myHorizontalLayoutObj.transform.localScale = Vector3.one;
						}
						o = Instantiate (scentEntry);
						if (o != null) {
							o.transform.SetParent (myHorizontalLayoutObj.transform, false);
							o.transform.localScale = Vector3.one;
							myText = o.GetComponent (typeof(Text)) as Text;
							ScentEntryUI sscentEntryUI = o.GetComponent<ScentEntryUI> ();
							// Unknown scents still occupy a cell but keep the prefab's default
							// text, sprite and navigation, with no data attached.
							if (sod.known) {
								if (sod.myType == ScentManager.ScentObjectType.Player_Character) {
									myTag = "Self";
								} else {
									// ChiliPepper gets a spaced label; every other type is shown
									// with its enum name as written.
									if (sod.myType == ScentManager.ScentObjectType.ChiliPepper) {
										myTag = "Chili Pepper";
									} else {
										myTag = sod.myType.ToString ();
									}
								}
								if (myText != null) {
									myText.text = myTag;
								}
								if (scentTypeToSpriteIndex.ContainsKey (sod.myType)) {
									sscentEntryUI.buttonImage.sprite = scentSprites [scentTypeToSpriteIndex [sod.myType]];
								}
								sscentEntryUI.title.text = myTag;
								sscentEntryUI.myManager = this;
								sscentEntryUI.scentData = sod;
								// Only the first known entry takes UI focus, so keyboard or
								// gamepad navigation starts at the top of the grid.
								if (first && sscentEntryUI.mySelectable != null) {
									sscentEntryUI.mySelectable.Select ();
									first = false;
								}
								if (sscentEntryUI.mySDSE != null) {
									// Hands each entry the shared ScrollToDynamicElement that this
									// component holds.
									sscentEntryUI.mySDSE.myScrollToDynamicElement = mySTDE;
								}

								sscentEntryUI.mySelectable.navigation = Navigation.defaultNavigation;
							}
						}
					}
				}
			}
			// Reset again after the rebuild so the new list starts scrolled to the top.
			listParent.anchoredPosition = Vector2.zero;
		}
	}

	public void ShowScent (string title, Sprite scentSprite, ScentManager.ScentObjectData scentData) {
		// While a scent is already showing, a second call does nothing, so the stored selection is
		// not replaced by a null selection.
		if (!Singleton<NotebookManager>.instance.scentShowing) {
		
			// Remembers the entry that had focus so HideScent can reselect it, then clears the
			// selection while the panel is open.
			lastSelectedScentEntry = EventSystem.current.currentSelectedGameObject.GetComponent (typeof(Selectable)) as Selectable;
			EventSystem.current.SetSelectedGameObject(null);
	
			// Notes
			Dictionary<ScentManager.ScentNoteType, int> myNotes = new Dictionary<ScentManager.ScentNoteType, int>();
			// Counts how often each note type appears across low, mid and high; for example
			// Earthy, Earthy, Floral gives Earthy 2 and Floral 1.
			myNotes[scentData.lowNote.noteType]  = 1;
			if (myNotes.ContainsKey(scentData.midNote.noteType)) {
				myNotes[scentData.midNote.noteType]++;
			} else {
				myNotes[scentData.midNote.noteType] = 1;
			}
			if (myNotes.ContainsKey(scentData.highNote.noteType)) {
				myNotes[scentData.highNote.noteType]++;
			} else {
				myNotes[scentData.highNote.noteType] = 1;
			}

			scentDetailsRoot.SetActive (true);
			scentDetailsUI.gameObject.SetActive (true);
			scentDetailsUI.scentIcon.sprite = scentSprite;
			scentDetailsUI.scentLabel.text = title;
			scentDetailsUI.lowWisp.color = GetTrailColor(scentData.lowNote.noteType);
			scentDetailsUI.midWisp.color = GetTrailColor(scentData.midNote.noteType);
			scentDetailsUI.highWisp.color = GetTrailColor(scentData.highNote.noteType);

			// Fills one label per distinct note type in the dictionary's enumeration order; with
			// Earthy 2 and Floral 1, note 1 reads "EARTHY + 2" and note 2 reads "FLORAL + 1".
			int index = 1;
			foreach (ScentManager.ScentNoteType note in myNotes.Keys) {
				if (index == 1) {
					scentDetailsUI.scentNote1.text = string.Format ("{0} + {1}", note.ToString().ToUpper(), myNotes[note]);
					scentDetailsUI.scentNote1.color = GetTrailColor(note);
					index++;
				}
				else if (index == 2) {
					scentDetailsUI.scentNote2.text = string.Format("{0} + {1}", note.ToString().ToUpper(), myNotes[note]);
					scentDetailsUI.scentNote2.color = GetTrailColor(note);
					index++;
				}
				else {
					scentDetailsUI.scentNote3.text = string.Format("{0} + {1}", note.ToString().ToUpper(), myNotes[note]);
					scentDetailsUI.scentNote3.color = GetTrailColor(note);
				}

				// Runs only right after the first note, so labels 2 and 3 are blanked and are then
				// overwritten only if more distinct notes follow; a scent with one note type shows
				// a single line.
				if (index == 2) {
					scentDetailsUI.scentNote3.text = "";
				}
				if (index == 2) {
					scentDetailsUI.scentNote2.text = "";
				}
			}
			// Marks the panel as open so ShowScent ignores repeats and HideScent knows there is
			// something to close.
			Singleton<NotebookManager>.instance.scentShowing = true;
		}
	}

	public void HideScent () {
		Debug.Log ("Hide Scent", this);
		// Also proceeds when NotebookManager does not exist yet, so the panel can still be closed
		// in that case.
		if (!Singleton<NotebookManager>.instance_Initialised || (Singleton<NotebookManager>.instance.scentShowing)) {
			scentDetailsRoot.SetActive (false);
			if (Singleton<NotebookManager>.instance_Initialised) {
				Singleton<NotebookManager>.instance.scentShowing = false;
			}
			if (lastSelectedScentEntry != null) {
				lastSelectedScentEntry.Select ();
			}
		}
	}
	
	/// <summary>
	/// Takes the trail material's "_Color" for the note and forces alpha to 1, so a material colour
	/// with alpha 0.3 shows fully opaque in the UI.
	/// </summary>
	Color GetTrailColor(ScentManager.ScentNoteType scentType) {
		Color transparentColor = scentTrailMaterials[scentTypeToMaterialIndex[scentType]].GetColor("_Color");
		return new Color(transparentColor.r, transparentColor.g, transparentColor.b, 1);
	}
}
