using System;
using System.Linq;

namespace StoreManeger
{
    /// <summary>
    /// One shelf of a board: its size (texts, as the layout file holds them) and the ids of the
    /// store items placed on it, left to right.
    /// </summary>
    [Serializable]
    public class Shelf
    {
        public int id;
        public string nam;
        public string w;
        public string h;
        public string d;
        public string[] itemsids;

        /// <summary>
        /// The shelf's items, looked up by id in the store read last.
        /// </summary>
        public Item[] Items()
        {
            return itemsids.Select(itemId => StoreData.itemsIdDictionary[itemId]).ToArray();
        }
    }
}
