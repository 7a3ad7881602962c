/*
 * Spreads a favor score over three hearts worth two points each; favor 5 gives them 5, 3 and 1, so
 * two hearts are full and the third is half.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogGameHeartController : MonoBehaviour
{
    [SerializeField]
    DialogGameHeart heart1;

    [SerializeField]
    DialogGameHeart heart2;

    [SerializeField]
    DialogGameHeart heart3;

    public void UpdateDialogGameHearts(int favor)
    {
        heart1.SetHeart(favor);
        heart2.SetHeart(favor - 2);
        heart3.SetHeart(favor - 4);
    }
}
