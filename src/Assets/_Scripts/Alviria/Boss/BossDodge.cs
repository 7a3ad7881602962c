/*
 * Runs the player's side of the boss dodge prompt. On prepareAttack it stores the incoming
 * direction and shows its image. In Update, while an attack is pending and no dodge has been
 * chosen, an arrow key sets the dodge and shows that image. On makeAttack it compares the dodge
 * with the attack, adds to or zeroes the streak, then Reset clears the state, hides every image
 * and writes the streak to the label.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossDodge : MonoBehaviour
{
    /// <summary>
    /// The order differs from Boss.AttackType, which matters for the numeric cast in
    /// Boss_makeAttack.
    /// </summary>
    public enum DodgeType { None, Low, High, Right, Left }
    private Boss.AttackType incomingAttack;
    private DodgeType dodgeType;
    public Image bossAttackHigh;
    public Image bossAttackLow;
    public Image bossAttackLeft;
    public Image bossAttackRight;
    public Image playerDodgeHigh;
    public Image playerDodgeLow;
    public Image playerDodgeLeft;
    public Image playerDodgeRight;
    public Text dodgeStreakLabel;
    private int dodgeStreak;

    void OnEnable()
    {
        // The Boss events are static, so these handlers are removed in OnDisable. Otherwise a
        // disabled or destroyed component would keep receiving attacks.
        Boss.prepareAttack += Boss_prepareAttack;
        Boss.makeAttack += Boss_makeAttack;
    }

    void OnDisable()
    {
        Boss.prepareAttack -= Boss_prepareAttack;
        Boss.makeAttack -= Boss_makeAttack;
    }

    void Boss_prepareAttack(Boss.AttackType type)
    {
        // A non-None value here is what opens the arrow-key input window in Update.
        incomingAttack = type;

        switch (type)
        {
            case Boss.AttackType.High:
                if (bossAttackHigh != null)
                    bossAttackHigh.enabled = true;
                break;
            case Boss.AttackType.Low:
                if (bossAttackLow != null)
                    bossAttackLow.enabled = true;
                break;
            case Boss.AttackType.Left:
                if (bossAttackLeft != null)
                    bossAttackLeft.enabled = true;
                break;
            case Boss.AttackType.Right:
                if (bossAttackRight != null)
                    bossAttackRight.enabled = true;
                break;
        }
    }

    void Boss_makeAttack(Boss.AttackType type)
    {
        // The comparison casts by underlying number. A High attack (1) is matched by a Low dodge
        // (1), Low by High, Left by Right and Right by Left. If no key was pressed the dodge is
        // None (0), which matches no attack, so the streak resets.
        if (dodgeType != (DodgeType)type)
        {
            dodgeStreak = 0;
        }
        else
        {
            dodgeStreak++;
        }
        // Clearing incomingAttack closes the input window until the next prepareAttack.
        Reset();
    }

    // Use this for initialization
    void Start()
    {
        dodgeStreak = 0;
        // Hides any images left enabled in the scene and shows a streak of 0.
        Reset();
    }

    // Update is called once per frame
    void Update()
    {
        if (incomingAttack != Boss.AttackType.None && dodgeType == DodgeType.None)
        {
            // These are separate ifs, not else-ifs. If several arrows go down on the same frame,
            // each of their images is shown, but the last one checked sets dodgeType (Right beats
            // Left, Low and High).
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                dodgeType = DodgeType.High;
                if (playerDodgeHigh != null)
                    playerDodgeHigh.enabled = true;
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                dodgeType = DodgeType.Low;
                if (playerDodgeLow != null)
                    playerDodgeLow.enabled = true;
            }
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                dodgeType = DodgeType.Left;
                if (playerDodgeLeft != null)
                    playerDodgeLeft.enabled = true;
            }
            if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                dodgeType = DodgeType.Right;
                if (playerDodgeRight != null)
                    playerDodgeRight.enabled = true;
            }
        }
    }

    void Reset()
    {
        incomingAttack = Boss.AttackType.None;
        dodgeType = DodgeType.None;
        if (bossAttackHigh != null)
            bossAttackHigh.enabled = false;
        if (bossAttackLow != null)
            bossAttackLow.enabled = false;
        if (bossAttackLeft != null)
            bossAttackLeft.enabled = false;
        if (bossAttackRight != null)
            bossAttackRight.enabled = false;
        if (playerDodgeHigh != null)
            playerDodgeHigh.enabled = false;
        if (playerDodgeLow != null)
            playerDodgeLow.enabled = false;
        if (playerDodgeLeft != null)
            playerDodgeLeft.enabled = false;
        if (playerDodgeRight != null)
            playerDodgeRight.enabled = false;

        if (dodgeStreakLabel != null)
        {
            // The label is refreshed here only, so it shows the new streak once each attack
            // resolves.
            dodgeStreakLabel.text = dodgeStreak.ToString();
        }
    }
}
