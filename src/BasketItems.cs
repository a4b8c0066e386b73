/// <summary>
/// Wrapper so JsonUtility can write the order lines; SendOrder strips it to a bare array.
/// </summary>
[System.Serializable]
public class BasketItems
{
    public BasketItemData[] ItemsData;
}
