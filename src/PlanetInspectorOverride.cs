/*
 * Adds a Generate Planet button under the default inspector of a PlanetTerrainGenerator that calls
 * GeneratePlanet on the inspected object when clicked.
 */
using UnityEditor;
using UnityEngine;

/// <summary>
/// Used for dev and debug
/// </summary>
[CustomEditor(typeof(PlanetTerrainGenerator))]
public class PlanetInspectorOverride : Editor
{
    public override void OnInspectorGUI()
    {
        base.OnInspectorGUI();

        PlanetTerrainGenerator planet = target as PlanetTerrainGenerator;

        if (GUILayout.Button("Generate Planet"))
        {
            planet.GeneratePlanet();
        }
    }
}
