using System;

namespace StoreManeger
{
    /// <summary>
    /// A store's own item (the store items file): its price, dates and layers, and the catalogue
    /// entry of its code in info.
    /// </summary>
    [Serializable]
    public class Item
    {
        public int id;
        public string code;
        public string p_d;
        public string e_d;
        public string price;
        public string dprt;
        public string category;
        public string parent;
        public string desc;
        public string note;
        public string layers;
        public ItemInfo info;
    }
}
