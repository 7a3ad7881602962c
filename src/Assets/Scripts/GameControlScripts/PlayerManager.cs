using System.Collections.Generic;
using UnityEngine;

public class PlayerManager : Singleton<PlayerManager>
{
    //This script is responsibile for making sure the player is set up correctly in the scene.

    //If you need to switch out the players model/appearance
    //SOLUTION: create a new 3d model or sprite and put it onto the player PREFAB,
    //and then the scripts attached to the 3d model or sprite will control how it looks and moves.

    protected PlayerManager() { }   //guarantee this will be always a singleton only - can't use the constructor!

    //Who is the player
    public enum Character
    {
        None,
        Liam,
        Sophia
    }

    //Choose the player character
    public Character playerCharacter;

    //This is us, the player.
    public PlayerMovement_Base playerMovement;

    public bool debug = true;

    public delegate void PlayerCharacterSet(Character character, PlayerMovement_Base playerMovement);
    public static event PlayerCharacterSet playerCharacterSet;

    List<PlayerMovement_Base> playableCharactersInScene = new List<PlayerMovement_Base>();

    /// <summary>
    /// Both subscriptions are to static events, so they must be undone in OnDisable or a disabled
    /// manager keeps receiving callbacks.
    /// </summary>
    private void OnEnable()
    {
        //inform the player when the level is finished loading
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged += ActiveSceneChanged;

        DialogManager.storyAction += DialogManager_storyAction;
    }

    private void OnDisable()
    {
        UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= ActiveSceneChanged;

        DialogManager.storyAction -= DialogManager_storyAction;
    }

    void ActiveSceneChanged(UnityEngine.SceneManagement.Scene oldScene, UnityEngine.SceneManagement.Scene newScene)
    {
        // The list survives the LoadingScene and is only reset when a different scene becomes
        // active, so characters registered before loading are still found while it shows.
        if (newScene.name != "LoadingScene")
        {
            //at this point we can guarantee that all previous scenes are done, so we can
            //empty the list of players - will regenerate as needed.
            playableCharactersInScene = new List<PlayerMovement_Base>();
        }
    }

    void DialogManager_storyAction(string action)
    {
        switch (action)
        {
            //Check to see if someone wants to swap player character
            case "SetPlayer_Liam":
                // These two actions only record the choice; playerMovement stays as it is and
                // nobody is notified until SetPlayerCharacter runs or a matching character
                // registers.
                playerCharacter = Character.Liam;
                break;
            case "SetPlayer_Sophia":
                playerCharacter = Character.Sophia;
                break;
            //Check to see if HT is done, and we need to return to more 'normal' levels
            case "HT_Sophia_Leave":
                // Leaving one character's HT switches to the other character and announces it at
                // once.
                SetPlayerCharacter(Character.Liam);
                break;
            case "HT_Liam_Leave":
                SetPlayerCharacter(Character.Sophia);
                break;
        }
    }

    void SetPlayerCharacter(Character character)
    {
        if (debug) { Debug.Log("SetPlayerCharacter: " + character.ToString(), this); }
        playerCharacter = character;
        FindThePlayer();
        AnnouceNewPlayerCharacter();
    }

    void AnnouceNewPlayerCharacter()
    {
        //Let the scene know who we are
        if (playerCharacterSet != null) { playerCharacterSet(playerCharacter, playerMovement); }

        // The enum name is stored, e.g. "Sophia", not its integer.
        GCC.Singleton<GCC.MessagingManager>.instance.PC = playerCharacter.ToString();
    }

    [ContextMenu("Debug Set Players Character")]
    void DebugSetPlayersCharacter()
    {
        // Re-runs the search and announcement with the value set in the inspector.
        SetPlayerCharacter(playerCharacter);
    }

    public GameObject player { get { return (playerMovement != null) ? playerMovement.gameObject : null; } }

    public bool validPlayer { get { return playerMovement != null; } }

