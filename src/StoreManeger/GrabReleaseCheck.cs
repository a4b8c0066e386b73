/*
 * A grabbable store item that decides on release whether it goes into the cart or is thrown away.
 * While it is held, its trigger collider lets OnTriggerEnter and OnTriggerExit track overlap with
 * an object named "tmpCart", which tints the item green and sets is_in_cart. On release, snap
 * turning comes back; outside the cart the shared Basket_Items panel state is cleared and the item
 * destroyed, inside it Add_To_Cart runs and the collider and color are restored.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using Unity.XR.CoreUtils;
namespace StoreManeger
{
    public class GrabReleaseCheck : XRGrabInteractable
    {
        public XROrigin XR_Origin;
        /// <summary>
        /// Set only by the two trigger callbacks and read once at release, so it reflects the last
        /// cart overlap.
        /// </summary>
        private bool is_in_cart;

        /// <summary>
        /// Snap turning is disabled while an item is held, and the item's collider becomes a
        /// trigger so OnTriggerEnter can detect the cart.
        /// </summary>
        protected override void OnSelectEntered(SelectEnterEventArgs args)
        {
            base.OnSelectEntered(args);
            XR_References.instance.XR_Origin.GetComponent<SnapTurnProviderBase>().enabled = false;
            GetComponent<BoxCollider>().isTrigger = true;
        }

       protected override void OnSelectExited(SelectExitEventArgs args)
        {
            base. OnSelectExited(args);
            XR_References.instance.XR_Origin.GetComponent<SnapTurnProviderBase>().enabled = true;
            if (!is_in_cart)
            {
                Basket_Items.ins.Item_Info_Panel.SetActive(false);
                Basket_Items.ins.Show_Items_Panel = false;
                Basket_Items.ins.Show_Cart_Panel = false;
                Basket_Items.ins._Cart_Item_Name = "";
                Destroy(this.gameObject);
            }
            else
            {
                Basket_Items.ins.Add_To_Cart();
                GetComponent<BoxCollider>().isTrigger = false;
                // Resets the green tint set while the item overlapped the cart.
                GetComponent<MeshRenderer>().materials[0].color = Color.white;
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (other.name == "tmpCart")
            {
                is_in_cart = true;
                GetComponent<MeshRenderer>().materials[0].color = Color.green;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.name == "tmpCart")
            {
                is_in_cart = false;
                GetComponent<MeshRenderer>().materials[0].color = Color.white;
            }
        }
    }
}
