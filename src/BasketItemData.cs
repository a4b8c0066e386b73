/// <summary>
/// One order line as SendOrder sends it: the item's name, how many, and the unit price.
/// </summary>
[System.Serializable]
public class BasketItemData
{
    public string ItemName;
    public int quantity;
    public float price;
}