    [ContextMenu("Find Player")]
    void FindThePlayer()
    {
        //Get the player in the current scene
        if (debug) { Debug.Log("LevelManager is finding the player!", this); }

        if (playableCharactersInScene == null)
        {
            playableCharactersInScene = new List<PlayerMovement_Base>();
        }

        //clean up the list if it has empty items
        playableCharactersInScene.RemoveAll((item) => item == null);

        //find the first registered character, with the right name
        if (debug) { Debug.Log("Checking registered players for matching character.", this); }
        // Cleared first so a reference from an earlier search can't survive; each fallback below
        // only runs while this is still null.
        playerMovement = null;
        foreach (PlayerMovement_Base pc in playableCharactersInScene)
        {
            if (pc.myCharacter == playerCharacter)
            {
                if (debug) { Debug.Log("Found registered player with matching character.", this); }
                playerMovement = pc;
                break;
            }
        }

        //if no match, fidn the first registered player
        if (playerMovement == null)
        {
            if (debug) { Debug.Log("Getting any registered player.", this); }
            if (playableCharactersInScene.Count > 0)
            {
                if (debug) { Debug.Log("Got first registered player.", this); }
                playerMovement = playableCharactersInScene[0];
            }
        }

        //Still unable to find valid player movement - just do a general scene search
        if (playerMovement == null)
        {
            if (debug) { Debug.Log("Searching through scene.", this); }
            // This only returns active loaded objects; the unfiltered pick below may hand back the
            // wrong character.
            Object[] foundPlayersInScene = FindObjectsOfType(typeof(PlayerMovement_Base));
            foreach (Object obj in foundPlayersInScene)
            {
                PlayerMovement_Base pcm = obj as PlayerMovement_Base;
                if (pcm != null && pcm.myCharacter == playerCharacter)
                {
                    if (debug) { Debug.Log("Found a player with the matching character in scene.", this); }
                    playerMovement = pcm;
                    break;
                }
            }
            //if still null, get the first foudn player
            if (playerMovement == null && foundPlayersInScene.Length > 0)
            {
                PlayerMovement_Base pcm = foundPlayersInScene[0] as PlayerMovement_Base;
                if (pcm != null)
                {
                    if (debug) { Debug.Log("Found a player in the scene, but with a mismatched character.", this); }
                    playerMovement = pcm;
                }
            }
        }

        //Still unable to find valid player movement - search the root objects of the active scene
        if (playerMovement == null)
        {
            if (debug) { Debug.Log("Searching through root of scene.", this); }
            UnityEngine.SceneManagement.Scene activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
            GameObject[] sceneRoot = activeScene.GetRootGameObjects();
            foreach (GameObject rootobj in sceneRoot)
            {
                // Only components on root objects count; a player nested under a parent is missed
                // here.
                PlayerMovement_Base pcm = rootobj.GetComponent(typeof(PlayerMovement_Base)) as PlayerMovement_Base;
                if (pcm != null)
                {
                    if (debug) { Debug.Log("Found player in scene root.", this); }
                    playerMovement = pcm;
                    break;
                }
            }
        }

        //Still unable to find valid player movement - search through all loaded objects
        if (playerMovement == null)
        {
            if (debug) { Debug.Log("Searching through everything.", this); }
            // This last pass also sees inactive objects and assets such as prefabs, and accepts
            // only a matching character, so it may leave playerMovement null.
            Object[] foundPlayersInScene = Resources.FindObjectsOfTypeAll(typeof(PlayerMovement_Base));
            foreach (Object obj in foundPlayersInScene)
            {
                PlayerMovement_Base pcm = obj as PlayerMovement_Base;
                if (pcm != null && pcm.myCharacter == playerCharacter)
                {
                    if (debug) { Debug.Log("Found a player somewhere.", this); }
                    playerMovement = pcm;
                    break;
                }
            }
        }
    }

    public bool RegisterPlayableCharacter(PlayerMovement_Base newPC)
    {
        //We give each new playable character the chance to register themselves into the system

        if (newPC != null)
        {
            if (debug) { Debug.Log("Registering a new player.", newPC); }

            if (playableCharactersInScene == null)
            {
                playableCharactersInScene = new List<PlayerMovement_Base>();
            }

            //clean up the list if it has empty items
            playableCharactersInScene.RemoveAll((item) => item == null);

            // A duplicate registration returns false and does not trigger setup.
            if (!playableCharactersInScene.Contains(newPC))
            {
                playableCharactersInScene.Add(newPC);

                #region Set Up the new player
                // Setup only runs when there is no current player and the new one is the wanted
                // character; a mismatched character is stored but never promoted here.
                if (playerMovement == null && playerCharacter == newPC.myCharacter)
                {
                    SetPlayerCharacter(playerCharacter);
                }
                #endregion

                return true;
            }

            return false;
        }

        Debug.LogWarning("PlayerManager was asked to register a null player.  Check to make sure all references are properly set up.");
        return false;

    }

    #region Save and Load
    public CMSimpleJSON.JSONClass SaveMe()
    {
        if (debug) { Debug.Log("Saving Player Data: " + playerCharacter.ToString()); }
        CMSimpleJSON.JSONClass myData = new CMSimpleJSON.JSONClass();
        try
        {
            // Saved as the enum's integer, e.g. Liam becomes "1", so reordering Character changes
            // what old saves load as.
            myData["Character"] = ((int)playerCharacter).ToString();
        }
        catch (System.Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + this.name + " while saving: " + e.Message + "</color>", this.gameObject);
        }
        return myData;
    }

    public void LoadMe(CMSimpleJSON.JSONNode loadedData)
    {
        try
        {
            if (!string.IsNullOrEmpty(loadedData["Character"].Value))
            {
                if (debug) { Debug.Log("Saved Player Data: " + loadedData["Character"].Value); }
                Character pc = (Character)loadedData["Character"].AsInt;

                // None is ignored, and reloading the character already in use with a live player
                // does nothing.
                if (pc != Character.None && (playerMovement == null || pc != playerCharacter))
                {
                    SetPlayerCharacter(pc);
                }
            }
            else
            {
                // A missing or empty entry falls back to Sophia, as does any exception below.
                SetPlayerCharacter(Character.Sophia);
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError("<color=red>EXCEPTION ENCOUNTERED: in script " + this.GetType().ToString() + " on object " + this.name + ": " + e.Message + "</color>", this.gameObject);
            SetPlayerCharacter(Character.Sophia);
        }

        if (debug) { Debug.Log("Loaded Player Data: " + playerCharacter.ToString()); }
    }
    #endregion
    
    public void ExternalPlayerSet(Character setMe)
    {
        SetPlayerCharacter(setMe);
    }

    /// <summary>
    /// Skips the search and takes the character from the component itself; a null argument changes
    /// nothing.
    /// </summary>
    public void ForcePlayerSet(PlayerMovement_Base newPM)
    {
        if(newPM != null)
        {
            playerMovement = newPM;
            playerCharacter = newPM.myCharacter;
            AnnouceNewPlayerCharacter();
        }
    }
}
