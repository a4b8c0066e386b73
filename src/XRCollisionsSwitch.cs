/*
 * For customers only, turns physics on or off for the player's shopping cart. Enabling turns on
 * its box collider and adds a heavy, damped Rigidbody if it has none; disabling turns the collider
 * off and destroys the Rigidbody. In admin mode, both calls do nothing.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using StoreManeger;
using UnityEngine.XR.Interaction.Toolkit;

public class XRCollisionsSwitch : MonoBehaviour
{
    public void Enable_Collision()
    {
        if (!Switch_Mode.isAdmin)
        {
            Player_references.ins.Shopping_Cart.GetComponent<BoxCollider>().enabled = true;
            // The check stops repeated enable calls from adding a second Rigidbody.
            if (!Player_references.ins.Shopping_Cart.GetComponent<Rigidbody>())
            {
                Player_references.ins.Shopping_Cart.AddComponent<Rigidbody>();
                Player_references.ins.Shopping_Cart.GetComponent<Rigidbody>().mass = 50;
                Player_references.ins.Shopping_Cart.GetComponent<Rigidbody>().drag = 10;
                // Rotation on every axis and vertical movement are frozen, so the cart can only
                // slide across the floor plane.
                Player_references.ins.Shopping_Cart.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ | RigidbodyConstraints.FreezePositionY;
            }
        }
    }
    public void Disable_Collision()
    {
        if (!Switch_Mode.isAdmin)
        {
            Player_references.ins.Shopping_Cart.GetComponent<BoxCollider>().enabled = false;
            if (Player_references.ins.Shopping_Cart.GetComponent<Rigidbody>())
            {
                // Destroy takes effect at the end of the frame, so the Rigidbody is still present
                // for the rest of it.
                Destroy(Player_references.ins.Shopping_Cart.GetComponent<Rigidbody>());
            }
        }
    }
}
