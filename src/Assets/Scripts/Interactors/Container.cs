/*
 * Holds a list of items that the player or an AI can open, loot and close, driving either an
 * Animator bool or a hinge rotation and playing separate player and AI sounds. On Start it
 * registers every document item with the PlayerDocumentManager and drops the ones already
 * collected. Interacted_Generic toggles the container and, for the player, also opens or closes
 * the ContainerInventory UI. Open and Close raise the instance events, and player closes also
 * raise the static playerClosed event with this container's AI target. The Take and Add methods
 * edit contents and raise itemRemoved or itemAdded for each item.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Cinemachine;
using DarkTonic.MasterAudio;

public class Container : Interactable
{
    [Header("Container Info")]
    public Animator myAnimator;
    /// <summary>
    /// Filled in Start from this object or a child when left unassigned, then passed to
    /// playerClosed listeners.
    /// </summary>
    public AITarget myAITarget;
    public Transform hinge;
    public bool open;

    public List<Item> contents;
    public bool aIInfiniloot;

    [SoundGroup]
    public string playerOpenedSound;
    [SoundGroup]
    public string playerClosedSound;
    [SoundGroup]
    public string aiOpenedSound;
    [SoundGroup]
    public string aiClosedSound;

    public delegate void PlayerClosed(AITarget containerAITarget);
    /// <summary>
    /// Static, so one subscription hears player closes from every container; the argument tells
    /// listeners which target was closed.
    /// </summary>
    public static event PlayerClosed playerClosed;

    public delegate void ContainerOpened();
    public event ContainerOpened containerOpened;

    public delegate void ContainerClosed();
    public event ContainerClosed containerClosed;

    public delegate void ItemAdded(Item addedItem);
    public event ItemAdded itemAdded;

    public delegate void ItemRemoved(Item removedItem);
    public event ItemRemoved itemRemoved;

    protected override void Start()
    {
        base.Start();

        // Get our ai target.
        if (myAITarget == null)
        {
            myAITarget = GetComponentInChildren(typeof(AITarget)) as AITarget;
        }

        // Remove registered or collected document
        for (int i = contents.Count - 1; i >= 0; i--)
        {
            if (contents[i] != null)
            {
                if (contents[i].type == Item.ItemType.Document)
                {
                    Singleton<PlayerDocumentManager>.instance.RegisterDocument(contents[i].document);

                    // Remove collected item
                    if (!contents[i].document.ignoreCollectedStatus && Singleton<PlayerDocumentManager>.instance.IsDocumentCollected(contents[i].document))
                    {
                        contents.RemoveAt(i);
                    }
                }
            }
        }
    }

    protected override void Interacted_Generic(GameObject callerObject, bool secondaryInteract)
    {
        if (debug) UnityEngine.Debug.Log("Container.Interacted(" + callerObject.name + ")", this);
        
        // Closes only when open and holding items; an open container with no items takes the open
        // branch, which plays the open sound and raises containerOpened again.
        if(open && contents.Count != 0)
        {
            // Close
            if(callerObject.tag == "Player")
            {
                Close(true);
                Singleton<ContainerInventory>.instance.CloseContainer();
            }
            else
            {
                Close(false);
            }
        }
        else
        {
            // Open
            if (callerObject.tag == "Player")
            {
                Open(true);
                Singleton<ContainerInventory>.instance.OpenContainer(this);
            }
            else
            {
                Open(false);
            }
        }
    }

    public void Open()
    {
        Open(false);
    }

    public void Open(bool playerActivated)
    {
        if (debug) UnityEngine.Debug.Log("Container.Open()", this);

        // Open up the Animation
        if (myAnimator != null)
        {
            myAnimator.SetBool("Open", true);
        }
        else if (hinge != null)
        {
            // Change the angle of rotation for the hinge.
            Vector3 hingeEuler = Vector3.zero;
            // Replaces the whole local rotation, so any y or z rotation on the hinge becomes zero
            // while x tilts to 45 degrees.
            hingeEuler.x = 45;
            hinge.localEulerAngles = hingeEuler;
        }

        // Show cursor for player
        if (playerActivated)
        {
            Singleton<CursorManager>.instance.ShowCursor(this);
            MasterAudio.PlaySound3DAtTransformAndForget(this.playerOpenedSound, base.transform);
        }
        else
        {
            MasterAudio.PlaySound3DAtTransformAndForget(this.aiOpenedSound, base.transform);
        }

        // Raised before open is set, so handlers still read the previous value.
        if (this.containerOpened != null)
        {
            this.containerOpened();
        }

        this.open = true;
    }

    public void Close()
    {
        Close(false);
    }

    public void Close(bool playerActivated)
    {
        if(debug) UnityEngine.Debug.Log("Container.Close()", this);

        // Close Animation
        if (myAnimator != null)
        {
            // Stay open once the player has emptied it
            if (playerActivated == false || contents == null || contents.Count != 0)
            {
                // For example, a player closing an empty container leaves the Open bool true,
                // while an AI close or a player close with items left sets it false. The hinge
                // branch below has no such check and always resets.
                myAnimator.SetBool("Open", false);
            }
        }
        else if(hinge != null)
        {
            // Reset hinge back to initial rotation
            Vector3 hingeEuler = Vector3.zero;
            hingeEuler.x = 0;
            hinge.localEulerAngles = hingeEuler;
        }

        // Hide cursor for player
        if (playerActivated)
        {
            Singleton<CursorManager>.instance.HideCursor(this);
            MasterAudio.PlaySound3DAtTransformAndForget(this.playerClosedSound, base.transform);

            // Fired only for player closes, before containerClosed and before open becomes false.
            if (playerClosed != null)
            {
                playerClosed(myAITarget);
            }
        }
        else
        {
            MasterAudio.PlaySound3DAtTransformAndForget(this.aiClosedSound, base.transform);
        }

        if (this.containerClosed != null)
        {
            this.containerClosed();
        }

        this.open = false;
    }

    public bool IsEmpty()
    {
        return (contents.Count == 0);
    }
    public int ItemCount()
    {
        return contents.Count;
    }

    public Item TakeItem(string itemName)
    {
        // Returns the first item whose name matches exactly, or null when none does; removal and
        // the itemRemoved event happen in TakeItem(int).
        for(int i = 0; i < contents.Count; i++)
        {
            if (contents[i].name == itemName)
            {
                return this.TakeItem(i);
            }
        }
        return null;
    }

    public Item TakeItem(int idx)
    {
        // Throws ArgumentOutOfRangeException for an idx outside 0 to Count-1.
        Item item = contents[idx];
        // Removes by value, so if the same item appears twice the first occurrence is the one
        // removed.
        contents.Remove(item);

        if (this.itemRemoved != null)
            this.itemRemoved(item);

        return item;
    }

    public List<Item> TakeAllItems()
    {
        List<Item> items = new List<Item>();
        while (contents.Count > 0)
        {
            // Always takes index 0, so the returned list keeps the original order and itemRemoved
            // fires once per item.
            items.Add(TakeItem(0));
        }
        return items;
    }

    public Item TakeRandomItem()
    {
        if (contents.Count > 0)
            return TakeItem(Random.Range(0, contents.Count));

        return null;
    }

    public bool AddItem(Item item)
    {
        if (!contents.Contains(item))
        {
            contents.Add(item);
        }

        // Raised, and true returned, even when the item was already present and not added again.
        if (this.itemAdded != null)
            this.itemAdded(item);

        return true;
    }
}
