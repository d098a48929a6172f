using System;

[Serializable]
public class InventoryItem
{
    public RawItemData rawItemData;
    public int stackSize;
}
