using UnityEngine;

// An item asset: inventory items, slots and ingredients point at it.
public class RawItemData : ScriptableObject
{
}
