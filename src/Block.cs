/*
 * Computes the triangles one cubic cell of terrain contributes, as indices into its chunk's shared
 * edge list. It packs the eight corner states into a number, reads that row of
 * TerrainConfigurationArray, and maps each local edge through edges into myChunk.internalEdges.
 */
using System.Collections.Generic;
using UnityEngine;

public class Block
{
    public Vector3Int positionInChunk;

    public Chunk myChunk;

    public List<Corner> corners = new List<Corner>();
    public List<Edge> edges = new List<Edge>();

    public int terrainState = 0;

    public List<int> triangles = new List<int>();
    public List<Vector2> UVs = new List<Vector2>();

    public Mesh mesh = new Mesh();

    public List<int> CalculateTrianglesFromBlock()
    {
        terrainState = 0;

        for (int i = 0; i < 8; i++)
        {
            int stateModifier = 0;

            if (!corners[i].inTerrain)
            {
                stateModifier = 1;
            }

            // Bit i is set when corner i is outside terrain, so corners 0 and 3 outside give 1 + 8
            // = 9; the result spans 0..255, and corners must hold at least eight entries.
            terrainState += (int)Mathf.Pow(2, i) * stateModifier;
        }

        List<int> incompleteTris = new List<int>();

        for (int i = 0; i < 16; i++)
        {
            // A value of -1 marks an unused slot; any other value is used as an index into edges.
            if (TerrainConfigurationArray.terrainArray[terrainState, i] != -1)
            {
                incompleteTris.Add(TerrainConfigurationArray.terrainArray[terrainState, i]);
            }
        }

        List<int> correctedTris = new List<int>();

        for (int i = 0; i < incompleteTris.Count; i++)
        {
            // List.IndexOf returns -1 if this edge is not in internalEdges.
            correctedTris.Add(myChunk.internalEdges.IndexOf(edges[incompleteTris[i]]));
        }

        return correctedTris;
    }
}
