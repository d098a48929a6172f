/*
 * Links two corners and stores a point along the line between them. RecalculateEdgeMidPoints
 * recomputes that point and carries over the existing offset of the randomised copy.
 */
using UnityEngine;

public class Edge
{
    public Corner startCorner;
    public Corner endCorner;
    public Vector3 midpointPosition = new Vector3(0, 0, 0);
    public Vector3 midpointPositionRandom = new Vector3(0, 0, 0);

    public float midPercent = 0.5f;

    public int timesUsedForTriangles = 0;

    public void RecalculateEdgeMidPoints()
    {
        // The offset is taken before midpointPosition changes, so the randomised point keeps its
        // displacement.
        Vector3 originalToRandom = midpointPositionRandom - midpointPosition;

        // With corners (0,0,0) and (2,0,0), midPercent 0.5 and scale (1,2,1), the result is
        // (1,0,0).
        midpointPosition = Vector3.Lerp(startCorner.positionInWorld, endCorner.positionInWorld, midPercent);
        midpointPosition = new Vector3(midpointPosition.x * WorldTerrainManager.worldInstance.transform.localScale.x,
                                       midpointPosition.y * WorldTerrainManager.worldInstance.transform.localScale.y,
                                       midpointPosition.z * WorldTerrainManager.worldInstance.transform.localScale.z);

        midpointPositionRandom = midpointPosition + originalToRandom;
    }
}
