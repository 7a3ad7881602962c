// Stand-in for Unity's UnityEngine.InputSystem.InputActionSetupExtensions: how the host and the tests build an asset's maps, actions and bindings in code.
using System;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public struct CompositeSyntax
        {
            internal InputAction m_Action;

            public CompositeSyntax With(string name, string binding, string groups = null)
            {
                Add(m_Action, new InputBinding { name = name, path = binding, groups = groups, isPartOfComposite = true });
                return this;
            }
        }

        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            var map = new InputActionMap(name) { m_Asset = asset };
            asset.m_Maps.Add(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null, string groups = null)
        {
            var action = new InputAction(map, name, type);
            map.m_Actions.Add(action);
            if (binding != null) action.AddBinding(binding, groups);
            return action;
        }

        public static void AddBinding(this InputAction action, string path, string groups = null)
        {
            Add(action, new InputBinding { path = path, groups = groups });
        }

        // A composite ("1DAxis"/"Axis" with parts negative/positive, "2DVector"/"Dpad" with up/down/left/right); its parts follow it.
        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite)
        {
            Add(action, new InputBinding { path = composite, isComposite = true });
            return new CompositeSyntax { m_Action = action };
        }

        // Binding ids come from the map, action and binding position, so the same setup gives the same ids every run (saved overrides find their binding again).
        static void Add(InputAction action, InputBinding binding)
        {
            var map = action.m_Map;
            binding.action = action.name;
            int n = action.BindingIndices().Count;
            binding.id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(map.name + "/" + action.name + "/" + n)));
            int at = map.m_Bindings.Count;
            for (int i = map.m_Bindings.Count - 1; i >= 0; i--)
                if (map.m_Bindings[i].action == action.name) { at = i + 1; break; }
            map.m_Bindings.Insert(at, binding);
        }
    }
}
