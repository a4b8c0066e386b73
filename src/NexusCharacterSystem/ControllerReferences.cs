/*
 * Static slots for the head and hand transforms, which SystemDetection fills after spawning the
 * rig.
 */
using UnityEngine;

namespace NexusCharacterSystem
{
    public class ControllerReferences : MonoBehaviour
    {
        public static ControllerReferences instance;

        [Header("Controllers")]
        public static Transform ik_Head;
        public static Transform ik_Right;
        public static Transform ik_Left;
    }
}
