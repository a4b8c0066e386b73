using System.Collections.Generic;

[System.Serializable]
public class BasketItem
{
    public string itemCode;  // The item code in the basket
    public int ItemQty;  // The item quantity
}
/// <summary>
/// Unity's built-in serializer does not handle Dictionary fields like basket.
/// </summary>
[System.Serializable]
public class BasketList
{
    public Dictionary<string, List<BasketItem>> basket;  // Dictionary with itemCode and list of items
}
