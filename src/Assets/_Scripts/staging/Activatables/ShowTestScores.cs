/*
 * Shows a score sheet for one of three tests when activated. It fills in the test name, the
 * proctor, the player character, a fixed required-task total, the number of bonus items found and
 * the rank set in the inspector. The bonus count is read from a story variable through the dialog
 * manager, and each test uses its own variable and bonus total.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowTestScores : Activatable
{
    public enum TestType
    {
        Stealth,
        Scent,
        Wayglass
    }

    public TestType testType;
    /// <summary>
    /// The rank shown is this inspector value; it is not read from the rank manager.
    /// </summary>
    public RankManager.PlayerRank rank;

    public Canvas scoreSheetCanvas;

    public Text testName;
    public Text proctorName;
    public Text testerName;
    public Text requiredText;
    public Text bonusText;
    public Text rankText;

    protected override void VirtualActivate()
    {
        scoreSheetCanvas.gameObject.SetActive(true);

        if (testType == TestType.Stealth)
        {
            int currentCachesFound;
            // Without a dialog manager instance the count falls back to 0, so the sheet shows "0/8
            // Bonus Caches".
            if (Singleton<DialogManager>.instance != null)
            {
                currentCachesFound = Singleton<DialogManager>.instance.GetStoryVariable("Maze_Cache");
            }
            else
                currentCachesFound = 0;

            testName.text = "Stealth Test";
            proctorName.text = "Proctor: Fraybie";
            testerName.text = "Tester: " + Singleton<PlayerManager>.instance.playerCharacter.ToString();
            requiredText.text = "3/3 Required Tasks";
            // With the story variable at 5 this reads "5/8 Bonus Caches".
            bonusText.text = currentCachesFound + "/8 Bonus Caches";
            rankText.text = "Rank Earned: " + rank.ToString();
        }
        else if (testType == TestType.Scent)
        {
            int currentCachesFound;
            if (Singleton<DialogManager>.instance != null)
            {
                currentCachesFound = Singleton<DialogManager>.instance.GetStoryVariable("Cave_Scent");
            }
            else
                currentCachesFound = 0;

            testName.text = "Scent Test";
            proctorName.text = "Proctor: Laban";
            testerName.text = "Tester: " + Singleton<PlayerManager>.instance.playerCharacter.ToString();
            requiredText.text = "5/5 Required Tasks";
            bonusText.text = currentCachesFound + "/8 Bonus Scents";
            rankText.text = "Rank Earned: " + rank.ToString();
        }
        else
        {
            // Handles the Wayglass test and any other value, out of 4 bonus caches rather than 8.
            int currentCachesFound;
            if (Singleton<DialogManager>.instance != null)
            {
                currentCachesFound = Singleton<DialogManager>.instance.GetStoryVariable("Bonus_Cache");
            }
            else
                currentCachesFound = 0;

            testName.text = "Wayfinding Test";
            proctorName.text = "Proctor: Tussa";
            testerName.text = "Tester: " + Singleton<PlayerManager>.instance.playerCharacter.ToString();
            requiredText.text = "4/4 Required Caches";
            bonusText.text = currentCachesFound + "/4 Bonus Caches";
            rankText.text = "Rank Earned: " + rank.ToString();
        }

    }
}
