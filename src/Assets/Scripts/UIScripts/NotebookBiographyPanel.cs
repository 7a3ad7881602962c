/*
 * Builds and manages the biography list page of the notebook. When NotebookManager reports that
 * the Biographies panel has opened, the list is rebuilt from its biography data with one prefab
 * per record; only unlocked records are filled in, and the first of those is selected. Clicking an
 * entry calls ShowBiography, which stores the current selection, blocks the list and opens the
 * detail view, and HideBiography reverses this and restores focus.
 * NotebookManager.biographyShowing is the shared flag that stops show and hide from running twice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem.UI;

public class NotebookBiographyPanel : MonoBehaviour {

    public GameObject biographyDetailsRoot;
    
    public CanvasGroup myCanvasGroup;
    
    public Image documentImage;

    public GameObject biographyEntryPrefab;
    public RectTransform biographyEntryParent;

    public ScrollToDynamicElement mySTDE;
    public BiographyDetailsUI biographyDetailsUI;

    BiographyData bioData;
    Selectable lastSelectedBiographyEntry = null;
    
    /// <summary>
    /// The subscription follows enable state so a disabled panel does not rebuild; disabling also
    /// closes any open detail view.
    /// </summary>
    private void OnEnable() {
        NotebookManager.notebookPanelOpened += HandleNotebookPanelOpened;
    }

    private void OnDisable() {
        NotebookManager.notebookPanelOpened -= HandleNotebookPanelOpened;
        HideBiography();
    }

    private void HandleNotebookPanelOpened(NotebookManager.NotebookPanel panel) {
        if (panel == NotebookManager.NotebookPanel.Biographies) {
            LoadMyEntities();
        }
    }

    private void LoadMyEntities() {
        // Destroy takes effect at the end of the frame, so the old rows still exist while the new
        // ones are added.
        for (int i = biographyEntryParent.childCount - 1; i >= 0; i--) {
            Destroy(biographyEntryParent.GetChild(i).gameObject);
        }

        biographyEntryParent.anchoredPosition = Vector2.zero;

        if (NotebookManager.instance_Initialised == true) {
            Text rowText = null;
            if (biographyEntryPrefab != null && biographyEntryParent != null) {

                GameObject entryGo;
                string characterName;
                bool notSelected = true;
                // A row is created for every record, locked or not; locked rows keep the prefab's
                // default content.
                for (int i = 0; i < NotebookManager.instance.biographyData.Count; i++) {
                    bioData = NotebookManager.instance.biographyData[i];
                    entryGo = Instantiate(biographyEntryPrefab);
                    if (entryGo != null) {
                        entryGo.transform.SetParent(biographyEntryParent, false);
                        entryGo.transform.localScale = Vector3.one;
                        rowText = entryGo.GetComponent(typeof(Text)) as Text;
                        BiographyEntryUI bioEntry = entryGo.GetComponent<BiographyEntryUI>();

                        if (bioData.unlockedBiography == true) {
                            // Underscores become spaces in the row text and line breaks in the
                            // title, so Thomas_Beechwhite shows as "Thomas Beechwhite" and as a
                            // two-line title.
                            characterName = bioData.character.ToString().Replace('_', ' ');
                            if (rowText != null) {
                                rowText.text = characterName;
                            }
                            bioEntry.buttonImage.sprite = bioData.portrait;
                            bioEntry.title.text = bioData.character.ToString().Replace('_', '\n');
                            bioEntry.myManager = this;
                            bioEntry.biographyData = bioData;

                            if (notSelected && bioEntry.mySelectable != null) {
                                bioEntry.mySelectable.Select();
                                notSelected = false;
                            }
                            if (bioEntry.mySDSE != null) {
                                bioEntry.mySDSE.myScrollToDynamicElement = mySTDE;
                            }

                            // Resets each row to automatic navigation so Unity derives controller
                            // movement from the rows' layout.
                            bioEntry.mySelectable.navigation = Navigation.defaultNavigation;
                        }
                    }
                }
            }
            // Reset again after the rows are added so the list starts at the top.
            biographyEntryParent.anchoredPosition = Vector2.zero;
        }
    }

    /// <summary>
    /// Ignored while a biography is already showing. Remembers the selected row so HideBiography
    /// can return focus to it, clears the selection, starts the document image fully transparent
    /// and makes the list non-interactive, so input goes only to the detail view.
    /// </summary>
    public void ShowBiography(BiographyData biographyData) {
        if (NotebookManager.instance.biographyShowing == false) {
            lastSelectedBiographyEntry = EventSystem.current.currentSelectedGameObject.GetComponent(typeof(Selectable)) as Selectable;

            EventSystem.current.SetSelectedGameObject(null);

            biographyDetailsRoot.SetActive(true);
            documentImage.color = new Color(1f, 1f, 1f, 0f);
            myCanvasGroup.interactable = false;
            biographyDetailsUI.gameObject.SetActive(true);
            biographyDetailsUI.DisplayBiography(biographyData);

            NotebookManager.instance.biographyShowing = true;
        }
    }

    public void HideBiography() {
        Debug.Log("Hide Biography", this);
        // Also runs when NotebookManager is not yet initialised, so OnDisable can still close the
        // view. Without a remembered row, focus goes to the first unlocked row.
        if (NotebookManager.instance_Initialised == false || NotebookManager.instance.biographyShowing == true) {
            biographyDetailsRoot.SetActive(false);
            if (NotebookManager.instance_Initialised == true) {
                NotebookManager.instance.biographyShowing = false;
            }
            myCanvasGroup.interactable = true;
            if (lastSelectedBiographyEntry != null) {
                lastSelectedBiographyEntry.Select();
            }
            else {
                BiographyEntryUI bioEntry;
                for (int i = 0; i < biographyEntryParent.childCount; i++) {
                    bioEntry = biographyEntryParent.GetChild(i).GetComponent(typeof(BiographyEntryUI)) as BiographyEntryUI;
                    if (bioEntry != null && bioEntry.biographyData.unlockedBiography == true) {
                        bioEntry.mySelectable.Select();
                        break;
                    }
                }
            }
        }
    }
}
