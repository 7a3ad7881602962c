/*
 * Holds one grid cell's state: neighbour links set by SlideCratePuzzle, a blocker flag, and the
 * crate on it, plus a helper that asks crates in adjacent cells to refresh their interactions.
 */
using System.Collections.Generic;
using UnityEngine;

public class SlideCratePuzzleNode : MonoBehaviour {
    public SlideCratePuzzleNode northNode;
    public SlideCratePuzzleNode southNode;
    public SlideCratePuzzleNode eastNode;
    public SlideCratePuzzleNode westNode;

    public bool blocker;
    public bool cratePresent;

    public List<Activatable> activateOnBoxStay;
    public List<Activatable> activateOnBoxLeave;
    
    public SlideCrate currentCrate;

    /// <summary>
    /// True when either a blocker or a crate marked present occupies the cell; moves read this, and
    /// transfers set cratePresent directly.
    /// </summary>
    public bool isBlocked {
        get {
            return blocker || cratePresent;
        }
    }
    public bool isOnlyBlockedWithBlocker {
        get {
            return blocker && !cratePresent;
        }
    }
    /// <summary>
    /// Keeps cratePresent in step with currentCrate; passing null marks the cell free of crates.
    /// </summary>
    public void SetCrate(SlideCrate crate) {
        currentCrate = crate;
        cratePresent = currentCrate != null;
    }

    /// <summary>
    /// Edge cells have null links, which are skipped.
    /// </summary>
    public void UpdateCratesOnNeighborNodes() {
        if (northNode != null) {
            northNode.UpdateCurrentCrateInteractions();
        }
        if (southNode != null) {
            southNode.UpdateCurrentCrateInteractions();
        }
        if (eastNode != null) {
            eastNode.UpdateCurrentCrateInteractions();
        }
        if (westNode != null) {
            westNode.UpdateCurrentCrateInteractions();
        }
    }

    public void UpdateCurrentCrateInteractions() {
        if (currentCrate != null) {
            currentCrate.UpdateInteractions();
        }
    }

}
