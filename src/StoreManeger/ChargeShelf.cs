/*
 * Turns shelf data into placed 3D content, giving each item on the shelf an equal-width section
 * filled with a grid of copies of that item. ChargeShelf parses shelf and item sizes into
 * ShelfSection objects in OnEnable or InitializeShelf. FillShelf then downloads each item through
 * AssetsDownloader and calls ShelfSection.fillItem, which builds model copies or textured cubes in
 * a group and hands them to MeshCombiner. Sections are laid side by side along local x. FillShelf
 * disables the component when done, the signal ChargeBoard waits for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;

namespace StoreManeger
{
    /// <summary>
    /// One item slot on a shelf: section size, one item's size, and how many copies fit along each
    /// axis.
    /// </summary>
    [Serializable]
    public class ShelfSection
    {
        public GameObject ItemsGroup;

        public float w;
        public float h;
        public float d;

        public float itemWidth;
        public float itemHeight;
        public float itemDepth;

        /// <summary>
        /// Whole counts from truncation, set by ChargeShelf; fillItem may force one of them to 1.
        /// </summary>
        public int widthNum;
        public int heightNum;
        public int depthNum;

        public ItemInfo iteminfo;
        public BoxCollider ItemsGroupBoxCollider;
        private Vector3 ColliderSize;

        /// <summary>
        /// "0" keeps a single copy in depth and stacks upward; any other value keeps one level and
        /// fills in depth.
        /// </summary>
        public string layers;

        /// <summary>
        /// Builds ItemsGroup as a child of parentShelf at LastSectionPos; only types "0" (model)
        /// and "11" (image) are handled, any other type leaves ItemsGroup unset.
        /// </summary>
        public void fillItem(Transform parentShelf, Vector3 LastSectionPos)
        {
            switch (iteminfo.type)
            {
                // 0 is 3d model 
                case "0":
                    ItemsGroup = new GameObject(iteminfo.code + "-Group");
                    ItemsGroup.tag = "Item";
                    if (!Switch_Mode.isAdmin)
                    {
                        // Adding Box collider
                        ItemsGroupBoxCollider = ItemsGroup.AddComponent<BoxCollider>();
                        // Size is counts times item size, centred at half that so the box starts
                        // at the group origin. Example: 2, 4, 3 copies of 0.15, 0.1, 0.2 give size
                        // (0.3, 0.4, 0.6) and centre (0.15, 0.2, 0.3). It is sized before the
                        // layer rule sets one count to 1.
                        ColliderSize = new Vector3(
                            (widthNum * itemWidth),
                            (heightNum * itemHeight),
                            (depthNum * itemDepth));
                        ItemsGroupBoxCollider.size = ColliderSize;
                        ItemsGroupBoxCollider.center = ColliderSize / 2;
                    }
                    // The model is taken from AssetsDownloader's loaded assets on first use;
                    // FillShelf calls this only after DownloadAsset reports success, and the code
                    // must be a key there.
                    if (!iteminfo.GetModel())
                    {
                        iteminfo.SetModel(AssetsDownloader.ins.loadedAssets[iteminfo.code]);

                    }
                    // Example: heightNum 4 and depthNum 3 give 4 stacked copies with layers "0",
                    // or 3 copies one behind another otherwise.
                    if (layers == "0")
                    {
                        depthNum = 1;
                    }
                    else
                    {
                        heightNum = 1;
                    }
                    for (int w = 0; w < widthNum; w++)
                    {
                        for (int h = 0; h < heightNum; h++)
                        {
                            for (int d = 0; d < depthNum; d++)
                            {
                                // The group was just created at the world origin with no rotation,
                                // so these world positions become its local offsets; x and z are
                                // cell centres, y is the cell bottom.
                                GameObject item = UnityEngine.GameObject.Instantiate(iteminfo.GetModel(), new Vector3(itemWidth * (w + .5f), itemHeight * (h + .0f), itemDepth * (d + .5f)), Quaternion.identity);
                                // Slightly smaller copies keep neighbours from touching.
                                item.transform.localScale *= 0.98f;
                                item.transform.parent = ItemsGroup.transform;
                                // Integer Random.Range excludes its maximum, so each copy turns
                                // 180 degrees plus -3 to 2.
                                item.transform.localEulerAngles = new Vector3(0, 180 + UnityEngine.Random.Range(-3, 3), 0);
                            }
                        }
                    }
                    // Moved onto the shelf only after filling, so the children keep their offsets;
                    // zero local rotation aligns the group with the shelf.
                    ItemsGroup.transform.parent = parentShelf;
                    ItemsGroup.transform.localEulerAngles = Vector3.zero;
                    ItemsGroup.transform.localPosition = LastSectionPos;
                    // Done after all copies are placed, with the multi-material and
                    // destroy-children options set.
                    MeshCombiner combiner = ItemsGroup.AddComponent<MeshCombiner>();
                    combiner.CreateMultiMaterialMesh = true;
                    combiner.DestroyCombinedChildren = true;
                    combiner.CombineMeshes(false);
                    break;
                // 11 is Image 
                case "11":
                    Debug.Log("Creating item`s image here");
                    ItemsGroup = new GameObject(iteminfo.code + "-Group");
                    ItemsGroup.tag = "Item";
                    if (!Switch_Mode.isAdmin)
                    {
                        //Adding Box collider 
                        ItemsGroupBoxCollider = ItemsGroup.AddComponent<BoxCollider>();
                        ColliderSize = new Vector3(
                                          (widthNum * itemWidth),
                                          (heightNum * itemHeight),
                                          (depthNum * itemDepth));
                        ItemsGroupBoxCollider.size = ColliderSize;
                        ItemsGroupBoxCollider.center = ColliderSize / 2;
                    }
                    //here we set up our graphics 
                    //Creating the planes
                    if (layers == "0")
                    {
                        depthNum = 1;
                    }
                    else
                    {
                        heightNum = 1;
                    }
                    for (int w = 0; w < widthNum; w++)
                    {
                        for (int h = 0; h < heightNum; h++)
                        {
                            for (int d = 0; d < depthNum; d++)
                            {
                                GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Cube);
                                // Cubes sit centred in their cell (h + .5), unlike models, and are
                                // scaled to the full item size.
                                plane.transform.position = new Vector3(itemWidth * (w + .5f), itemHeight * (h + .5f), itemDepth * (d + .5f));
                                plane.transform.rotation = Quaternion.identity;
                                plane.transform.localScale = new Vector3(itemWidth, itemHeight, itemDepth);
                                plane.transform.parent = ItemsGroup.transform;

                                plane.transform.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(-3, 3), 0);
                                //Create the new material

                                var mat = new Material(Shader.Find("Universal Render Pipeline/Lit"));
                                // Each cube gets its own material and loads the image again from
                                // the local images path as code + ".png".
                                Sprite itemImg = AssetsDownloader.ins.LoadSprite(StoreDirectory.LocalAssetBundlesImgPath  + iteminfo.code + ".png");

                                // Offset d times -10 puts deeper copies earlier in the queue:
                                // RenderQueue.Transparent is 3000, so d = 2 gives 2980.
                                ChangeFromOpaqueToTransparent(mat, (d * -10));

                                mat.mainTexture = itemImg.texture;
                                plane.GetComponent<Renderer>().material = mat;
                            }
                        }
                    }
                    ItemsGroup.transform.parent = parentShelf;
                    ItemsGroup.transform.localEulerAngles = Vector3.zero;
                    ItemsGroup.transform.localPosition = LastSectionPos;
                    MeshCombiner combiners = ItemsGroup.AddComponent<MeshCombiner>();
                    combiners.CreateMultiMaterialMesh = true;
                    combiners.DestroyCombinedChildren = true;
                    combiners.CombineMeshes(false);
                    break;
            }
        }
        /// <summary>
        /// Switches a URP Lit material to a transparent surface with alpha blending, no alpha clip
        /// and no depth writes.
        /// </summary>
        private void ChangeFromOpaqueToTransparent(Material material, int renderQueueOffset = 0)
        {
            material.shader = Shader.Find("Universal Render Pipeline/Lit");
            material.SetFloat("_Surface", 1);
            material.SetFloat("_AlphaClip", 0);
            material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
            material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
            material.SetInt("_ZWrite", 0);
            material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent + renderQueueOffset;
            material.EnableKeyword("_SURFACE_TYPE_TRANSPARENT");
            material.DisableKeyword("_SURFACE_TYPE_OPAQUE");
        }
    }
    public class ChargeShelf : MonoBehaviour
    {
        public Store theStore;
        public Item[] storeItems;

        public Vector3 dimensions;
        public Shelf theShelf;
        public ShelfSection[] shelfSections;
        /// <summary>
        /// Index into board 0's shelves when no shelf data is set, and into the chosen board's
        /// shelves in InitializeShelf.
        /// </summary>
        public int demoShelfNumber = 0;
        public static Dictionary<string, Item> itemsIdDictionary = new Dictionary<string, Item>();
        public static Dictionary<string, Item> itemsCodeDictionary = new Dictionary<string, Item>();
        public static Dictionary<string, Item> itemsNameDictionary = new Dictionary<string, Item>();
        void Awake()
        {
            // The shelf collider is on only in admin mode; otherwise fillItem gives each item
            // group a collider.
            if (Switch_Mode.isAdmin)
            {
                gameObject.GetComponent<BoxCollider>().enabled = true;
            }
            else
            {
                gameObject.GetComponent<BoxCollider>().enabled = false;
            }


        }
        void Start()
        {

        }
        void OnEnable()
        {
            // Without shelf data, or with a blank width, the first board's demo shelf is used.
            if (theShelf == null || string.IsNullOrWhiteSpace(theShelf.w))
            {

                theShelf = StoreData.ins.theStore.boards[0].shelves[demoShelfNumber];
            }
            //destroy items 
            if (shelfSections.Length != 0)
            {
                for (int i = 0; i < shelfSections.Length; i++)
                {
                    Destroy(shelfSections[i].ItemsGroup);
                }
            }

            // One section per item id, each getting an equal share of the shelf width.
            shelfSections = new ShelfSection[theShelf.itemsids.Length];
            // InvariantCulture reads "1.2" with a dot on any locale. Example: width "1.2" with 3
            // items gives 0.4 per section; an item width of 0.15 then gives widthNum (int)(0.4 /
            // 0.15) = 2.
            float sectionWidth = float.Parse(theShelf.w, CultureInfo.InvariantCulture) / theShelf.itemsids.Length;
            float shelfHeight = float.Parse(theShelf.h, CultureInfo.InvariantCulture);
            float shelfDepth = float.Parse(theShelf.d, CultureInfo.InvariantCulture);
            for (int i = 0; i < shelfSections.Length; i++)
            {
                shelfSections[i] = new ShelfSection();
                // Items() is indexed in step with itemsids, so it must return at least as many
                // entries.
                shelfSections[i].iteminfo = theShelf.Items()[i].info;
                shelfSections[i].layers = theShelf.Items()[i].layers;

                shelfSections[i].w = sectionWidth;
                shelfSections[i].h = shelfHeight;
                shelfSections[i].d = shelfDepth;

            

                shelfSections[i].itemWidth = float.Parse(shelfSections[i].iteminfo.w, CultureInfo.InvariantCulture);
                shelfSections[i].itemHeight = float.Parse(shelfSections[i].iteminfo.h, CultureInfo.InvariantCulture);
                shelfSections[i].itemDepth = float.Parse(shelfSections[i].iteminfo.d, CultureInfo.InvariantCulture);

                // Truncation drops partial copies, so a grid never exceeds its section.
                shelfSections[i].widthNum = (int)(shelfSections[i].w / shelfSections[i].itemWidth);
                shelfSections[i].heightNum = (int)(shelfSections[i].h / shelfSections[i].itemHeight);
                shelfSections[i].depthNum = (int)(shelfSections[i].d / shelfSections[i].itemDepth);
            }
            StartCoroutine(FillShelf());
        }

        #region Methods
        /// <summary>
        /// Yields a frame before reading shelfSections, so an array replaced in the same frame, as
        /// ResetShelf does through InitializeShelf, is the one filled.
        /// </summary>
        IEnumerator FillShelf()
        {
            yield return true;
            float LastSectionPos = 0;
            for (int i = 0; i < shelfSections.Length; i++)
            {
                bool isDownloaded = false;
                // Yielding on the nested coroutine waits until DownloadAsset finishes; its
                // callback reports success through isDownloaded.
                yield return StartCoroutine(AssetsDownloader.ins.DownloadAsset(shelfSections[i].iteminfo.code,
                    (output) => { isDownloaded = output; }));

                if (isDownloaded)
                {
                    shelfSections[i].fillItem(transform, new Vector3(LastSectionPos, 0, 0));
                    // The next section starts where this one ends; a failed download does not
                    // advance, so the next section takes its place.
                    LastSectionPos += shelfSections[i].w;
                }
                else
                {
                    Debug.LogError("Ther is error downloading the asset (" + shelfSections[i].iteminfo.code + ")");
                }

                yield return new WaitForSeconds(ChargeStore.delayTime);
                yield return new WaitForEndOfFrame();
            }
            // Marks the shelf finished; ChargeBoard waits for enabled to turn false.
            enabled = false;
        }
        /// <summary>
        /// If the component was disabled, as FillShelf leaves it, setting enabled runs OnEnable at
        /// once; with theShelf null it picks the demo shelf and starts FillShelf. InitializeShelf
        /// then replaces theShelf and shelfSections before that coroutine reads them.
        /// </summary>
        public void ResetShelf()
        {
            theShelf = null;
            if (shelfSections != null)
            {
                for (int i = 0; i < shelfSections.Length; i++)
                {
                    if (shelfSections[i].ItemsGroup != null)
                    {
                        Destroy(shelfSections[i].ItemsGroup);
                    }
                }
            }
            // Empty so the OnEnable triggered next has no old groups to destroy.
            shelfSections = new ShelfSection[0];
            enabled = true;
            InitializeShelf();
        }

        private void InitializeShelf()
        {
            // board_id counts from 1, so board_id 2 reads boards[1].
            int board_id = Admin_Control.ins.board_id;
            theShelf = StoreData.ins.theStore.boards[board_id - 1].shelves[demoShelfNumber];
            // Falls back to the first board's shelf when the chosen shelf has no width.
            if (string.IsNullOrWhiteSpace(theShelf.w))
            {

                theShelf = StoreData.ins.theStore.boards[0].shelves[demoShelfNumber];
            }

            //destroy items 
            if (shelfSections != null && shelfSections.Length != 0)
            {
                for (int i = 0; i < shelfSections.Length; i++)
                {
                    if (shelfSections[i].ItemsGroup != null)
                    {
                        Destroy(shelfSections[i].ItemsGroup);
                    }
                }
            }

            shelfSections = new ShelfSection[theShelf.itemsids.Length];
            float sectionWidth = float.Parse(theShelf.w, CultureInfo.InvariantCulture) / theShelf.itemsids.Length;
            float shelfHeight = float.Parse(theShelf.h, CultureInfo.InvariantCulture);
            float shelfDepth = float.Parse(theShelf.d, CultureInfo.InvariantCulture);
            for (int i = 0; i < shelfSections.Length; i++)
            {
                shelfSections[i] = new ShelfSection();
                shelfSections[i].iteminfo = theShelf.Items()[i].info;

                shelfSections[i].layers = theShelf.Items()[i].layers;

                shelfSections[i].w = sectionWidth;
                shelfSections[i].h = shelfHeight;
                shelfSections[i].d = shelfDepth;

                shelfSections[i].itemWidth = float.Parse(shelfSections[i].iteminfo.w, CultureInfo.InvariantCulture);
                shelfSections[i].itemHeight = float.Parse(shelfSections[i].iteminfo.h, CultureInfo.InvariantCulture);
                shelfSections[i].itemDepth = float.Parse(shelfSections[i].iteminfo.d, CultureInfo.InvariantCulture);

                shelfSections[i].widthNum = (int)(shelfSections[i].w / shelfSections[i].itemWidth);
                shelfSections[i].heightNum = (int)(shelfSections[i].h / shelfSections[i].itemHeight);
                shelfSections[i].depthNum = (int)(shelfSections[i].d / shelfSections[i].itemDepth);

            }
        }
        #endregion
    }
}
