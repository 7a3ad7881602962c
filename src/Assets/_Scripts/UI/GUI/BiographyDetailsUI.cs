/*
 * Fills a character biography panel from a BiographyData and manages its five trait cards.
 * DisplayBiography clears and rebuilds the likes and dislikes icon rows, sets the text and images,
 * keeps the data and selects the first card. SelectCard then uses that stored data to offset the
 * chosen card, dim locked cards and show the chosen card's sprite, or a locked sprite, in the
 * focused view.
 */
using UnityEngine;
using UnityEngine.UI;

public class BiographyDetailsUI : MonoBehaviour {

    public Text nameLabel;
    public Text biographyText;
    public Image characterPortrait;
    public Image characterIcon;

    public Selectable startSelectedCard;

    public Image temperament1Image;
    public Image temperament2Image;
    public Image loveLanguageImage;
    public Image coreValue1Image;
    public Image coreValue2Image;

    public Image focusedCardImage;
    public Text focusedCardDescription;

    public Image preferencePrefab;
    public HorizontalLayoutGroup likesLayoutGroup;
    public HorizontalLayoutGroup dislikesLayoutGroup;

    /// <summary>
    /// Set by DisplayBiography; SelectCard does nothing while it is null.
    /// </summary>
    private BiographyData currentBio;
    /// <summary>
    /// Baseline y of the trait cards, read from the first card adjusted and then reused for all
    /// five.
    /// </summary>
    private float? cardY = null;

    public void DisplayBiography(BiographyData bioData)
    {
        if (bioData != null)
        {

            if (likesLayoutGroup != null)
            {
                //First, clear any children that might be in the layout group
                for (int i = likesLayoutGroup.transform.childCount - 1; i >= 0; i--)
                {
                    // Children are destroyed from the last index down so the indices stay valid;
                    // Destroy itself takes effect at the end of the frame.
                    Destroy(likesLayoutGroup.transform.GetChild(i).gameObject);
                }
            }

            if (dislikesLayoutGroup != null)
            {
                for (int i = dislikesLayoutGroup.transform.childCount - 1; i >= 0; i--)
                {
                    Destroy(dislikesLayoutGroup.transform.GetChild(i).gameObject);
                }
            }

            currentBio = bioData;

            // Shows the enum name with underscores turned into spaces, so A_B is displayed as "A
            // B".
            nameLabel.text = bioData.character.ToString().Replace('_', ' ');
            biographyText.text = bioData.biographyText;
            // Returns the biography text to its origin so an offset left by an earlier biography
            // does not carry over.
            biographyText.rectTransform.anchoredPosition = Vector2.zero;
            characterPortrait.sprite = bioData.portrait;
            characterIcon.sprite = bioData.icon;

            //Let's take care of the preferences
            if (likesLayoutGroup != null)
            {
                foreach (BiographyData.UnlockableSprite like in bioData.likes)
                {
                    // Entries with no sprite are skipped entirely; locked entries still get an
                    // icon, showing NotebookManager's unknown preference sprite.
                    if (like.mySprite != null)
                    {
                        Image clone = Instantiate(preferencePrefab);
                        if (clone != null)
                        {
                            clone.sprite = like.unlocked ? like.mySprite : NotebookManager.instance.unknownPreference;
                            // Reparenting this way keeps the clone's world scale, so localScale is
                            // reset to 1 to match the layout group.
                            clone.transform.parent = likesLayoutGroup.transform;
                            clone.transform.localScale = Vector3.one;
                        }
                    }
                }
            }


            if (dislikesLayoutGroup != null)
            {
                foreach (BiographyData.UnlockableSprite dislike in bioData.dislikes)
                {
                    if (dislike.mySprite != null)
                    {
                        Image clone = Instantiate(preferencePrefab);
                        if (clone != null)
                        {
                            clone.sprite = dislike.unlocked ? dislike.mySprite : NotebookManager.instance.unknownPreference;
                            clone.transform.parent = dislikesLayoutGroup.transform;
                            clone.transform.localScale = Vector3.one;
                        }
                    }
                }
            }


            // Selecting the start card moves UI focus onto the card row each time a biography is
            // shown.
            startSelectedCard.Select();
        }
    }

    /// <summary>
    /// cardNumber 1 to 5 picks temperament 1, temperament 2, love language, core value 1 or core
    /// value 2; any other number offsets no card and leaves the focused image unchanged.
    /// </summary>
    public void SelectCard(int cardNumber)
    {
        if (currentBio != null)
        {
            AdjustCardImage(temperament1Image, cardNumber == 1, currentBio.unlockedTemperament1);
            AdjustCardImage(temperament2Image, cardNumber == 2, currentBio.unlockedTemperament2);
            AdjustCardImage(loveLanguageImage, cardNumber == 3, currentBio.unlockedLoveLanguage);
            AdjustCardImage(coreValue1Image, cardNumber == 4, currentBio.unlockedCoreValue1);
            AdjustCardImage(coreValue2Image, cardNumber == 5, currentBio.unlockedCoreValue2);
            
            UpdateFocusedCard(cardNumber);
        }

    }

    private void AdjustCardImage(Image card, bool select, bool unlocked)
    {
        Vector2 position = card.rectTransform.anchoredPosition;
        if (cardY == null) cardY = position.y;                                 
        // The selected card sits 20 units below the baseline and every other card sits on it: with
        // a baseline of 100, the chosen card goes to 80.
        position.y = (select ? cardY.Value - 20.0f : cardY.Value);
        card.rectTransform.anchoredPosition = position;
        // Only alpha changes: unlocked cards are opaque and locked ones are drawn at 25% opacity,
        // whether or not they are selected.
        card.color = (unlocked ? new Color(card.color.r, card.color.g, card.color.b, 1.0f) : new Color(card.color.r, card.color.g, card.color.b, 0.25f));
    }

    /// <summary>
    /// Unlocked cards show the sprite from the trait's GetSprite, and locked cards show
    /// NotebookManager's locked card sprite.
    /// </summary>
    private void UpdateFocusedCard(int cardNumber)
    {
        switch (cardNumber)
        {
            case 1:
                focusedCardImage.sprite = currentBio.unlockedTemperament1 ? currentBio.temperament1.GetSprite() : NotebookManager.instance.lockedCardSprite;                
                break;

            case 2:
                focusedCardImage.sprite = currentBio.unlockedTemperament2 ? currentBio.temperament2.GetSprite() : NotebookManager.instance.lockedCardSprite;
                break;

            case 3:
                focusedCardImage.sprite = currentBio.unlockedLoveLanguage ? currentBio.loveLanguage.GetSprite() : NotebookManager.instance.lockedCardSprite;
                break;

            case 4:
                focusedCardImage.sprite = currentBio.unlockedCoreValue1 ? currentBio.coreValue1.GetSprite() : NotebookManager.instance.lockedCardSprite;
                break;

            case 5:
                focusedCardImage.sprite = currentBio.unlockedCoreValue2 ? currentBio.coreValue2.GetSprite() : NotebookManager.instance.lockedCardSprite;
                break;


        }
    }
}
