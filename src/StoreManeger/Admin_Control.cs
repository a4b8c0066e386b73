/*
 * Lets an admin pick a shelf, by mouse click or by the XR right-hand ray, and fills the admin
 * panel with that shelf's items and names. Both selection paths share the same steps: clear the
 * panel's old children, record the hit shelf, size AdminItemUI.ins.newElement, call
 * Create_Items_In_Admin_Panel once per item, then read the shelf and board ids and names into
 * public fields and UI texts. The component runs only in admin mode. Player_references supplies
 * the XR ray interactor and the movement toggles used when the panel opens and closes.
 */
using StoreManeger;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.XR.Interaction.Toolkit;
using NexusCharacterSystem;

namespace StoreManeger
{
    public class Admin_Control : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. Player_references writes rayInteractor through it during XR admin setup.
        /// </summary>
        public static Admin_Control ins;

        /// <summary>
        /// Assigned by Player_references when XR is enabled in admin mode, and read only by
        /// VR_Admin_Selection; it stays unset on the desktop path.
        /// </summary>
        public XRRayInteractor rayInteractor;

        public RawImage No_Thumb_Img;
        public GameObject Shopping_Cart;
        public GameObject _Player;
        public GameObject Admin_Start_Pos;

        public Text txt_Board_Name;
        public Text txt_Shelf_Name;
        public Text txt_Shelf_Section_Num;

        /// <summary>
        /// Number of item ids on the last selected shelf; it sizes both the item loop and
        /// AdminItemUI.ins.newElement.
        /// </summary>
        public int count;
        public int shelf_section_length;
        public int shelf_id;
        public int board_id;
        /// <summary>
        /// code and model hold the current loop item's values during each
        /// Create_Items_In_Admin_Panel call and the last item's values afterwards; both stay empty
        /// when the shelf has no items.
        /// </summary>
        public string code = "", model = "", shelf_name = "", board_name = "";
        public GameObject currentShelf;

        void Awake()
        {
            ins = this;

            // A disabled MonoBehaviour gets no Update calls, and its Start is deferred until it is
            // first enabled, so outside admin mode neither runs.
            if (Switch_Mode.isAdmin)
                this.enabled = true;
            else
                this.enabled = false;
        }

        void Start()
        {

            // Because Start waits for the first enable, the cart is hidden only once admin mode
            // has enabled this component.
            Shopping_Cart.SetActive(false);
        }

