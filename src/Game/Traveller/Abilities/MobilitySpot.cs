/*
 * Marks a spot where the player can perform a movement action, with per-stage data in three lists
 * chosen by movement mode. Sneaking reads stageInfo_Sneaking, Scurrying reads stageInfo_Dashing,
 * and any other mode reads stageInfo_Normal. Trigger enter and exit add and remove the spot on the
 * player's movement component. Disabling also removes it and leaves the icon range, and Activate
 * plays the spot's sound and animation. currentStage picks the entry used by the mode-only
 * overloads and by the usability checks.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using System.Linq;
using SomaExtensions.ExtensionMethods;
using System;
using DarkTonic.MasterAudio;

public class MobilitySpot : MonoBehaviour
{
	public bool debug;
	public bool readyForUse = true;
	public bool useOnTrigger;
	public bool disableIcon;
	public Transform iconPositionTransform;
	public int currentStage;
	public MeshFilter[] highlightMeshes;
	public MeshRenderer[] highlightRenderers;
	public Renderer[] myRenderers;
	public List<MobilitySpotStageInfo> stageInfo_Normal;
	public List<MobilitySpotStageInfo> stageInfo_Sneaking;
	public List<MobilitySpotStageInfo> stageInfo_Dashing;
    public Vector3 iconPositionOffset = new Vector3(0, 1, 0);
	public Animator myAnimator;
	public float maxUseAngle = 90f;
	public float exitAnimationTime;
	public bool withinPlayerMaxAngle;

	/// <summary>
	/// Paired spot: ShowMobilityIcon shows only the icon of whichever of the two is nearer the
	/// player, and on a tie both show.
	/// </summary>
	public MobilitySpot friend;
	/// <summary>
	/// Cached from the first Player-tagged collider that reaches a trigger callback, then reused,
	/// including in OnDisable.
	/// </summary>
	private PlayerMovement_Base playerMovement;

    /// <summary>
    /// Loads values serialized under the name interactionSFX into this field.
    /// </summary>
    [FormerlySerializedAs("interactionSFX")]
    public string useSFX;

	protected virtual void OnEnable()
	{
		if(myRenderers == null)
		{
			myRenderers = new Renderer[0];
		}

        // A highlight array longer than myRenderers replaces it, and the two fields then refer to
        // the same array instance.
        if(highlightRenderers != null && highlightRenderers.Length > myRenderers.Length)
        {
            myRenderers = highlightRenderers;
        }
	}

	protected virtual void OnDisable()
	{
		if(playerMovement != null)
		{
			playerMovement.RemoveMobilitySpot(this);
		}
		if(Singleton<WorldspaceIconManager>.instance != null && Singleton<WorldspaceIconManager>.instance.useWorldSpaceMobilityIcons)
		{
			Singleton<WorldspaceIconManager>.instance.LeaveMobilityActionRange(this);
		}
	}

	public virtual void Activate()
	{
        if(!string.IsNullOrEmpty(useSFX))
        {
			// Plays a fire-and-forget 3D sound at this spot's transform; an empty name plays
			// nothing.
			MasterAudio.PlaySound3DAtTransformAndForget(useSFX, this.transform);
        }
		if(myAnimator != null)
		{
			myAnimator.SetTrigger("Activate");
		}
	}

	public virtual bool HaveStageInfo(PlayerMovement_Enum.MovementMode mode)
	{
		return HaveStageInfo(currentStage, mode);
	}

	/// <summary>
	/// Uses the same mode-to-list mapping as GetStageInfo, but checks bounds without logging and
	/// also returns false for a null entry.
	/// </summary>
	public virtual bool HaveStageInfo(int stage, PlayerMovement_Enum.MovementMode mode)
	{
		if(debug)
		{
			Debug.Log("MobilitySpot.HaveStageInfo(" + stage + ", " + mode.ToString() + ")", this);
		}
		bool haveStageInfo = false;

		switch (mode)
		{
			case PlayerMovement_Enum.MovementMode.Sneaking:
				haveStageInfo = (stage >= 0 && stage < stageInfo_Sneaking.Count) && (stageInfo_Sneaking[stage] != null);
				break;
			case PlayerMovement_Enum.MovementMode.Scurrying:
				haveStageInfo = (stage >= 0 && stage < stageInfo_Dashing.Count) && (stageInfo_Dashing[stage] != null);
				break;
			default:
				haveStageInfo = (stage >= 0 && stage < stageInfo_Normal.Count) && (stageInfo_Normal[stage] != null);
				break;
		}

		return haveStageInfo;
	}

	public virtual MobilitySpotStageInfo GetStageInfo(PlayerMovement_Enum.MovementMode mode)
	{
		return GetStageInfo(currentStage, mode);
	}

	public virtual MobilitySpotStageInfo GetStageInfo(int stage, PlayerMovement_Enum.MovementMode mode)
	{
		if (debug)
		{
			Debug.Log("MobilitySpot.GetStageInfo(" + stage + ", " + mode.ToString() + ")", this);
		}
		MobilitySpotStageInfo info = null;
		switch (mode)
		{
			case PlayerMovement_Enum.MovementMode.Sneaking:
				info = GetStageInfo(stage, stageInfo_Sneaking);
				break;
			case PlayerMovement_Enum.MovementMode.Scurrying:
				info = GetStageInfo(stage, stageInfo_Dashing);
				break;
			default:
				info = GetStageInfo(stage, stageInfo_Normal);
				break;
		}
		return info;
	}

	/// <summary>
	/// An out-of-range stage logs an error and returns null; an in-range null entry is returned as
	/// is, with no log.
	/// </summary>
	public virtual MobilitySpotStageInfo GetStageInfo(int stage, List<MobilitySpotStageInfo> list)
	{
		if (stage >= 0 && stage < list.Count)
		{
			return list[stage];
		}
		else
		{
			Debug.LogError("ERROR: A mobility spot has an invalid current stage, or does not have enough stages set up! (Stage: " + stage.ToString() + ")", this);
		}
		return null;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (debug)
		{
			Debug.Log("Character entered trigger \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject);
		}

		// Only Player-tagged colliders register the spot; with debug on, every collider is logged
		// first.
		if (other.gameObject.tag == "Player")
		{
			if (playerMovement == null)
			{
				playerMovement = other.GetComponent(typeof(PlayerMovement_Base)) as PlayerMovement_Base;
			}
			if (playerMovement != null)
			{
				playerMovement.AddMobilitySpot(this);
			}
		}
	}

	public virtual void OnTriggerExit(Collider other)
	{
		if (debug)
		{
			Debug.Log("Character exited trigger \"" + other.gameObject.name + "\" with layer \"" + other.gameObject.layer + "\"", other.gameObject);
		}

		if (other.gameObject.tag == "Player")
		{
			if (playerMovement == null)
			{
				playerMovement = other.GetComponent(typeof(PlayerMovement_Base)) as PlayerMovement_Base;
			}
			if (playerMovement != null)
			{
				playerMovement.RemoveMobilitySpot(this);
			}
		}
	}

	/// <summary>
	/// True when the spot is ready and any of the three lists has a non-null entry at currentStage,
	/// whatever the movement mode.
	/// </summary>
	public bool CanBeUsed()
	{
		if (!readyForUse)
		{
			return false;
		}
		else if ((stageInfo_Normal.Count > currentStage && stageInfo_Normal[currentStage] != null)
				  || (stageInfo_Sneaking.Count > currentStage && stageInfo_Sneaking[currentStage] != null)
				  || (stageInfo_Dashing.Count > currentStage && stageInfo_Dashing[currentStage] != null))
		{
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Mode-specific form of the check above, using the same list mapping as GetStageInfo.
	/// </summary>
	public bool CanBeUsed(PlayerMovement_Enum.MovementMode movementMode)
	{
		if (!readyForUse)
		{
			return false;
		}

		switch (movementMode)
		{
			case PlayerMovement_Enum.MovementMode.Sneaking:
				return (stageInfo_Sneaking.Count > currentStage && stageInfo_Sneaking[currentStage] != null);
			case PlayerMovement_Enum.MovementMode.Scurrying:
				return (stageInfo_Dashing.Count > currentStage && stageInfo_Dashing[currentStage] != null);
			default:
				return (stageInfo_Normal.Count > currentStage && stageInfo_Normal[currentStage] != null);
		}
	}

	public virtual bool ShowMobilityIcon()
	{
		bool playerIsClosest = true;
		if(friend != null)
		{
            // Whenever a friend is set, this reads the player manager's player, so that player
            // must exist.
            Vector3 playerPosition = Singleton<PlayerManager>.instance.player.transform.position;
			// The icon position is iconPositionTransform when set, otherwise the spot plus
			// iconPositionOffset; the friend's is found the same way.
			Vector3 myPosition = transform.position + iconPositionOffset;
			if(iconPositionTransform != null)
			{
				myPosition = iconPositionTransform.position;
			}
			Vector3 friendPosition = friend.transform.position + friend.iconPositionOffset;
			if(friend.iconPositionTransform != null)
			{
				friendPosition = friend.iconPositionTransform.position;
			}
			float myDistance = Vector3.Distance(playerPosition, myPosition);
			float friendDistance = Vector3.Distance(playerPosition, friendPosition);

			// The comparison is strict. For example, with the player 2 units from this icon and 3
			// from the friend's, this icon stays; the friend, seeing 3 > 2, hides.
			if(myDistance > friendDistance)
			{
				playerIsClosest = false;
			}
		}

		if (playerIsClosest)
		{
			// Walking falls to the default case, so together these ask whether the current stage
			// has an entry in any of the three lists.
			if (CanBeUsed(PlayerMovement_Enum.MovementMode.Walking) || CanBeUsed(PlayerMovement_Enum.MovementMode.Scurrying) || CanBeUsed(PlayerMovement_Enum.MovementMode.Sneaking))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		else
		{
			return false;
		}
	}
}
