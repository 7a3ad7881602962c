/*
 * Debug harness for rat AI behaviour: keypad keys set the flag on assigned noise makers, and
 * function keys respawn the rat, swap cameras, toggle an angry rat, start a stink area and arm or
 * disarm a trap. Start records both rats' spawn positions for the F1 and F3 actions. Every frame
 * two UI labels are rewritten with item names from the chest and the rat's loot bag. Each action
 * is skipped while any reference it uses is unassigned.
 */
using UnityEngine;

public class Rat_AIStimulusTestManager : MonoBehaviour
{
	public NoiseMaker refugeeNoise;
	public NoiseMaker chestNoise;
	public NoiseMaker scentNoise;
	public NoiseMaker stinkBombNoise;
	public NoiseMaker trapNoise;
	public Rat_AI rat;
	public PlayerCharacter player;
	public Camera followCamera;
	public Camera staticCamera;

	/// <summary>
	/// Captured in Start; F1 teleports the rat back here.
	/// </summary>
	Vector3 ratSpawn;

	public Rat_AI angryRat;

	Vector3 angryRatSpawn;

	public StinkArea myStinkArea;
	public RatTrap myTrap;

	public Container chest;
	public UnityEngine.UI.Text ratInventoryLabel;
	public UnityEngine.UI.Text chestInventoryLabel;

	// Start is called before the first frame update
	void Start()
    {
		// Spawns are read only at startup, so a rat assigned later would respawn at the zero
		// vector.
		if (angryRat != null)
		{
			angryRatSpawn = angryRat.transform.position;
		}

		if (rat != null)
		{
			ratSpawn = rat.transform.position;
		}
    }

    // Update is called once per frame
    void Update()
    {
		if (Input.GetKeyDown(KeyCode.Keypad1) && refugeeNoise != null)
		{
			refugeeNoise.makeNoise = true;
		}

		if (Input.GetKeyDown(KeyCode.Keypad2) && chestNoise != null)
		{
			chestNoise.makeNoise = true;
		}

		if (Input.GetKeyDown(KeyCode.Keypad3) && scentNoise != null)
		{
			scentNoise.makeNoise = true;
		}

		if (Input.GetKeyDown(KeyCode.Keypad4) && stinkBombNoise != null)
		{
			stinkBombNoise.makeNoise = true;
		}

		if (Input.GetKeyDown(KeyCode.Keypad5) && trapNoise != null)
		{
			trapNoise.makeNoise = true;
		}

		if (Input.GetKeyDown(KeyCode.F1) && rat != null)
		{
			rat.transform.position = ratSpawn;
			// Calls ResetAI by name through Unity's messaging, so renaming that method breaks this
			// without a compile error.
			rat.Invoke("ResetAI", 0);
		}

		if (Input.GetKeyDown(KeyCode.F2) && player != null && followCamera != null && staticCamera != null)
		{
			// The first two lines copy the static camera's state before the third flips it, so
			// player and follow camera always end opposite to the static camera.
			player.gameObject.SetActive(staticCamera.isActiveAndEnabled);
			followCamera.gameObject.SetActive(staticCamera.isActiveAndEnabled);
			staticCamera.gameObject.SetActive(!staticCamera.isActiveAndEnabled);
		}

		if (Input.GetKeyDown(KeyCode.F3) && angryRat != null)
		{
			// An active angry rat is hidden; an inactive one is respawned.
			if (angryRat.isActiveAndEnabled)
			{
				HideAngryRat();
			}
			else
			{
				ReleaseAngryRat();
			}
		}

		if (Input.GetKeyDown(KeyCode.F4) && myStinkArea != null)
		{
			myStinkArea.StartStinking();
		}

		if (Input.GetKeyDown(KeyCode.F5) && myTrap != null)
		{
			if (myTrap.IsTrapReadied())
			{
				myTrap.UnreadyTrap();
			}
			else
			{
				myTrap.ReadyTrap();
			}
		}

		// Rebuilds the label strings every frame, even when contents are unchanged.
		if (chest != null && chestInventoryLabel != null)
		{
			UpdateInventoryString(chestInventoryLabel, chest.contents);
		}

		if (rat != null && ratInventoryLabel != null)
		{
			UpdateInventoryString(ratInventoryLabel, rat.lootBag.contents);
		}
	}

	private void ReleaseAngryRat()
	{
		if (angryRat != null)
		{
			// Moved before reactivation so it reappears at its spawn, not where it was hidden.
			angryRat.transform.position = angryRatSpawn;
			angryRat.gameObject.SetActive(true);
		}
	}

	private void HideAngryRat()
	{
		if (angryRat != null)
		{
			angryRat.gameObject.SetActive(false);
		}
	}

	private void UpdateInventoryString(UnityEngine.UI.Text label, System.Collections.Generic.List<Item> inventory)
	{
		string invPart = "";
		// One name per line with a trailing newline; an empty list gives an empty label.
		foreach (Item i in inventory)
		{
			invPart += i.name + "\n";
		}
		label.text = invPart;
	}
}