        void Update()
        {
            // Checked every frame as well, so selection stops if the mode flag changes while the
            // component stays enabled.
            if (!Switch_Mode.isAdmin) return;

            if (Input.GetMouseButtonDown(0))
            {
                RaycastHit raycastHit;
                // A click does nothing while the admin panel, the tutorial image or the settings
                // are showing, so an open panel is never rebuilt underneath the user.
                if (!AdminItemUI.ins.Admin_Panel.activeSelf && !User_Settings.ins.Tutorial_Img.gameObject.activeSelf && !User_Settings.Is_Show_Settings)
                {
                    // Both the mouse pointer and the first touch are tested, so a click or tap on
                    // any UI element never reaches the shelves behind it.
                    if (!IsPointerOverUI() && !IsTouchOverUI())
                    {
                        // Casts from the main camera through the mouse position, and only the
                        // nearest collider hit is considered.
                        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out raycastHit))
                        {
                            if (raycastHit.collider.GetComponent<ChargeShelf>() != null)
                            {
                                // The hit counts only when it has a ChargeShelf and is also tagged
                                // "Shelf"; either alone is ignored.
                                if (raycastHit.collider.tag == "Shelf")
                                {
                                    AdminItemUI.ins.Admin_Panel.SetActive(true);
                                    // Movement stays off until a right click calls Enable_Movement
                                    // below.
                                    Player_references.ins.Disable_Movement();

                                    // The loop below reads Items()[i] for every i below this
                                    // count, so Items() must return at least as many entries as
                                    // itemsids has.
                                    count = raycastHit.collider.GetComponent<ChargeShelf>().theShelf.itemsids.Length;
                                    code = "";
                                    model = "";
                                    shelf_section_length = 0;

                                    // Destroy is deferred to the end of the frame, so childCount
                                    // and GetChild(i) stay stable during the loop, and every old
                                    // child is removed even though the loop walks forward.
                                    if (AdminItemUI.ins.Container.transform.childCount > 0)
                                    {
                                        for (int i = 0; i < AdminItemUI.ins.Container.transform.childCount; i++)
                                        {
                                            Destroy(AdminItemUI.ins.Container.transform.GetChild(i).gameObject);
                                        }
                                    }

                                    if (AdminItemUI.ins.Follower_Parent.transform.childCount > 0)
                                    {
                                        for (int i = 0; i < AdminItemUI.ins.Follower_Parent.transform.childCount; i++)
                                        {
                                            Destroy(AdminItemUI.ins.Follower_Parent.transform.GetChild(i).gameObject);
                                        }
                                    }

                                    currentShelf = raycastHit.collider.gameObject;

                                    // A fresh array of exactly count slots is made on each
                                    // selection, so no entries from the previous shelf remain.
                                    AdminItemUI.ins.newElement = new GameObject[count];

                                    for (int i = 0; i < count; i++)
                                    {
                                        code = raycastHit.collider.GetComponent<ChargeShelf>().theShelf.Items()[i].info.code;
                                        // The Dictionary indexer throws if the shelf holds a code
                                        // missing from itemsCodeDictionary, which stops this
                                        // selection before the names are shown.
                                        var type = StoreData.itemsCodeDictionary[code].info.type;
                                        // For example, type "0" takes the model's object name,
                                        // "11" takes the item's nam, and any other type leaves
                                        // model as it was, only logs, and still creates the panel
                                        // entry.
                                        switch (type)
                                        {
                                            case "0"://3D Object
                                                model = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.Items()[i].info.GetModel().name;
                                                break;
                                            case "11"://2D Image
                                                model = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.Items()[i].info.nam;
                                                break;
                                            default:
                                                print("Unsupported item type: " + type);
                                                break;
                                        }

                                        AdminItemUI.ins.Create_Items_In_Admin_Panel(code);
                                    }

                                    shelf_section_length = raycastHit.collider.transform.GetComponent<ChargeShelf>().shelfSections.Length;
                                    // The board is read from the shelf collider's grandparent, so
                                    // a ChargeBoard must sit exactly two levels above each shelf.
                                    board_id = raycastHit.collider.transform.parent.parent.GetComponent<ChargeBoard>().theBoard.id;
                                    board_name = raycastHit.collider.transform.parent.parent.GetComponent<ChargeBoard>().theBoard.nam;
                                    shelf_id = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.id;
                                    shelf_name = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.nam.ToString();
                                    print("shelf id : " + shelf_id);

                                    //自己的UI顯示
                                    txt_Board_Name.text = board_name;
                                    txt_Shelf_Name.text = shelf_name;
                                    txt_Shelf_Section_Num.text = shelf_section_length.ToString();
                                }
                            }
                        }
                    }
                }
            }

            // Both branches do the same thing: on any platform, a right click closes the admin,
            // add and change panels and gives movement back.
            if (SystemDetection.Instance.platformType == SystemDetection.PlatformType.PC_Device)
            {
                if (Input.GetMouseButtonDown(1))
                {
                    AdminItemUI.ins.Admin_Panel.SetActive(false);
                    AdminItemUI.ins.Add_Items_Panel.SetActive(false);
                    AdminItemUI.ins.Change_Items_Panel.SetActive(false);
                    Player_references.ins.Enable_Movement();
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(1))
                {
                    AdminItemUI.ins.Admin_Panel.SetActive(false);
                    AdminItemUI.ins.Add_Items_Panel.SetActive(false);
                    AdminItemUI.ins.Change_Items_Panel.SetActive(false);
                    Player_references.ins.Enable_Movement();
                }
            }
        }

        /// <summary>
        /// True when the mouse pointer is over a UI object of the current EventSystem.
        /// </summary>
        private bool IsPointerOverUI() => UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject();


        /// <summary>
        /// Only the first touch is checked, by its fingerId; with no touches this returns false.
        /// </summary>
        private bool IsTouchOverUI()
        {
            if (Input.touchCount > 0)
            {
                Touch touch = Input.GetTouch(0);
                if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(touch.fingerId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The XR version of the click path, used from outside this file. It takes the
        /// rayInteractor's current 3D hit instead of a camera ray, and unlike the mouse path it
        /// neither checks for UI overlap nor disables movement.
        /// </summary>
        public void VR_Admin_Selection()
        {
            RaycastHit raycastHit;
            if (!AdminItemUI.ins.Admin_Panel.activeSelf && !User_Settings.ins.Tutorial_Img.gameObject.activeSelf && !User_Settings.Is_Show_Settings)
            {
                // When the ray has no 3D hit, nothing is selected and the panel stays closed.
                if (rayInteractor.TryGetCurrent3DRaycastHit(out raycastHit))
                {
                    if (raycastHit.collider.GetComponent<ChargeShelf>() != null)
                    {
                        if (raycastHit.collider.tag == "Shelf")
                        {
                            AdminItemUI.ins.Admin_Panel.SetActive(true);

                            count = raycastHit.collider.GetComponent<ChargeShelf>().theShelf.itemsids.Length;
                            code = "";
                            model = "";
                            shelf_section_length = 0;

                            if (AdminItemUI.ins.Container.transform.childCount > 0)
                            {
                                for (int i = 0; i < AdminItemUI.ins.Container.transform.childCount; i++)
                                {
                                    Destroy(AdminItemUI.ins.Container.transform.GetChild(i).gameObject);
                                }
                            }

                            if (AdminItemUI.ins.Follower_Parent.transform.childCount > 0)
                            {
                                for (int i = 0; i < AdminItemUI.ins.Follower_Parent.transform.childCount; i++)
                                {
                                    Destroy(AdminItemUI.ins.Follower_Parent.transform.GetChild(i).gameObject);
                                }
                            }

                            currentShelf = raycastHit.collider.gameObject;

                            AdminItemUI.ins.newElement = new GameObject[count];

                            for (int i = 0; i < count; i++)
                            {
                                code = raycastHit.collider.GetComponent<ChargeShelf>().theShelf.Items()[i].info.code;
                                // As the desktop path: a 2D image item has no model, its name stands in.
                                ItemInfo info = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.Items()[i].info;
                                // Every type other than "11", including unsupported ones, goes
                                // through GetModel, so only type "0" items give a meaningful model
                                // here.
                                model = info.type == "11" ? info.nam : info.GetModel().name;

                                AdminItemUI.ins.Create_Items_In_Admin_Panel(code);
                            }

                            shelf_section_length = raycastHit.collider.transform.GetComponent<ChargeShelf>().shelfSections.Length;
                            board_id = raycastHit.collider.transform.parent.parent.GetComponent<ChargeBoard>().theBoard.id;
                            board_name = raycastHit.collider.transform.parent.parent.GetComponent<ChargeBoard>().theBoard.nam;
                            shelf_id = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.id;
                            shelf_name = raycastHit.collider.transform.GetComponent<ChargeShelf>().theShelf.nam.ToString();

                            //自己的UI顯示
                            txt_Board_Name.text = board_name;
                            txt_Shelf_Name.text = shelf_name;
                            txt_Shelf_Section_Num.text = shelf_section_length.ToString();
                        }
                    }
                }
            }
        }
    }
}
