/*
 * Tests a chunked planet world, player movement and item inspectors through a Scene harness that
 * builds the world, steps frames with named inputs and presses inspector buttons by name.
 * WorldTests raycasts against layer mask 1 and reads chunk triangle lists to check the generated
 * mesh. PlayerTests runs 70 frames in its constructor, so every player test starts from that
 * state. ItemInspectorTests checks the text that Scene.Inspect returns. Tests touch shared static
 * state such as Console, Physics and Debug.lines, so the assembly attribute turns off parallel
 * runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WorldTests
{
    /// <summary>
    /// The tests treat this point as the planet's centre, so a distance of about 11 to 13 from it
    /// counts as the surface.
    /// </summary>
    internal static readonly Vector3 centre = new Vector3(16, 16, 16);

    /// <summary>
    /// Each chunk's triangle list holds three vertex indices per triangle, so Count / 3 summed over
    /// all chunks gives the total triangle count.
    /// </summary>
    internal static int Triangles(Scene scene) => scene.world.chunks.Values.Sum(chunk => chunk.referentialMeshTriangles.Count / 3);

    /// <summary>
    /// Maps a raycast hit to the three Edge objects behind the hit triangle. Triangle t uses
    /// entries 3t to 3t + 2 of the chunk's index list, so triangleIndex 4 reads entries 12, 13 and
    /// 14. The hit collider must carry a Chunk.
    /// </summary>
    internal static Edge[] HitEdges(RaycastHit hit)
    {
        Chunk chunk = hit.collider.GetComponent<Chunk>();
        return Enumerable.Range(0, 3).Select(k => chunk.referentialMeshVertexHolders[chunk.referentialMeshTriangles[3 * hit.triangleIndex + k]]).ToArray();
    }

    [Fact]
    public void StartBuildsAClosedOutwardPlanetWhoseTrianglesMapBackToEdges()
    {
        Scene scene = new Scene();
        Assert.Equal(8, scene.world.chunks.Count);
        foreach (Vector3 outward in new[] { Vector3.up, Vector3.down, new Vector3(-1, 1, -1).normalized })
        {
            // The ray starts 20 units out and is 20 long, so any hit lies between the start point
            // and the centre.
            Assert.True(Physics.Raycast(centre + outward * 20, -outward, out RaycastHit hit, 20, 1));
            Assert.InRange(Vector3.Distance(hit.point, centre), 11, 13);
            // A dot product above 0.4 means the surface normal faces away from the centre.
            Assert.True(Vector3.Dot(hit.normal, outward) > 0.4f);
            Vector3[] v = HitEdges(hit).Select(edge => edge.midpointPositionRandom).ToArray();
            // The hit point must lie, to 3 decimals, on the plane through the three edges'
            // randomised midpoints, which shows those midpoints are the mesh vertices.
            Assert.Equal(0, Vector3.Dot(hit.point - v[0], Vector3.Cross(v[1] - v[0], v[2] - v[0]).normalized), 3);
        }

        // Each side of a triangle, across chunks too, is met once the other way round.
        List<(Edge, Edge)> sides = scene.world.chunks.Values.SelectMany(chunk => chunk.referentialMeshTriangles.Select((vertex, i) =>
            (chunk.referentialMeshVertexHolders[vertex], chunk.referentialMeshVertexHolders[chunk.referentialMeshTriangles[i - i % 3 + (i + 1) % 3]]))).ToList();
        // Vertex i is paired with the next vertex of its triangle, i - i % 3 + (i + 1) % 3. For
        // example, i = 5 pairs with 3, so the last vertex wraps to the first. With no duplicate
        // directed sides and every reverse present, the surface is closed and consistently wound.
        HashSet<(Edge, Edge)> distinct = new HashSet<(Edge, Edge)>(sides);
        Assert.Equal(sides.Count, distinct.Count);
        Assert.All(sides, side => Assert.Contains((side.Item2, side.Item1), distinct));
    }

    [Fact]
    public void ABlockWithCorner2OutOfTerrainGivesRow4OnItsChunksEdges()
    {
        // The block is built by hand: it gets 12 edges and 8 corners, and only corner 2 lies
        // outside the terrain.
        Block block = new Block { myChunk = new Chunk() };
        for (int i = 0; i < 12; i++) block.edges.Add(new Edge());
        for (int i = 0; i < 8; i++) block.corners.Add(new Corner { inTerrain = i != 2 });
        // The chunk holds the same edges in reverse, so block edge k sits at chunk position 11 -
        // k.
        block.myChunk.internalEdges.AddRange(Enumerable.Reverse(block.edges));
        Assert.Equal(new[] { 10, 9, 1 }, block.CalculateTrianglesFromBlock());
        Assert.Equal(4, block.terrainState);
    }

    [Theory]
    [InlineData("Show Corner States", 0, 1, 0)]
    [InlineData("Show Edge States", 0, 1, 0)]
    [InlineData("Show Block Terrain Types", 1, 0.92f, 0.016f)]
    [InlineData("Show Implied Chunks", 1, 1, 1)]
    [InlineData("Show Specific Chunk Geometry", 0, 0, 1)]
    [InlineData("Show Specific Block Geometry", 1, 0.92f, 0.016f)]
    public void WorldInspectorDrawsDebugLines(string button, float r, float g, float b)
    {
        new Scene().Inspect("World", button);
        // The test passes if any recorded line has exactly the expected colour.
        Assert.Contains(Debug.lines, line => line.color == new Color(r, g, b));
    }

    [Fact]
    public void WorldInspectorUpdatesRegeneratesAndNormalises()
    {
        Scene scene = new Scene();
        // Once every corner is cleared, UpdateTerrain must leave all meshes empty.
        foreach (Corner corner in scene.world.corners.Values) corner.inTerrain = false;
        scene.Inspect("World", "UpdateTerrain");
        Assert.Equal(0, Triangles(scene));

        Chunk chunk = scene.world.chunks[Vector3Int.zero];
        scene.Inspect("World", "Regenerate World");
        // UnityEngine.Object converts to false once destroyed, so regenerating must replace the
        // old chunk object.
        Assert.False(chunk);
        Assert.True(Triangles(scene) > 1000);

        chunk = scene.world.chunks[Vector3Int.zero];
        Edge edge = chunk.referentialMeshVertexHolders[0];
        // At scale 2 the corner midpoint doubles, but the random offset (midpointPositionRandom -
        // midpointPosition) is added unscaled.
        Vector3 expected = Vector3.Lerp(edge.startCorner.positionInWorld, edge.endCorner.positionInWorld, 0.5f) * 2 + edge.midpointPositionRandom - edge.midpointPosition;
        scene.world.transform.localScale = new Vector3(2, 2, 2);
        scene.Inspect("World", "Normalise Edges");
        // Mesh vertex 0 belongs to vertex holder 0, the edge read above.
        Assert.True(Vector3.Distance(expected, chunk.GetComponent<MeshFilter>().mesh.vertices[0]) < 1e-4f);
    }

    [Fact]
    public void PlanetInspectorRegeneratesAtTheNewRadius()
    {
        // After regenerating with radius 8, the downward ray should meet the top of the surface
        // near y = 16 + 8.
        new Scene().Inspect("Planet", "planetRadius=8", "Generate Planet");
        Assert.True(Physics.Raycast(new Vector3(16, 31, 16), Vector3.down, out RaycastHit hit, 31, 1));
        Assert.InRange(hit.point.y, 23, 25);
    }

    [Fact]
    public void TheHostRunsTypedCommands()
    {
        StringWriter output = new StringWriter();
        // The host reads commands from standard input: it steps 70 frames, then presses Create
        // Item on the Inventory inspector, and the output should report grounded state and the
        // inventory contents.
        Console.SetIn(new StringReader("frames 70\ninspect Inventory;Create Item\n"));
        Console.SetOut(output);
        Program.Main();
        Assert.Contains("grounded True", output.ToString());
        Assert.Contains("dirty True slots [InventoryItem(, 0), null]", output.ToString());
    }
}

public class PlayerTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own scene.
    /// </summary>
    Scene scene = new Scene();
    PlayerMovement player;
    Transform body, camera;
    Rigidbody rigidbody;

    /// <summary>
    /// After 70 frames the player has landed, and the walk test checks that it is grounded.
    /// </summary>
    public PlayerTests()
    {
        scene.Frames(70);
        player = scene.player;
        camera = scene.cameraMovement.transform;
        body = camera.parent;
        rigidbody = player.GetComponent<Rigidbody>();
    }

    [Fact]
    public void LookPitchesTheCameraAndYawsTheBodyWhichTakesBothInZeroGravity()
    {
        float yaw = body.localEulerAngles.y;
        scene.Frames(1, "Mouse Y=-30", "Mouse X=20");
        // A Mouse Y of -30 pitches the camera up to 30 degrees, and Mouse X yaws the body. The %
        // 360 handles wraparound.
        Assert.Equal(30, camera.localEulerAngles.x, 2);
        Assert.Equal((yaw + 20) % 360, body.localEulerAngles.y, 2);

        // Mouse 2 switches to zero gravity, after which pitch goes to the body as well: 30 + 10 =
        // 40 in total.
        scene.Frames(1, "mouse 2");
        scene.Frames(1, "Mouse Y=-10");
        Assert.Equal(40, body.localEulerAngles.x + camera.localEulerAngles.x, 2);
    }

    [Fact]
    public void WalkLandsAndFollowsTheSurfaceRoundThePlanet()
    {
        Assert.True(player.isGrounded && player.gravitationalDirection.y < -0.9f);
        Vector3 start = player.transform.position;
        scene.Frames(120, "Vertical=1");
        Vector3 inward = (WorldTests.centre - player.transform.position).normalized;
        Assert.True(Vector3.Distance(start, player.transform.position) > 10);
        Assert.InRange(Vector3.Distance(player.transform.position, WorldTests.centre), 10.5f, 13);
        Assert.True(Vector3.Dot(player.transform.up, inward) < -0.4f && player.transform.up.y < 0.7f);
    }

    [Fact]
    public void JumpLeavesTheGroundOnlyFromTheGround()
    {
        float height = player.transform.position.y;
        scene.Frames(10, "space");
        Assert.False(player.isGrounded);
        Assert.True(player.transform.position.y > height + 1);

        // One 1/60 frame of 9.81 gravity along gravitationalDirection is all that should change,
        // so a second jump in the air adds nothing.
        Vector3 velocity = rigidbody.velocity + 9.81f / 60 * player.gravitationalDirection;
        scene.Frames(1, "space");
        Assert.True(Vector3.Distance(velocity, rigidbody.velocity) < 1e-3f);
    }

    [Fact]
    public void JetsReachZeroGravityWhereTheyBrakeAndDragSlows()
    {
        scene.Frames(1, "Mouse Y=-30");
        // Holding left shift for 100 frames lifts the player into zero gravity, and the earlier
        // camera pitch is then carried by the body.
        scene.Frames(100, "left shift");
        Assert.Equal(Vector3.zero, player.gravitationalDirection);
        Assert.Equal(30, body.localEulerAngles.x, 2);
        float speed = rigidbody.velocity.magnitude;
        scene.Frames(1);
        // Drag scales speed by 1 - 0.3/60 each frame. For example, a speed of 6 becomes 5.97.
        // Braking with space adds 3 more, giving 1 - 3.3/60.
        Assert.Equal((1 - 0.3f / 60) * speed, rigidbody.velocity.magnitude, 3);
        speed = rigidbody.velocity.magnitude;
        scene.Frames(1, "space");
        Assert.Equal((1 - 3.3f / 60) * speed, rigidbody.velocity.magnitude, 3);
        Vector3 velocity = rigidbody.velocity;
        scene.Frames(1, "left ctrl");
        // After drag is removed from the velocity, left ctrl adds -10/60 along body.up in one
        // frame.
        Assert.Equal(-10f / 60, Vector3.Dot(rigidbody.velocity - velocity * (1 - 0.3f / 60), body.up), 3);
    }

    [Fact]
    public void DigClearsTheHitCornersAndCreatesNeighbourChunksButNotAtTheSky()
    {
        int triangles = WorldTests.Triangles(scene);
        // Digging while looking up at the sky hits nothing, so the triangle count stays the same.
        scene.Frames(1, "Mouse Y=30", "mouse 0");
        Assert.Equal(triangles, WorldTests.Triangles(scene));

        scene.Frames(1, "Mouse Y=-90");
        // This finds the triangle that the next dig will hit along the camera's view.
        Physics.Raycast(player.transform.position, camera.forward, out RaycastHit hit, Mathf.Infinity, 1);
        Edge[] edges = WorldTests.HitEdges(hit);
        StringWriter log = new StringWriter();
        // Console output is captured so the log message for a missing neighbour chunk can be
        // checked.
        Console.SetOut(log);
        scene.Frames(1, "mouse 0");
        Assert.All(edges, edge => Assert.False(edge.startCorner.inTerrain || edge.endCorner.inTerrain || edge.timesUsedForTriangles > 0));
        // Digging creates neighbour chunks, raising the count from 8 to 27.
        Assert.Equal(27, scene.world.chunks.Count);
        Assert.Contains("no chunk found in", log.ToString());
    }

    [Fact]
    public void GravityFlipsToZeroAndBackOnlyInDebugMode()
    {
        Vector3 gravity = player.gravitationalDirection;
        scene.Frames(1, "mouse 2");
        Assert.Equal(Vector3.zero, player.gravitationalDirection);
        scene.Frames(1, "mouse 2");
        Assert.Equal(gravity, player.gravitationalDirection);
        // With debug mode off, mouse 2 must leave gravity unchanged.
        scene.world.DEBUG_terrainDebugMode = false;
        scene.Frames(1, "mouse 2");
        Assert.Equal(gravity, player.gravitationalDirection);
    }

    [Fact]
    public void LandingFromZeroGravityEasesTheCameraBackToPitchOnly()
    {
        scene.Frames(1, "mouse 2");
        scene.Frames(1, "Mouse Y=-20");
        scene.Frames(1, "Mouse X=30");
        // Two frames of left ctrl bring the player back under gravity while the camera still has
        // yaw or roll.
        scene.Frames(2, "left ctrl");
        Assert.NotEqual(Vector3.zero, player.gravitationalDirection);
        Assert.NotEqual(0, camera.localEulerAngles.y + camera.localEulerAngles.z);
        scene.Frames(600);
        // After 600 frames the camera's right axis matches the body's, so only pitch remains on
        // the camera.
        Assert.Equal(1, Vector3.Dot(camera.right, body.right), 4);
    }
}

public class ItemInspectorTests
{
    Scene scene = new Scene();

    [Fact]
    public void InventorySlotsAreCreatedSetAndEmptied()
    {
        scene.Inspect("Inventory", "Create Item");
        // Inspect returns a text dump ending in the dirty flag and the slot list. Setting Item
        // Data and Stack Size fills the created slot.
        Assert.EndsWith("dirty True slots [InventoryItem(Ore, 5), null]", scene.Inspect("Inventory", "Item Data=Ore", "Stack Size=5"));
        Assert.EndsWith("True slots [null, null]", scene.Inspect("Inventory", "Set Null"));
    }

    [Fact]
    public void StructureIngredientsAreAddedSetEmptiedAndRemoved()
    {
        // Removing an item from an empty ingredient list leaves it empty.
        Assert.EndsWith("ingredients []", scene.Inspect("Structure", "Remove Item"));
        scene.Inspect("Structure", "Add Item");
        scene.Inspect("Structure", "Create Item");
        Assert.EndsWith("True ingredients [InventoryItem(Ore, 3)]", scene.Inspect("Structure", "Item Data=Ore", "Stack Size=3"));
        Assert.EndsWith("ingredients [null]", scene.Inspect("Structure", "Set Null"));
        Assert.EndsWith("ingredients []", scene.Inspect("Structure", "Remove Item"));
    }

    [Fact]
    public void EquipperItemsAndWeaponsAreAddedCreatedSetAndRemoved()
    {
        scene.Inspect("Equipper", "Add Item", "Add Weapon");
        scene.Inspect("Equipper", "Create Item", "Create Weapon");
        // A created item or weapon starts with empty data and a stack size of 0, until Item Data
        // is set.
        Assert.EndsWith("True items [InventoryItem(Ore, 0)] weapons [InventoryWeapon(, 0)]", scene.Inspect("Equipper", "Item Data=Ore"));
        Assert.EndsWith("items [null] weapons [InventoryWeapon(, 0)]", scene.Inspect("Equipper", "Set Null"));
        Assert.EndsWith("items [] weapons []", scene.Inspect("Equipper", "Remove Item", "Remove Weapon"));
    }
}
