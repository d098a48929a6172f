using System.Collections.Generic;
using UnityEngine;

public class DEBUG_ForceWeaponEquipper : MonoBehaviour
{
    public List<InventoryItem> items = new List<InventoryItem>();
    public List<InventoryWeapon> weapons = new List<InventoryWeapon>();
}
