/*
 * Draws the default inspector for a Structure and adds an editable list of its building
 * ingredients below it. Each entry shows item data and stack size fields with a Set Null button,
 * or a Create Item button when it is null; Add Item appends a null entry and Remove Item drops the
 * last one. Changes are made directly on the target, so it is marked dirty when any control
 * changes.
 */
using UnityEditor;
using UnityEngine;

[CustomEditor(typeof(Structure))]
public class StructureInspectorOverride : Editor
{
    public override void OnInspectorGUI()
    {
        base.OnInspectorGUI();

        Structure structure = target as Structure;

        EditorGUILayout.Space();

        for (int i = 0; i < structure.buildingIngredients.Count; ++i)
        {
            if (structure.buildingIngredients[i] != null)
            {
                structure.buildingIngredients[i].rawItemData = (RawItemData)EditorGUILayout.ObjectField("Item Data", structure.buildingIngredients[i].rawItemData, typeof(RawItemData), false);
                structure.buildingIngredients[i].stackSize = EditorGUILayout.IntField("Stack Size", structure.buildingIngredients[i].stackSize);

                if (GUILayout.Button("Set Null"))
                {
                    structure.buildingIngredients[i] = null;
                }
            }
            else
            {
                if (GUILayout.Button("Create Item"))
                {
                    structure.buildingIngredients[i] = new InventoryItem();
                }
            }
        }

        EditorGUILayout.Space();

        if (GUILayout.Button("Add Item"))
        {
            structure.buildingIngredients.Add(null);
        }

        // Shown only when the list is non-empty, so RemoveAt never gets index -1.
        if (structure.buildingIngredients.Count > 0)
        {
            if (GUILayout.Button("Remove Item"))
            {
                structure.buildingIngredients.RemoveAt(structure.buildingIngredients.Count - 1);
            }
        }

        if (GUI.changed)
        {
            EditorUtility.SetDirty(target);
        }
    }
}
