using System;
using UnityEngine;

public class BaseInventory : ScriptableObject
{
    public InventorySlot[] inventorySlots;
}

[Serializable]
public class InventorySlot
{
    public InventoryItem item;
}
