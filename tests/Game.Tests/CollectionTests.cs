using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class CollectionTests : GameTest
    {
        // The managers and the level scene, with its player.
        static GameObject LoadLevel()
        {
            LoadManagers();
            SceneManager.LoadScene(Scenes.Level);
            EngineLoop.RunFrames(2);
            return GameObject.FindWithTag("Player");
        }

        // J35: the player opens a container, takes all (the panel's button), closes it; an activatable takes an item back.
        [Fact]
        public void ContainerItemsGoToThePlayerInventory()
        {
            var player = LoadLevel();
            var chest = new GameObject("Chest", typeof(BoxCollider)).AddComponent<Container>();
            chest.contents = new List<Item> {
                new Item { name = "Berries", type = Item.ItemType.Resource_Food, amount = 2 },
                new Item { name = "Key", type = Item.ItemType.None } };
            EngineLoop.RunFrames(1);
            var containers = Singleton<ContainerInventory>.instance;
            var inventory = Singleton<PlayerInventory>.instance;

            chest.Interact(player);
            Assert.True(chest.open);
            Assert.True(containers.myMainObject.activeSelf);
            Assert.True(containers.TakeAllItems());
            Assert.True(chest.IsEmpty());
            Assert.Equal(2, inventory.playerFood);
            Assert.Equal("Key", Assert.Single(inventory.playerInventory).name);
            containers.CloseContainer();
            Assert.False(containers.myMainObject.activeSelf);
            Assert.False(Singleton<PauseManager>.instance.IsPaused());

            var takeKey = new GameObject("Take Key").AddComponent<AddRemoveItemsPlayer>();
            takeKey.myActions = new List<AddRemoveItemsPlayer.AddRemoveAction> {
                new AddRemoveItemsPlayer.AddRemoveAction { myItem = new Item { name = "Key" }, myType = AddRemoveItemsPlayer.AddRemoveType.Remove } };
            EngineLoop.RunFrames(1);
            takeKey.Activate();
            EngineLoop.RunFrames(1);
            Assert.Empty(inventory.playerInventory);
        }
    }
}
