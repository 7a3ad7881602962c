/*
 * Gives the player a named key item, sets a level flag and can hide its own object when activated.
 */
using UnityEngine;

public class DoorKey : Activatable
{
	/// <summary>
	/// One Item per component, named in Start; every activation adds this same instance.
	/// </summary>
	Item key = new Item();

	public string keyName;
	public string flagKey;
	public int newValue;
	public bool hideFoundKeyObject;

	protected void Start()
	{
		key.name = keyName;
		key.type = Item.ItemType.None;

	}

	protected override void VirtualActivate()
	{
		Singleton<PlayerInventory>.instance.AddItem(key);
		Singleton<LevelManager>.instance.SetLevelFlag(flagKey, newValue);
		if (hideFoundKeyObject)
		{
			this.gameObject.SetActive(false);
		}
	}
}
