// Stand-in for the XR Interaction Toolkit's UI parts (UnityEngine.XR.Interaction.Toolkit.UI): XRUIInputModule, TrackedDeviceGraphicRaycaster.
using UnityEngine.EventSystems;

namespace UnityEngine.XR.Interaction.Toolkit.UI
{
    /// <summary>The XR UI input module; the Player's clicks do the pointing.</summary>
    public class XRUIInputModule : BaseInputModule { }

    /// <summary>Lets XR pointers reach a canvas; the callers only add it (a BaseRaycaster in Unity).</summary>
    public class TrackedDeviceGraphicRaycaster : UIBehaviour { }
}
