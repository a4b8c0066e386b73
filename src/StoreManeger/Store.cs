using System;

namespace StoreManeger
{
    /// <summary>
    /// A store's layout as kept in its layout file (Store-{id}.json): its boards in id order.
    /// </summary>
    [Serializable]
    public class Store
    {
        public Board[] boards;
    }
}
