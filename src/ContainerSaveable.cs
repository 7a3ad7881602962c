/*
 * Saves and restores a container's open state and item list. SaveMe writes a count and then, per
 * index, the item's name, type and amount, and for documents the document's own saved data. LoadMe
 * rebuilds the list from those keys, replacing what the container held. Document items the player
 * has already collected are dropped on load unless the document ignores collected status.
 */
using System;
using CMSimpleJSON;
using UnityEngine;

public class ContainerSaveable : Saveable {
    public Container myContainer;

    override public void Start() {
        base.Start();

        if (myContainer == null) myContainer = GetComponent<Container>();
    }

    override public void LoadMe(JSONNode loadedData) {
        base.LoadMe(loadedData);
        try {
            // On a uniqueId mismatch an error is logged and the container is left untouched.
            if (loadedData["uniqueId"].Value == uniqueId) {
                if (loadedData["containerOpen"].AsInt == 1) {
                    myContainer.Open();
                } else {
                    myContainer.Close();
                }

                // The list is emptied first so loaded items replace the current contents rather
                // than add to them.
                myContainer.contents.Clear();

                int cCount = loadedData["contentsCount"].AsInt;

                for (int i = 0; i < cCount; i++) {
                    // Indices without an item key are skipped; SaveMe writes no keys for items
                    // with an empty name but still counts them in contentsCount.
                    if (loadedData["contents" + i + "item"] != null) {
                        Item newItem = new Item();
                        newItem.name = loadedData["contents" + i + "item"];
                        // The type is stored as the enum's integer value and cast back here.
                        newItem.type = (Item.ItemType)loadedData["contents" + i + "type"].AsInt;
                        newItem.amount = loadedData["contents" + i + "amount"].AsInt;

                        if (newItem.type == Item.ItemType.Document) {
                            newItem.document = new DocumentObj(loadedData["contents" + i + "document"]);

                            if (newItem.document.ignoreCollectedStatus == false) {
                                if (Singleton<PlayerDocumentManager>.instance.IsDocumentCollected(newItem.document) == true) {
                                    // continue skips the Add, so a collected document does not
                                    // reappear in the container.
                                    continue;
                                }
                            }
                        }
                        myContainer.contents.Add(newItem);
                    }
                }
            } else {
                Debug.LogError("Problem loading saveable for " + myContainer.name + " " + uniqueId);
            }
        } catch (Exception err) {
            throw err;
        }
    }

    override public JSONClass SaveMe() {
        JSONClass thisData = base.SaveMe();

        try {
            if (myContainer.contents != null) {
                if (myContainer.open == true) {
                    thisData["containerOpen"] = "1";
                } else {
                    thisData["containerOpen"] = "0";
                }

                // The count covers every entry, including unnamed ones that get no keys below.
                thisData["contentsCount"] = myContainer.contents.Count.ToString();

                for (int i = 0; i < myContainer.contents.Count; i++) {
                    if (string.IsNullOrEmpty(myContainer.contents[i].name) == false) {
                        thisData["contents" + i + "item"] = myContainer.contents[i].name;
                        int typeInt = ((int)myContainer.contents[i].type);
                        thisData["contents" + i + "type"] = typeInt.ToString();
                        thisData["contents" + i + "amount"] = myContainer.contents[i].amount.ToString();

                        if (myContainer.contents[i].type == Item.ItemType.Document) {
                            thisData["contents" + i + "document"] = myContainer.contents[i].document.SaveMe();
                        }
                    }
                }
            }
        } catch (Exception err) {
            throw err;
        }

        return thisData;
    }
}
