using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;

namespace StoreManeger
{
    /// <summary>
    /// Loads the stores table, each store's layout and items and the items catalogue from the
    /// server into local files, and reads one store from those files into theStore, storeItems and
    /// the lookup dictionaries. Also holds the customer's store choice (dropdown_Stores on the
    /// login scene's Store_Frame).
    /// </summary>
    public class StoreData : MonoBehaviour
    {
        public static StoreData ins;

        public static Dictionary<string, Board> BoardIdDictionary = new Dictionary<string, Board>();
        public static Dictionary<string, Item> itemsIdDictionary = new Dictionary<string, Item>();
        public static Dictionary<string, Item> itemsCodeDictionary = new Dictionary<string, Item>();
        public static Dictionary<string, Item> itemsNameDictionary = new Dictionary<string, Item>();

        [Serializable]
        public class StoreDetails
        {
            public int id;
            public string name;
            public string type;
        }

        [Serializable]
        public class StoresTable
        {
            public List<StoreDetails> rows = new List<StoreDetails>();
        }

        public TMP_Dropdown dropdown_Stores;

        public StoresTable tableData = new StoresTable();
        public string Status;
        public bool storeDataIsLoaded;
        public int selected_store_id;
        public Store theStore;
        public Item[] storeItems;

        static string ItemsInfoPath => StoreDirectory.LocalAssetsPath + "ItemsInfo.json";

        private void Awake()
        {
            ins = this;
        }

        private void Start()
        {
            dropdown_Stores.onValueChanged.AddListener(Choose_Store);
            StartCoroutine(FetchDataFromServer());
        }

        public IEnumerator FetchDataFromServer()
        {
            storeDataIsLoaded = false;
            Status = "Getting stores ...";
            UnityWebRequest www = UnityWebRequest.Get(StoreDirectory.PhpPath + "GetStores.php");
            yield return www.SendWebRequest();
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error getting stores: " + www.error);
                Status = "Error getting stores, try Refresh";
                yield break;
            }
            tableData = JsonUtility.FromJson<StoresTable>(www.downloadHandler.text);

            yield return FetchItemsInfo();
            string itemsInfo = File.Exists(ItemsInfoPath) ? File.ReadAllText(ItemsInfoPath) : null;

            foreach (StoreDetails store in tableData.rows)
            {
                Status = "Getting store (" + store.name + ") ...";
                string layout = null;
                yield return GetStoreFile("Store-" + store.id + ".json", json => layout = json);
                if (layout != null)
                {
                    File.WriteAllText(StoreDirectory.LocalAssetsPath + "Store-" + store.id + ".json", layout);
                }

                // The catalogue is merged into the store's items; when they can't be had, into the
                // local copy, or into none. With no catalogue, the items are kept as they are.
                string itemsFile = StoreDirectory.itemsJsonFileName + "-" + store.id + ".json";
                string items = null;
                yield return GetStoreFile(itemsFile, json => items = json);
                if (items == null)
                {
                    items = File.Exists(StoreDirectory.LocalAssetsPath + itemsFile) ? File.ReadAllText(StoreDirectory.LocalAssetsPath + itemsFile) : "[]";
                }
                File.WriteAllText(StoreDirectory.LocalAssetsPath + itemsFile, itemsInfo == null ? items : JSONComparer.ins.UpdateSubJson(itemsInfo, items));
            }

            Fill_Stores_Dropdown();
            Status = "Getting stores ready .. Done";
            storeDataIsLoaded = true;
        }

        IEnumerator GetStoreFile(string fileName, Action<string> result)
        {
            using (UnityWebRequest www = UnityWebRequest.Get(StoreDirectory.WebAssetsPath + "stores/" + fileName))
            {
                yield return www.SendWebRequest();
                if (www.result == UnityWebRequest.Result.Success)
                {
                    result(www.downloadHandler.text);
                }
                else
                {
                    Debug.LogWarning("Error getting " + fileName + ": " + www.error);
                }
            }
        }

        /// <summary>
        /// Saves the catalogue (fetch_items.php) to the local items info file. Runs inside the
        /// caller's coroutine, so it also works after the login scene is gone.
        /// </summary>
        public IEnumerator FetchItemsInfo()
        {
            Status = "Getting items info ...";
            using (UnityWebRequest www = UnityWebRequest.Get(StoreDirectory.PhpPath + "fetch_items.php"))
            {
                yield return www.SendWebRequest();
                if (www.result == UnityWebRequest.Result.Success)
                {
                    File.WriteAllText(ItemsInfoPath, www.downloadHandler.text);
                }
                else
                {
                    Debug.LogError("Error getting items info: " + www.error);
                }
            }
        }

        /// <summary>
        /// Reads store id's layout and items from the local files, gives each item its catalogue
        /// entry, and refills the dictionaries.
        /// </summary>
        public void ReadFromLocal(int id)
        {
            theStore = JsonUtility.FromJson<Store>(File.ReadAllText(StoreDirectory.LocalAssetsPath + "Store-" + id + ".json"));
            storeItems = JsonMapper.ToObject<Item[]>(File.ReadAllText(StoreDirectory.LocalAssetsPath + StoreDirectory.itemsJsonFileName + "-" + id + ".json"));

            Dictionary<string, ItemInfo> itemsInfo = new Dictionary<string, ItemInfo>();
            foreach (ItemInfo info in JsonMapper.ToObject<ItemInfo[]>(File.ReadAllText(ItemsInfoPath)))
            {
                itemsInfo[info.code] = info;
            }

            BoardIdDictionary.Clear();
            itemsIdDictionary.Clear();
            itemsCodeDictionary.Clear();
            itemsNameDictionary.Clear();
            foreach (Board board in theStore.boards)
            {
                BoardIdDictionary[board.id.ToString()] = board;
            }
            foreach (Item item in storeItems)
            {
                // An item no longer in the catalogue keeps its code as its name.
                item.info = itemsInfo.TryGetValue(item.code, out ItemInfo info) ? info : new ItemInfo { code = item.code, nam = item.code };
                itemsIdDictionary[item.id.ToString()] = item;
                itemsCodeDictionary[item.code] = item;
                itemsNameDictionary[item.info.nam] = item;
            }
        }

        public string Get_Store_Type(int id)
        {
            return tableData.rows.Find(row => row.id == id).type;
        }

        void Fill_Stores_Dropdown()
        {
            dropdown_Stores.ClearOptions();
            dropdown_Stores.AddOptions(new List<string> { "Choose a store" }.Concat(tableData.rows.Select(row => row.name)).ToList());
            dropdown_Stores.value = 0;
            Choose_Store(0);
        }

        /// <summary>
        /// The customer's store: option 0 is the prompt, option i the i-th store of the table.
        /// Shopping can start once a store is chosen and the avatar is ready.
        /// </summary>
        void Choose_Store(int index)
        {
            selected_store_id = index > 0 ? tableData.rows[index - 1].id : 0;
            if (selected_store_id > 0)
            {
                ReadFromLocal(selected_store_id);
            }
            Login.ins.Btn_Start_Shopping.interactable = selected_store_id > 0 && AvatarDownloader.ins.is_Avatar_Downloaded;
        }
    }
}
