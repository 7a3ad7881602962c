using System;
using System.Collections.Generic;
using System.IO;
using CMSimpleJSON;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace Game.Tests
{
    public class AITests : GameTest
    {
        // The player's log: a job that throws inside the frame loop shows here.
        readonly StringWriter log = new StringWriter();
        public AITests() { Console.SetOut(log); }
        void AssertNoExceptions() { Assert.DoesNotContain("Exception: ", log.ToString()); }

        // An AI as a level holds one: a NavMeshAgent, a Rigidbody and the AI script wired to its agent.
        static T MakeAI<T>(string name, Vector3 at) where T : Base_Sense_AI
        {
            var go = new GameObject(name);
            go.transform.position = at;
            var agent = go.AddComponent<NavMeshAgent>();
            go.AddComponent<Rigidbody>();
            go.AddComponent<CapsuleCollider>();
            var ai = go.AddComponent<T>();
            ai.myNavMeshAgent = agent;
            return ai;
        }

        // J31: a GroupActivatable adds a refugee to the party and takes it out, the events fire; the party is saved and restored.
        [Fact]
        public void RefugeeJoinsAndLeavesThePartyAndThePartyIsRestored()
        {
            LoadManagers();
            var refugee = MakeAI<Refugee_AI>("Refugee", Vector3.zero);
            var saveable = refugee.gameObject.AddComponent<AISenseSaveable>();
            saveable.uniqueId = "refugee-1";
            var join = new GameObject("Join").AddComponent<GroupActivatable>();
            join.refugees = new List<Refugee_AI> { refugee };
            join.setGroupState = true;
            var leave = new GameObject("Leave").AddComponent<GroupActivatable>();
            leave.refugees = new List<Refugee_AI> { refugee };
            EngineLoop.RunFrames(2);

            var events = new List<string>();
            PlayerAIGroupManager.GroupChanged added = ai => events.Add("added " + ai.name);
            PlayerAIGroupManager.GroupChanged removed = ai => events.Add("removed " + ai.name);
            PlayerAIGroupManager.characterAddedToGroup += added;
            PlayerAIGroupManager.characterRemovedFromGroup += removed;
            try
            {
                var group = PlayerAIGroupManager.instance;
                join.Activate();
                EngineLoop.RunFrames(1);
                Assert.True(group.InGroup(refugee));
                string saved = group.SaveMe().ToString();

                leave.Activate();
                EngineLoop.RunFrames(1);
                Assert.False(group.InGroup(refugee));
                Assert.Equal(new[] { "added Refugee", "removed Refugee" }, events);

                group.LoadMe(JSON.Parse(saved));
                Assert.True(group.InGroup(refugee));
                AssertNoExceptions();
            }
            finally
            {
                PlayerAIGroupManager.characterAddedToGroup -= added;
                PlayerAIGroupManager.characterRemovedFromGroup -= removed;
            }
        }
    }
}
