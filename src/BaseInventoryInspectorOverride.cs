/*
 * Draws the default inspector for a BaseInventory, then, for every slot, either editing fields for
 * the slot's item or a button that creates one. Edits are written straight onto the target object,
 * so it is marked dirty at the end for Unity to save them.
 */
using UnityEditor;
using UnityEngine;

/// <summary>
/// This will allow inventory items for scriptable objects to be set in the inspector
/// </summary>
[CustomEditor(typeof(BaseInventory))]
public class BaseInventoryInspectorOverride : Editor
{
    public override void OnInspectorGUI()
    {
        base.OnInspectorGUI();

        BaseInventory inventory = target as BaseInventory;
        for (int i = 0; i < inventory.inventorySlots.Length; ++i)
        {
            // A slot with no item shows only Create Item; Set Null clears the slot, so the next
            // redraw shows that button instead of the fields.
            if (inventory.inventorySlots[i].item != null)
            {
                inventory.inventorySlots[i].item.rawItemData = (RawItemData)EditorGUILayout.ObjectField("Item Data", inventory.inventorySlots[i].item.rawItemData, typeof(RawItemData), false);
                inventory.inventorySlots[i].item.stackSize = EditorGUILayout.IntField("Stack Size", inventory.inventorySlots[i].item.stackSize);

                if (GUILayout.Button("Set Null"))
                {
                    inventory.inventorySlots[i].item = null;
                }
            }
            else
            {
                if (GUILayout.Button("Create Item"))
                {
                    inventory.inventorySlots[i].item = new InventoryItem();
                }
            }
        }

        if (GUI.changed)
        {
            EditorUtility.SetDirty(target);
        }
    }
}
