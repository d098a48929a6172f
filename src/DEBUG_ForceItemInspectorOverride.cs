/*
 * Draws the default inspector for a DEBUG_ForceWeaponEquipper, then two editable lists below it:
 * items holding InventoryItem entries and weapons holding InventoryWeapon entries. Each entry is
 * shown as editing fields or, when null, as a create button, and the buttons under each list
 * either append a null entry or drop the last one. Edits are written straight onto the target,
 * which is then marked dirty so they are saved.
 */
using UnityEditor;
using UnityEngine;

/// <summary>
/// This will allow weapons and items for scriptable objects to be set in the inspector
/// </summary>
[CustomEditor(typeof(DEBUG_ForceWeaponEquipper))]
public class DEBUG_ForceItemInspectorOverride : Editor
{
    public override void OnInspectorGUI()
    {
        base.OnInspectorGUI();

        DEBUG_ForceWeaponEquipper combatForceItems = target as DEBUG_ForceWeaponEquipper;

        EditorGUILayout.Space();

        for (int i = 0; i < combatForceItems.items.Count; ++i)
        {
            if (combatForceItems.items[i] != null)
            {
                combatForceItems.items[i].rawItemData = (RawItemData)EditorGUILayout.ObjectField("Item Data", combatForceItems.items[i].rawItemData, typeof(RawItemData), false);
                combatForceItems.items[i].stackSize = EditorGUILayout.IntField("Stack Size", combatForceItems.items[i].stackSize);

                if (GUILayout.Button("Set Null"))
                {
                    combatForceItems.items[i] = null;
                }
            }
            else
            {
                if (GUILayout.Button("Create Item"))
                {
                    combatForceItems.items[i] = new InventoryItem();
                }
            }
        }

        EditorGUILayout.Space();

        if (GUILayout.Button("Add Item"))
        {
            // New entries start as null, so on the next redraw the loop above shows Create Item
            // for them rather than fields.
            combatForceItems.items.Add(null);
        }

        // Guarding on Count keeps RemoveAt from being called with index -1 on an empty list, which
        // would throw; with three entries the button removes index 2.
        if (combatForceItems.items.Count > 0)
        {
            if (GUILayout.Button("Remove Item"))
            {
                combatForceItems.items.RemoveAt(combatForceItems.items.Count - 1);
            }
        }

        EditorGUILayout.Space();
        EditorGUILayout.Space();
        EditorGUILayout.Space();

        for (int i = 0; i < combatForceItems.weapons.Count; ++i)
        {
            if (combatForceItems.weapons[i] != null)
            {
                combatForceItems.weapons[i].rawItemData = (RawItemData)EditorGUILayout.ObjectField("Item Data", combatForceItems.weapons[i].rawItemData, typeof(RawItemData), false);
                combatForceItems.weapons[i].stackSize = EditorGUILayout.IntField("Stack Size", combatForceItems.weapons[i].stackSize);

                if (GUILayout.Button("Set Null"))
                {
                    combatForceItems.weapons[i] = null;
                }
            }
            else
            {
                if (GUILayout.Button("Create Weapon"))
                {
                    // Weapon slots are filled with InventoryWeapon, whereas the items list above
                    // uses InventoryItem.
                    combatForceItems.weapons[i] = new InventoryWeapon();
                }
            }
        }

        EditorGUILayout.Space();

        if (GUILayout.Button("Add Weapon"))
        {
            combatForceItems.weapons.Add(null);
        }

        if (combatForceItems.weapons.Count > 0)
        {
            if (GUILayout.Button("Remove Weapon"))
            {
                combatForceItems.weapons.RemoveAt(combatForceItems.weapons.Count - 1);
            }
        }

        if (GUI.changed)
        {
            EditorUtility.SetDirty(target);
            serializedObject.ApplyModifiedProperties();
        }
    }
}
