using UnityEngine;

public class PlanetTerrainGenerator : MonoBehaviour
{
    public Vector3 planetCentre = new Vector3(16, 16, 16);
    public float planetRadius = 12;

    /// <summary>
    /// Puts every corner of the world within planetRadius of planetCentre in terrain, and the rest out of it.
    /// </summary>
    public void GeneratePlanet()
    {
        foreach (Corner corner in WorldTerrainManager.worldInstance.corners.Values)
        {
            corner.inTerrain = Vector3.Distance(corner.positionInWorld, planetCentre) <= planetRadius;
        }

        WorldTerrainManager.worldInstance.GlobalTerrainChanged();
    }
}
