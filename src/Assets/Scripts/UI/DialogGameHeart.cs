/*
 * Shows one heart icon in one of three states: a value of 2 or more shows the full heart, exactly
 * 1 shows the half heart, and 0 or any negative value hides both.
 */
using UnityEngine;

public class DialogGameHeart : MonoBehaviour
{
    [SerializeField]
    GameObject halfHeart;
    [SerializeField]
    GameObject fullHeart;

    public void SetHeart(int value)
    {
        if (value >= 2)
        {
            fullHeart.SetActive(true);
            halfHeart.SetActive(false);
        }
        else if (value == 1)
        {
            fullHeart.SetActive(false);
            halfHeart.SetActive(true);
        }
        else
        {
            fullHeart.SetActive(false);
            halfHeart.SetActive(false);
        }
    }
}
