using System.Collections.Generic;
using CMSimpleJSON;
using UnityEngine;

public class MailboxSaveable: Saveable
{
	public MailBox myMailBox;

	public override void Start()
	{
		base.Start();
		if(myMailBox == null)
			myMailBox = GetComponent<MailBox>();
	}

	//used to load data
	/*
	 * make sure to override this if you want to load specific stuff from the save file
	 * you don't have to read the file you want to load though
	 */
	public override void LoadMe(CMSimpleJSON.JSONNode loadedData)
	{
		//run the parent function
		base.LoadMe(loadedData);

		try
		{
			// The list is cleared in place, so references to the existing outgoingMail list stay
			// valid.
			if( (loadedData["uniqueId"].Value)==uniqueId)
			{
				// load data here
				if(myMailBox.outgoingMail != null)
					myMailBox.outgoingMail.Clear();
				else
					myMailBox.outgoingMail = new List<MailObj>();

				int mailCount = loadedData["outgoingMailCount"].AsInt;

				for(int i = 0; i < mailCount; i++)
				{
					// Each mail item is stored as a nested JSON string and parsed back into a
					// MailObj.
					MailObj mail = new MailObj(JSONNode.Parse((string)loadedData["outgoingMailItem_"+i]));
					// Mail the player has already collected is dropped, unless
					// ignoreCollectedStatus is set.
					if(mail.ignoreCollectedStatus || Singleton<PlayerDocumentManager>.instance.IsDocumentCollected(mail)==false)
					{
						myMailBox.outgoingMail.Add(mail);
					}
				}
			}
			else
			{
				Debug.LogError("Problem loading saveable for "+myMailBox.name+" "+uniqueId);
			}
		}
		catch(System.Exception myException)
		{
			throw(myException);
		}
	}

	//used to save data
	public override JSONClass SaveMe()
	{
		JSONClass saveObject = base.SaveMe();

		try
		{
			if(myMailBox.outgoingMail != null)
			{
				saveObject["outgoingMailCount"] = myMailBox.outgoingMail.Count.ToString();
				for(int i = 0; i < myMailBox.outgoingMail.Count; i++)
				{
					// The count key is written before the items, and the load loop reads exactly
					// that many.
					saveObject["outgoingMailItem_"+i] = myMailBox.outgoingMail[i].SaveMe().ToString();
				}
			}
		}
		catch(System.Exception myException)
		{
			throw(myException);
		}

		return saveObject;
	}
}
