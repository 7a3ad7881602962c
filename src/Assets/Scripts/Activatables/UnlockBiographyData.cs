/*
 * When activated, unlocks chosen entries of one character's biography in the notebook, then asks
 * the notebook to check for achievements. At Start it also registers the character's biography
 * with the progression manager as unlockable, if this object unlocks the biography.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnlockBiographyData : Activatable
{
    public BiographyData.Character character;

    public bool unlockBiography;
    public bool unlockTemperament1;
    public bool unlockTemperament2;
    public bool unlockLoveLanguage;
    public bool unlockCoreValue1;
    public bool unlockCoreValue2;

    /// <summary>
    /// Matched to the character's likes by index; true at index i unlocks like i.
    /// </summary>
    public List<bool> unlockLikes;
    public List<bool> unlockDislikes;

    // Start is called before the first frame update
    void Start()
    {
        Register();
    }

    public void Register()
    {
        // Unspecified characters are never registered.
        if(unlockBiography && character != BiographyData.Character.Unspecified)
            Singleton<ProgressionManager>.instance.RegisterUnlockableBiography(character);
    }

    protected override void VirtualActivate()
    {
        if(character != BiographyData.Character.Unspecified)

        {
            BiographyData data = Singleton<NotebookManager>.instance.GetBiographyDataForCharacter(character);

            // If no data exists for the character, nothing is unlocked and no achievement check
            // runs.
            if(data != null)
            {
                // Flags are only ever set to true, so activating again never locks anything.
                if(unlockBiography)
                    data.unlockedBiography = true;
                if(unlockTemperament1)
                    data.unlockedTemperament1 = true;
                if(unlockTemperament2)
                    data.unlockedTemperament2 = true;
                if(unlockLoveLanguage)
                    data.unlockedLoveLanguage = true;
                if(unlockCoreValue1)
                    data.unlockedCoreValue1 = true;
                if(unlockCoreValue2)
                    data.unlockedCoreValue2 = true;

                for(int i = 0; i < unlockLikes.Count; i++)
                {
                    // Indices past the end of the character's likes or dislikes are skipped.
                    if(unlockLikes[i])
                        if(data.likes.Count > i)
                            data.likes[i].unlocked = true;
                }

                for(int i = 0; i < unlockDislikes.Count; i++)
                {
                    if(unlockDislikes[i])
                        if(data.dislikes.Count > i)
                            data.dislikes[i].unlocked = true;
                }

                Singleton<NotebookManager>.instance.CheckForBiographyAchievementUnlocks();
            }

        }
    }
}
