/*
 * Refreshes a progress panel each time its Panel reports that it is shown. Six collectible
 * categories get per-level and whole-game "collected/total" text plus a done checkbox. Six
 * equipment lines get bronze, silver and gold icons tinted by the player's rank for that item.
 * Three act icons are tinted by persistent flags. Every UI reference is optional and a null one is
 * skipped. All values are read from the ProgressionManager, RankManager and LevelManager
 * singletons at refresh time, so nothing is cached between showings.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manages the notebook progress panel.
/// </summary>
public class NotebookProgressPanel: MonoBehaviour {
	/// <summary>
	/// Its showing-state event drives the refresh; if it is left null, the panel only updates
	/// through the Inspector context menu.
	/// </summary>
	[SerializeField] private Panel myPanel;

	/// <summary>
	/// Each category has three parts: a count text for the current level, a count text for the
	/// whole game, and a checkbox driven only by the whole-game count.
	/// </summary>
	[Header("Lore")]
	[SerializeField] private Text levelLoreText;
	[SerializeField] private Text gameLoreText;
	[SerializeField] private Toggle loreDoneCheckbox;

	[Header("Riddles")]
	[SerializeField] private Text levelRiddlesText;
	[SerializeField] private Text gameRiddlesText;
	[SerializeField] private Toggle riddlesDoneCheckbox;

	[Header("Memoirs")]
	[SerializeField] private Text levelMemoirsText;
	[SerializeField] private Text gameMemoirsText;
	[SerializeField] private Toggle memoirsDoneCheckbox;

	[Header("Jam")]
	[SerializeField] private Text levelJamText;
	[SerializeField] private Text gameJamText;
	[SerializeField] private Toggle jamDoneCheckbox;

	[Header("Scents")]
	[SerializeField] private Text levelScentsText;
	[SerializeField] private Text gameScentsText;
	[SerializeField] private Toggle scentsDoneCheckbox;

	[Header("Biographies")]
	[SerializeField] private Text levelBiographiesText;
	[SerializeField] private Text gameBiographiesText;
	[SerializeField] private Toggle biographiesDoneCheckbox;

	/// <summary>
	/// One locked/unlocked pair per tier, shared by all six upgrade lines, so every bronze icon
	/// uses the same two colors.
	/// </summary>
	[Header("Upgrade Icon Colors")]
	[SerializeField] private Color bronzeLockedColor;
	[SerializeField] private Color bronzeUnockedColor;
	[SerializeField] private Color silverLockedColor;
	[SerializeField] private Color silverUnockedColor;
	[SerializeField] private Color goldLockedColor;
	[SerializeField] private Color goldUnockedColor;
	/// <summary>
	/// Each upgrade line has one icon per tier, and an icon takes its unlocked color once that
	/// item's rank is at least the icon's tier.
	/// </summary>
	[Header("Wayglass Upgrades")]
	[SerializeField] private Image bronzeWayglassIcon;
	[SerializeField] private Image silverWayglassIcon;
	[SerializeField] private Image goldWayglassIcon;
	[Header("Jacket Upgrades")]
	[SerializeField] private Image bronzeJacketIcon;
	[SerializeField] private Image silverJacketIcon;
	[SerializeField] private Image goldJacketIcon;
	[Header("Satchel Upgrades")]
	[SerializeField] private Image bronzeSatchelIcon;
	[SerializeField] private Image silverSatchelIcon;
	[SerializeField] private Image goldSatchelIcon;
	[Header("Wayglass Reticule Upgrades")]
	[SerializeField] private Image bronzeWayglassReticuleIcon;
	[SerializeField] private Image silverWayglassReticuleIcon;
	[SerializeField] private Image goldWayglassReticuleIcon;
	[Header("Hat Upgrades")]
	[SerializeField] private Image bronzeHatIcon;
	[SerializeField] private Image silverHatIcon;
	[SerializeField] private Image goldHatIcon;
	[Header("Slingshot Upgrades")]
	[SerializeField] private Image bronzeSlingshotIcon;
	[SerializeField] private Image silverSlingshotIcon;
	[SerializeField] private Image goldSlingshotIcon;

	/// <summary>
	/// One locked/unlocked pair shared by all three act talisman icons.
	/// </summary>
	[Header("Talisman Unlock Colors")]
	[SerializeField] private Color talismanLockedColor;
	[SerializeField] private Color talismanUnockedColor;
	[Header("Talisman Unlocks")]
	[SerializeField] private Image act1TalismanIcon;
	[SerializeField] private Image act2TalismanIcon;
	[SerializeField] private Image act3TalismanIcon;

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the handler attached exactly once per
	/// enable, and keeps the panel from calling into this component while it is disabled.
	/// </summary>
	private void OnEnable () {
		if (myPanel != null) {
			myPanel.panelShowingStateChanged += MyPanel_panelShowingStateChanged;
		}
	}

	private void OnDisable () {
		if (myPanel != null) {
			myPanel.panelShowingStateChanged -= MyPanel_panelShowingStateChanged;
		}
	}

	/// <summary>
	/// Only the transition to shown triggers a refresh; hiding leaves the last written values on
	/// screen.
	/// </summary>
	private void MyPanel_panelShowingStateChanged (bool showing) {
		if (showing) {
			UpdateGUI();
		}
	}

	/// <summary>
	/// Also runnable from the component's Inspector context menu. It reads the manager singletons
	/// directly, so those instances must exist when it runs.
	/// </summary>
	[ContextMenu("Update GUI")]
	private void UpdateGUI () {
		Debug.Log("NotebookProgressPanel.UpdateGUI()", this);

		// Lore.
		if (levelLoreText != null) {
			// Written as collected/total; for example, 3 of 10 lore pieces found in this level
			// gives "3/10".
			levelLoreText.text = ProgressionManager.instance.numLoreCollectedInLevel + "/" + ProgressionManager.instance.numLoreInLevel;
		}
		if (gameLoreText != null) {
			gameLoreText.text = ProgressionManager.instance.numLoreCollectedInGame + "/" + ProgressionManager.instance.numLoreInGame;
		}
		if (loreDoneCheckbox != null) {
			// The >= test keeps the box ticked even if the collected count goes past the total,
			// and a total of 0 ticks it straight away because 0 >= 0.
			loreDoneCheckbox.isOn = ProgressionManager.instance.numLoreCollectedInGame >= ProgressionManager.instance.numLoreInGame;
		}

		// Riddles.
		if (levelRiddlesText != null) {
			levelRiddlesText.text = ProgressionManager.instance.numRiddlesCollectedInLevel + "/" + ProgressionManager.instance.numRiddlesInLevel;
		}
		if (gameRiddlesText != null) {
			gameRiddlesText.text = ProgressionManager.instance.numRiddlesCollectedInGame + "/" + ProgressionManager.instance.numRiddlesInGame;
		}
		if (riddlesDoneCheckbox != null) {
			// Same rule as lore: ticked once the whole-game count reaches the game total,
			// regardless of the level count.
			riddlesDoneCheckbox.isOn = ProgressionManager.instance.numRiddlesCollectedInGame >= ProgressionManager.instance.numRiddlesInGame;
		}

		// Memoirs.
		if (levelMemoirsText != null) {
			levelMemoirsText.text = ProgressionManager.instance.numMemoirsCollectedInLevel + "/" + ProgressionManager.instance.numMemoirsInLevel;
		}
		if (gameMemoirsText != null) {
			gameMemoirsText.text = ProgressionManager.instance.numMemoirsCollectedInGame + "/" + ProgressionManager.instance.numMemoirsInGame;
		}
		if (memoirsDoneCheckbox != null) {
			memoirsDoneCheckbox.isOn = ProgressionManager.instance.numMemoirsCollectedInGame >= ProgressionManager.instance.numMemoirsInGame;
		}

		// Jam.
		if (levelJamText != null) {
			levelJamText.text = ProgressionManager.instance.numJamCollectedInLevel + "/" + ProgressionManager.instance.numJamInLevel;
		}
		if (gameJamText != null) {
			gameJamText.text = ProgressionManager.instance.numJamCollectedInGame + "/" + ProgressionManager.instance.numJamInGame;
		}
		if (jamDoneCheckbox != null) {
			jamDoneCheckbox.isOn = ProgressionManager.instance.numJamCollectedInGame >= ProgressionManager.instance.numJamInGame;
		}

		// Scents.
		if (levelScentsText != null) {
			// Scents and biographies compare learned or unlocked items against learnable or
			// unlockable totals instead of collected items, but they follow the same text and
			// checkbox pattern as the other categories.
			levelScentsText.text = ProgressionManager.instance.numScentsLearnedInLevel + "/" + ProgressionManager.instance.numLearnableScentsInLevel;
		}
		if (gameScentsText != null) {
			gameScentsText.text = ProgressionManager.instance.numScentsLearnedInGame + "/" + ProgressionManager.instance.numLearnableScentsInGame;
		}
		if (scentsDoneCheckbox != null) {
			// As with the other categories, a learnable total of 0 ticks this box at once.
			scentsDoneCheckbox.isOn = ProgressionManager.instance.numScentsLearnedInGame >= ProgressionManager.instance.numLearnableScentsInGame;
		}

		// Biographies.
		if (levelBiographiesText != null) {
			levelBiographiesText.text = ProgressionManager.instance.numBiosUnlockedInLevel + "/" + ProgressionManager.instance.numUnlockableBiosInLevel;
		}
		if (gameBiographiesText != null) {
			gameBiographiesText.text = ProgressionManager.instance.numBiosUnlockedInGame + "/" + ProgressionManager.instance.numUnlockableBiosInGame;
		}
		if (biographiesDoneCheckbox != null) {
			biographiesDoneCheckbox.isOn = ProgressionManager.instance.numBiosUnlockedInGame >= ProgressionManager.instance.numUnlockableBiosInGame;
		}

		// Icons
		RankManager.PlayerRank playerRank = RankManager.instance.GetCurrentPlayerWayglassRingRank();
		if (bronzeWayglassIcon != null) {
			// Tiers are compared by their enum integer values, so the test only works while
			// Bronze, Silver and Gold have ascending values. With that order, a Silver rank passes
			// the Bronze and Silver tests and fails Gold, which lights two of the three icons.
			bronzeWayglassIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Bronze ? bronzeUnockedColor : bronzeLockedColor;
		}
		if (silverWayglassIcon != null) {
			silverWayglassIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Silver ? silverUnockedColor : silverLockedColor;
		}
		if (goldWayglassIcon != null) {
			goldWayglassIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Gold ? goldUnockedColor : goldLockedColor;
		}

		// The same local is reused for every item. Each block fetches its own rank first, then
		// runs the three tier tests against it.
		playerRank = RankManager.instance.GetCurrentPlayerJacketRank();
		if (bronzeJacketIcon != null) {
			bronzeJacketIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Bronze ? bronzeUnockedColor : bronzeLockedColor;
		}
		if (silverJacketIcon != null) {
			silverJacketIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Silver ? silverUnockedColor : silverLockedColor;
		}
		if (goldJacketIcon != null) {
			goldJacketIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Gold ? goldUnockedColor : goldLockedColor;
		}

		// A satchel rank below Bronze leaves all three satchel icons in their locked colors.
		playerRank = RankManager.instance.GetCurrentPlayerSatchelRank();
		if (bronzeSatchelIcon != null) {
			bronzeSatchelIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Bronze ? bronzeUnockedColor : bronzeLockedColor;
		}
		if (silverSatchelIcon != null) {
			silverSatchelIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Silver ? silverUnockedColor : silverLockedColor;
		}
		if (goldSatchelIcon != null) {
			goldSatchelIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Gold ? goldUnockedColor : goldLockedColor;
		}

		// The reticule icons take their rank from the wayglass lens getter, not from a getter of
		// their own.
		playerRank = RankManager.instance.GetCurrentPlayerWayglassLensRank();
		if (bronzeWayglassReticuleIcon != null) {
			bronzeWayglassReticuleIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Bronze ? bronzeUnockedColor : bronzeLockedColor;
		}
		if (silverWayglassReticuleIcon != null) {
			silverWayglassReticuleIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Silver ? silverUnockedColor : silverLockedColor;
		}
		if (goldWayglassReticuleIcon != null) {
			goldWayglassReticuleIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Gold ? goldUnockedColor : goldLockedColor;
		}

		// Hat and slingshot follow the same three-tier pattern, with the same shared colors.
		playerRank = RankManager.instance.GetCurrentPlayerHatRank();
		if (bronzeHatIcon != null) {
			bronzeHatIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Bronze ? bronzeUnockedColor : bronzeLockedColor;
		}
		if (silverHatIcon != null) {
			silverHatIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Silver ? silverUnockedColor : silverLockedColor;
		}
		if (goldHatIcon != null) {
			goldHatIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Gold ? goldUnockedColor : goldLockedColor;
		}

		playerRank = RankManager.instance.GetCurrentPlayerSlingshotRank();
		if (bronzeSlingshotIcon != null) {
			bronzeSlingshotIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Bronze ? bronzeUnockedColor : bronzeLockedColor;
		}
		if (silverSlingshotIcon != null) {
			silverSlingshotIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Silver ? silverUnockedColor : silverLockedColor;
		}
		if (goldSlingshotIcon != null) {
			goldSlingshotIcon.color = (int) playerRank >= (int) RankManager.PlayerRank.Gold ? goldUnockedColor : goldLockedColor;
		}

		// Act talisman unlocks.
		bool unlocked;
		if (act1TalismanIcon != null) {
			// Each act icon is tied to one named persistent flag read through LevelManager. A flag
			// is only queried when its icon is assigned, and the flags do not depend on each
			// other, so any combination can show as unlocked.
			unlocked = LevelManager.instance.GetPersistentFlagAsBool("Have_Wittigal_Amulet");
			act1TalismanIcon.color = unlocked ? talismanUnockedColor : talismanLockedColor;
		}
		if (act2TalismanIcon != null) {
			unlocked = LevelManager.instance.GetPersistentFlagAsBool("Have_Collectible_Highlight_Talisman");
			act2TalismanIcon.color = unlocked ? talismanUnockedColor : talismanLockedColor;
		}
		if (act3TalismanIcon != null) {
			unlocked = LevelManager.instance.GetPersistentFlagAsBool("Have_Act3_Talisman");
			act3TalismanIcon.color = unlocked ? talismanUnockedColor : talismanLockedColor;
		}
	}
}
