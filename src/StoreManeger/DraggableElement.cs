using UnityEngine;
using UnityEngine.EventSystems;

namespace StoreManeger
{
    /// <summary>
    /// Lets an admin item element be dragged to a new place among Container's children; its
    /// Follower takes the same place among its own siblings. The order is what
    /// Update_Data_Locally saves.
    /// </summary>
    public class DraggableElement : MonoBehaviour, IDragHandler
    {
        public GameObject Container;
        public GameObject Follower;

        /// <summary>
        /// The new place is the number of other elements left of the pointer.
        /// </summary>
        public void OnDrag(PointerEventData eventData)
        {
            int newIndex = 0;
            foreach (Transform element in Container.transform)
            {
                if (element != transform && element.position.x < eventData.position.x)
                    newIndex++;
            }
            transform.SetSiblingIndex(newIndex);
            Follower.transform.SetSiblingIndex(newIndex);
        }
    }
}
