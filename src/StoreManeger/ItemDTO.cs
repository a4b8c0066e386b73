namespace StoreManeger
{
    /// <summary>
    /// What the store items file holds for one item: the Item without its catalogue info, in the
    /// field order JSONComparer writes.
    /// </summary>
    public class ItemDTO
    {
        public int id;
        public string code;
        public string desc;
        public string note;
        public string p_d;
        public string e_d;
        public string price;
        public string dprt;
        public string category;
        public string parent;
        public string layers;

        public ItemDTO(Item item)
        {
            id = item.id;
            code = item.code;
            desc = item.desc;
            note = item.note;
            p_d = item.p_d;
            e_d = item.e_d;
            price = item.price;
            dprt = item.dprt;
            category = item.category;
            parent = item.parent;
            layers = item.layers;
        }
    }
}
