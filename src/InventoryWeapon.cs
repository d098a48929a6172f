using System;

[Serializable]
public class InventoryWeapon : InventoryItem
{
}
