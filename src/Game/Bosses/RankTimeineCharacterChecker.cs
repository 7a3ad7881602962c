/*
 * Shows the silver or gold hat matching the configured character's hat rank once the rank manager
 * is initialized. OnEnable registers the Liam or Sophia callback, and no other character registers
 * one. Each callback activates at most one hat and hides the other, any other rank hides both, and
 * unassigned hats are skipped.
 */
using UnityEngine;

public class RankTimeineCharacterChecker : MonoBehaviour
{
	public PlayerManager.Character myCharacter;
	public GameObject mySilverHat;
	public GameObject myGoldHat;

	private void OnEnable()
	{
		if(myCharacter == PlayerManager.Character.Liam)
		{
			Singleton<RankManager>.WhenInitialized(SetLiamRank);
		}
		if(myCharacter == PlayerManager.Character.Sophia)
		{
			Singleton<RankManager>.WhenInitialized(SetSophiaRank);
		}
	}

	private void SetLiamRank()
	{
		var rank = Singleton<RankManager>.instance.liamHatRank;

		if(mySilverHat != null)
		{
			mySilverHat.SetActive(rank == RankManager.PlayerRank.Silver);
		}
		if(myGoldHat != null)
		{
			myGoldHat.SetActive(rank == RankManager.PlayerRank.Gold);
		}
	}

	private void SetSophiaRank()
	{
		var rank = Singleton<RankManager>.instance.sophiaHatRank;

		if(mySilverHat != null)
		{
			mySilverHat.SetActive(rank == RankManager.PlayerRank.Silver);
		}
		if(myGoldHat != null)
		{
			myGoldHat.SetActive(rank == RankManager.PlayerRank.Gold);
		}
	}
}
