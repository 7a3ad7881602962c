// Stand-in for Unity's UnityEngine.InputSystem.InputActionAsset and InputActionMap: maps of actions and their bindings, looked up by name.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public class InputActionAsset : ScriptableObject
    {
        internal readonly List<InputActionMap> m_Maps = new List<InputActionMap>();
        // The control scheme whose bindings are in use (set by the PlayerInput that holds this asset).
        internal string m_SchemeMask;

        public ReadOnlyArray<InputActionMap> actionMaps { get { return new ReadOnlyArray<InputActionMap>(m_Maps.ToArray()); } }

        public InputAction this[string actionNameOrId]
        {
            get
            {
                var action = FindAction(actionNameOrId);
                if (action == null) throw new KeyNotFoundException("Cannot find action '" + actionNameOrId + "' in '" + name + "'");
                return action;
            }
        }

        // "Map/Action" or "Action" (the first map that has it).
        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            InputAction found = null;
            int slash = actionNameOrId?.IndexOf('/') ?? -1;
            if (slash > 0)
                found = FindActionMap(actionNameOrId.Substring(0, slash))?.Find(actionNameOrId.Substring(slash + 1));
            else if (actionNameOrId != null)
                foreach (var map in m_Maps)
                    if ((found = map.Find(actionNameOrId)) != null) break;
            if (found == null && throwIfNotFound) throw new ArgumentException("No action '" + actionNameOrId + "' in '" + name + "'");
            return found;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            foreach (var map in m_Maps)
                if (string.Equals(map.name, nameOrId, StringComparison.OrdinalIgnoreCase)) return map;
            if (throwIfNotFound) throw new ArgumentException("No action map '" + nameOrId + "' in '" + name + "'");
            return null;
        }

        internal IEnumerable<InputAction> AllActions()
        {
            foreach (var map in m_Maps)
                foreach (var action in map.m_Actions) yield return action;
        }
    }

    public sealed class InputActionMap : IDisposable
    {
        internal InputActionAsset m_Asset;
        internal readonly List<InputAction> m_Actions = new List<InputAction>();
        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();

        public InputActionMap(string name) { this.name = name; }

        public string name { get; private set; }
        public ReadOnlyArray<InputBinding> bindings { get { return new ReadOnlyArray<InputBinding>(m_Bindings.ToArray()); } }

        public void Enable() { foreach (var a in m_Actions) a.Enable(); }
        public void Disable() { foreach (var a in m_Actions) a.Disable(); }
        // The stand-in keeps no state apart from the map's actions and bindings, so there is nothing to release.
        public void Dispose() { }

        internal InputAction Find(string actionName)
        {
            foreach (var a in m_Actions)
                if (string.Equals(a.name, actionName, StringComparison.OrdinalIgnoreCase)) return a;
            return null;
        }

        // Bindings without groups are in every scheme; a composite is in a scheme when one of its parts is.
        internal bool InScheme(int bindingIndex)
        {
            var scheme = m_Asset?.m_SchemeMask;
            if (string.IsNullOrEmpty(scheme)) return true;
            var binding = m_Bindings[bindingIndex];
            if (binding.isComposite)
            {
                for (int p = bindingIndex + 1; p < m_Bindings.Count && m_Bindings[p].isPartOfComposite; p++)
                    if (InScheme(p)) return true;
                return false;
            }
            return string.IsNullOrEmpty(binding.groups) || binding.InGroup(scheme);
        }

        internal bool SetOverride(int bindingIndex, string overridePath)
        {
            var b = m_Bindings[bindingIndex];
            if (b.overridePath == overridePath) return false;
            b.overridePath = overridePath;
            m_Bindings[bindingIndex] = b;
            return true;
        }

        // Bound controls changed: every PlayerInput holding this map's asset reports it, as Unity's does.
        internal void BindingsChanged()
        {
            if (m_Asset == null) return;
            foreach (var player in Object.FindObjectsOfType<PlayerInput>())
                if (player.actions == m_Asset) player.ControlsChanged();
        }
    }
}
