/*
 * A document asset describing a letter: who it is to and from, where it must be delivered, and
 * whether it has been. It extends DocumentObj's JSON load and save with those four fields and adds
 * a copy constructor and a text dump.
 */
using UnityEngine;
using CMSimpleJSON;

[System.Serializable]
[CreateAssetMenu(fileName = "Documents/MailObj", menuName = "Mail Item", order = 1)]
public class MailObj : DocumentObj
{
    public string to;
    public string from;
    public DeliveryDest deliveryDestination;
    public bool hasBeenDelivered = false;

    public string printMailAddress()
    {
        // Joins to and from with one space and no labels.
        string addressedMail = to + " " + from;
        return addressedMail;
    }

    public MailObj()
    {

    }

    public MailObj(JSONNode data)
    {
        ParseLoad(data);
    }

    /// <summary>
    /// Copies the base fields title, documentImage and documentType, plus all four mail fields.
    /// </summary>
    public MailObj(MailObj copyMe)
    {
        title = copyMe.title;
        documentImage = copyMe.documentImage;
        documentType = copyMe.documentType;
        to = copyMe.to;
        from = copyMe.from;
        hasBeenDelivered = copyMe.hasBeenDelivered;
        deliveryDestination = copyMe.deliveryDestination;
    }

    public override void ParseLoad(JSONNode data)
    {
        base.ParseLoad(data);

        to = data["to"];
        from = data["from"];
        // The destination is stored as the enum's integer value, matching SaveMe.
        deliveryDestination = (DeliveryDest)data["deliveryDestination"].AsInt;
        // Only the value 1 counts as delivered; any other integer reads as false.
        hasBeenDelivered = data["hasBeenDelivered"].AsInt == 1;
    }

    public override JSONClass SaveMe()
    {
        JSONClass saveData = base.SaveMe();

        saveData["to"] = to;
        saveData["from"] = from;
        // Numbers are saved as strings, and the flag as "1" or "0", which ParseLoad reads back
        // through AsInt.
        saveData["deliveryDestination"] = ((int)deliveryDestination).ToString();
        saveData["hasBeenDelivered"] = hasBeenDelivered ? "1" : "0";

        return saveData;
    }

    public override string PrintMe()
    {
        return base.PrintMe() +
            string.Format("\nTo: {0}\nFrom: {1}\nDestination: {2}\nDelivered: {3}", to, from, deliveryDestination, hasBeenDelivered);
    }
}
