/*
 * When activated, replaces chosen material slots on a set of renderers with one shared material.
 * renderBoolList holds one flag per material slot of a renderer, and _materialSlots is indexed
 * like _myRenderers. OnValidate pads these lists to match the renderers and their material counts.
 * VirtualActivate runs OnValidate first, then swaps the flagged slots.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class renderBoolList {
    public List<bool> boolList = new List<bool>();
}

public class ChangeMaterialsOnRenderer : Activatable
{
    [SerializeField] private List<Renderer> _myRenderers;
    [SerializeField] public List<renderBoolList> _materialSlots;
    [SerializeField] private Material _newMaterial;

    public void OnValidate() {
        if (_myRenderers == null) {
            _myRenderers = new List<Renderer>();
        }

        if (_materialSlots == null) {
            _materialSlots = new List<renderBoolList>();
        }

        for (int i = 0; i < _myRenderers.Count; i++) {
            // The lists only grow and never shrink. New flags default to false, so slots added
            // later stay unchanged.
            while (_materialSlots.Count < i + 1) {
                _materialSlots.Add(new renderBoolList());
            }
            if (_materialSlots[i] == null) {
                _materialSlots[i] = new renderBoolList();
            }
            if (_myRenderers[i] != null && _myRenderers[i].sharedMaterials != null) {
                if (_materialSlots[i].boolList == null) {
                    _materialSlots[i].boolList = new List<bool>();
                }
                while (_materialSlots[i].boolList.Count < _myRenderers[i].sharedMaterials.Length) {
                    _materialSlots[i].boolList.Add(false);
                }
            }
        }
    }

    protected override void VirtualActivate() {
        base.VirtualActivate();
        OnValidate();
        for (int i = 0; i < _myRenderers.Count; i++) {
            if (_myRenderers[i] != null && _myRenderers[i].materials != null) {
                // materials returns a copy of the array, so edits go into newMatList and are
                // assigned back afterwards. For example, flags [false,true,false] replace only
                // slot 1.
                Material[] newMatList = _myRenderers[i].materials;
                for (int j = 0; j < newMatList.Length; j++) {
                    if (_materialSlots != null && _materialSlots.Count > i && _materialSlots[i] != null && _materialSlots[i].boolList != null && _materialSlots[i].boolList.Count > j && _materialSlots[i].boolList[j]) {
                        newMatList[j] = _newMaterial;
                    }
                }
                _myRenderers[i].materials = newMatList;
            }
        }
    }
}
