/*
 * Tracks which notebook map areas are revealed across five regions. Each region has a root object
 * and a list of MapFog pieces, and an area counts as revealed while its MapFog object is active.
 * SceneChanged picks the region whose scene name matches, shows only that region's root, and
 * points currentMapFogs at that region's list. RevealMapArea and the context-menu actions then
 * work through that list. SaveMe and LoadMe store and restore the revealed fog IDs of all five
 * regions together, so progress in regions other than the current one is kept. A scene that
 * matches no region hides every root and leaves currentMapFogs null.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using CMSimpleJSON;

public class NotebookMapPanel : MonoBehaviour {
	public GameObject hilltopMapFogsRoot;
	public List<MapFog> hilltopMapFogs;

	public GameObject approachMapFogsRoot;
	public List<MapFog> approachMapFogs;

	public GameObject catacombsMapFogsRoot;
	public List<MapFog> catacombsMapFogs;

	public GameObject omcMapFogsRoot;
	public List<MapFog> omcMapFogs;

	public GameObject silversandsMapFogsRoot;
	public List<MapFog> silversandsMapFogs;

	/// <summary>
	/// Refers to one of the five region lists itself rather than a copy, so activating fogs through
	/// it changes that region's saved state; it is null until a scene matches, and stays null when
	/// none does.
	/// </summary>
	protected List<MapFog> currentMapFogs = null;

	public void SceneChanged(string newSceneName) {
		SetMapFogForScene(newSceneName);
	}

	private void SetMapFogForScene(string newSceneName) {
		// Null lists are replaced, and entries that compare equal to null are dropped; Unity's
		// equality treats destroyed objects as null, so fogs removed from the scene are pruned as
		// well.
		if (hilltopMapFogs == null) {
			hilltopMapFogs = new List<MapFog>();
		}
		hilltopMapFogs.RemoveAll(item => item == null);
		
		if (approachMapFogs == null) {
			approachMapFogs = new List<MapFog>();
		}
		approachMapFogs.RemoveAll(item => item == null);
		
		if (catacombsMapFogs == null) {
			catacombsMapFogs = new List<MapFog>();
		}
		catacombsMapFogs.RemoveAll(item => item == null);
		
		if (omcMapFogs == null) {
			omcMapFogs = new List<MapFog>();
		}
		omcMapFogs.RemoveAll(item => item == null);

		if (silversandsMapFogs == null) {
			silversandsMapFogs = new List<MapFog>();
		}
		silversandsMapFogs.RemoveAll(item => item == null);


		// All roots are hidden and the current list cleared before a region is chosen, so at most
		// one region shows and an unknown scene shows none.
		hilltopMapFogsRoot.SetActive(false);
		approachMapFogsRoot.SetActive(false);
		catacombsMapFogsRoot.SetActive(false);
		omcMapFogsRoot.SetActive(false);
		silversandsMapFogsRoot.SetActive(false);
		currentMapFogs = null;

		// Exact, case-sensitive comparison with the scene name; for example "Act_2_OMC" selects
		// the OMC list and root, while any other spelling falls through with currentMapFogs still
		// null.
		if (newSceneName == "Dev_Level_1_HilltopCamp_Combined") {
			currentMapFogs = hilltopMapFogs;
			hilltopMapFogsRoot.SetActive(true);
		}
		else if (newSceneName == "Dev_Level_1_Hilltop_TheApproach_2") {
			currentMapFogs = approachMapFogs;
			approachMapFogsRoot.SetActive(true);
		}
		else if (newSceneName == "Dev_Level_2_Liligrove_Underground_Catacombs_Combined") {
			currentMapFogs = catacombsMapFogs;
			catacombsMapFogsRoot.SetActive(true);
		}
		else if (newSceneName == "Act_2_OMC") {
			currentMapFogs = omcMapFogs;
			omcMapFogsRoot.SetActive(true);
		}
		else if (newSceneName == "Act_2_SilverSands")
		{
			currentMapFogs = silversandsMapFogs;
			silversandsMapFogsRoot.SetActive(true);
		}
	}

	/// <summary>
	/// Activates every fog in the current region whose fogID equals mapFogID, not just the first
	/// one, and never touches other regions.
	/// </summary>
	public void RevealMapArea(int mapFogID) {
		Debug.Log("NotebookMapPanel.RevealMapArea(mapFogID: " + mapFogID + ")", this);
		// Selects the region from the active scene if SceneChanged has not run yet; if that scene
		// matches no region, the list stays null and the call does nothing.
		if (currentMapFogs == null) { SetMapFogForScene(SceneManager.GetActiveScene().name); }
		if (currentMapFogs != null) {
			foreach (MapFog mapFog in currentMapFogs) {
				if (mapFog.fogID == mapFogID) {
					Debug.Log("NotebookMapPanel found a mapFogwith the correct ID", mapFog);
					mapFog.gameObject.SetActive(true);
				}
			}
		}
	}

	/// <summary>
	/// Hides the fogs of all five regions, whatever the current scene is.
	/// </summary>
	public void ResetAllMapRevealProgress() {
		foreach (MapFog mapFog in hilltopMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
		foreach (MapFog mapFog in approachMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
		foreach (MapFog mapFog in catacombsMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
		foreach (MapFog mapFog in omcMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
		foreach (MapFog mapFog in silversandsMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// For each region, writes the IDs of active fogs as numbered string keys plus a count. For
	/// example, active hilltop fogs 3 and 7 give hilltopRevealedMapFogIDs_0 = "3",
	/// hilltopRevealedMapFogIDs_1 = "7" and hilltopRevealedMapFogIDs_Count = "2".
	/// </summary>
	public JSONClass SaveMe() {
		JSONClass data = new JSONClass();

		int count = 0;
		foreach (MapFog mapFog in hilltopMapFogs) {
			// activeSelf ignores the state of the parent root, so fogs in regions hidden for the
			// current scene are still saved.
			if (mapFog.gameObject.activeSelf) {
				data["hilltopRevealedMapFogIDs_" + count] = mapFog.fogID.ToString();
				count += 1;
			}
		}
		data["hilltopRevealedMapFogIDs_Count"] = "" + count;

		count = 0;
		foreach (MapFog mapFog in approachMapFogs) {
			if (mapFog.gameObject.activeSelf) {
				data["approachRevealedMapFogIDs_" + count] = mapFog.fogID.ToString();
				count += 1;
			}
		}
		data["approachRevealedMapFogIDs_Count"] = "" + count;

		count = 0;
		foreach (MapFog mapFog in catacombsMapFogs) {
			if (mapFog.gameObject.activeSelf) {
				data["catacombsRevealedMapFogIDs_" + count] = mapFog.fogID.ToString();
				count += 1;
			}
		}
		data["catacombsRevealedMapFogIDs_Count"] = "" + count;

		count = 0;
		foreach (MapFog mapFog in omcMapFogs) {
			if (mapFog.gameObject.activeSelf) {
				data["omcRevealedMapFogIDs_" + count] = mapFog.fogID.ToString();
				count += 1;
			}
		}
		data["omcRevealedMapFogIDs_Count"] = "" + count;

		count = 0;
		foreach (MapFog mapFog in silversandsMapFogs) {
			if (mapFog.gameObject.activeSelf) {
				data["silversandsRevealedMapFogIDs_" + count] = mapFog.fogID.ToString();
				count += 1;
			}
		}
		data["silversandsRevealedMapFogIDs_Count"] = "" + count;

		return data;
	}

	/// <summary>
	/// Restores the layout written by SaveMe: every fog is hidden first, so any fog absent from the
	/// data stays hidden.
	/// </summary>
	public void LoadMe(JSONNode data) {
		foreach (MapFog mapFog in hilltopMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
		foreach (MapFog mapFog in approachMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
		foreach (MapFog mapFog in catacombsMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
		foreach (MapFog mapFog in omcMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
		foreach (MapFog mapFog in silversandsMapFogs) {
			mapFog.gameObject.SetActive(false);
		}

		// A region whose count entry reads as null keeps all its fogs hidden. Each stored ID
		// activates every fog in that region with the same fogID, and an ID that matches no fog is
		// skipped.
		if (data["hilltopRevealedMapFogIDs_Count"] != null) {
			int arrayCount = data["hilltopRevealedMapFogIDs_Count"].AsInt;
			for (int index = 0; index < arrayCount; index++) {
				int mapFogID = data["hilltopRevealedMapFogIDs_" + index].AsInt;
				foreach (MapFog mapFog in hilltopMapFogs) {
					if (mapFog.fogID == mapFogID) {
						mapFog.gameObject.SetActive(true);
					}
				}
			}
		}
		if (data["approachRevealedMapFogIDs_Count"] != null) {
			int arrayCount = data["approachRevealedMapFogIDs_Count"].AsInt;
			for (int index = 0; index < arrayCount; index++) {
				int mapFogID = data["approachRevealedMapFogIDs_" + index].AsInt;
				foreach (MapFog mapFog in approachMapFogs) {
					if (mapFog.fogID == mapFogID) {
						mapFog.gameObject.SetActive(true);
					}
				}
			}
		}
		if (data["catacombsRevealedMapFogIDs_Count"] != null) {
			int arrayCount = data["catacombsRevealedMapFogIDs_Count"].AsInt;
			for (int index = 0; index < arrayCount; index++) {
				int mapFogID = data["catacombsRevealedMapFogIDs_" + index].AsInt;
				foreach (MapFog mapFog in catacombsMapFogs) {
					if (mapFog.fogID == mapFogID) {
						mapFog.gameObject.SetActive(true);
					}
				}
			}
		}
		if (data["omcRevealedMapFogIDs_Count"] != null) {
			int arrayCount = data["omcRevealedMapFogIDs_Count"].AsInt;
			for (int index = 0; index < arrayCount; index++) {
				int mapFogID = data["omcRevealedMapFogIDs_" + index].AsInt;
				foreach (MapFog mapFog in omcMapFogs) {
					if (mapFog.fogID == mapFogID) {
						mapFog.gameObject.SetActive(true);
					}
				}
			}
		}
		if (data["silversandsRevealedMapFogIDs_Count"] != null) {
			int arrayCount = data["silversandsRevealedMapFogIDs_Count"].AsInt;
			for (int index = 0; index < arrayCount; index++) {
				int mapFogID = data["silversandsRevealedMapFogIDs_" + index].AsInt;
				foreach (MapFog mapFog in silversandsMapFogs) {
					if (mapFog.fogID == mapFogID) {
						mapFog.gameObject.SetActive(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Editor context-menu helper that acts only on the current region's fogs, so it needs
	/// currentMapFogs already set by a matching scene.
	/// </summary>
	[ContextMenu("Hide Entire Map")]
	public void HideEntireMap() {
		foreach (MapFog mapFog in currentMapFogs) {
			mapFog.gameObject.SetActive(false);
		}
	}

	[ContextMenu("Reveal Entire Map")]
	public void RevealEntireMap() {
		foreach (MapFog mapFog in currentMapFogs) {
			mapFog.gameObject.SetActive(true);
		}
	}
}
