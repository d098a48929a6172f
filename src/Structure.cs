using System.Collections.Generic;
using UnityEngine;

public class Structure : ScriptableObject
{
    public List<InventoryItem> buildingIngredients = new List<InventoryItem>();
}
