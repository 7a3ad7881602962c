/*
 * Tracks a Bronze, Silver or Gold rank for each of six gear pieces for each of the two characters.
 * It raises those ranks when game progress crosses set thresholds and applies the result to the
 * player's visuals. Progress events (slingshot targets hit, wayglass points of interest observed,
 * jam collected) are checked against per-act thresholds and call UpgradeGear. UpgradeGear applies
 * one rank to both characters through SetValue, whose IsValidUpgrade check only ever lets a rank
 * rise. UpdateGear then reads the live player from PlayerManager and refreshes the wayglass
 * sprites, hat objects and coat and satchel materials; it runs after upgrades, on character or
 * scene change, and after loading. SaveMe and LoadMe store and restore the twelve ranks and the
 * two id lists as one flat JSON object.
 */
using System.Collections.Generic;
using System.Linq;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;

public class RankManager : Singleton<RankManager>
{
    /// <summary>
    /// When set, UpdateWayglassRing, UpdateWayglassLens and UpdateHat log each call to the console.
    /// </summary>
    public bool debug;
    /// <summary>
    /// The character that the material and sprite getters and the GetCurrentPlayer rank getters
    /// read from. Start and the playerCharacterSet handler keep it in step with PlayerManager.
    /// UpdateGear does not read this field; it asks PlayerManager directly.
    /// </summary>
    public PlayerManager.Character activeCharacter;
    public enum GearType
    {
        Coat,
        Satchel,
        WayglassRing,
        WayglassLens,
        Slingshot,
        Hat,
    }
    /// <summary>
    /// The declaration order Bronze &lt; Silver &lt; Gold matters. IsValidUpgrade compares ranks
    /// with "&gt;", and SaveMe and LoadMe store each rank as its int value: 0 Bronze, 1 Silver, 2
    /// Gold. Reordering or inserting members would change both upgrade rules and the meaning of
    /// existing save data.
    /// </summary>
    public enum PlayerRank
    {
        Bronze,
        Silver,
        Gold,
    }

    #region Gear References

    /// <summary>
    /// Current rank of each of Sophia's six gear pieces. SetValue changes these only upward, and
    /// ResetAllRanks returns them to Bronze.
    /// </summary>
    [Header("Sophia")]
    public PlayerRank sophiaCoatRank;
    public PlayerRank sophiaSatchelRank;
    public PlayerRank sophiaWayglassRingRank;
    public PlayerRank sophiaWayglassLensRank;
    public PlayerRank sophiaSlingshotRank;
    public PlayerRank sophiaHatRank;
    [Space(5)]
    public Material bronzeUniformSophia;
    public Material silverUniformSophia;
    public Material goldUniformSophia;

    [Header("Liam")]
    public PlayerRank liamCoatRank;
    public PlayerRank liamSatchelRank;
    public PlayerRank liamWayglassRingRank;
    public PlayerRank liamWayglassLensRank;
    public PlayerRank liamSlingshotRank;
    public PlayerRank liamHatRank;
    [Space(5)]
    public Material bronzeUniformLiam;
    public Material silverUniformLiam;
    public Material goldUniformLiam;

    /// <summary>
    /// Both characters share these sprites; only the rank that selects among them differs.
    /// FormerlySerializedAs lets Unity keep values saved under the older field names.
    /// </summary>
    [Header("Spyglass Ring")]    
    [FormerlySerializedAs("bronzeSpyglassRingSprite")]
    public Sprite bronzeWayglassRingSprite;
    [FormerlySerializedAs("silverSpyglassRingSprite")]
    public Sprite silverWayglassRingSprite;
    [FormerlySerializedAs("goldSpyglassRingSprite")]
    public Sprite goldWayglassRingSprite;
    
    [Header("Spyglass Lens")]
    [FormerlySerializedAs("bronzeSpyglassLensSprite")]
    public Sprite bronzeWayglassLensSprite;
    [FormerlySerializedAs("silverSpyglassLensSprite")]
    public Sprite silverWayglassLensSprite;
    [FormerlySerializedAs("goldSpyglassLensSprite")]
    public Sprite goldWayglassLensSprite;

    /// <summary>
    /// Number of distinct slingshot targets needed for each rank. The list holds the ids already
    /// hit; SlingshotRankUnlockTargetHit adds each id at most once, so the count below is a count
    /// of distinct targets.
    /// </summary>
    [SerializeField] protected int slingshotRankUnlockTargetsHitForSilverUnlock;
    [SerializeField] protected int slingshotRankUnlockTargetsHitForGoldUnlock;
    [SerializeField] protected List<int> slingshotRankUnlockTargetsHit;
    /// <summary>
    /// Reads Count directly, so the list must not be null when this is used.
    /// </summary>
    public int numSlingshotRankUnlockTargetsHitInGame { get { return slingshotRankUnlockTargetsHit.Count; } }

    /// <summary>
    /// Threshold for the number of distinct points of interest observed, counted per act, not
    /// across the whole game. The list holds every observed id from all acts, and
    /// WayglassPOIObserved filters it by act.
    /// </summary>
    [SerializeField] protected int wayglassPOIsObservedForSilverUnlock;
    [SerializeField] protected int wayglassPOIsObservedForGoldUnlock;
    [SerializeField] protected List<int> wayglassPOIsObserved;
    public int numWayglassPOIsObservedInGame { get { return wayglassPOIsObserved.Count; } }

