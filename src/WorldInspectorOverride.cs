/*
 * Adds debug buttons under the default inspector of a WorldTerrainManager, each calling one method
 * on the static WorldTerrainManager.worldInstance when clicked. The calls go through that static
 * field rather than target, so they act on whichever manager it holds, which need not be the one
 * being inspected.
 */
using UnityEditor;
using UnityEngine;

//custom interface for viewing and debugging the world in the inspector
[CustomEditor(typeof(WorldTerrainManager))]
public class WorldInspectorOverride : Editor
{
    public override void OnInspectorGUI()
    {
        base.OnInspectorGUI();

        // Each button runs its call only on the GUI pass in which it is clicked; nothing here
        // marks the object dirty or records an undo step.
        if (GUILayout.Button("Show Corner States"))
        {
            WorldTerrainManager.worldInstance.DEBUG_ShowCornerStates();
        }

        if (GUILayout.Button("Show Edge States"))
        {
            WorldTerrainManager.worldInstance.DEBUG_ShowEdges();
        }

        if (GUILayout.Button("Show Block Terrain Types"))
        {
            WorldTerrainManager.worldInstance.DEBUG_ShowBlockTypes();
        }

        if (GUILayout.Button("Show Implied Chunks"))
        {
            WorldTerrainManager.worldInstance.DEBUG_ShowImpliedChunks();
        }

        if (GUILayout.Button("Show Specific Chunk Geometry"))
        {
            WorldTerrainManager.worldInstance.DEBUG_ShowChunkGeometry();
        }

        if (GUILayout.Button("Show Specific Block Geometry"))
        {
            WorldTerrainManager.worldInstance.DEBUG_ShowBlockGeometry();
        }

        if (GUILayout.Button("UpdateTerrain"))
        {
            WorldTerrainManager.worldInstance.GlobalTerrainChanged();
        }

        if (GUILayout.Button("Regenerate World"))
        {
            WorldTerrainManager.worldInstance.DEBUG_RegenerateWorld();
        }

        if (GUILayout.Button("Normalise Edges"))
        {
            WorldTerrainManager.worldInstance.RestoreAllEdges();
        }
    }
}
