using System.Collections.Generic;
using UnityEngine;

public class RegisterCharactersWithDialogManager : Activatable
{
    [System.Serializable]
    public class SpeakerVariables
    {
        [Tooltip("Hopefully the transform with the AI and/or character animation script on it")]
        public Transform speakerTransform;
        [Tooltip("An alternate name that ink would use to refer to this character;\nThis script will try to automatically get the AI script on the transform and determine the default name that way.")]
        public string name;
    }

	public List<SpeakerVariables> myList;

	protected override void VirtualActivate()
	{
		base.VirtualActivate();

		// Does nothing unless DialogManager is initialised and the list has entries.
		if (Singleton<DialogManager>.instance_Initialised && myList != null && myList.Count > 0)
		{
			Base_Sense_AI temp = null;
			for (int i = 0; i < myList.Count; i++)
			{
				//ensure that transform with the base sense on it has its name set and register it if it's there
				temp = myList[i].speakerTransform.GetComponent<Base_Sense_AI>();
				if (temp != null)
				{
					// A speaker can end up registered twice, under its AI name and under the given
					// name. Both point at the same transform.
					Singleton<DialogManager>.instance.RegisterCharacterTransform(temp.AIName, myList[i].speakerTransform);
				}
				//if we specified a name, override it
				if (!string.IsNullOrEmpty(myList[i].name))
				{
					Singleton<DialogManager>.instance.RegisterCharacterTransform(myList[i].name, myList[i].speakerTransform);
				}
			}
		}
	}
}
