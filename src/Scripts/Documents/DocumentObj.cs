/*
 * Holds one document's title, kind, image name and re-collect flag, and converts them to and from
 * JSON through SaveMe and ParseLoad. Both methods are virtual so a subclass can add its own
 * fields.
 */
using UnityEngine;
using CMSimpleJSON;

// A collectible document (lore, riddle, memoir, recipe; mail extends it): its title, kind and image, saved and loaded as JSON.
[System.Serializable]
[CreateAssetMenu(fileName = "Documents/DocumentObj", menuName = "Document Item", order = 0)]
public class DocumentObj : ScriptableObject
{
    public string title;
    public DocumentType documentType;
    public string documentImage;
    [Tooltip("Shown and collectable again even when already collected")]
    public bool ignoreCollectedStatus = false;

    public DocumentObj()
    {

    }

    public DocumentObj(JSONNode data)
    {
        ParseLoad(data);
    }

    public DocumentObj(DocumentObj copyMe)
    {
        title = copyMe.title;
        documentType = copyMe.documentType;
        documentImage = copyMe.documentImage;
        ignoreCollectedStatus = copyMe.ignoreCollectedStatus;
    }

    public virtual void ParseLoad(JSONNode data)
    {
        title = data["title"];
        // The kind is saved as its number, so the DocumentType order must not change: a Riddle is
        // saved as "5".
        documentType = (DocumentType)data["documentType"].AsInt;
        documentImage = data["documentImage"];
        // Saved as "1" or "0"; only 1 reads as true.
        ignoreCollectedStatus = data["ignoreCollectedStatus"].AsInt == 1;
    }

    public virtual JSONClass SaveMe()
    {
        JSONClass saveData = new JSONClass();

        saveData["title"] = title;
        saveData["documentType"] = ((int)documentType).ToString();
        saveData["documentImage"] = documentImage;
        saveData["ignoreCollectedStatus"] = ignoreCollectedStatus ? "1" : "0";

        return saveData;
    }

    public virtual string PrintMe()
    {
        return string.Format("Title: {0}\nType: {1}\nImage: {2}", title, documentType, documentImage);
    }
}