    /// <summary>
    /// Per-act jam thresholds. These are compared against ProgressionManager's per-act jam counts
    /// in JamCollected; this class keeps no jam count of its own.
    /// </summary>
    [SerializeField] protected int jamCollectedForSilverUnlockAct1;
    [SerializeField] protected int jamCollectedForGoldUnlockAct1;
    [SerializeField] protected int jamCollectedForSilverUnlockAct2;
    [SerializeField] protected int jamCollectedForGoldUnlockAct2;
    [SerializeField] protected int jamCollectedForSilverUnlockAct3;
    [SerializeField] protected int jamCollectedForGoldUnlockAct3;
    /// <summary>
    /// Sum of the three gold thresholds, i.e. the jam needed to reach gold in every act. For
    /// example, gold thresholds of 10, 12 and 15 give 37.
    /// </summary>
    public int jamGrandTotal
    {
        get
        {
            return jamCollectedForGoldUnlockAct1 + jamCollectedForGoldUnlockAct2 + jamCollectedForGoldUnlockAct3;
        }
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Id ranges that assign an id to an act: act 1 is 100 to 599, act 2 is 600 to 1199, act 3 is
    /// 1200 and up. WayglassPOIObserved passes these as Where filters.
    /// </summary>
    private bool act1ID(int id) {return id >= 100 && id < 600;}
    private bool act2ID(int id) {return id >= 600 && id < 1200;}
    private bool act3ID(int id) {return id >= 1200;}

    /// <summary>
    /// Returns 1, 2 or 3 and nothing else. Anything outside act 1's range but below 1200 returns 2.
    /// For example, 450 gives 1, 800 gives 2, 50 gives 2 and 1500 gives 3.
    /// </summary>
    private int GetActForId(int id)
    {
        if(act1ID(id))
            return 1;
        if (id < 1200)
            return 2;
        return 3;
    }

    /// <summary>
    /// Picks the coat material for activeCharacter's coat rank. Any character other than Liam takes
    /// the Sophia branch. The default case covers Bronze, so the initial value is always
    /// overwritten.
    /// </summary>
    public Material GetCoatMaterial()
    {
        Material coatMaterial = bronzeUniformSophia;
        if (activeCharacter == PlayerManager.Character.Liam)
        {
            switch (liamCoatRank)
            {
                case PlayerRank.Silver: coatMaterial = silverUniformLiam; break;
                case PlayerRank.Gold: coatMaterial = goldUniformLiam; break;
                default: coatMaterial = bronzeUniformLiam; break;
            }
        }
        else
        {
            switch (sophiaCoatRank)
            {
                case PlayerRank.Silver: coatMaterial = silverUniformSophia; break;
                case PlayerRank.Gold: coatMaterial = goldUniformSophia; break;
                default: coatMaterial = bronzeUniformSophia; break;
            }

        }
        return coatMaterial;
    }

    /// <summary>
    /// Same rank-to-material lookup as GetCoatMaterial, but keyed on the satchel rank.
    /// </summary>
    public Material GetSatchelMaterial()
    {
        Material satchelMaterial = bronzeUniformSophia;
        if (activeCharacter == PlayerManager.Character.Liam)
        {
            switch (liamSatchelRank)
            {
                case PlayerRank.Silver: satchelMaterial = silverUniformLiam; break;
                case PlayerRank.Gold: satchelMaterial = goldUniformLiam; break;
                default: satchelMaterial = bronzeUniformLiam; break;
            }
        }
        else
        {
            switch (sophiaSatchelRank)
            {
                case PlayerRank.Silver: satchelMaterial = silverUniformSophia; break;
                case PlayerRank.Gold: satchelMaterial = goldUniformSophia; break;
                default: satchelMaterial = bronzeUniformSophia; break;
            }

        }
        return satchelMaterial;
    }

    /// <summary>
    /// Returns the ring sprite for activeCharacter's ring rank. The sprites are shared, so only the
    /// rank field read differs between the two branches.
    /// </summary>
    public Sprite GetSpyglassRingSprite()
    {
        Sprite wayglassringSprite = bronzeWayglassRingSprite;
        if (activeCharacter == PlayerManager.Character.Liam)
        {
            switch (liamWayglassRingRank)
            {
                case PlayerRank.Silver: wayglassringSprite = silverWayglassRingSprite; break;
                case PlayerRank.Gold: wayglassringSprite = goldWayglassRingSprite; break;
                default: wayglassringSprite = bronzeWayglassRingSprite; break;
            }
        }
        else
        {
            switch (sophiaWayglassRingRank)
            {
                case PlayerRank.Silver: wayglassringSprite = silverWayglassRingSprite; break;
                case PlayerRank.Gold: wayglassringSprite = goldWayglassRingSprite; break;
                default: wayglassringSprite = bronzeWayglassRingSprite; break;
            }

        }
        return wayglassringSprite;
    }

    /// <summary>
    /// Lens counterpart of GetSpyglassRingSprite, reading the lens rank fields.
    /// </summary>
    public Sprite GetSpyglassLensSprite()
    {
        Sprite wayglassLensSprite = bronzeWayglassLensSprite;
        if (activeCharacter == PlayerManager.Character.Liam)
        {
            switch (liamWayglassLensRank)
            {
                case PlayerRank.Silver: wayglassLensSprite = silverWayglassLensSprite; break;
                case PlayerRank.Gold: wayglassLensSprite = goldWayglassLensSprite; break;
                default: wayglassLensSprite = bronzeWayglassLensSprite; break;
            }
        }
        else
        {
            switch (sophiaWayglassLensRank)
            {
                case PlayerRank.Silver: wayglassLensSprite = silverWayglassLensSprite; break;
                case PlayerRank.Gold: wayglassLensSprite = goldWayglassLensSprite; break;
                default: wayglassLensSprite = bronzeWayglassLensSprite; break;
            }

        }
        return wayglassLensSprite;
    }
    #endregion

    #region MonoBehaviour Messages
    /// <summary>
    /// Takes the current character only if PlayerManager is already initialised; otherwise
    /// activeCharacter keeps its serialized value until playerCharacterSet fires.
    /// </summary>
    public void Start()
    {
        if(PlayerManager.instance_Initialised)
            activeCharacter = PlayerManager.instance.playerCharacter;
    }

    /// <summary>
    /// Each subscription is paired with a removal in OnDisable, so every enable adds exactly one
    /// handler. A disabled manager receives neither event.
    /// </summary>
    public void OnEnable()
    {
        PlayerManager.playerCharacterSet += PlayerManager_playerCharacterSet;
        SceneManager.activeSceneChanged += SceneManager_activeSceneChanged;
    }

    public void OnDisable()
    {
        PlayerManager.playerCharacterSet -= PlayerManager_playerCharacterSet;
        SceneManager.activeSceneChanged -= SceneManager_activeSceneChanged;
    }
    #endregion

    #region Events
    /// <summary>
    /// Stores the new character, then reapplies all gear so the new character's visuals reflect its
    /// own ranks.
    /// </summary>
    private void PlayerManager_playerCharacterSet(PlayerManager.Character character, PlayerMovement_Base playerMovement)
    {
        activeCharacter = character;
        UpdateGear();
    }

    /// <summary>
    /// A scene change may bring new player and spyglass objects, so the gear is reapplied to
    /// whatever objects PlayerManager now references.
    /// </summary>
    private void SceneManager_activeSceneChanged(Scene arg0, Scene arg1)
    {
        UpdateGear();
    }
    #endregion

    /// <summary>
    /// Writes the requested rank into the matching field of the named character, but only when it
    /// is higher than the current one. A request for any other character is ignored. For example,
    /// with a current Silver, a Bronze or Silver request changes nothing, while a Gold request
    /// applies. No visuals are updated here.
    /// </summary>
    public void SetValue(RankChange rankChange)
    {
        if (rankChange.player == PlayerManager.Character.Liam)
        {
            switch (rankChange.gear)
            {
                case RankChange.Gear.Coat: if (IsValidUpgrade(rankChange)) liamCoatRank = rankChange.rank; break;
                case RankChange.Gear.Satchel: if (IsValidUpgrade(rankChange)) liamSatchelRank = rankChange.rank; break;
                case RankChange.Gear.WayglassRing: if (IsValidUpgrade(rankChange)) liamWayglassRingRank = rankChange.rank; break;
                case RankChange.Gear.WayglassLens: if (IsValidUpgrade(rankChange)) liamWayglassLensRank = rankChange.rank; break;
                case RankChange.Gear.Slingshot: if (IsValidUpgrade(rankChange)) liamSlingshotRank = rankChange.rank; break;
                case RankChange.Gear.Hat: if (IsValidUpgrade(rankChange)) liamHatRank = rankChange.rank; break;
            }
        }
        else if (rankChange.player == PlayerManager.Character.Sophia)
        {
            switch (rankChange.gear)
            {
                case RankChange.Gear.Coat: if (IsValidUpgrade(rankChange)) sophiaCoatRank = rankChange.rank; break;
                case RankChange.Gear.Satchel: if (IsValidUpgrade(rankChange)) sophiaSatchelRank = rankChange.rank; break;
                case RankChange.Gear.WayglassRing: if (IsValidUpgrade(rankChange)) sophiaWayglassRingRank = rankChange.rank; break;
                case RankChange.Gear.WayglassLens: if (IsValidUpgrade(rankChange)) sophiaWayglassLensRank = rankChange.rank; break;
                case RankChange.Gear.Slingshot: if (IsValidUpgrade(rankChange)) sophiaSlingshotRank = rankChange.rank; break;
                case RankChange.Gear.Hat: if (IsValidUpgrade(rankChange)) sophiaHatRank = rankChange.rank; break;
            }
        }
    }

    /// <summary>
    /// True only when the requested rank is strictly above the stored rank for that character and
    /// gear. It is false for equal or lower ranks, and for any character other than Liam or Sophia.
    /// </summary>
    public bool IsValidUpgrade(RankChange rankChange)
    {
        bool valid = false;
        if (rankChange.player == PlayerManager.Character.Liam)
        {
            switch (rankChange.gear)
            {
                case RankChange.Gear.Coat: if (rankChange.rank > liamCoatRank) valid = true; break;
                case RankChange.Gear.Satchel: if (rankChange.rank > liamSatchelRank) valid = true; break;
                case RankChange.Gear.WayglassRing: if (rankChange.rank > liamWayglassRingRank) valid = true; break;
                case RankChange.Gear.WayglassLens: if (rankChange.rank > liamWayglassLensRank) valid = true; break;
                case RankChange.Gear.Slingshot: if (rankChange.rank > liamSlingshotRank) valid = true; break;
                case RankChange.Gear.Hat: if (rankChange.rank > liamHatRank) valid = true; break;
            }
        }
        else if (rankChange.player == PlayerManager.Character.Sophia)
        {
            switch (rankChange.gear)
            {
                case RankChange.Gear.Coat: if (rankChange.rank > sophiaCoatRank) valid = true; break;
                case RankChange.Gear.Satchel: if (rankChange.rank > sophiaSatchelRank) valid = true; break;
                case RankChange.Gear.WayglassRing: if (rankChange.rank > sophiaWayglassRingRank) valid = true; break;
                case RankChange.Gear.WayglassLens: if (rankChange.rank > sophiaWayglassLensRank) valid = true; break;
                case RankChange.Gear.Slingshot: if (rankChange.rank > sophiaSlingshotRank) valid = true; break;
                case RankChange.Gear.Hat: if (rankChange.rank > sophiaHatRank) valid = true; break;
            }
        }
        return valid;
    }

    /// <summary>
    /// Available from the Inspector context menu as well as from code. Does nothing unless
    /// PlayerManager is initialised and its character is Liam or Sophia. Sprites and hat are always
    /// refreshed. Renderers are refreshed only when a player movement object is present; otherwise
    /// a warning is logged.
    /// </summary>
    [ContextMenu("Update Gear")]
    public void UpdateGear()
    {
        if (PlayerManager.instance_Initialised &&  PlayerManager.instance.playerCharacter == PlayerManager.Character.Liam)
        {
            UpdateWayglassRing(PlayerManager.Character.Liam);
            UpdateWayglassLens(PlayerManager.Character.Liam);
            UpdateHat();
            if (PlayerManager.instance.playerMovement != null)
            {
                // The scent visualizer is asked to update its materials list after the coat and
                // satchel materials have been replaced, so it works from the new arrays. Liam has
                // separate coat and satchel renderers.
                ScentEffectVisualizer scentEffectVisualizer = PlayerManager.instance.playerMovement.GetComponent<ScentEffectVisualizer>();
                UpdateLiamGear(PlayerManager.instance.playerMovement.myCoatObject, PlayerManager.instance.playerMovement.mySatchelObject);
                if (scentEffectVisualizer != null)
                    scentEffectVisualizer.UpdateMaterialsList();
            }
            else
            {
                Debug.LogWarning("PlayerManager missing a reference to PlayerMovement. Not updating gear.");
            }
        }
        else if (PlayerManager.instance_Initialised && PlayerManager.instance.playerCharacter == PlayerManager.Character.Sophia)
        {
            UpdateWayglassRing(PlayerManager.Character.Sophia);
            UpdateWayglassLens(PlayerManager.Character.Sophia);
            UpdateHat();
            if (PlayerManager.instance.playerMovement != null)
            {
                // Sophia's coat renderer carries both the satchel and the coat materials, so only
                // one renderer is passed.
                ScentEffectVisualizer scentEffectVisualizer = PlayerManager.instance.playerMovement.GetComponent<ScentEffectVisualizer>();
                UpdateSophiaGear(PlayerManager.instance.playerMovement.myCoatObject);
                if (scentEffectVisualizer != null)
                    scentEffectVisualizer.UpdateMaterialsList();
            }
            else
            {
                Debug.LogWarning("PlayerManager missing a reference to PlayerMovement. Not updating gear.");
            }
        }
    }

    /// <summary>
    /// Sends the sprite for the given character's ring rank to SpyglassManager. It is skipped
    /// silently when there is no SpyglassManager instance.
    /// </summary>
    public void UpdateWayglassRing(PlayerManager.Character character)
    {
        if (debug)
            Debug.Log("Setting Wayglass Ring for "+ character);
        if (SpyglassManager.instance != null)
        {
            PlayerRank rank = character == PlayerManager.Character.Liam ? liamWayglassRingRank : sophiaWayglassRingRank;
            switch (rank)
            {
                case PlayerRank.Bronze: SpyglassManager.instance.UpdateWayglassRingGraphic(bronzeWayglassRingSprite); break;
                case PlayerRank.Silver: SpyglassManager.instance.UpdateWayglassRingGraphic(silverWayglassRingSprite); break;
                case PlayerRank.Gold: SpyglassManager.instance.UpdateWayglassRingGraphic(goldWayglassRingSprite); break;
            }
        }
    }
    /// <summary>
    /// Lens counterpart of UpdateWayglassRing.
    /// </summary>
    public void UpdateWayglassLens(PlayerManager.Character character)
    {
        if (debug)
            Debug.Log("Setting Wayglass Lens for " + character);
        if (SpyglassManager.instance != null)
        {
            PlayerRank rank = character == PlayerManager.Character.Liam ? liamWayglassLensRank : sophiaWayglassLensRank;
            switch (rank)
            {
                case PlayerRank.Bronze: SpyglassManager.instance.UpdateWayglassLensGraphic(bronzeWayglassLensSprite); break;
                case PlayerRank.Silver: SpyglassManager.instance.UpdateWayglassLensGraphic(silverWayglassLensSprite); break;
                case PlayerRank.Gold: SpyglassManager.instance.UpdateWayglassLensGraphic(goldWayglassLensSprite); break;
            }
        }
    }

    /// <summary>
    /// Bronze shows neither hat object, Silver shows only the silver one and Gold only the gold
    /// one. Reads PlayerManager.instance without checking it; UpdateGear calls this only after
    /// confirming PlayerManager is initialised.
    /// </summary>
    public void UpdateHat()
    {
        if(debug)
        Debug.Log("Setting Hat");

        PlayerRank hatRank = GetCurrentPlayerHatRank();
        PlayerMovement_Base movement = PlayerManager.instance.playerMovement;
        if (movement != null)
        {
            movement.mySilverHat.SetActive(hatRank == PlayerRank.Silver);
            movement.myGoldHat.SetActive(hatRank == PlayerRank.Gold);
        }
    }

    #region Uniform
    /// <summary>
    /// Builds a fresh two-slot array and assigns it as a whole. Slot 0 takes the satchel rank's
    /// material and slot 1 the coat rank's. For example, a Gold coat and a Bronze satchel give
    /// {bronzeUniformSophia, goldUniformSophia}.
    /// </summary>
    public void UpdateSophiaGear(Renderer coatRenderer)
    {
        Material[] materials = new Material[2];

        switch (sophiaCoatRank)
        {
            case PlayerRank.Silver: materials[1] = silverUniformSophia; break;
            case PlayerRank.Gold: materials[1] = goldUniformSophia; break;
            default: materials[1] = bronzeUniformSophia; break;
        }
        switch (sophiaSatchelRank)
        {
            case PlayerRank.Silver: materials[0] = silverUniformSophia; break;
            case PlayerRank.Gold: materials[0] = goldUniformSophia; break;
            default: materials[0] = bronzeUniformSophia; break;
        }

        coatRenderer.materials = materials;
    }

    /// <summary>
    /// Each renderer is updated only when present. The coat keeps its existing first material and
    /// replaces the second by coat rank. The satchel gets a one-slot array chosen by satchel rank.
    /// </summary>
    public void UpdateLiamGear(Renderer coatRenderer, Renderer satchelRenderer)
    {
        if (coatRenderer != null)
        {
            Material[] materials = new Material[2];
            materials[0] = coatRenderer.materials[0]; //leave shoelaces as is

            switch (liamCoatRank)
            {
                case PlayerRank.Silver: materials[1] = silverUniformLiam; break;
                case PlayerRank.Gold: materials[1] = goldUniformLiam; break;
                default: materials[1] = bronzeUniformLiam; break;
            }
            coatRenderer.materials = materials;
        }
        if (satchelRenderer != null)
        {
            Material[] materials = new Material[1];
            switch (liamSatchelRank)
            {
                case PlayerRank.Silver: materials[0] = silverUniformLiam; break;
                case PlayerRank.Gold: materials[0] = goldUniformLiam; break;
                default: materials[0] = bronzeUniformLiam; break;
            }
            satchelRenderer.materials = materials;
        }
    }
    #endregion

    #region Getters
    /// <summary>
    /// Each getter returns activeCharacter's rank for one gear piece, and Bronze when
    /// activeCharacter is neither Sophia nor Liam.
    /// </summary>
    public PlayerRank GetCurrentPlayerJacketRank()
    {
        if (activeCharacter == PlayerManager.Character.Sophia)
        {
            return sophiaCoatRank;
        }
        else if (activeCharacter == PlayerManager.Character.Liam)
        {
            return liamCoatRank;
        }
        return PlayerRank.Bronze;
    }

    public PlayerRank GetCurrentPlayerSatchelRank()
    {
        if (activeCharacter == PlayerManager.Character.Sophia)
        {
            return sophiaSatchelRank;
        }
        else if (activeCharacter == PlayerManager.Character.Liam)
        {
            return liamSatchelRank;
        }
        return PlayerRank.Bronze;
    }

    public PlayerRank GetCurrentPlayerWayglassRingRank()
    {
        if (activeCharacter == PlayerManager.Character.Sophia)
        {
            return sophiaWayglassRingRank;
        }
        else if (activeCharacter == PlayerManager.Character.Liam)
        {
            return liamWayglassRingRank;
        }
        return PlayerRank.Bronze;
    }

    public PlayerRank GetCurrentPlayerWayglassLensRank()
    {
        if (activeCharacter == PlayerManager.Character.Sophia)
        {
            return sophiaWayglassLensRank;
        }
        else if (activeCharacter == PlayerManager.Character.Liam)
        {
            return liamWayglassLensRank;
        }
        return PlayerRank.Bronze;
    }

    public PlayerRank GetCurrentPlayerSlingshotRank()
    {
        if (activeCharacter == PlayerManager.Character.Sophia)
        {
            return sophiaSlingshotRank;
        }
        else if (activeCharacter == PlayerManager.Character.Liam)
        {
            return liamSlingshotRank;
        }
        return PlayerRank.Bronze;
    }

    /// <summary>
    /// Read by UpdateHat to decide which hat object to show.
    /// </summary>
    public PlayerRank GetCurrentPlayerHatRank()
    {
        if (activeCharacter == PlayerManager.Character.Sophia)
        {
            return sophiaHatRank;
        }
        else if (activeCharacter == PlayerManager.Character.Liam)
        {
            return liamHatRank;
        }
        return PlayerRank.Bronze;
    }
    #endregion

    /// <summary>
    /// Returns every rank to Bronze and empties both id lists, so every threshold count starts
    /// again from zero. Visuals are not refreshed here; LoadMe's finally block calls UpdateGear
    /// after using this.
    /// </summary>
    public void ResetAllRanks()
    {
        sophiaCoatRank = PlayerRank.Bronze;
        sophiaSatchelRank = PlayerRank.Bronze;
        sophiaWayglassRingRank = PlayerRank.Bronze;
        sophiaWayglassLensRank = PlayerRank.Bronze;
        sophiaSlingshotRank = PlayerRank.Bronze;
        sophiaHatRank = PlayerRank.Bronze;

        liamCoatRank = PlayerRank.Bronze;
        liamSatchelRank = PlayerRank.Bronze;
        liamWayglassRingRank = PlayerRank.Bronze;
        liamWayglassLensRank = PlayerRank.Bronze;
        liamSlingshotRank = PlayerRank.Bronze;
        liamHatRank = PlayerRank.Bronze;
        slingshotRankUnlockTargetsHit.Clear();
        wayglassPOIsObserved.Clear();
    }

    /// <summary>
    /// Records a distinct target id, then checks the gold threshold before silver, so the highest
    /// rank reached wins. Liam's rank is the gate, and both characters are raised together. For
    /// example, with thresholds 3 and 6, the third distinct hit gives Silver plus the
    /// SlingshotSilver story. The sixth gives Gold, the SlingshotGold story and the achievement.
    /// Repeated ids add nothing. UpdateGear is not called, since the slingshot rank has no visual
    /// in this class.
    /// </summary>
    public void SlingshotRankUnlockTargetHit(int id)
    {
        if(slingshotRankUnlockTargetsHit != null && !slingshotRankUnlockTargetsHit.Contains(id))
            slingshotRankUnlockTargetsHit.Add(id);
        if (numSlingshotRankUnlockTargetsHitInGame >= slingshotRankUnlockTargetsHitForGoldUnlock)
        {
            if (liamSlingshotRank != PlayerRank.Gold)
            {
                RankChange rankChange =new RankChange(PlayerManager.Character.Sophia, RankChange.Gear.Slingshot, PlayerRank.Gold);
                SetValue(rankChange);
                rankChange.player = PlayerManager.Character.Liam;
                SetValue(rankChange);
                // A failure to start the story is caught and logged, so the achievement below is
                // still set.
                try { Singleton<DialogManager>.instance.StartStory("SlingshotGold"); } catch { Debug.LogError("Couldn't find ink story: " + "SlingshotGold"); }
                Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Dapper_Destruction, true);
            }
        }
        else if (numSlingshotRankUnlockTargetsHitInGame >= slingshotRankUnlockTargetsHitForSilverUnlock)
        {
            if (liamSlingshotRank == PlayerRank.Bronze)
            {
                RankChange rankChange = new RankChange(PlayerManager.Character.Sophia, RankChange.Gear.Slingshot, PlayerRank.Silver);
                SetValue(rankChange);
                rankChange.player = PlayerManager.Character.Liam;
                SetValue(rankChange);
                try { Singleton<DialogManager>.instance.StartStory("SlingshotSilver"); } catch { Debug.LogError("Couldn't find ink story: " + "SlingshotSilver"); }
            }
        }
    }

