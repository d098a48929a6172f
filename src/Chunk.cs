using System.Collections.Generic;
using UnityEngine;

public class Chunk : MonoBehaviour
{
    public Vector3Int gridIndex;

    public List<Block> blocks = new List<Block>();
    public List<Edge> internalEdges = new List<Edge>();

    public List<Edge> referentialMeshVertexHolders = new List<Edge>();
    public List<int> referentialMeshTriangles = new List<int>();

    /// <summary>
    /// Remeshes from the corners as they are: each used internal edge holds one vertex, shared by its triangles.
    /// </summary>
    public void TerrainChanged()
    {
        internalEdges.ForEach(edge => edge.timesUsedForTriangles = 0);

        List<int> edgeTriangles = new List<int>();
        blocks.ForEach(block => edgeTriangles.AddRange(block.CalculateTrianglesFromBlock()));
        edgeTriangles.ForEach(i => internalEdges[i].timesUsedForTriangles++);

        int[] vertexOfEdge = new int[internalEdges.Count];
        referentialMeshVertexHolders = new List<Edge>();

        for (int i = 0; i < internalEdges.Count; i++)
        {
            if (internalEdges[i].timesUsedForTriangles > 0)
            {
                vertexOfEdge[i] = referentialMeshVertexHolders.Count;
                referentialMeshVertexHolders.Add(internalEdges[i]);
            }
        }

        referentialMeshTriangles = edgeTriangles.ConvertAll(i => vertexOfEdge[i]);

        Mesh mesh = new Mesh
        {
            vertices = referentialMeshVertexHolders.ConvertAll(edge => edge.midpointPositionRandom - transform.localPosition).ToArray(),
            triangles = referentialMeshTriangles.ToArray()
        };
        GetComponent<MeshFilter>().mesh = mesh;
        GetComponent<MeshCollider>().sharedMesh = mesh;
    }

    public Chunk CheckForNearbyChunk(Vector3Int offset)
    {
        return WorldTerrainManager.worldInstance.chunks.GetValueOrDefault(gridIndex + offset);
    }
}
