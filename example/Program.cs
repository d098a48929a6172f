// The host's part, Unity's in the game: builds the scene that Unity would load, then runs commands (see README.md).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

public class Scene
{
    public WorldTerrainManager world;
    public PlayerMovement player;
    public CameraMovement cameraMovement;
    // What `inspect` and typed asset names can name.
    public Dictionary<string, Object> objects = new Dictionary<string, Object>();

    public Scene()
    {
        Engine.Reset();
        GameObject worldObject = new GameObject("World");
        objects["World"] = world = worldObject.AddComponent<WorldTerrainManager>();
        objects["Planet"] = worldObject.AddComponent<PlanetTerrainGenerator>();
        worldObject.AddComponent<DEBUG_CrossDrawer>();
        world.DEBUG_terrainDebugMode = true;
        world.DEBUG_specificChunk = new Vector3Int(1, 1, 1);
        world.DEBUG_specificBlock = new Vector3Int(0, 12, 0);

        GameObject playerObject = new GameObject("Player");
        playerObject.transform.localPosition = new Vector3(16, 31, 16);
        playerObject.AddComponent<Rigidbody>();
        Transform body = new GameObject("Body").transform;
        body.parent = playerObject.transform;
        cameraMovement = new GameObject("Camera").AddComponent<CameraMovement>();
        cameraMovement.transform.parent = body;
        cameraMovement.player = player = playerObject.AddComponent<PlayerMovement>();
        player.groundCheck = playerObject.transform;
        player.groundMask = 1;
        // Serialized private fields, as Unity's scene loading sets them.
        foreach (var (field, value) in new (string, object)[] { ("bodyController", body), ("cameraController", cameraMovement), ("chunkFinderRadius", 8f), ("jetSpeed", 20f), ("timeTakenForJetMatch", 0.3f), ("timeTakenForAirResistance", 0.03f) })
            typeof(PlayerMovement).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(player, value);

        RawItemData ore = ScriptableObject.CreateInstance<RawItemData>();
        objects[ore.name = "Ore"] = ore;
        BaseInventory inventory = ScriptableObject.CreateInstance<BaseInventory>();
        inventory.inventorySlots = new[] { new InventorySlot(), new InventorySlot() };
        objects["Inventory"] = inventory;
        objects["Structure"] = ScriptableObject.CreateInstance<Structure>();
        objects["Equipper"] = new GameObject("Equipper").AddComponent<DEBUG_ForceWeaponEquipper>();
        Engine.Frame();
    }

    // Inputs are key names, held through the frames, or axes as "Name=value".
    public string Frames(int count, params string[] inputs)
    {
        Input.held.Clear();
        Input.last.Clear();
        Input.axes.Clear();
        foreach (string[] input in inputs.Select(input => input.Split('=')))
        {
            if (input.Length == 2) Input.axes[input[0]] = float.Parse(input[1]);
            else Input.held.Add(input[0]);
        }
        for (int i = 0; i < count; i++) Engine.Frame();
        return $"position {player.transform.position} gravity {player.gravitationalDirection} grounded {player.isGrounded} camera {cameraMovement.transform.forward} chunks {world.chunks.Count} triangles {world.chunks.Values.Sum(chunk => chunk.referentialMeshTriangles.Count / 3)}";
    }

    // Each label is clicked, or takes the typed value: a number, or an object's name.
    public string Inspect(string name, params string[] labels)
    {
        Object target = objects[name];
        GUI.pending.Clear();
        GUI.changed = false;
        EditorUtility.dirty.Clear();
        Debug.lines.Clear();
        foreach (string[] label in labels.Select(label => label.Split('=')))
            GUI.pending[label[0]] = label.Length == 1 ? (object)true : double.TryParse(label[1], out double number) ? (object)number : objects[label[1]];
        Editor.CreateEditor(target).OnInspectorGUI();

        string Describe(IEnumerable<InventoryItem> items) => "[" + string.Join(", ", items.Select(item => item == null ? "null" : $"{item.GetType().Name}({item.rawItemData?.name}, {item.stackSize})")) + "]";
        string lists = target switch
        {
            BaseInventory inventory => " slots " + Describe(inventory.inventorySlots.Select(slot => slot.item)),
            Structure structure => " ingredients " + Describe(structure.buildingIngredients),
            DEBUG_ForceWeaponEquipper equipper => " items " + Describe(equipper.items) + " weapons " + Describe(equipper.weapons),
            _ => ""
        };
        return $"lines [{string.Join(", ", Debug.lines.GroupBy(line => line.color).Select(group => $"{group.Key} x{group.Count()}"))}] dirty {EditorUtility.dirty.Contains(target)}{lists}";
    }
}

public static class Program
{
    public static void Main()
    {
        Scene scene = new Scene();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] items = line.Split(';');
            string[] command = items[0].Split(' ');
            try
            {
                Console.WriteLine(command[0] == "frames" ? scene.Frames(int.Parse(command[1]), items[1..]) : scene.Inspect(command[1], items[1..]));
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + (e.InnerException ?? e).Message);
            }
        }
    }
}