    /// <summary>
    /// Counts only the observed ids in the same act as the new id, and reports that count as the
    /// tracked stat. Act 1 counts drive the ring, act 2 counts drive the lens, and act 3 counts
    /// change no rank. For example, with thresholds 4 and 8, the fourth distinct act 1 id raises
    /// both rings to Silver, and the eighth raises them to Gold and sets ISpy. Does nothing when
    /// the list is null.
    /// </summary>
    public void WayglassPOIObserved(int id)
    {
        if(wayglassPOIsObserved != null)
        {
            if (!wayglassPOIsObserved.Contains(id))
                wayglassPOIsObserved.Add(id);
            int[] observedIDs;
            int observedAct = GetActForId(id);
            switch (observedAct)
            {
                case 1: observedIDs = wayglassPOIsObserved.Where(act1ID).ToArray(); break;
                case 2: observedIDs = wayglassPOIsObserved.Where(act2ID).ToArray(); break;
                case 3: observedIDs = wayglassPOIsObserved.Where(act3ID).ToArray(); break;
                default: observedIDs = wayglassPOIsObserved.ToArray(); break;
            }

            // The stat is set to the current act's count, not the total across acts. It is sent on
            // every call, including repeats of an id already seen.
            Singleton<AchievementManager>.instance.SetStatValue(TrackedStat.Stat.wayglass_pois_seen, observedIDs.Length);

            if (observedIDs.Length >= wayglassPOIsObservedForGoldUnlock) //up to gold ranks
            { 
                if (observedAct == 1) //ring
                {
                    if (liamWayglassRingRank != PlayerRank.Gold)
                    {
                        UpgradeGear(RankChange.Gear.WayglassRing, PlayerRank.Gold, "WayglassGold");
                    }
                    // Set on every act 1 call at or past the gold threshold, even when the ring is
                    // already Gold.
                    Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.ISpy, true);
                }
                else if(observedAct == 2) //lens
                {
                    if (liamWayglassLensRank != PlayerRank.Gold)
                    {
                        UpgradeGear(RankChange.Gear.WayglassLens, PlayerRank.Gold, "WayglassGold");
                    }
                    Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Glass_Master, true);
                }
                //act 3 dictates nothing
            }
            else if(observedIDs.Length >= wayglassPOIsObservedForSilverUnlock) //up to silver ranks
            {
                if (observedAct == 1) //ring
                {
                    if (liamWayglassRingRank == PlayerRank.Bronze)
                    {
                        UpgradeGear(RankChange.Gear.WayglassRing, PlayerRank.Silver, "WayglassSilver");
                    }
                }
                else if (observedAct == 2) //lens
                {
                    if (liamWayglassLensRank == PlayerRank.Bronze)
                    {
                        UpgradeGear(RankChange.Gear.WayglassLens, PlayerRank.Silver, "WayglassSilver");
                    }
                }
                //act 3 dictates nothing
            }

        }
    }

    /// <summary>
    /// Uses ProgressionManager's per-act jam count for the act of this jam id: act 1 drives the
    /// coat, act 2 the satchel and act 3 the hat. Silver is tested first, so a Bronze piece moves
    /// only to Silver on a given call even if the gold count is already met. A later call, with the
    /// piece at Silver, then reaches Gold.
    /// </summary>
    public void JamCollected(int jamID)
    {
        int collectedAct = GetActForId(jamID);
        switch (collectedAct)
        {
            case 1:
                if (Singleton<ProgressionManager>.instance.numJamCollectedInAct1 >= jamCollectedForSilverUnlockAct1 && liamCoatRank == PlayerRank.Bronze)
                    UpgradeGear(RankChange.Gear.Coat, PlayerRank.Silver, "JamSilver");
                else if (Singleton<ProgressionManager>.instance.numJamCollectedInAct1 >= jamCollectedForGoldUnlockAct1 && liamCoatRank != PlayerRank.Gold)
                    UpgradeGear(RankChange.Gear.Coat, PlayerRank.Gold, "JamGold");
                break;
            case 2:
                if (Singleton<ProgressionManager>.instance.numJamCollectedInAct2 >= jamCollectedForSilverUnlockAct2 && liamSatchelRank == PlayerRank.Bronze)
                    UpgradeGear(RankChange.Gear.Satchel, PlayerRank.Silver, "JamSilver");
                else if (Singleton<ProgressionManager>.instance.numJamCollectedInAct2 >= jamCollectedForGoldUnlockAct2 && liamSatchelRank != PlayerRank.Gold)
                    UpgradeGear(RankChange.Gear.Satchel, PlayerRank.Gold, "JamGold");
                break;
            case 3:
                if (Singleton<ProgressionManager>.instance.numJamCollectedInAct3 >= jamCollectedForSilverUnlockAct3 && liamHatRank == PlayerRank.Bronze)
                    UpgradeGear(RankChange.Gear.Hat, PlayerRank.Silver, "JamSilver");
                else if (Singleton<ProgressionManager>.instance.numJamCollectedInAct3 >= jamCollectedForGoldUnlockAct3 && liamHatRank != PlayerRank.Gold)
                {
                    UpgradeGear(RankChange.Gear.Hat, PlayerRank.Gold, "JamGold");
                    // Mad_Hatter is set only on the call that upgrades the hat to Gold.
                    Singleton<AchievementManager>.instance.SetAchievementStatus(Achievement.Type.Mad_Hatter, true);
                }
                break;
        }
    }

    /// <summary>
    /// Applies one rank to both characters, so their ranks stay in step whichever character is
    /// being played. It then refreshes visuals and, when a chapter name is given, starts that
    /// dialog story. A failed story start is logged and does not undo the upgrade.
    /// </summary>
    private void UpgradeGear(RankChange.Gear gear, PlayerRank rank, string storyChapter = "")
    {
        RankChange rankChange = new RankChange(PlayerManager.Character.Sophia, gear, rank);
        SetValue(rankChange);
        rankChange.player = PlayerManager.Character.Liam;
        SetValue(rankChange);

        UpdateGear();
        if (!string.IsNullOrEmpty(storyChapter))
        {
            try { Singleton<DialogManager>.instance.StartStory(storyChapter); } catch { Debug.LogError("Couldn't find ink story: " + storyChapter); }
        }
    }

    #region Save/Load

    /// <summary>
    /// Save relevant data to persistent dictionary
    /// </summary>
    public JSONClass SaveMe()
    {
        // Every value is written as a string. Ranks are stored as their enum int, and each id list
        // as a count key plus one indexed key per entry. For example, a slingshot list {12, 40}
        // gives SRUTHit_Count "2", SRUTHit_0 "12" and SRUTHit_1 "40".
        JSONClass returnData = new JSONClass();
        try
        {
            returnData["coatSophia"] = ((int)sophiaCoatRank).ToString();
            returnData["satchelSophia"] = ((int)sophiaSatchelRank).ToString();
            returnData["wayglassRingSophia"] = ((int)sophiaWayglassRingRank).ToString();
            returnData["wayglassLensSophia"] = ((int)sophiaWayglassLensRank).ToString();
            returnData["slingshotSophia"] = ((int)sophiaSlingshotRank).ToString();
            returnData["hatSophia"] = ((int)sophiaHatRank).ToString();

            returnData["coatLiam"] = ((int)liamCoatRank).ToString();
            returnData["satchelLiam"] = ((int)liamSatchelRank).ToString();
            // Liam's ring and lens keys use different names from Sophia's. LoadMe reads these
            // exact strings, so any rename must be made in both methods.
            returnData["spyglassLiam"] = ((int)liamWayglassRingRank).ToString();
            returnData["spyglassLensLiam"] = ((int)liamWayglassLensRank).ToString();
            returnData["slingshotLiam"] = ((int)liamSlingshotRank).ToString();
            returnData["hatLiam"] = ((int)liamHatRank).ToString();

            returnData["SRUTHit_Count"] = slingshotRankUnlockTargetsHit.Count.ToString();
            for (int i = 0; i < slingshotRankUnlockTargetsHit.Count; i++)
            {
                returnData["SRUTHit_" + i] = slingshotRankUnlockTargetsHit[i].ToString();
            }

            returnData["WayglassPOIs_Count"] = wayglassPOIsObserved.Count.ToString();
            for (int i = 0; i < wayglassPOIsObserved.Count; i++)
            {
                returnData["WayglassPOIs_" + i] = wayglassPOIsObserved[i].ToString();
            }
        }
        catch (System.Exception e)
        {
            // On an exception the error is logged and whatever keys were written so far are still
            // returned.
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType() + " on object " + name + " while saving persistent: " + e.Message + "</color>", gameObject);
        }
        return returnData;
    }
    /// <summary>
    /// Load information from persistent
    /// </summary>
    public void LoadMe(JSONNode loadedData)
    {
        try
        {
            // Each key is applied only if present, so a missing key leaves the current in-memory
            // rank as it is. Stored ints are cast back to PlayerRank, matching the enum values
            // SaveMe wrote.
            int count = 0;
            if (loadedData["coatSophia"] != null) sophiaCoatRank = (PlayerRank)loadedData["coatSophia"].AsInt;
            if (loadedData["satchelSophia"] != null) sophiaSatchelRank = (PlayerRank)loadedData["satchelSophia"].AsInt;
            if (loadedData["wayglassRingSophia"] != null) sophiaWayglassRingRank = (PlayerRank)loadedData["wayglassRingSophia"].AsInt;
            if (loadedData["wayglassLensSophia"] != null) sophiaWayglassLensRank = (PlayerRank)loadedData["wayglassLensSophia"].AsInt;
            if (loadedData["slingshotSophia"] != null) sophiaSlingshotRank = (PlayerRank)loadedData["slingshotSophia"].AsInt;
            if (loadedData["hatSophia"] != null) sophiaHatRank = (PlayerRank)loadedData["hatSophia"].AsInt;
            if (loadedData["coatLiam"] != null) liamCoatRank = (PlayerRank)loadedData["coatLiam"].AsInt;
            if (loadedData["satchelLiam"] != null) liamSatchelRank = (PlayerRank)loadedData["satchelLiam"].AsInt;
            if (loadedData["spyglassLiam"] != null) liamWayglassRingRank = (PlayerRank)loadedData["spyglassLiam"].AsInt;
            if (loadedData["spyglassLensLiam"] != null) liamWayglassLensRank = (PlayerRank)loadedData["spyglassLensLiam"].AsInt;
            if (loadedData["slingshotLiam"] != null) liamSlingshotRank = (PlayerRank)loadedData["slingshotLiam"].AsInt;
            if (loadedData["hatLiam"] != null) liamHatRank = (PlayerRank)loadedData["hatLiam"].AsInt;
            if (loadedData["SRUTHit_Count"] != null)
            {
                // The list is replaced only when its count key exists. Missing indexed entries are
                // skipped, so the loaded list can end up shorter than the stored count.
                if (slingshotRankUnlockTargetsHit == null)
                    slingshotRankUnlockTargetsHit = new List<int>();
                slingshotRankUnlockTargetsHit.Clear();
                count = loadedData["SRUTHit_Count"].AsInt;
                for (int i = 0; i < count; i++)
                {
                    if (loadedData["SRUTHit_" + i] != null)
                        slingshotRankUnlockTargetsHit.Add(loadedData["SRUTHit_" + i].AsInt);
                }
            }
            if (loadedData["WayglassPOIs_Count"] != null)
            {
                if (wayglassPOIsObserved == null)
                    wayglassPOIsObserved = new List<int>();
                wayglassPOIsObserved.Clear();
                count = loadedData["WayglassPOIs_Count"].AsInt;
                for (int i = 0; i < count; i++)
                {
                    if (loadedData["WayglassPOIs_" + i] != null)
                        wayglassPOIsObserved.Add(loadedData["WayglassPOIs_" + i].AsInt);
                }
            }
        }
        catch (System.Exception e)
        {
            // On any load error, all ranks and lists are reset to their starting state. The
            // exception is then rethrown with the script and object names added to its message.
            ResetAllRanks();
            throw new System.Exception("<color=red>EXCEPTION ENCOUNTERED: in script " + GetType() + " on object " + name + " while loading persistent: " + e.Message + "</color>");
        }
        finally
        {
            // Runs on both success and failure, so the visuals match the loaded or reset ranks
            // before any exception leaves this method.
            UpdateGear();
        }
    }
    #endregion
}
