/*
 * Routes UI button calls by the static admin flag. Admins get their three panels closed or their
 * selection routine; customers get the shopping cart panel or item selection.
 */
using StoreManeger;
using UnityEngine;

public class UISwitch : MonoBehaviour
{
    public void UISwitching()
    {
        if (Switch_Mode.isAdmin)
        {
            AdminItemUI.ins.Admin_Panel.SetActive(false);
            AdminItemUI.ins.Add_Items_Panel.SetActive(false);
            AdminItemUI.ins.Change_Items_Panel.SetActive(false);
        }
        // This is a second test of the flag rather than an else, so exactly one branch runs unless
        // the first branch changes the flag.
        if (!Switch_Mode.isAdmin)
        {
            Customer_Control.ins.Showing_shoppingCart_Panel();
        }
    }

    public void Admin_ItemsSelecting()
    {
        if (Switch_Mode.isAdmin)
        {
            Admin_Control.ins.VR_Admin_Selection();
        }
    }
    public void Customer_ItemSelecting()
    {
        if (!Switch_Mode.isAdmin)
        {
            Customer_Control.ins.VR_Select_Item();
        }
    }
    public void Customer_ItemRelease()
    {
        if (!Switch_Mode.isAdmin)
        {
            // Release calls the same routine as selecting.
            Customer_Control.ins.VR_Select_Item();
        }
    }
}
