/*
 * Rebuilds the notebook's objective list from the journal whenever the panel is enabled or
 * ResetEntities is called. The rebuild is a coroutine: it hides the canvas group, destroys the old
 * rows over several frames, then creates one row per objective in three passes. The passes add
 * open main objectives, then open optional ones, then completed or failed ones. The
 * resettingEntities flag blocks a second rebuild while one is running. OnDisable stops the
 * coroutine and clears the flag so the next enable can start a new rebuild.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using TMPro;
using CMSimpleJSON;

public class NotebookObjectivePanel : MonoBehaviour {
	public NotebookObjectiveEntry entryPrefab;
	public GameObject entryHolder;
	public CanvasGroup entitiyGroupCanvas;
	public Scrollbar myScrollbar;
	public Sprite mainObjectiveSprite;
	public Sprite optionalObjectiveSprite;

	public bool resettingEntities;

	void OnEnable() {
		if (!resettingEntities) {
			StartCoroutine(LoadEntities());
		}
	}
	public void OnDisable() {
		StopAllCoroutines();
		resettingEntities = false;
	}

	public void ResetEntities() {
		if (!resettingEntities) {
			StartCoroutine(LoadEntities());
		}
	}

	IEnumerator LoadEntities() {
		resettingEntities = true;
		// The list stays invisible until the rows are rebuilt and the scroll position is reset.
		entitiyGroupCanvas.alpha = 0;
		int childCount = entryHolder.transform.childCount;
		// Yields after each child whose index is a multiple of 20; for example, with 45 children
		// it pauses after destroying indices 40, 20 and 0.
		for (int child = childCount -1; child >= 0; child--) {//destroy in reverse order
			GameObject.Destroy(entryHolder.transform.GetChild(child).gameObject);
			if (child % 20 == 0) {
				yield return new WaitForEndOfFrame();
			}
		}
		// Destroy takes effect after the current update, so this wait lets the old rows leave the
		// hierarchy before new ones are added.
		yield return new WaitForEndOfFrame();

		List<JournalEntry> objectiveEntries = Singleton<JournalManager>.instance.GetObjectiveEntries();
		if (entryPrefab != null) {
			NotebookObjectiveEntry entry;
			//not completed, not failed, main objective
			for (int index = 0; index < objectiveEntries.Count; ++index) {
				if (!objectiveEntries[index].objectiveComplete &&
					!objectiveEntries[index].objectiveFailed &&
					!objectiveEntries[index].isOptional) {
					entry = Instantiate(entryPrefab);
					if (entry != null) {
						if (entry.icon != null) {
							entry.icon.sprite = mainObjectiveSprite;
						}
						if (entry.text != null) {
							entry.text.text = objectiveEntries[index].objectiveText;
						}
						// SetParent keeps the world transform by default, so local scale is reset
						// to one afterwards to undo any scaling taken from the holder.
						entry.transform.position = Vector3.zero;
						entry.transform.SetParent(entryHolder.transform);
						entry.transform.localScale = Vector3.one;
					}
				}
			}
            //not completed, not failed, optional objective
            for (int index = 0; index < objectiveEntries.Count; ++index) {
				if (!objectiveEntries[index].objectiveComplete &&
					!objectiveEntries[index].objectiveFailed &&
					objectiveEntries[index].isOptional) {
					entry = Instantiate(entryPrefab);
					if (entry != null) {
						if (entry.icon != null) {
							entry.icon.sprite = optionalObjectiveSprite;
						}
						if (entry.text != null) {
							entry.text.text = objectiveEntries[index].objectiveText;
						}
						if (entry.layoutGroup != null) {
							// Optional rows are indented by 64 so they sit under the main
							// objectives.
							entry.layoutGroup.padding.left = 64;
						}
						entry.transform.position = Vector3.zero;
						entry.transform.SetParent(entryHolder.transform);
						entry.transform.localScale = Vector3.one;
					}
				}
			}
			//either failed or completed
			for (int index = 0; index < objectiveEntries.Count; ++index) {
				// An objective marked both complete and failed appears here only once, labelled
				// "Completed". These rows lose their icon and get grey italic struck-through text
				// with a left padding of 64 + 64 + 10 = 138.
				if (objectiveEntries[index].objectiveComplete ||
					objectiveEntries[index].objectiveFailed) {
					entry = Instantiate(entryPrefab);
					if (entry != null) {
						if (entry.icon != null) {
							entry.icon.gameObject.SetActive(false);
						}
						if (entry.text != null) {
							entry.text.text = (objectiveEntries[index].objectiveComplete ? "Completed: " : "Failed: ") + objectiveEntries[index].objectiveText;
							entry.text.fontStyle = FontStyles.Italic | FontStyles.Strikethrough;
							entry.text.color = new Color(0.5f, 0.5f, 0.5f);
						}
						if (entry.layoutGroup != null) {
							entry.layoutGroup.padding.left = 64 + 64 + 10;
						}
						entry.transform.position = Vector3.zero;
						entry.transform.SetParent(entryHolder.transform);
						entry.transform.localScale = Vector3.one;
					}
				}
			}
		}
		
		// Waits a frame so the layout reflects the new rows before the scrollbar is set to 1 and
		// the list is shown.
		yield return new WaitForEndOfFrame();
		if (myScrollbar != null) {
			myScrollbar.value = 1;
		}
		entitiyGroupCanvas.alpha = 1;
		yield return new WaitForEndOfFrame();
		// Cleared only after the last frame, so calls to OnEnable or ResetEntities during the
		// rebuild are ignored rather than queued.
		resettingEntities = false;
	}
}
