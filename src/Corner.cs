/*
 * Holds a grid point's world position and its terrain membership flag.
 */
using UnityEngine;

public class Corner
{
    public bool inTerrain;

    public Vector3Int positionInWorld = new Vector3Int(0, 0, 0);
}
