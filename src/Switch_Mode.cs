/*
 * Holds a global admin flag and, in a static field, the most recently awakened instance.
 */
using UnityEngine;
using StoreManeger;

public class Switch_Mode : MonoBehaviour
{
    public static bool isAdmin = false;

    public static Switch_Mode ins;
    private void Awake()
    {
        ins = this;
    }
}
