/*
 * Drives the login, sign-up and activation screens and, after a login, loads the scene that fits
 * the user's role and platform. Credentials and name uniqueness are checked against the rows
 * GetUsersData.ins has cached, not by a server call. Check_User_Exist leaves its verdict in
 * Can_Login, userID, AdminOwn and userActivationStatus, and User_Login reads these right after it.
 * Sign-up goes through AddUserData to AddUser, refetches the rows, then asks the verification
 * service to send a code, which GetActivationStatus checks. Buttons are wired in Start and rebound
 * when login finds an inactive account.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace StoreManeger
{
    public class Login : MonoBehaviour
    {
        /// <summary>
        /// Static handle set in Awake; MainMenuUI and others reach this component through it.
        /// </summary>
        public static Login ins;
        /// <summary>
        /// Set only in AddUserData, to the AddUser component it adds to this GameObject.
        /// </summary>
        AddUser addUser;

        [Header("XR Controllers (Game Objects)")]
        public GameObject L_Controller;
        public GameObject R_Controller;

        [Header("UI Objects / Panels")]
        public GameObject Login_Panel;
        public GameObject Login_frame; public GameObject Register_Frame;
        public GameObject Register_Frame2;
        public GameObject Activation_Frame;
        public GameObject Store_Frame;
        public GameObject Img_Load;
        public GameObject Img_Load_Shopping;
        public GameObject Img_Register_load;
        public GameObject Img_Activation_load;
        public GameObject Login_Instructions;

        [Header("Buttons (UI Controlling)")]
        public Button Btn_Login;
        public Button Btn_Register;
        public Button Btn_Start_Shopping;
        public Button Btn_Register_Back;
        public Button Btn_Activate;
        public Button Btn_ResendCode;
        public Button Btn_OpenWebGL;

        [Header("Input Fields")]
        public TMP_InputField Input_User;
        public TMP_InputField Input_Password;
        public TMP_InputField Input_New_User;
        public TMP_InputField Input_New_Password;
        public TMP_InputField Input_Phone;
        public TMP_InputField Input_email;
        public TMP_InputField Input_Address;
        public TMP_InputField Input_City;
        public TMP_InputField Input_OTP;
        public TMP_Dropdown dropdown_Country;

        [Header("UI Texts")]
        public Text txt_Status;
        public Text progressText;
        public Text progressTextShopping;
        public Text txt_ResendTimer;

        [Header("Progress Bars (Sliders)")]
        public Slider progressBar;
        public Slider progressBarShopping;

        [Header("Check Boxes")]
        public Toggle tgl_Remember;
        public Toggle tgl_NeverShow;

        [Header("Input fields list for (Tab) Key")]
        public List<TMP_InputField> inputFields;

        [Header("Other Values")]
        public string MainUsername;
        /// <summary>
        /// Id of the account found by Check_User_Exist, or restored from PlayerPrefs at start. Its
        /// string form is the activation identifier for an existing inactive account.
        /// </summary>
        public int userID;
        /// <summary>
        /// The matched row's own value. Above zero takes the admin path in User_Login; for
        /// customers Select_Store replaces it with the selected store id.
        /// </summary>
        public int AdminOwn;
        public string Selected_Store;

        /// <summary>
        /// POST target that asks the verification service to send a code; apiGet plus "/check" is
        /// the GET that tests a code.
        /// </summary>
        private string apiSend = "https://mailer.app-server.example/verification/start";
        private string apiGet = "https://mailer.app-server.example/verification";
        private string authorizationToken = "YOUR_AUTHORIZATION_TOKEN";

        /// <summary>
        /// Seconds the resend button stays disabled after each activation request.
        /// </summary>
        private float countdownTime = 60f; // 1-minute countdown

        /// <summary>
        /// Set to "0" when no row matched or the row's active is 0. Any other value tells
        /// User_Login the password was right but the account needs activation.
        /// </summary>
        private string userActivationStatus;
        private bool Can_Login;
        public bool isAdmin;
        /// <summary>
        /// Kept so StartCountdown can stop a running timer before starting a new one.
        /// </summary>
        private Coroutine timerCoroutine;
        private void Awake()
        {
            ins = this;
            if(AvatarDownloader.ins!=null)
            {
                AvatarDownloader.ins.enabled = true; 
            }
        }
        // Start is called before the first frame update
        void Start()
        {
            // Restores the remembered name before the buttons go live; the password field is
            // always left empty.
            Get_Login_Info();
            Can_Login = false;

            Btn_Login.onClick.AddListener(() =>
            {
                StartCoroutine(User_Login(Input_User.text, Input_Password.text));
            });
            Btn_Register.onClick.AddListener(() =>
            {
                User_Register();
            });
            Btn_Activate.onClick.AddListener(() =>
            {
                // The default activation target is the identifier returned by the last sign-up;
                // AddUser.ins is read on click, not here.
                StartCoroutine(GetActivationStatus(AddUser.ins.RegisteredUser, Input_OTP.text));
            });
            Btn_ResendCode.onClick.AddListener(() =>
            {
                StartCoroutine(SendActivationRequest(AddUser.ins.RegisteredUser));
            });

            dropdown_Country.ClearOptions(); // Clear existing options

            List<string> countries = new List<string>
            {
                "Jordan", "United States", "United Kingdom", "Saudi Arabia",
                "United Arab Emirates", "France", "India", "Germany", "China", "Japan"
            };

            dropdown_Country.AddOptions(countries);

            if (GetPlatformType.ins.is_VR)
            {
                Btn_OpenWebGL.gameObject.SetActive(true);
            }
            else
            {
                Btn_OpenWebGL.gameObject.SetActive(false);
            }
        }
        public bool IsCounrty_Null()
        {
            // True when the dropdown has no options or no selection, and sign-up is then refused.
            return dropdown_Country.options.Count == 0 || dropdown_Country.value == -1;
        }
        public void User_Register()
        {
            // The phone must parse as an int: "0791234567" passes as 791234567, losing the zero,
            // while eleven digits overflow and fail. The email only needs an "@".
            if (!string.IsNullOrEmpty(Input_New_User.text) &&
                !string.IsNullOrEmpty(Input_New_Password.text) &&
                int.TryParse(Input_Phone.text, out _) &&
                !string.IsNullOrEmpty(Input_email.text) &&
                Input_email.text.Contains("@") && !string.IsNullOrEmpty(Input_Address.text) &&
                !string.IsNullOrEmpty(Input_City.text) && !IsCounrty_Null())
            {
                // The registration branch ignores the password, so an empty one is passed.
                StartCoroutine(Check_User_Exist(Input_New_User.text, "", false));
            }
            else
            {
                txt_Status.color = Color.red;
                txt_Status.text = "Please fill all information correctly";
            }

        }
        /// <summary>
        /// Serves both login and sign-up. With Is_For_Login true it matches name and password;
        /// otherwise it checks that the name is free and runs the whole registration.
        /// </summary>
        IEnumerator Check_User_Exist(string username, string password, bool Is_For_Login)
        {
            // Access the users' data list
            List<RowData> rowDataList = GetUsersData.ins.tableData.rows;

            // Names match case-insensitively after trimming. Passwords are trimmed but compared
            // case-sensitively, so " Abc" matches "Abc" but not "abc".
            if (Is_For_Login)
            {
                // Check if the name and password exist in the list
                RowData matchedUser = rowDataList.FirstOrDefault(row =>
                    row.name.Trim().ToLower() == username.Trim().ToLower() && row.pass.Trim() == password.Trim());
                if (matchedUser != null)
                {
                    // An active value of 0 lets the user in; any other value keeps Can_Login false
                    // and leads to activation.
                    if (matchedUser.active == 0)
                    {
                        Can_Login = true;
                        userID = matchedUser.id;
                        AdminOwn = matchedUser.own;
                        userActivationStatus = matchedUser.active.ToString();
                    }
                    else
                    {
                        Can_Login = false;
                        userID = matchedUser.id;
                        AdminOwn = matchedUser.own;
                        userActivationStatus = matchedUser.active.ToString();
                        // Rebinding replaces the sign-up handlers, so Activate and Resend now use
                        // this account's id instead of AddUser.ins.RegisteredUser.
                        Btn_Activate.onClick.RemoveAllListeners();
                        Btn_ResendCode.onClick.RemoveAllListeners();
                        Btn_Activate.onClick.AddListener(() =>
                        {
                            StartCoroutine(GetActivationStatus(userID.ToString(), Input_OTP.text));
                        });
                        Btn_ResendCode.onClick.AddListener(() =>
                        {
                            StartCoroutine(SendActivationRequest(userID.ToString()));
                        });
                    }
                }
                else
                {
                    // Only the server's users log in; remembered values on this device give no account or rights.
                    userActivationStatus = "0";
                    Can_Login = false;
                }
                // Return the result
                Btn_Login.interactable = false;
                // The login inputs are locked here for every outcome. User_Login unlocks them on
                // failure, and Select_Store unlocks them only in the VR case it refuses.
                Input_User.interactable = false;
                Input_Password.interactable = false;
                yield return true;
            }
            else
            {
                // Extract names from data
                List<string> userNames = new List<string>();
                if (rowDataList != null)
                {
                    for (int i = 0; i < rowDataList.Count; i++)
                    {
                        userNames.Add(rowDataList[i].name.Trim().ToLower());
                    }
                    Btn_Register.interactable = false;
                    Btn_Register_Back.interactable = false;
                    Img_Register_load.SetActive(true);
                    // Uniqueness is checked case-insensitively against the cached rows, so "Sam"
                    // clashes with an existing "sam ".
                    if (!userNames.Contains(username.Trim().ToLower()))
                    {
                        // The account is then created with own 0 and active 1, so it must be
                        // activated before login; the phone text already passed int.TryParse in
                        // User_Register.
                        txt_Status.color = Color.blue;
                        txt_Status.text = "Registering new user ...";
                        // Save new user information
                        yield return StartCoroutine(AddUserData(Input_New_User.text, Input_New_Password.text, int.Parse(Input_Phone.text), Input_email.text, Input_Address.text, Input_City.text, dropdown_Country.options[dropdown_Country.value].text, 0 ,1));

                        // Rows are refetched so the new name is in the cache for the next
                        // uniqueness or login check.
                        yield return StartCoroutine(GetUsersData.ins.FetchDataFromServer());

                        Register_Frame.SetActive(false);
                        Register_Frame2.SetActive(false);

                        // AddUser.ins is read only after AddUserData has finished, so Success and
                        // Status belong to this attempt.
                        if (AddUser.ins.Success)
                        {
                            txt_Status.color = Color.blue;
                            txt_Status.text = AddUser.ins.Status;
                            Activation_Frame.SetActive(true);
                            Input_OTP.text = "";
                            // StartCountdown is called again inside SendActivationRequest, and
                            // each call restarts the timer from countdownTime.
                            StartCountdown();
                            yield return StartCoroutine(SendActivationRequest(AddUser.ins.RegisteredUser));
                        }
                        else
                        {
                            txt_Status.color = Color.red;
                            txt_Status.text = AddUser.ins.Status;
                            Login_frame.SetActive(true);
                            Btn_Login.interactable = true;
                            Input_User.interactable = true;
                            Input_Password.interactable = true;
                        }
                    }
                    else
                    {
                        txt_Status.color = Color.red;
                        txt_Status.text = "User exists, try another name";
                        Img_Register_load.SetActive(false);
                    }
                    // Both outcomes restore the register buttons and hide the spinner once the
                    // attempt ends.
                    Btn_Register.interactable = true;
                    Btn_Register_Back.interactable = true;
                    Img_Register_load.SetActive(false);
                }
                else
                {
                    print($"dataList or dataList.users is null");
                }
            }

        }
        /// <summary>
        /// Builds the record AddUser sends. The basket starts as an empty JSON object, so
        /// GetUsersData finds no store IDs for a new user. The first call adds an AddUser
        /// component, whose Awake sets AddUser.ins; later calls reuse that component.
        /// </summary>
        public IEnumerator AddUserData(string username, string password, int phone, string email, string address, string city, string country, int own, int active)
        {
            // Add the AddUser MonoBehaviour once
            if (addUser == null) addUser = gameObject.AddComponent<AddUser>();

            // Create an instance of NewUserData with the required data
            AddUser.NewUserData newUserData = new AddUser.NewUserData
            {
                name = username,
                pass = password,

                phone = phone,
                email = email,
                basket = "{}", // Basket is an empty object for a new user
                address = address,
                city = city,
                country = country,

                own = "0",
                active = active
            };

            // Await for adding new user and getting the result
            yield return StartCoroutine(AddUser.ins.AddNewUser(newUserData));
            yield return true;
        }

        /// <summary>
        /// Asks the verification service to send a code for the given identifier, posted as the
        /// Identifier field of a JSON body.
        /// </summary>
        private IEnumerator SendActivationRequest(string userId)
        {
            // Resend stays disabled until RunCountdown reaches zero; the request's outcome is only
            // logged and changes nothing in the UI.
            StartCountdown();
            Btn_ResendCode.interactable = false;
            // Create a new user identifier
            var requestData = new VerificationRequest
            {
                Identifier = userId
            };
            // Serialize the data to JSON
            string jsonData = JsonUtility.ToJson(requestData);

            // Create a UnityWebRequest for a POST request
            using UnityWebRequest request = new UnityWebRequest(apiSend, "POST");

            // Convert the JSON data to bytes
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);

            // Attach the data to the request
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();

            // Set the Content-Type header to specify JSON data
            request.SetRequestHeader("Content-Type", "application/json");
            // Both calls to the verification service send the same bearer token.
            request.SetRequestHeader("Authorization", $"Bearer {authorizationToken}");
            Debug.Log("Request URL: " + apiSend); // Log the URL for debugging

            // Send the request
            yield return request.SendWebRequest();
            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Response: " + request.downloadHandler.text);
            }
            else
            {
                Debug.LogError("Error: " + request.downloadHandler.text + "::" + request.error);
            }
            yield return true;
        }
        private IEnumerator GetActivationStatus(string userId, string code)
        {
            // Callers pass Input_OTP.text as code, so this checks the same value.
            if (string.IsNullOrEmpty(Input_OTP.text))
            {
                txt_Status.color = Color.red;
                txt_Status.text = "Enter OTP correctly !";
                yield break;
            }

            Btn_Activate.interactable = false;
            Img_Activation_load.SetActive(true);
            // Encode parameters to avoid URL issues
            string url = $"{apiGet}/check?Identifier={UnityWebRequest.EscapeURL(userId)}&code={UnityWebRequest.EscapeURL(code)}";

            // Only the path is logged, which keeps the entered code out of the log.
            Debug.Log("GET Request URL: " + apiGet + "/check"); // Log the URL for debugging

            // Create a UnityWebRequest for a GET request
            using UnityWebRequest request = UnityWebRequest.Get(url);

            // Set the Content-Type header to specify JSON data (optional)
            request.SetRequestHeader("Content-Type", "application/json");
            request.SetRequestHeader("Authorization", $"Bearer {authorizationToken}");

            // Send the request
            yield return request.SendWebRequest();

            // For a completed request, success depends only on the body containing ":10". Any
            // other body counts as a wrong code.
            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Response: " + request.downloadHandler.text);

                // Handle the response
                if (request.downloadHandler.text.Contains(":10"))
                {
                    // The refetch lets Check_User_Exist see the new active value at the next
                    // login.
                    yield return StartCoroutine(GetUsersData.ins.FetchDataFromServer());

                    txt_Status.color = Color.blue;
                    txt_Status.text = "User account activated successfully , log in";

                    Register_Frame.SetActive(false);
                    Register_Frame2.SetActive(false);
                    Activation_Frame.SetActive(false);
                    Login_frame.SetActive(true);
                    Btn_Login.interactable = true;
                    Input_User.interactable = true;
                    Input_Password.interactable = true;
                    Btn_Activate.interactable = true;
                    Img_Activation_load.SetActive(false);
                }
                else
                {
                    txt_Status.color = Color.red;
                    txt_Status.text = "Wrong activation number, check OTP and try later";
                    Btn_Activate.interactable = true;
                    Img_Activation_load.SetActive(false);
                }
            }
            else
            {
                // A failed request and a wrong code both re-enable Activate so the user can try
                // again.
                Debug.LogError("Error: " + request.downloadHandler.text + "::" + request.error);
                txt_Status.color = Color.red;
                txt_Status.text = "Error activation proccess, check OTP and try later";
                Btn_Activate.interactable = true;
                Img_Activation_load.SetActive(false);
            }
            yield return true;
        }

        IEnumerator User_Login(string Username, string Password)
        {
            // A non-null yield value makes Unity resume on the next frame, so the check starts one
            // frame after the click.
            yield return true;

            if (!string.IsNullOrEmpty(Input_User.text) && !string.IsNullOrEmpty(Input_Password.text))
            {
                // Check_User_Exist trims and lowercases the name again, so this ToLower does not
                // change the match.
                yield return StartCoroutine(Check_User_Exist(Input_User.text.ToLower(), Input_Password.text, true));
                if (Can_Login)
                {
                    // Admins go straight to Select_Store; customers first see Store_Frame.
                    if (AdminOwn > 0) // Admin
                    {
                        isAdmin = true;
                        Select_Store();
                    }
                    else // User
                    {
                        isAdmin = false;
                        Store_Frame.SetActive(true);
                    }
                }
                else
                {
                    // A value other than "0" means the password matched an inactive account, so a
                    // code is sent to its id and the activation frame opens.
                    if (userActivationStatus != "0")
                    {
                        txt_Status.color = Color.red;
                        txt_Status.text = "Activate your account";
                        Img_Load.SetActive(false);
                        yield return StartCoroutine(SendActivationRequest(userID.ToString()));
                        Activation_Frame.SetActive(true);
                        Input_OTP.text = "";
                        StartCountdown();
                    }
                    else
                    {
                        txt_Status.color = Color.red;
                        txt_Status.text = "Wrong credentials, Check username or password";
                        Img_Load.SetActive(false);
                    }
                    Btn_Login.interactable = true;
                    Input_User.interactable = true;
                    Input_Password.interactable = true;
                }
            }
            else
            {
                txt_Status.color = Color.red;
                txt_Status.text = "Please fill all information";
                Img_Load.SetActive(false);
            }
        }
        /// <summary>
        /// Runs the post-login steps for both roles. It makes sure an avatar is loading, stops
        /// AvatarDownloader, stores or clears the remembered login, then picks the scene.
        /// </summary>
        public void Select_Store()
        {
            if (AvatarDownloader.ins.loadedAvatar == null)
            {
                StartCoroutine(AvatarDownloader.ins.LoadAssetBundleFromFile(StoreDirectory.defaultAvatar));
            }
            AvatarDownloader.ins.enabled = false;
            // Saved before the customer branch overwrites AdminOwn, so PlayerPrefs keeps the
            // account's own value.
            Save_Login_info();
            MainUsername = Input_User.text;

            if (isAdmin)
            {
                if (!GetPlatformType.ins.is_VR)
                {
                    // An AdminOwn of 9999 skips StoreData.ins.ReadFromLocal and leaves
                    // Selected_Store unchanged before ItemsEditor loads.
                    if(AdminOwn!=9999)
                    {
                        StoreData.ins.ReadFromLocal(AdminOwn);
                        Selected_Store = "Store_" + StoreData.ins.Get_Store_Type(AdminOwn);
                        StartCoroutine(LoadSceneAsync("ItemsEditor"));
                    }
                    else
                    {
                        StartCoroutine(LoadSceneAsync("ItemsEditor"));
                    }

                }
                else
                {
                    // In VR an AdminOwn of 9999 is refused, and the login inputs are unlocked
                    // again.
                    if (AdminOwn != 9999)
                    {
                        StoreData.ins.ReadFromLocal(AdminOwn);
                        Selected_Store = "Store_" + StoreData.ins.Get_Store_Type(AdminOwn);
                        StartCoroutine(LoadSceneAsync("Supermarket"));

                        // Admin management mode
                        Switch_Mode.isAdmin = true;
                    }
                    else
                    {
                        txt_Status.color = Color.red;
                        txt_Status.text = "Super admin cannot run in this mode";
                        Btn_Login.interactable = true;
                        Img_Load.SetActive(false);
                        Input_User.interactable = true;
                        Input_Password.interactable = true;
                    }
                }
            }
            else
            {
                // Swapping these references makes LoadSceneAsync drive the shopping screen's bar
                // and text; the swap lasts for the life of this component.
                Img_Load = Img_Load_Shopping; // To be applied for user
                progressBar = progressBarShopping;
                progressText = progressTextShopping;
                Btn_Start_Shopping.interactable = false;
                // Customers load the store picked in StoreData.ins, not a store tied to their
                // account.
                AdminOwn = StoreData.ins.selected_store_id;
                Selected_Store = "Store_" + StoreData.ins.Get_Store_Type(AdminOwn);
                StartCoroutine(LoadSceneAsync("Supermarket"));

                Switch_Mode.isAdmin = false; // Customer mode - Required
            }
        }

        /// <summary>
        /// Activation waits until loading reaches 0.9, where Unity stops advancing progress while
        /// allowSceneActivation is false.
        /// </summary>
        public IEnumerator LoadSceneAsync(string SceneName)
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(SceneName);
            // Prevent the scene from loading until manually allowed
            asyncLoad.allowSceneActivation = false;

            // While the scene is loading, update the progress bar
            while (!asyncLoad.isDone)
            {
                // Rescales so that 0.9 shows as full: a raw progress of 0.45 gives 0.5 and the
                // text "50%".
                float progress = Mathf.Clamp01(asyncLoad.progress / 0.9f);
                progressBar.value = progress; // Update the slider value

                // Optionally update text to show percentage
                if (progressText != null)
                {
                    progressText.text = (progress * 100f).ToString("F0") + "%";
                }

                // Check if the scene has finished loading
                if (asyncLoad.progress >= 0.9f)
                {
                    // Activate the scene when loading is complete
                    asyncLoad.allowSceneActivation = true;
                }

                yield return null; // Wait for the next frame
            }
        }
        void Save_Login_info()
        {
            // Only the name, id and AdminOwn are kept; unticking Remember removes all four keys.
            if (tgl_Remember.isOn)
            {
                PlayerPrefs.SetString("User", Input_User.text);
                PlayerPrefs.DeleteKey("Pass"); // the password is never kept on the device
                PlayerPrefs.SetInt("ID", userID);
                PlayerPrefs.SetInt("AdminOwn", AdminOwn);
            }
            else
            {
                PlayerPrefs.DeleteKey("User");
                PlayerPrefs.DeleteKey("Pass");
                PlayerPrefs.DeleteKey("ID");
                PlayerPrefs.DeleteKey("AdminOwn");
            }
        }

        /// <summary>
        /// Mirrors Save_Login_info: with no remembered name, userID and AdminOwn reset to 0.
        /// </summary>
        void Get_Login_Info()
        {
            if (PlayerPrefs.HasKey("User"))
            {
                Input_User.text = PlayerPrefs.GetString("User");
                Input_Password.text = "";
                userID = PlayerPrefs.GetInt("ID");
                AdminOwn = PlayerPrefs.GetInt("AdminOwn");
            }
            else
            {
                Input_User.text = "";
                Input_Password.text = "";
                userID = 0;
                AdminOwn = 0;
            }
        }
        public void Save_Tutorial_Info()
        {
            // Written as "True" or "False". Get_Tutorial_Info parses it back, and an unparsable
            // value counts as false, which shows the instructions.
            PlayerPrefs.SetString("NeverShow", tgl_NeverShow.isOn.ToString());
        }
        public void Get_Tutorial_Info()
        {
            if (PlayerPrefs.HasKey("NeverShow"))
            {
                bool.TryParse(PlayerPrefs.GetString("NeverShow", "false"), out bool parsedValue);
                tgl_NeverShow.isOn = parsedValue;
                Login_Instructions.SetActive(!parsedValue);
            }
            else
            {
                Login_Instructions.SetActive(true);
            }
        }
        void Update()
        {
            // Tab and Escape act on any screen; Enter starts a login only from the login frame.
            if (Input.GetKeyDown(KeyCode.Tab))
            {
                MoveFocus();
            }

            if ((Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
            {
                if (Login_frame.activeSelf && Btn_Login.interactable) // not while a login runs
                {
                    StartCoroutine(User_Login(Input_User.text, Input_Password.text));
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                Quit_App();
            }
        }
        public void OpenWEBGL()
        {
            Application.OpenURL("https://app-server.example/downloads/VStore(Webgl)");
        }
        public void Quit_App()
        {
            Application.Quit();
        }
        public void MoveFocus()
        {
            // Only TMP input fields take part; a selected object of another kind counts as no
            // selection.
            var currentField = EventSystem.current.currentSelectedGameObject?.GetComponent<TMP_InputField>();

            if (currentField != null)
            {
                int index = inputFields.IndexOf(currentField);
                if (index >= 0)
                {
                    // With three fields, Tab from index 2 goes to index 0. A selected field that
                    // is not in inputFields is left as it is.
                    int nextIndex = (index + 1) % inputFields.Count; // Loop back to 0 at the end

                    if (EventSystem.current.currentSelectedGameObject != inputFields[nextIndex].gameObject)
                    {
                        inputFields[nextIndex].Select();
                        inputFields[nextIndex].ActivateInputField();
                    }
                }
            }
            else if (inputFields.Count > 0 && EventSystem.current.currentSelectedGameObject != inputFields[0].gameObject)
            {
                // If no field is selected, focus on the first one
                inputFields[0].Select();
                inputFields[0].ActivateInputField();
            }
        }

        public void SetFocus()
        {
            StartCoroutine(WaitAndSetFocus());
        }

        /// <summary>
        /// Waiting for the end of the frame lets that frame's other selection changes happen first,
        /// so the first field is focused only if nothing ended up selected.
        /// </summary>
        private IEnumerator WaitAndSetFocus()
        {
            yield return new WaitForEndOfFrame();
            var currentField = EventSystem.current.currentSelectedGameObject?.GetComponent<TMP_InputField>();

            if (currentField == null && inputFields.Count > 0)
            {
                inputFields[0].Select();
                inputFields[0].ActivateInputField();
            }
        }

        // Timer
        public void StartCountdown()
        {
            if (timerCoroutine != null)
            {
                StopCoroutine(timerCoroutine);
            }
            timerCoroutine = StartCoroutine(RunCountdown());
        }
        private IEnumerator RunCountdown()
        {
            // Example: 60 shows "01:00", and after 0.5 s, 59.5 shows "00:59". The loop ends once
            // the remaining time drops to zero or below.
            float timeRemaining = countdownTime;

            while (timeRemaining > 0)
            {
                // Convert timeRemaining to minutes and seconds
                int minutes = Mathf.FloorToInt(timeRemaining / 60);
                int seconds = Mathf.FloorToInt(timeRemaining % 60);

                // Update the UI Text
                txt_ResendTimer.text = string.Format("{0:00}:{1:00}", minutes, seconds);

                timeRemaining -= Time.deltaTime;
                yield return null; // Wait for the next frame
            }
            // When timer completes
            txt_ResendTimer.text = "00:00";
            // This is the only place that re-enables Resend after SendActivationRequest disables
            // it.
            Btn_ResendCode.interactable = true;
        }

    }

}
