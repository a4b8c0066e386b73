/*
 * Runs the admin editor for a shelf's item list: it fills dropdowns from StoreData, builds
 * draggable thumbnail elements in Container, and writes the final order back to the store model.
 * Each element in Container has a follower clone at the same sibling index under Follower_Parent,
 * and the change and save code depends on the two lists staying in step. Element and dropdown
 * GameObject names hold item codes, so the names carry the selection from the dropdowns to the
 * saved item ids. Show_Change_Admin_Items_Panel must record tmpChildIndex before
 * Apply_Item_Changes runs, and Update_Data_Locally writes locally before pushing to the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.IO;
using UnityEngine.XR;


namespace StoreManeger
{
    public class AdminItemUI : MonoBehaviour
    {
        #region Singleton Manager
        public static AdminItemUI ins;
        /// <summary>
        /// The instance is stored even when the component is disabled, so other scripts can still
        /// reach it; a disabled component also skips Start, so non-admins never build the dropdown
        /// lists.
        /// </summary>
        void Awake()
        {
            ins = this;

            if (Switch_Mode.isAdmin)
            {
                this.enabled = true;
            }
            else
            {
                this.enabled = false;
            }
        }
        #endregion

        #region DropDownList
        private List<string> m_ItemOptions = new List<string>();
        private List<string> m_TypeOptions = new List<string>();
        #endregion
        #region UI Localized Items
        public GameObject[] newElement;
        public GameObject newEmptyElement;

        public Dropdown Type_Dropdown;
        public Dropdown uiItemPrefab;
        public Dropdown Ch_Type_Dropdown;
        public Dropdown Ch_Item_Dropdown;
        public Dropdown[] NewuiItemPrefab;
        public RectTransform Content_Rect;
        public RectTransform dropdown_Rect;

        #endregion

        #region User Admin Panel Items
        public Item[] storeItems;
        #endregion 
        #region Container & Prefabes

        public GameObject Container;
        public GameObject uiElementPrefab;
        public GameObject uiElementPrefab_Follower;
        public GameObject uiElementEmptyPrefab;
        public GameObject uiItemAddContainer;

        public GameObject Follower_Parent;
        public RawImage Preview_Img;
        public RawImage Preview_Img2;

        #endregion
        /// <summary>
        /// Sibling index of the element being changed, set in Show_Change_Admin_Items_Panel and
        /// used by Apply_Item_Changes on both Container and Follower_Parent.
        /// </summary>
        int tmpChildIndex;
        #region  Settings & Panel
        public GameObject Admin_Panel;
        public GameObject Add_Items_Panel;
        public GameObject Change_Items_Panel;

        #endregion
        private void Start()
        {
            Type_Dropdown.ClearOptions();
            Ch_Type_Dropdown.ClearOptions();

            m_TypeOptions = new List<string> { "Pasta, rice, and cereals", "Bread and baked goods", "Household and cleaning", "Meat and fish", "Cans and jars", "Sauces and condiments", "Herbs and spices", "Frozen foods", "Personal care", "Baby products", "Snacks", "Drinks" };

            Type_Dropdown.AddOptions(m_TypeOptions);
            Ch_Type_Dropdown.AddOptions(m_TypeOptions);

            // Ids are looked up as the strings "1" to Count, so every key in that range must exist
            // or the indexer throws; option order follows id order.
            for (int i = 1; i < StoreData.itemsIdDictionary.Count + 1; i++)
            {
                m_ItemOptions.Add(StoreData.itemsIdDictionary[i.ToString()].info.nam);
            }
            Ch_Item_Dropdown.ClearOptions();

            Ch_Item_Dropdown.AddOptions(m_ItemOptions);

            // Room for 15 added dropdowns; Add_items_DropDown_Btn grows the array for more.
            NewuiItemPrefab = new Dropdown[15];
        }
        #region Items Manager 
        #region Admin Panel 
        public void Show_Add_New_Items_Panel()
        {
            // Indexing by i works because Destroy is deferred to the end of the frame, so
            // childCount and the sibling order stay the same during the loop.
            for (int i = 0; i < uiItemAddContainer.transform.childCount; i++)
            {
                Destroy(uiItemAddContainer.transform.GetChild(i).gameObject);
            }
            Add_Items_Panel.SetActive(true);
            Change_Items_Panel.SetActive(false);
        }
        public void Create_Items_In_Admin_Panel(string code)
        {
            // Instantiate parents the element at once, so the childCount used for the width below
            // already includes it.
            GameObject newEL = Instantiate(uiElementPrefab, Container.transform);
            newEL.name = code;
            GameObject newEL2 = Instantiate(uiElementPrefab_Follower, Follower_Parent.transform);

            if (XRSettings.enabled)
            {
                // The follower reference lets Remove_item destroy the clone through this component
                // before destroying the element.
                newEL.AddComponent<DraggableElement>();
                newEL.GetComponent<DraggableElement>().Container = Container;
                newEL.GetComponent<DraggableElement>().Follower = newEL2;
                // Child 1 is expected to be the delete button; Remove_item ignores the click
                // source and acts on the selected object named "Btn_Delete".
                newEL.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    Remove_item();
                });
                // The code argument is passed, but Show_Change_Admin_Items_Panel reads the
                // selected object's name and tag instead.
                newEL.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Show_Change_Admin_Items_Panel(code);
                });
            }
            else
            {
                newEL.AddComponent<DraggableElement>();
                newEL.GetComponent<DraggableElement>().Container = Container;
                newEL.GetComponent<DraggableElement>().Follower = newEL2;
                newEL.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(() =>
                {
                    Remove_item();

                });
                newEL.transform.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Show_Change_Admin_Items_Panel(code);
                });
            }

            StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
            newEL.transform.GetChild(0).GetComponent<RawImage>().texture = StoreData.itemsCodeDictionary[code].info.GetThump();
            newEL2.transform.GetChild(0).GetComponent<RawImage>().texture = StoreData.itemsCodeDictionary[code].info.GetThump();
            // Width is 150 per element, e.g. 4 elements give 600.
            Content_Rect.sizeDelta = new Vector2(0, 0);
            Content_Rect.sizeDelta = new Vector2(Container.transform.childCount * 150, 0);
        }
        #endregion
        #region Add Items

        public void Add_items_DropDown_Btn()
        {
            int count = uiItemAddContainer.transform.childCount;
            // Grows the array by one slot when the child count reaches its length, e.g. a 16th
            // dropdown resizes 15 to 16.
            if (count >= NewuiItemPrefab.Length) System.Array.Resize(ref NewuiItemPrefab, count + 1);
            NewuiItemPrefab[count] = Instantiate<Dropdown>(uiItemPrefab, uiItemAddContainer.transform);
            NewuiItemPrefab[count].ClearOptions();
            NewuiItemPrefab[count].AddOptions(m_ItemOptions);
            NewuiItemPrefab[count].enabled = true;
            NewuiItemPrefab[count].image.color = Color.white;
            // The lambda captures this call's count, so each dropdown updates its own slot.
            NewuiItemPrefab[count].onValueChanged.AddListener(delegate { Naming(count); });

            // The new dropdown's name is set from its current option right away, so
            // Update_admin_panel_items gets a code even if the user never changes it.
            string selectedItem = NewuiItemPrefab[count].options[NewuiItemPrefab[count].value].text;
            NewuiItemPrefab[count].name = StoreData.itemsNameDictionary[selectedItem].info.code;

            // Height is 75 per child, e.g. 3 dropdowns give 225.
            dropdown_Rect.sizeDelta = new Vector2(0, (dropdown_Rect.transform.childCount) * 75);
        }

        void Naming(int count)
        {
            string selectedItem = NewuiItemPrefab[count].options[NewuiItemPrefab[count].value].text;
            string newName = StoreData.itemsNameDictionary[selectedItem].info.code;
            NewuiItemPrefab[count].name = newName;
            StoreData.itemsCodeDictionary[NewuiItemPrefab[count].name].info.LoadThumpTexture();
            Preview_Img2.texture = StoreData.itemsCodeDictionary[NewuiItemPrefab[count].name].info.GetThump();
            // The thumbnail is shown at once and reloaded when the PNG appears on disk.
            StartCoroutine(Refresh_Thumb(count, newName));
        }
        /// <summary>
        /// After the wait it reads the dropdown's name again, so a selection changed in the
        /// meantime decides which thumbnail is loaded.
        /// </summary>
        IEnumerator Refresh_Thumb(int count, string code)
        {
            string thumpLocalPath = StoreDirectory.LocalAssetItemsThumpPath + code + ".png";
            // Polls each frame until the file exists at LocalAssetItemsThumpPath plus the code and
            // ".png".
            yield return new WaitUntil(() => File.Exists(thumpLocalPath));
            StoreData.itemsCodeDictionary[NewuiItemPrefab[count].name].info.LoadThumpTexture();
            Preview_Img2.texture = StoreData.itemsCodeDictionary[NewuiItemPrefab[count].name].info.GetThump();
            print("Thumb refreshed");

        }
        public void Update_admin_panel_items()
        {
            print(uiItemAddContainer.transform.childCount);
            // Each dropdown's name is an item code, so every row in the add panel becomes one new
            // element, in row order.
            for (int i = 0; i < uiItemAddContainer.transform.childCount; i++)
            {
                print(uiItemAddContainer.transform.GetChild(i).name);
                string selectedCode = uiItemAddContainer.transform.GetChild(i).name;
                Create_Items_In_Admin_Panel(selectedCode);
            }
            Add_Items_Panel.SetActive(false);
        }
        #endregion

        #region Change Items
        public void Show_Change_Admin_Items_Panel(string code)
        {
            Change_Items_Panel.SetActive(true);
            Add_Items_Panel.SetActive(false);
            // Only objects tagged "Admin_Item" are handled; any other selected object leaves the
            // panel open with nothing loaded.
            if (EventSystem.current.currentSelectedGameObject.tag == "Admin_Item")
            {
                tmpCode = EventSystem.current.currentSelectedGameObject.name;
                tmpSearchtxt = StoreData.itemsCodeDictionary[tmpCode].info.nam;
                tmpChildIndex = EventSystem.current.currentSelectedGameObject.transform.GetSiblingIndex();
                // Clears the InputField found at child index 2 of the item dropdown.
                Ch_Item_Dropdown.transform.GetChild(2).GetComponent<InputField>().text = "";
               

                for (int i = 0; i < Ch_Item_Dropdown.options.Count; i++)
                {
                    // Matches on the display name, so the first option with that name is chosen
                    // and the method returns; with no match only a warning is logged.
                    if (Ch_Item_Dropdown.options[i].text == tmpSearchtxt)
                    {
                        Ch_Item_Dropdown.value = i;
                        Ch_Item_Dropdown.RefreshShownValue();
                        return;
                    }

                }
                Debug.LogWarning("Option not found in the dropdownItems: " + tmpSearchtxt);



            }
        }
        string tmpCode = "";
        string tmpSearchtxt = "";
        /// <summary>
        /// Previews the chosen item in Preview_Img without changing any element; Apply_Item_Changes
        /// makes the change.
        /// </summary>
        public void Preview_Item()
        {
            string selectedItem = Ch_Item_Dropdown.options[Ch_Item_Dropdown.value].text;
            string newCode = StoreData.itemsNameDictionary[selectedItem].info.code;
            StoreData.itemsCodeDictionary[newCode].info.LoadThumpTexture();
            Preview_Img.texture = StoreData.itemsCodeDictionary[newCode].info.GetThump();
            StartCoroutine(Refresh_Thumb(newCode));
        }
        /// <summary>
        /// Same wait-and-reload as the other overload, but for a fixed code and Preview_Img.
        /// </summary>
        IEnumerator Refresh_Thumb(string code)
        {
            string thumpLocalPath = StoreDirectory.LocalAssetItemsThumpPath + code + ".png";
            yield return new WaitUntil(() => File.Exists(thumpLocalPath));
            StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
            Preview_Img.texture = StoreData.itemsCodeDictionary[code].info.GetThump();
            print("Thumb refreshed");
        }

        public void Apply_Item_Changes()
        {

            string selectedItem = Ch_Item_Dropdown.options[Ch_Item_Dropdown.value].text;
            string newCode = StoreData.itemsNameDictionary[selectedItem].info.code;
            // Renaming the element is what changes the saved data, since Update_Data_Locally maps
            // names to ids.
            Container.transform.GetChild(tmpChildIndex).name = newCode;
            StoreData.itemsCodeDictionary[newCode].info.LoadThumpTexture();
            Container.transform.GetChild(tmpChildIndex).GetChild(0).GetComponent<RawImage>().texture = StoreData.itemsCodeDictionary[newCode].info.GetThump();
            // The follower at the same index gets the same thumbnail so both copies match.
            Follower_Parent.transform.GetChild(tmpChildIndex).GetChild(0).GetComponent<RawImage>().texture = StoreData.itemsCodeDictionary[newCode].info.GetThump();

        }
        #endregion
        #region Change - Delete Items

        public void Remove_item()
        {


            if (EventSystem.current.currentSelectedGameObject.name == "Btn_Delete")
            {
                Destroy(EventSystem.current.currentSelectedGameObject.transform.parent.GetComponent<DraggableElement>().Follower);
                Destroy(EventSystem.current.currentSelectedGameObject.transform.parent.gameObject);
                // Destroy takes effect at the end of the frame, so childCount still counts the
                // removed element and one is subtracted.
                Content_Rect.sizeDelta = new Vector2((Container.transform.childCount - 1) * 150, 0);
            }

        }


        #endregion
        #region Update , Fetch Datas
        public void Update_Data_Locally()
        {
            // Ids are collected in sibling order, so dragging elements reorders the shelf.
            string[] itemIds = new string[Container.transform.childCount];
            for (int i = 0; i < Container.transform.childCount; i++)
            {
                itemIds[i] = StoreData.itemsCodeDictionary[Container.transform.GetChild(i).name].id.ToString();
            }
            // Admin_Control ids are 1-based; subtracting one turns them into array indices.
            int shelf_Id = Admin_Control.ins.shelf_id - 1;
            int board_Id = Admin_Control.ins.board_id - 1;
            print(board_Id.ToString() + "," + shelf_Id.ToString());
            // Shelf numbers above 11 are turned into an index within the board, assuming 12
            // shelves per board: board_id 2 and shelf_id 15 give board 1, shelf 14, then 14 - 12 =
            // 2.
            if(shelf_Id > 11)
            {
                shelf_Id -= board_Id * 12;
            }
            print("new shelf id :" + shelf_Id.ToString());
            StoreData.ins.theStore.boards[board_Id].shelves[shelf_Id].itemsids = itemIds;
            // Saved locally first, then the current shelf's ChargeShelf is enabled and the boards
            // are sent to the server.
            StoreDataUploader.ins.WriteToLocal();
            Admin_Control.ins.currentShelf.GetComponent<ChargeShelf>().enabled = true;
            Update_Server_Data();
        }
        /// <summary>
        /// Uploads the boards and clears the settings flag, so it can also be called alone after a
        /// local write.
        /// </summary>
        public void Update_Server_Data()
        {
            StoreDataUploader.ins.UpdateBoards();
            User_Settings.Is_Show_Settings = false;
        }
        #endregion
        #endregion
    }
}
