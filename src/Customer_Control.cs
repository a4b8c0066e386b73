using System.Globalization;
using StoreManeger;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Customer-only item choice: a click on a shelf section (desktop) or the right ray (XR,
/// VR_Select_Item) shows the item in Item_Info_Panel and makes it the one Add_To_Cart adds. In XR a
/// grabbable copy is put in front of the shelf, to be dropped in the cart. Also opens and closes
/// the cart panel.
/// </summary>
public class Customer_Control : MonoBehaviour
{
    public static Customer_Control ins;

    public GameObject Cart_Panel;

    [Header("Item Info Panel")]
    public Text txt_Item_Name;
    public Text txt_Item_Price;
    public Text txt_Item_Desc;
    public RawImage Img_Item_Thumb;

    private void Awake()
    {
        ins = this;
        // Like Admin_Control, Update runs only in the mode it serves.
        enabled = !Switch_Mode.isAdmin;
    }

    private void Update()
    {
        if (!Input.GetMouseButtonDown(0) || User_Settings.Is_Show_Settings || Basket_Items.ins.Show_Cart_Panel)
            return;
        if (EventSystem.current.IsPointerOverGameObject())
            return;
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out RaycastHit raycastHit))
        {
            Show_Item(raycastHit.collider);
        }
    }

    public void Showing_shoppingCart_Panel()
    {
        Basket_Items.ins.Show_Cart_Panel = !Basket_Items.ins.Show_Cart_Panel;
        Cart_Panel.SetActive(Basket_Items.ins.Show_Cart_Panel);
        Basket_Items.ins.Item_Info_Panel.SetActive(false);
        Basket_Items.ins.Show_Items_Panel = false;
    }

    /// <summary>
    /// Called on the select press and release; only a ray that holds nothing and points at a shelf
    /// section does something, so the press that grabs the copy and its release leave it alone.
    /// </summary>
    public void VR_Select_Item()
    {
        var rayInteractor = XR_References.instance.rayInteractor_right;
        if (rayInteractor.hasSelection || !rayInteractor.TryGetCurrent3DRaycastHit(out RaycastHit raycastHit))
            return;
        Item item = Show_Item(raycastHit.collider);
        if (item == null)
            return;

        GameObject copy = GameObject.CreatePrimitive(PrimitiveType.Cube);
        copy.name = item.code;
        copy.transform.position = raycastHit.point - rayInteractor.transform.forward * 0.1f;
        copy.transform.localScale = new Vector3(float.Parse(item.info.w, CultureInfo.InvariantCulture), float.Parse(item.info.h, CultureInfo.InvariantCulture), float.Parse(item.info.d, CultureInfo.InvariantCulture));
        // Kinematic, so it waits in the air for the grab instead of falling.
        copy.AddComponent<Rigidbody>().isKinematic = true;
        copy.AddComponent<GrabReleaseCheck>().XR_Origin = XR_References.instance.XR_Origin;
    }

    /// <summary>
    /// A shelf section is a group tagged "Item" named code + "-Group". Returns its item, or null
    /// for anything else.
    /// </summary>
    Item Show_Item(Collider hit)
    {
        if (hit.tag != "Item" || !StoreData.itemsCodeDictionary.TryGetValue(hit.name.Replace("-Group", ""), out Item item))
            return null;

        txt_Item_Name.text = item.info.nam;
        txt_Item_Price.text = "$" + item.price;
        txt_Item_Desc.text = item.desc;
        item.info.LoadThumpTexture();
        Img_Item_Thumb.texture = item.info.GetThump();
        Basket_Items.ins._Cart_Item_Name = item.info.nam;
        Basket_Items.ins.Item_Info_Panel.SetActive(true);
        Basket_Items.ins.Show_Items_Panel = true;
        return item;
    }
}
