/*
 * Drives an admin screen for editing a store's catalogue. It covers a general item list fetched
 * from a server script and a per-store list of items with prices, dates and layers held in
 * StoreData. Start picks a store (a chooser for the super admin, whose AdminOwn is 9999, otherwise
 * the admin's own store), fills the dropdowns and wires the buttons and dropdowns to the methods
 * below. Adding, updating and deleting general items go through SendDataToServer, which then
 * uploads or deletes the thumbnail and bundle or image, refetches the list, and merges new codes
 * into the local store JSON before uploading it. Store item edits are written to that same local
 * JSON file and uploaded by SaveUpdatedFields. Login.ins.AdminOwn, Selected_Store, the preview
 * sprites and the input fields are shared state that these coroutines read at different moments,
 * so the order of steps inside each one matters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Collections.Generic;
using TMPro;
using System.Linq;
using System.Collections;
using StoreManeger;
using System;
using System.IO;
using SimpleFileBrowser;
using UnityEngine.SceneManagement;
using LitJson;


public class ItemsEditor : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake so other scripts can reach this editor.
    /// </summary>
    public static ItemsEditor ins;

    [Header("Dropdown Lists")]
    [SerializeField] private TMP_Dropdown dropdownItems;
    [SerializeField] private TMP_Dropdown dropdownItemsSort;
    [SerializeField] private TMP_Dropdown dropdownType;
    [SerializeField] private TMP_Dropdown dropdownBundleOS;
    [SerializeField] private TMP_Dropdown dropdownStores;

    [Header("General Items Fields")]
    [SerializeField] private TMP_InputField inputCode;
    [SerializeField] private TMP_InputField inputName;
    [SerializeField] private TMP_InputField inputBrand;
    [SerializeField] private TMP_InputField inputWeight;
    [SerializeField] private TMP_InputField inputWidth;
    [SerializeField] private TMP_InputField inputHeight;
    [SerializeField] private TMP_InputField inputDepth;
    [SerializeField] private TMP_InputField inputDesc;
    [SerializeField] private TMP_InputField inputNote;

    [Header("Custom Store Items Fields")]
    [SerializeField] private TMP_InputField inputCode2;
    [SerializeField] private TMP_InputField inputP_D;
    [SerializeField] private TMP_InputField inputE_D;
    [SerializeField] private TMP_InputField inputPrice;
    [SerializeField] private TMP_InputField inputDprt;
    [SerializeField] private TMP_InputField inputCate;
    [SerializeField] private TMP_InputField inputParent;
    [SerializeField] private TMP_InputField inputDesc2;
    [SerializeField] private TMP_InputField inputNote2;
    [SerializeField] private TMP_InputField inputLayer;

    [Header("Nav / Control Buttons")]
    public Button BtnAdd;
    public Button BtnUpdate;
    public Button BtnDelete;
    public Button BtnAddNew;
    public Button BtnCancel;
    public Button BtnChangeThumb;
    public Button BtnChangeBundle;
    public Button BtnAdd2;
    public Button BtnUpdate2;
    public Button BtnDelete2;

    [Header("UI Frames - Panels - Images")]
    public GameObject Frame_ItemInfo;
    public GameObject Frame_ItemSort;
    public GameObject Frame_Cover;
    public GameObject MainButtonSection;
    public GameObject AddNewSection;
    public GameObject ThumbUploadSection;
    public GameObject ImgUploadSection;
    public GameObject ImgLoad;
    public GameObject ImgTick;
    public GameObject ImgError;

    public GameObject BtnEditYouritem;
    public GameObject BtnGotoStore;
    public GameObject BtnGeneralItems;
    public GameObject SelectStoreSection;
    public GameObject ButtonsSection;

    [Header("Misc")]
    public Text txt_Status;
    public Text txtProgress;
    public Image ImgPreview;
    public Image BundlePreview;
    public Image BundleIcon;
    public Image ImageIcon;
    public Image ThumbImg;
    public Image NoThumbImg;

    public List<TMP_InputField> inputFields;

    private List<ItemData> items = new List<ItemData>();
    /// <summary>
    /// Item type codes offered in dropdownType. UpdateFields matches an item's type string against
    /// these texts, and Load_thumb, SwitchItemType and Uploading_Thumb branch on "0" (3D bundle)
    /// and "11" (2D image).
    /// </summary>
    private string[] options = new string[] { "0", "11" };
    /// <summary>
    /// Target platforms in dropdownBundleOS. SwitchBundleOS turns each one into a bundleCustomPath
    /// such as "assetbundles/android".
    /// </summary>
    private string[] bundleOptions = new string[] { "win", "android", "webgl" };

    /// <summary>
    /// Server folder for bundle uploads. Start sets it to "assetbundles/win" to match the first OS
    /// option.
    /// </summary>
    private string bundleCustomPath;
    /// <summary>
    /// Maps a dropdownStores option index to a store id, filled in the order of
    /// StoreData.ins.tableData.rows. For example, rows with ids 4 and 9 give {0:4, 1:9}.
    /// </summary>
    private Dictionary<int, int> dropdownIndexToIdMap = new Dictionary<int, int>();
    /// <summary>
    /// Store id last picked through HandleDropdownSelection. Load_thumb and Update_StoreItems_JSON
    /// reread this store's local data when the admin is the super admin.
    /// </summary>
    private int Selected_Store;
    private StoreManeger.Item[] itemsSortList;
    /// <summary>
    /// Base for the add, update and delete requests in SendDataToServer; FetchItems reads from
    /// StoreDirectory.PhpPath instead.
    /// </summary>
    private string baseUrl = "https://store.example/res/PHPScripts/";
    /// <summary>
    /// Raw JSON array last returned by fetch_items.php, kept so SendDataToServer can pass it to
    /// Update_StoreItems_JSON.
    /// </summary>
    private string items_Info;


    /// <summary>
    /// Extension filter for the next file dialog: ".png" for thumbs and 2D images, ".bundle" for 3D
    /// bundles.
    /// </summary>
    private string dialogExtension;
    /// <summary>
    /// Either "Thumb" or "Bundle". It decides whether a picked file goes to ImgPreview or
    /// BundlePreview, and whether bundleFilePath is set.
    /// </summary>
    private string dialogType;
    private Coroutine loadThumb; // the running Load_thumb
    /// <summary>
    /// Local path of the bundle picked in the dialog. Uploading_Thumb uploads it for type "0"
    /// items.
    /// </summary>
    string bundleFilePath;
    /// <summary>
    /// Records which frame was showing when AddNew opened the add section, so CloseAddNewSection
    /// can return to it.
    /// </summary>
    bool Item_Sort_Mode;
    /// <summary>
    /// False only when AdminOwn was 9999 at Start. It decides whether data is reread for AdminOwn
    /// or for Selected_Store.
    /// </summary>
    bool isNormalAdmin;
    /// <summary>
    /// True while Uploading_Thumb is sending files, so FetchItems does not drop the cover in the
    /// middle of an upload.
    /// </summary>
    bool isUploadingImage;


    private void Awake()
    {
        ins = this;
    }


    /// <summary>
    /// A normal admin gets their store's data read from disk and the item list fetched right away.
    /// The super admin first sees the store chooser and fetches only after Show_Editor_Buttons. The
    /// stores dropdown is filled in both cases but is shown only to the super admin. The
    /// dropdownStores listener is added after the first HandleDropdownSelection call, so that first
    /// selection is made by a direct call.
    /// </summary>
    private void Start()
    {
        if (StoreManeger.Login.ins.AdminOwn == 9999)
        {
            SelectStoreSection.SetActive(true);
            ButtonsSection.SetActive(false);
            BtnEditYouritem.SetActive(true);
            BtnGotoStore.SetActive(true);
            BtnGeneralItems.SetActive(true);
            isNormalAdmin = false;
        }
        else
        {
            SelectStoreSection.SetActive(false);
            ButtonsSection.SetActive(true);
            BtnEditYouritem.SetActive(true);
            BtnGotoStore.SetActive(true);
            BtnGeneralItems.SetActive(false);

            isNormalAdmin = true;

            StoreData.ins.ReadFromLocal(Login.ins.AdminOwn);
            ClearInputs2();
            StartCoroutine(FetchItems());
        }

        dropdownStores.ClearOptions(); // Clear any existing options

        // Each row's position in the dropdown becomes its key in dropdownIndexToIdMap. For a
        // normal admin whose id has no row, FirstOrDefault below returns a default pair with Key
        // 0, so the first store's entry is selected and its id is written to AdminOwn.
        for (int i = 0; i < StoreData.ins.tableData.rows.Count; i++)
        {
            StoreData.StoreDetails storeDetails = StoreData.ins.tableData.rows[i];
            dropdownStores.options.Add(new TMP_Dropdown.OptionData(storeDetails.name));
            dropdownIndexToIdMap[i] = storeDetails.id;
        }

        dropdownStores.RefreshShownValue(); // Refresh the dropdown display
        // This selects the admin's own store at start (the super admin: index 0). If there are no
        // stores, the map is empty and only an error is logged.
        HandleDropdownSelection(isNormalAdmin ? dropdownIndexToIdMap.FirstOrDefault(p => p.Value == Login.ins.AdminOwn).Key : 0); // Handle the initial selection


        dropdownType.ClearOptions();
        List<string> dropOptions = new List<string>(options);
        dropdownType.AddOptions(dropOptions);

        dropdownBundleOS.ClearOptions();
        List<string> bundleOsOptions = new List<string>(bundleOptions);
        dropdownBundleOS.AddOptions(bundleOsOptions);

        bundleCustomPath = "assetbundles/win";

        // These fill the general and store fields from the chosen item. Setting a dropdown's value
        // in code also reaches them through these listeners.
        dropdownItems.onValueChanged.AddListener(UpdateFields);
        dropdownItemsSort.onValueChanged.AddListener(UpdateFields2);

        dropdownType.onValueChanged.AddListener(delegate { SwitchItemType(); });
        dropdownBundleOS.onValueChanged.AddListener(delegate { SwitchBundleOS(); });

        dropdownStores.onValueChanged.AddListener(HandleDropdownSelection);



        // ------ LISTENERS -----

        BtnAdd.onClick.AddListener(AddNew);
        BtnUpdate.onClick.AddListener(UpdateSelectedItem);
        BtnDelete.onClick.AddListener(DeleteSelectedItem);
        // BtnAdd2 opens the same add section as BtnAdd. BtnUpdate2 reads inputCode2.text at click
        // time, so the store item saved is the one whose code is in that field, not the dropdown
        // selection.
        BtnAdd2.onClick.AddListener(AddNew);
        BtnUpdate2.onClick.AddListener(() => StartCoroutine(SaveUpdatedFields(inputCode2.text)));
        BtnAddNew.onClick.AddListener(() => StartCoroutine(AddNewItem()));
        BtnCancel.onClick.AddListener(CloseAddNewSection);
        BtnChangeThumb.onClick.AddListener(OpenDialogThumb);
        BtnChangeBundle.onClick.AddListener(OpenDialogBundle);


        // These defaults match type "0", the first option in dropdownType.
        dialogExtension = ".bundle";
        dialogType = "Bundle";

        ImgPreview.sprite = ThumbImg.sprite;
        BundlePreview.sprite = BundleIcon.sprite;

        // This initial filter shows only .png files; OpenFileDialog replaces it each time it
        // opens.
        SimpleFileBrowser.FileBrowser.SetFilters(false, new SimpleFileBrowser.FileBrowser.Filter("Images", ".png"));

    }






    /// <summary>
    /// Makes the chosen store current. It overwrites Login.ins.AdminOwn with the store id, so later
    /// file names and reloads that use AdminOwn follow the choice. It then reads that store's data
    /// and clears the store item fields. For a normal admin the id is their own, so AdminOwn stays
    /// the same.
    /// </summary>
    private void HandleDropdownSelection(int index)
    {
        // Check if the index exists in the mapping
        if (dropdownIndexToIdMap.TryGetValue(index, out int id))
        {
            StoreManeger.Login.ins.AdminOwn = id;
            StoreManeger.StoreData.ins.ReadFromLocal(id);
            Selected_Store = id;
            ClearInputs2();
        }
        else
        {
            Debug.LogError("Selected index not found in the mapping!");
        }
    }


    /// <summary>
    /// Called once the super admin has picked a store: it hides the chooser, shows the editor
    /// buttons and loads the lists for the selected store.
    /// </summary>
    public void Show_Editor_Buttons()
    {
        SelectStoreSection.SetActive(false);
        ButtonsSection.SetActive(true);

        StartCoroutine(FetchItems());
    }

    /// <summary>
    /// Opens the store scene for Selected_Store in admin mode. Login.ins.Selected_Store becomes
    /// "Store_" followed by the store's type, so a type of 2 gives "Store_2". Switch_Mode.isAdmin
    /// is set right after the scene-loading coroutine is started.
    /// </summary>
    public void Load_Store()
    {
        

        txt_Status.text = "Please wait while loading store ...";
        Frame_Cover.SetActive(true);
        ImgLoad.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);

        StoreManeger.Login.ins.Selected_Store = "Store_" + StoreManeger.StoreData.ins.Get_Store_Type(Selected_Store);

        StartCoroutine(Login.ins.LoadSceneAsync("Supermarket"));

        Switch_Mode.isAdmin = true;

        


    }



    /// <summary>
    /// Downloads the general item list and rebuilds dropdownItems, then rebuilds dropdownItemsSort
    /// from StoreData.ins.storeItems, which must already be loaded. On a failed request it logs and
    /// leaves at once, so neither the sort list nor the cover is updated.
    /// </summary>
    IEnumerator FetchItems()
    {
        Frame_Cover.SetActive(true);

        using (UnityWebRequest www = UnityWebRequest.Get(StoreManeger.StoreDirectory.PhpPath + "fetch_items.php"))
        {
            // The request itself is not yielded here; its result is checked after
            // TrackProgress.ins.RequestProgress has finished running with it.
            www.SendWebRequest();


        // Display progress in TMP Text using the Coroutine
        yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, txtProgress));

            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                // Handle your connection or protocol error here
                Debug.LogError("Error fetching data: " + www.error);
                yield break;
            }
            else
            {
                // Handle success; process the fetched data
                Debug.Log("Items Info JSON downloaded successfully");
                items_Info = www.downloadHandler.text;
                // JsonUtility cannot parse a top-level array, so the server's array is wrapped as
                // the items field of ItemList. For example, [{...},{...}] becomes
                // {"items":[{...},{...}]}.
                ItemList itemList = JsonUtility.FromJson<ItemList>("{\"items\":" + items_Info + "}");
                items = itemList.items;

                // Option order follows the server's order, so an index in dropdownItems is also an
                // index into items.
                dropdownItems.options.Clear();
                foreach (var item in items)
                {
                    dropdownItems.options.Add(new TMP_Dropdown.OptionData(item.nam));
                }
                dropdownItems.RefreshShownValue();
            }
        }


        dropdownItemsSort.options.Clear();
        // Option index here equals the index into StoreData.ins.storeItems, which UpdateFields2
        // depends on.
        for (int i = 0; i < StoreData.ins.storeItems.Length; i++)
        {
            var item = StoreData.ins.storeItems[i];
            dropdownItemsSort.options.Add(new TMP_Dropdown.OptionData(item.info.nam));
        }
        dropdownItemsSort.RefreshShownValue();


        // The cover stays up while an upload is still running; otherwise the end of the refresh
        // removes it.
        if (isUploadingImage)
        {
            Frame_Cover.SetActive(true);
        }
        else
        {
            Frame_Cover.SetActive(false);
        }

        Debug.Log("Items Sort JSON loaded successfully");
    }

    /// <summary>
    /// Fills the general fields from items[index] and starts loading its thumbnail. Out-of-range
    /// indexes, such as -1 from an empty dropdown, are ignored.
    /// </summary>
    void UpdateFields(int index)
    {
        if (index < 0 || index >= items.Count)
            return;

        var item = items[index];
        bundleFilePath = null; // a bundle picked for another item must not go up with this one
        inputCode.text = item.code;
        inputName.text = item.nam;
        inputBrand.text = item.brand;
        inputWeight.text = item.weight;
        inputWidth.text = item.w;
        inputHeight.text = item.h;
        inputDepth.text = item.d;
        // If no option text equals item.type, dropdownType keeps its current value. A changed
        // value also runs SwitchItemType through its listener.
        for (int i = 0; i < dropdownType.options.Count; i++)
        {
            if (dropdownType.options[i].text == item.type)
            {
                dropdownType.value = i;
                break;
            }
        }
        inputDesc.text = item.desc;
        inputNote.text = item.note;

        if (loadThumb != null) StopCoroutine(loadThumb); // an earlier item's thumb must not come in late
        // loadThumb is shared with UpdateFields2, so choosing an item in either dropdown cancels
        // the other's pending load.
        loadThumb = StartCoroutine(Load_thumb(item.code));
    }
    /// <summary>
    /// Does the same as UpdateFields for the per-store item list, indexed into
    /// StoreData.ins.storeItems.
    /// </summary>
    void UpdateFields2(int index)
    {
        if (index < 0 || index >= StoreData.ins.storeItems.Length)
            return;

        var item = StoreData.ins.storeItems[index];
        inputCode2.text = item.code;
        inputP_D.text = item.p_d;
        inputE_D.text = item.e_d;
        inputPrice.text = item.price;
        inputDprt.text = item.dprt;
        inputCate.text = item.category;
        inputParent.text = item.parent;
        inputDesc2.text = item.desc;
        inputNote2.text = item.note;
        inputLayer.text = item.layers;

        if (loadThumb != null) StopCoroutine(loadThumb);
        loadThumb = StartCoroutine(Load_thumb(item.code));

    }
    /// <summary>
    /// Copies the store item fields into the StoreData item whose code is codeToUpdate, writes the
    /// whole store list to the local JSON file and uploads it through StoreDataUploader. The item
    /// is changed in place, so the array being serialized already holds the edits. The final
    /// message depends only on StoreDataUploader.ins.status.
    /// </summary>
    IEnumerator SaveUpdatedFields(string codeToUpdate)
    {
        if (StoreData.ins.storeItems == null || !StoreData.ins.storeItems.Any())
        {
            Debug.LogError("StoreData.ins.storeItems is null or empty!");
            yield break;
        }

        // Find the item with the specified code
        Item itemToUpdate = StoreData.ins.storeItems.FirstOrDefault(item => item.code == codeToUpdate);

        // A code that matches no store item stops here, and nothing is saved.
        if (itemToUpdate == null)
        {
            Debug.LogError("No item found with code: " + codeToUpdate);
            yield break;
        }

        // Update the fields
        itemToUpdate.p_d = inputP_D.text;
        itemToUpdate.e_d = inputE_D.text;
        itemToUpdate.price = inputPrice.text;
        itemToUpdate.dprt = inputDprt.text;
        itemToUpdate.category = inputCate.text;
        itemToUpdate.parent = inputParent.text;
        itemToUpdate.desc = inputDesc2.text;
        itemToUpdate.note = inputNote2.text;
        itemToUpdate.layers = inputLayer.text;

        // Serialize the modified StoreData.ins.storeItems to JSON
        string json = JsonMapper.ToJson(StoreData.ins.storeItems.Select(item => new ItemDTO(item)).ToList());

        // Save the JSON to a file
        File.WriteAllText(StoreManeger.StoreDirectory.LocalAssetsPath + StoreManeger.StoreDirectory.itemsJsonFileName + "-" + StoreManeger.Login.ins.AdminOwn.ToString() + ".json", json);

        // The file just written ends with the current AdminOwn, for example "-12.json" for store
        // 12. HandleDropdownSelection keeps AdminOwn equal to the chosen store.
        Frame_Cover.SetActive(true);
        // Continue with the remaining logic
        yield return StartCoroutine(StoreDataUploader.ins.UpdateBoardsCoroutine());




        // Uploading_Thumb sends under inputCode.text, so the store item's code is copied there
        // first. This step runs only when the store fields pass NullCheck2.
        if (ImgPreview.sprite != null && NullCheck2())
        {
            inputCode.text = inputCode2.text;
            yield return StartCoroutine(Uploading_Thumb());
        }




        if (StoreDataUploader.ins.status)
        {
            StartCoroutine(SuccessMsg("Item updated successfully"));
        }
        else
        {
            StartCoroutine(ErrorMsg("Error updating current item, try later"));
        }

    }


    /// <summary>
    /// Shows the thumbnail and the bundle or image preview for an item code. It first rereads the
    /// current store's local data so itemsCodeDictionary matches that store. A code missing from
    /// the dictionary gets the NoThumb image and nothing else changes.
    /// </summary>
    IEnumerator Load_thumb(string code)
    {
        if (isNormalAdmin)
        {
            StoreData.ins.ReadFromLocal(StoreManeger.Login.ins.AdminOwn);
        }
        else
        {
            StoreData.ins.ReadFromLocal(Selected_Store);
        }

        if (!StoreData.itemsCodeDictionary.ContainsKey(code))
        {
            ImgPreview.sprite = NoThumbImg.sprite;
            yield break;
        }


        // This first load shows whatever thumbnail is already available.
        StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();

        var thumbTexture = StoreData.itemsCodeDictionary[code].info.GetThump();
        ImgPreview.sprite = Sprite.Create(thumbTexture, new Rect(0.0f, 0.0f, thumbTexture.width, thumbTexture.height), new Vector2(0.5f, 0.5f));


        string thumpLocalPath = StoreManeger.StoreDirectory.LocalAssetItemsThumpPath + StoreData.itemsCodeDictionary[code].info.code + ".png";
        // This waits, with no time limit (until another item is chosen), until the thumbnail file
        // exists on disk, then loads it a second time so a thumbnail that was still downloading
        // replaces the first one.
        yield return new WaitUntil(() => File.Exists(thumpLocalPath));

        StoreData.itemsCodeDictionary[code].info.LoadThumpTexture();
        thumbTexture = StoreData.itemsCodeDictionary[code].info.GetThump();
        ImgPreview.sprite = Sprite.Create(thumbTexture, new Rect(0.0f, 0.0f, thumbTexture.width, thumbTexture.height), new Vector2(0.5f, 0.5f));
        print("Thumb refreshed");


        // BundlePreview is set only after the thumbnail file exists, since this runs after the
        // wait above.
        switch (StoreData.itemsCodeDictionary[code].info.type)
        {
            case "0"://3D Model
                BundlePreview.sprite = BundleIcon.sprite;
                break;
            // For type "11" the image comes from LocalAssetBundlesImgPath and is downloaded first
            // when missing. If it still cannot be loaded as a sprite, ImageIcon is shown instead.
            case "11"://2D Model
                string imagePath = Path.Combine(StoreManeger.StoreDirectory.LocalAssetBundlesImgPath, code + ".png");
                if (!File.Exists(imagePath))
                {
                    Debug.Log($"2D Image for item with code {code} does not exist, it will be downloaded shortly.");
                    yield return AssetsDownloader.ins.DownloadAsset(code);
                }

                Sprite imageSprite = AssetsDownloader.ins.LoadSprite(imagePath);

                // Optionally, check if the sprite is null and handle accordingly
                BundlePreview.sprite = (imageSprite != null) ? imageSprite : ImageIcon.sprite;

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Leaves the add section and shows the frame recorded by AddNew in Item_Sort_Mode: the sort
    /// frame when AddNew was opened from it, and the item info frame otherwise.
    /// </summary>
    public void CloseAddNewSection()
    {
        if (Item_Sort_Mode)
        {
            dropdownItems.interactable = true;
            AddNewSection.SetActive(false);
            MainButtonSection.SetActive(true);

            Frame_ItemInfo.SetActive(false);
            Frame_ItemSort.SetActive(true);
            return;
        }
        else
        {
            dropdownItems.interactable = true;
            AddNewSection.SetActive(false);
            MainButtonSection.SetActive(true);

            Frame_ItemInfo.SetActive(true);
            Frame_ItemSort.SetActive(false);
            return;
        }


    }

    /// <summary>
    /// Opens the add section over the general item fields. Item_Sort_Mode is true when
    /// Frame_ItemInfo was hidden, which means the sort frame was in use. The fields are cleared and
    /// dropdownItems is locked so that a selection cannot refill them while a new item is typed.
    /// </summary>
    public void AddNew()
    {
        if (Frame_ItemInfo.activeSelf)
        {
            Item_Sort_Mode = false;
        }
        else
        {
            Item_Sort_Mode = true;
        }

        Frame_ItemInfo.SetActive(true);
        Frame_ItemSort.SetActive(false);


        ClearInputs();
        dropdownItems.interactable = false;
        AddNewSection.SetActive(true);
        MainButtonSection.SetActive(false);
    }






    /// <summary>
    /// Adds a general item built from the fields. After the server step the add section closes and
    /// dropdownItems unlocks, but unlike CloseAddNewSection the frames are left as they are.
    /// </summary>
    IEnumerator AddNewItem()
    {


        if (NullCheck())
        {
            ItemData newItem = new ItemData
            {
                code = inputCode.text,
                nam = inputName.text,
                brand = inputBrand.text,
                weight = inputWeight.text,
                w = inputWidth.text,
                h = inputHeight.text,
                d = inputDepth.text,
                type = dropdownType.options[dropdownType.value].text,
                desc = inputDesc.text,
                note = inputNote.text
            };
            yield return StartCoroutine(SendDataToServer("add_item.php", newItem));


            dropdownItems.interactable = true;
            AddNewSection.SetActive(false);
            MainButtonSection.SetActive(true);

        }
        else
        {
            StartCoroutine(ErrorMsg("Please fill all fields correctly"));
        }

    }

    /// <summary>
    /// Sends the fields as they stand, including inputCode.text, to update_item_info.php. The
    /// dropdown index only checks that some item is selected.
    /// </summary>
    public void UpdateSelectedItem()
    {
        int index = dropdownItems.value;
        if (index < 0 || index >= items.Count)
            return;

        ItemData updatedItem = new ItemData
        {
            code = inputCode.text,
            nam = inputName.text,
            brand = inputBrand.text,
            weight = inputWeight.text,
            w = inputWidth.text,
            h = inputHeight.text,
            d = inputDepth.text,
            type = dropdownType.options[dropdownType.value].text,
            desc = inputDesc.text,
            note = inputNote.text
        };

        StartCoroutine(SendDataToServer("update_item_info.php", updatedItem));

    }
    /// <summary>
    /// Sends the selected entry from items itself, not the fields. Thumbnail deletion later uses
    /// inputCode.text, which UpdateFields set from the same item.
    /// </summary>
    public void DeleteSelectedItem()
    {
        int index = dropdownItems.value;
        if (index < 0 || index >= items.Count)
            return;

        var item = items[index];
        StartCoroutine(SendDataToServer("delete_item.php", item));
    }

    /// <summary>
    /// Posts one item as JSON to baseUrl + endpoint, then does the follow-up work for that
    /// endpoint. It refetches the general list, merges new codes into the store list and selects
    /// the last option. A failed request shows the error message and skips every follow-up step.
    /// </summary>
    IEnumerator SendDataToServer(string endpoint, ItemData itemData)
    {
        txt_Status.text = "Updating data ..Please wait";
        Frame_Cover.SetActive(true);
        ImgLoad.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);

        string json = JsonUtility.ToJson(itemData);
        // UnityWebRequest.Put places the JSON string in the body as raw bytes; the method is then
        // changed to POST, so the server receives a POST with that body.
        using (UnityWebRequest www = UnityWebRequest.Put(baseUrl + endpoint, json))
        {
            www.method = "POST";
            www.SetRequestHeader("Content-Type", "application/json");
            www.SendWebRequest();

            // Display progress in TMP Text using the Coroutine
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, txtProgress));


            if (www.result == UnityWebRequest.Result.ConnectionError || www.result == UnityWebRequest.Result.ProtocolError)
            {
                // Handle your connection or protocol error here
                Debug.LogError("Error: " + www.error);
                StartCoroutine(ErrorMsg("Error updating data, please try later"));
                yield break;
            }
            else
            {
                switch (endpoint)
                {
                    // Delete_Images_Thumbs starts deleting_Thumbs without waiting for it.
                    // StartCoroutine runs it up to its first yield at once, so the code is read
                    // from inputCode before ClearInputs empties it.
                    case "delete_item.php":
                        Delete_Images_Thumbs();

                        ClearInputs();
                        Debug.Log("Success: " + www.downloadHandler.text);
                        yield return StartCoroutine(SuccessMsg("Item`s data updated successfully"));
                        break;
                    // For add and update, the thumbnail and the bundle or image go up first,
                    // because Uploading_Thumb reads inputCode.text and the preview sprites.
                    // Clearing the fields only after that keeps the right code.
                    case "add_item.php":
                        yield return StartCoroutine(Uploading_Thumb());
                        ClearInputs();
                        break;
                    case "update_item_info.php":
                        yield return StartCoroutine(Uploading_Thumb());
                        break;
                    default:
                        break;
                }

                // Refreshes items and items_Info. If this request fails, items_Info keeps the
                // earlier list, which is then merged below.
                yield return StartCoroutine(FetchItems());

                // Assuming itemsInfoJson is fetched from the server
                yield return StartCoroutine(Update_StoreItems_JSON(items_Info));


                if (dropdownItems != null && dropdownItems.options.Count > 0)
                {
                    dropdownItems.value = dropdownItems.options.Count - 1; // Select the last added item
                    dropdownItems.RefreshShownValue(); // Make sure the UI is updated to show the change
                }


            }



        }


    }


    /// <summary>
    /// Adds a store item with default values for each code in itemsInfoJson that
    /// StoreData.ins.storeItems lacks. Existing store items are left unchanged, and codes absent
    /// from the JSON are not removed. It then writes the local JSON file for AdminOwn, uploads it,
    /// refetches item info and rereads the current store's data.
    /// </summary>
    public IEnumerator Update_StoreItems_JSON(string itemsInfoJson)
    {
        // Step 2: Deserialize new ItemInfo array
        // Convert the JSON string into an array of ItemInfo objects
        ItemInfo[] newItemsInfo = JsonMapper.ToObject<ItemInfo[]>(itemsInfoJson);


        // Step 3: Compare with StoreData.storeItems
        foreach (var newItemInfo in newItemsInfo)
        {
            // Codes are compared with ordinal string equality, so a code that differs only in case
            // counts as new.
            var existingItem = StoreData.ins.storeItems.FirstOrDefault(item => item.code == newItemInfo.code);
            // The id is recomputed for each new code, so with existing ids 1, 2 and 7, two new
            // codes get 8 and 9; an empty list starts at 1.
            if (existingItem == null)
            {
                // Generate a new ID (assuming IDs are unique)
                int newId = StoreData.ins.storeItems.Any()
                    ? StoreData.ins.storeItems.Max(item => item.id) + 1
                    : 1;


                // Create a new Item object with default values and the unique ID
                var newItem = new Item
                {
                    id = newId,
                    code = newItemInfo.code,
                    p_d = DateTime.Now.ToString("yyyy/MM/dd"),  // Default purchase date
                    e_d = DateTime.Now.AddYears(1).ToString("yyyy/MM/dd"),  // Default expiration date
                    price = "1.00",  // Default price
                    dprt = "",  // Default department
                    category = "",  // Default category
                    parent = "",  // Default parent
                    desc = "",  // Default description
                    note = "",  // Default note
                    layers = "1"  // Default layers
                };

                // Add the new item to the inventory
                StoreData.ins.storeItems = StoreData.ins.storeItems.Concat(new[] { newItem }).ToArray();


            }
        }


        // One ItemDTO is written per store item, in array order, including the items just
        // appended.
        string json = JsonMapper.ToJson(StoreData.ins.storeItems.Select(item => new ItemDTO(item)).ToArray());

        // Save the JSON to a file
        File.WriteAllText(StoreManeger.StoreDirectory.LocalAssetsPath + StoreManeger.StoreDirectory.itemsJsonFileName + "-" + StoreManeger.Login.ins.AdminOwn.ToString() + ".json", json);

        // Continue with the remaining logic
        yield return StartCoroutine(StoreDataUploader.ins.UpdateBoardsCoroutine());

        yield return StartCoroutine(StoreData.ins.FetchItemsInfo());

        if (isNormalAdmin)
        {
            StoreData.ins.ReadFromLocal(StoreManeger.Login.ins.AdminOwn);
        }
        else
        {
            StoreData.ins.ReadFromLocal(Selected_Store);
        }
    }


    /// <summary>
    /// Uploads the thumbnail from ImgPreview and then, by item type, the picked bundle file or the
    /// BundlePreview image, all under inputCode.text. It stops early only when ImgPreview has no
    /// sprite and the general fields also fail NullCheck; either condition alone lets it run. The
    /// message reflects BundleThumbsManager.ins.status after the last step that ran.
    /// </summary>
    IEnumerator Uploading_Thumb()
    {
        //if no image is selected then return some type of alert that it cant be upload null images
        if (ImgPreview.sprite == null && !NullCheck())
        {
            Debug.LogWarning("No data entered, or no image selected to be uploaded!");
            yield break;
        }

        txt_Status.text = "Updating data ..Please wait";
        Frame_Cover.SetActive(true);
        ImgLoad.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);


        // Set before the first upload and cleared at the end, so any FetchItems that runs in
        // between keeps the cover up.
        isUploadingImage = true;
        yield return StartCoroutine(BundleThumbsManager.ins.UploadThumb(ImgPreview.sprite, inputCode.text));


        switch (dropdownType.options[dropdownType.value].text)
        {

            case "0":
                print("Uploading 3D Model, Type 0");
                // bundleFilePath is null when no bundle was picked, the dialog was cancelled, or
                // another item was chosen in dropdownItems since.
                yield return StartCoroutine(BundleThumbsManager.ins.UploadBundle(bundleFilePath, inputCode.text, bundleCustomPath));

                break;
            case "11":
                print("Uploading 2D Image, Type 11");
                // The image sent is whatever sprite BundlePreview holds at this point: one picked
                // in the dialog, one loaded by Load_thumb, or a placeholder icon.
                yield return StartCoroutine(BundleThumbsManager.ins.UploadImage(BundlePreview.sprite, inputCode.text));

                break;

            default:
                break;
        }

        if (BundleThumbsManager.ins.status)
        {
            StartCoroutine(SuccessMsg("Item`s data updated successfully"));
        }
        else
        {
            StartCoroutine(ErrorMsg("Error updating data, please try later"));
        }

        isUploadingImage = false;

    }

    /// <summary>
    /// Starts thumbnail deletion for the code in inputCode. With an empty field, only a warning is
    /// logged.
    /// </summary>
    public void Delete_Images_Thumbs()
    {
        if (!string.IsNullOrEmpty(inputCode.text))
        {
            StartCoroutine(deleting_Thumbs());
        }
        else
        {
            Debug.LogWarning("There is no item selected to be deleted!");
        }

    }


    /// <summary>
    /// Deletes the thumbnail for inputCode.text through BundleThumbsManager and shows the result.
    /// </summary>
    IEnumerator deleting_Thumbs()
    {
        txt_Status.text = "Updating data ..Please wait";
        Frame_Cover.SetActive(true);
        ImgLoad.SetActive(true);
        txtProgress.gameObject.SetActive(true);
        ImgTick.SetActive(false);
        ImgError.SetActive(false);


        yield return StartCoroutine(BundleThumbsManager.ins.DeleteThumb(inputCode.text));

        if (BundleThumbsManager.ins.status)
        {
            StartCoroutine(SuccessMsg("Item`s data updated successfully"));
        }
        else
        {
            StartCoroutine(ErrorMsg("Error updating data, please try later"));
        }

    }





    /// <summary>
    /// Matches the bundle dialog and preview to the chosen type. "0" expects a .bundle file and
    /// enables the OS choice; "11" expects a .png and disables it. Any other text leaves these
    /// settings as they were. dialogType is reset to "Bundle" so an earlier thumb dialog choice
    /// does not carry over.
    /// </summary>
    private void SwitchItemType()
    {

        switch (dropdownType.options[dropdownType.value].text)
        {

            case "0":
                dialogExtension = ".bundle";
                BundlePreview.sprite = BundleIcon.sprite;
                dropdownBundleOS.interactable = true;
                break;
            case "11":
                dialogExtension = ".png";
                BundlePreview.sprite = ImageIcon.sprite;
                dropdownBundleOS.interactable = false;
                break;


        }

        dialogType = "Bundle";

    }

    /// <summary>
    /// Texts not listed in bundleOptions leave bundleCustomPath unchanged.
    /// </summary>
    private void SwitchBundleOS()
    {

        switch (dropdownBundleOS.options[dropdownBundleOS.value].text)
        {

            case "win":
                bundleCustomPath = "assetbundles/win";

                break;
            case "android":
                bundleCustomPath = "assetbundles/android";
                break;
            case "webgl":
                bundleCustomPath = "assetbundles/webgl";
                break;


        }

    }
    /// <summary>
    /// Shows the success tick and text for 1.2 seconds, then hides Frame_Cover regardless of what
    /// else is still running.
    /// </summary>
    IEnumerator SuccessMsg(string SuccessMsg)
    {
        ImgLoad.SetActive(false);
        ImgTick.SetActive(true);
        ImgError.SetActive(false);
        txtProgress.gameObject.SetActive(false);
        txt_Status.text = SuccessMsg;
        Frame_Cover.SetActive(true);
        yield return new WaitForSeconds(1.2f);
        Frame_Cover.SetActive(false);

    }
    /// <summary>
    /// Does the same as SuccessMsg but with the error image.
    /// </summary>
    IEnumerator ErrorMsg(string ErrorMsg)
    {
        ImgLoad.SetActive(false);
        ImgTick.SetActive(false);
        ImgError.SetActive(true);
        txtProgress.gameObject.SetActive(false);
        txt_Status.text = ErrorMsg;
        Frame_Cover.SetActive(true);
        yield return new WaitForSeconds(1.2f);
        Frame_Cover.SetActive(false);
    }








    /// <summary>
    /// Empties the general fields and resets both previews to their placeholders. Setting
    /// dropdownType to 0 selects type "0".
    /// </summary>
    public void ClearInputs()
    {

        inputCode.text = "";
        inputName.text = "";
        inputBrand.text = "";
        inputWeight.text = "";
        inputWidth.text = "";
        inputHeight.text = "";
        inputDepth.text = "";
        dropdownType.value = 0;
        inputDesc.text = "";
        inputNote.text = "";

        ImgPreview.sprite = ThumbImg.sprite;
        BundlePreview.sprite = BundleIcon.sprite;
    }

    /// <summary>
    /// Empties the store item fields. It also resets both previews, since the general and store
    /// fields share them.
    /// </summary>
    public void ClearInputs2()
    {

        inputCode2.text = "";
        inputP_D.text = "";
        inputE_D.text = "";
        inputPrice.text = "";
        inputDprt.text = "";
        inputCate.text = "";
        inputParent.text = "";
        inputDesc2.text = "";
        inputNote2.text = "";
        inputLayer.text = "";

        ImgPreview.sprite = ThumbImg.sprite;
        BundlePreview.sprite = BundleIcon.sprite;
    }

    /// <summary>
    /// True when code, name, brand, weight, width, height and depth are all non-empty; type,
    /// description and note are not checked. The text is not parsed, so "abc" passes as a weight.
    /// </summary>
    public bool NullCheck()
    {
        if (!string.IsNullOrEmpty(inputCode.text) &&
            !string.IsNullOrEmpty(inputName.text) &&
            !string.IsNullOrEmpty(inputBrand.text) &&
            !string.IsNullOrEmpty(inputWeight.text) &&
            !string.IsNullOrEmpty(inputWidth.text) &&
            !string.IsNullOrEmpty(inputHeight.text) &&
            !string.IsNullOrEmpty(inputDepth.text))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// True when code, purchase date, expiry date, price and layers are non-empty; department,
    /// category, parent, description and note may be empty.
    /// </summary>
    public bool NullCheck2()
    {
        if (!string.IsNullOrEmpty(inputCode2.text) &&
            !string.IsNullOrEmpty(inputP_D.text) &&
            !string.IsNullOrEmpty(inputE_D.text) &&
            !string.IsNullOrEmpty(inputPrice.text) &&
            !string.IsNullOrEmpty(inputLayer.text))
        {
            return true;
        }
        else
        {
            return false;
        }
    }




    #region Images_Open_Dialog
    /// <summary>
    /// Opens the picker for a .png thumbnail; the picked file is shown in ImgPreview.
    /// </summary>
    public void OpenDialogThumb()
    {
        dialogExtension = ".png";
        dialogType = "Thumb";
        OpenFileDialog(dialogExtension);
    }

    /// <summary>
    /// SwitchItemType sets the extension from the current type and sets dialogType to "Bundle"
    /// before the picker opens.
    /// </summary>
    public void OpenDialogBundle()
    {
        SwitchItemType();
        OpenFileDialog(dialogExtension);
    }











    public void OpenFileDialog(string extension)
    {
        // Passing false hides the all-files filter, so only files with this extension are offered.
        FileBrowser.SetFilters(false, new FileBrowser.Filter("Files", extension));
        // Only the first picked path is used. Cancelling the bundle dialog clears bundleFilePath, so a
        // later type "0" upload gets a null path.
        FileBrowser.ShowLoadDialog(
            (paths) => { OpenPreviewImage(paths[0]); if (dialogType == "Bundle") bundleFilePath = paths[0]; },
            () => { Debug.Log("Canceled"); if (dialogType == "Bundle") bundleFilePath = null; },
            FileBrowser.PickMode.Files, false, null, null, "Select File", "Select");
    }

    /// <summary>
    /// Shows a picked file. Thumbs load into ImgPreview. For bundles, a .bundle file only sets the
    /// bundle icon and logs its size, while a .png is loaded into BundlePreview, falling back to
    /// ImageIcon if it cannot be decoded.
    /// </summary>
    private void OpenPreviewImage(string filePath)
    {
        switch (dialogType)
        {
            case "Thumb":
                // Load the image from the file
                Texture2D loadedThumb = LoadImageFromFile(filePath);
                if (loadedThumb != null)
                {
                    // Create a new sprite using the loaded texture
                    Sprite loadedSprite = Sprite.Create(loadedThumb, new Rect(0.0f, 0.0f, loadedThumb.width, loadedThumb.height), new Vector2(0.5f, 0.5f));
                    ImgPreview.sprite = loadedSprite;
                }
                else
                {
                    Debug.LogError("Failed to load the image.");
                }
                break;
            case "Bundle":

                if (dialogExtension == ".bundle")
                {
                    BundlePreview.sprite = BundleIcon.sprite;
                    // Size in KB; for example, 3072 bytes / 1024 gives 3.
                    float fileSizeInKB = (new FileInfo(filePath).Length) / 1024f;
                    Debug.Log($"File Size: {fileSizeInKB} KB");
                }
                else
                {
                    // Load the image from the file
                    Texture2D loadedImage = LoadImageFromFile(filePath);
                    if (loadedImage != null)
                    {
                        // Create a new sprite using the loaded texture
                        Sprite loadedSprite = Sprite.Create(loadedImage, new Rect(0.0f, 0.0f, loadedImage.width, loadedImage.height), new Vector2(0.5f, 0.5f));
                        BundlePreview.sprite = loadedSprite;
                    }
                    else
                    {
                        Debug.LogError("Failed to load the image.");
                        BundlePreview.sprite = ImageIcon.sprite;
                    }
                }

                break;
            default:
                break;

        }

    }

    /// <summary>
    /// Reads the file and decodes it into a texture, returning null if the bytes are not a valid
    /// image. The 2 by 2 texture is a placeholder that LoadImage resizes to the image's size.
    /// File.ReadAllBytes throws if the file cannot be read, and nothing here catches it.
    /// </summary>
    private Texture2D LoadImageFromFile(string filePath)
    {
        // Load the image from the file as a byte array
        byte[] fileData = File.ReadAllBytes(filePath);

        // Create a new texture to hold the loaded image
        Texture2D loadedTexture = new Texture2D(2, 2);

        // Load the image data into the texture
        if (loadedTexture.LoadImage(fileData))
        {
            // Calculate file size in KB
            float fileSizeInKB = (new FileInfo(filePath).Length) / 1024f;
            Debug.Log($"File Size: {fileSizeInKB} KB");

            return loadedTexture;
        }
        else
        {
            return null;
        }
    } 

    #endregion
    /// <summary>
    /// The Tab key moves focus through inputFields.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            MoveFocus();
        }
    }

    /// <summary>
    /// Moves focus to the next field in inputFields and wraps at the end; with 5 fields, index 4
    /// goes to (4 + 1) % 5 = 0. If the selected field is not in the list, nothing happens. If no
    /// input field is selected, the first listed field gets focus.
    /// </summary>
    public void MoveFocus()
    {
        var selectedGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        TMP_InputField currentInputField = selectedGameObject != null ? selectedGameObject.GetComponent<TMP_InputField>() : null;

        if (currentInputField != null)
        {
            int currentIndex = inputFields.IndexOf(currentInputField);
            if (currentIndex >= 0)
            {
                int nextIndex = (currentIndex + 1) % inputFields.Count;
                if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != inputFields[nextIndex].gameObject)
                {
                    inputFields[nextIndex].Select();
                    inputFields[nextIndex].ActivateInputField();
                }
            }
        }
        else if (inputFields.Count > 0)
        {
            if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != inputFields[0].gameObject)
            {
                inputFields[0].Select();
                inputFields[0].ActivateInputField();
            }
        }
    }
    /// <summary>
    /// Unloads the bundle held by AvatarDownloader, including objects loaded from it, then returns
    /// to the login scene.
    /// </summary>
    public void QuitEditor()
    {
        StoreManeger.AvatarDownloader.ins.bundle.Unload(true);
        SceneManager.LoadScene("LoginMenu");
    }

    /// <summary>
    /// Shape of one general item. JsonUtility maps by field name and needs [Serializable], so these
    /// names must match the server's JSON keys.
    /// </summary>
    [Serializable]
    private class ItemData
    {
        public string code;
        public string nam;
        public string brand;
        public string weight;
        public string w;
        public string h;
        public string d;
        public string type;
        public string desc;
        public string note;
    }

    /// <summary>
    /// Wrapper that lets JsonUtility read the array from fetch_items.php, as FetchItems does.
    /// </summary>
    [Serializable]
    private class ItemList
    {
        public List<ItemData> items;
    }
}
