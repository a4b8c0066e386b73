using System.Collections.Generic;
using StoreManeger;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The customer's cart: one row per item under _Container (a Cart_Item_Prefab copy: child 0 the
/// price "$3.35", 1 the quantity, 3 the name, 8 the item code). On entering the store it rebuilds
/// the rows from the user's saved basket for that store.
/// </summary>
public class Basket_Items : MonoBehaviour
{
    public static Basket_Items ins;

    [Header("Cart")]
    public GameObject _Container;
    public GameObject Cart_Item_Prefab;
    public int Basket_Items_Count;
    public Button Check_Out_btn;

    [Header("Cart Cover (order sending)")]
    public GameObject Cart_Panel_Cover;
    public GameObject Tick_Img;
    public GameObject Error_Img;
    public GameObject Load_Img;

    [Header("Item Info")]
    public GameObject Item_Info_Panel;
    public Button Btn_Add_To_Cart;

    [Header("State")]
    public bool Show_Items_Panel;
    public bool Show_Cart_Panel;
    public string _Cart_Item_Name;

    private void Awake()
    {
        ins = this;
    }

    private void Start()
    {
        Btn_Add_To_Cart.onClick.AddListener(Add_To_Cart);
        if (!Switch_Mode.isAdmin && !string.IsNullOrEmpty(GetUsersData.ins.GetBasketString(Login.ins.userID)))
        {
            GetUsersData.ins.GetBasketItemsById(Login.ins.userID, StoreData.ins.selected_store_id);
            foreach (BasketItem saved in GetUsersData.ins.GetBasketItems() ?? new List<BasketItem>())
            {
                if (StoreData.itemsCodeDictionary.ContainsKey(saved.itemCode))
                {
                    Add_Row(StoreData.itemsCodeDictionary[saved.itemCode], saved.ItemQty);
                }
            }
        }
        Check_Out_btn.interactable = _Container.transform.childCount > 0;
    }

    /// <summary>
    /// Puts the chosen item (_Cart_Item_Name) in the cart and closes its info panel.
    /// </summary>
    public void Add_To_Cart()
    {
        Add_Row(StoreData.itemsNameDictionary[_Cart_Item_Name], 1);
        Check_Out_btn.interactable = true;
        Item_Info_Panel.SetActive(false);
        Show_Items_Panel = false;
    }

    /// <summary>
    /// The same item again only raises its row's quantity.
    /// </summary>
    void Add_Row(Item item, int quantity)
    {
        foreach (Transform row in _Container.transform)
        {
            if (row.GetChild(8).GetComponent<Text>().text == item.code)
            {
                Text rowQuantity = row.GetChild(1).GetComponent<Text>();
                rowQuantity.text = (int.Parse(rowQuantity.text) + quantity).ToString();
                return;
            }
        }
        GameObject newRow = Instantiate(Cart_Item_Prefab, _Container.transform);
        newRow.transform.GetChild(0).GetComponent<Text>().text = "$" + item.price;
        newRow.transform.GetChild(1).GetComponent<Text>().text = quantity.ToString();
        newRow.transform.GetChild(3).GetComponent<Text>().text = item.info.nam;
        newRow.transform.GetChild(8).GetComponent<Text>().text = item.code;
        Basket_Items_Count = _Container.transform.childCount;
    }
}
