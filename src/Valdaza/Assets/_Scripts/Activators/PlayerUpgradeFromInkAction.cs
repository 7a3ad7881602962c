/*
 * Turns DialogManager story action strings into a gear rank upgrade. Each ScoreSheet_ action only
 * records a gear and a rank in myRankToChangeTo. A later AcceptRank fills in the current player
 * character and asks RankManager whether the change is a valid upgrade. If it is, and myUpdateGear
 * is set, the change goes to myUpdateGear and each non-null entry of myActivatables is activated.
 * The recorded pick persists between actions, so AcceptRank applies the latest ScoreSheet_ action,
 * or the serialized default if none came.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayerUpgradeFromInkAction : MonoBehaviour
{
	public List<Activatable> myActivatables;
	public UpdateGear myUpdateGear;
	[SerializeField]
	private RankChange myRankToChangeTo;
	private void OnEnable()
	{
		DialogManager.storyAction += DialogAction;
	}
	private void OnDisable()
	{
		DialogManager.storyAction -= DialogAction;
	}

	/// <summary>
	/// Strings matching no case fall through to default and change nothing.
	/// </summary>
	private void DialogAction(string action)
	{
		switch(action)
		{
			case ("ScoreSheet_Scenting_Gold"):
				myRankToChangeTo.gear = RankChange.Gear.Satchel;
				myRankToChangeTo.rank = RankManager.PlayerRank.Gold;
				break;
			case ("ScoreSheet_Scenting_Silver"):
				myRankToChangeTo.gear = RankChange.Gear.Satchel;
				myRankToChangeTo.rank = RankManager.PlayerRank.Silver;
				break;
			case ("ScoreSheet_Scenting_Bronze"):
				myRankToChangeTo.gear = RankChange.Gear.Satchel;
				myRankToChangeTo.rank = RankManager.PlayerRank.Bronze;
				break;
			case ("ScoreSheet_Wayglass_Gold"):
				myRankToChangeTo.gear = RankChange.Gear.WayglassRing;
				myRankToChangeTo.rank = RankManager.PlayerRank.Gold;
				break;
			case ("ScoreSheet_Wayglass_Silver"):
				myRankToChangeTo.gear = RankChange.Gear.WayglassRing;
				myRankToChangeTo.rank = RankManager.PlayerRank.Silver;
				break;
			case ("ScoreSheet_Wayglass_Bronze"):
				myRankToChangeTo.gear = RankChange.Gear.WayglassRing;
				myRankToChangeTo.rank = RankManager.PlayerRank.Bronze;
				break;
			case ("ScoreSheet_Stealth_Gold"):
				myRankToChangeTo.gear = RankChange.Gear.Coat;
				myRankToChangeTo.rank = RankManager.PlayerRank.Gold;
				break;
			case ("ScoreSheet_Stealth_Silver"):
				myRankToChangeTo.gear = RankChange.Gear.Coat;
				myRankToChangeTo.rank = RankManager.PlayerRank.Silver;
				break;
			case ("ScoreSheet_Stealth_Bronze"):
				myRankToChangeTo.gear = RankChange.Gear.Coat;
				myRankToChangeTo.rank = RankManager.PlayerRank.Bronze;
				break;
			case ("AcceptRank"):
				// Without an initialised PlayerManager the player is set to None, and the validity
				// check decides with that value.
				if(Singleton<PlayerManager>.instance_Initialised)
				{
					myRankToChangeTo.player = Singleton<PlayerManager>.instance.playerCharacter;
				}
				else
				{
					myRankToChangeTo.player = PlayerManager.Character.None;
				}
				if(Singleton<RankManager>.instance.IsValidUpgrade(myRankToChangeTo))
				{
					if(myUpdateGear != null)
					{
						// A single-entry list is built because ChangeGear takes a list of changes.
						myUpdateGear.ChangeGear(new List<RankChange>() { myRankToChangeTo });
						Debug.Log("action:" + action);
						if(myActivatables != null)
						{
							// Calls Activate directly, since this class is a plain MonoBehaviour
							// rather than an Activator.
							foreach(var item in myActivatables)
							{
								if(item != null)
								{
									item.Activate();
								}
							}
						}
					}
				}
				break;
			default:
				break;
		}
	}
}
