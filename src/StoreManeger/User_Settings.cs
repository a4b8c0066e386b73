/*
 * Drives the settings panel, covering the lighting toggles, quality profile, render scale,
 * tutorial image and logout. Choices persist in PlayerPrefs as "True"/"False" strings plus a
 * quality index and a render scale. GetSettings loads them into the toggles and the URP asset, and
 * Save_Settings writes them all back when the panel closes, when lighting or quality changes, and
 * on logout. Panel visibility lives in the static Is_Show_Settings and is blocked while the cart
 * or admin panel is open. Logout saves, waits for the basket and server coroutines, then loads the
 * login scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Linq;
using UnityEngine.Rendering.Universal;


namespace StoreManeger
{
    public class User_Settings : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so the last instance to wake is the one other scripts reach.
        /// </summary>
        public static User_Settings ins;

        [Header("UI Objects")]
        public GameObject Settings_Panel;
        public GameObject _Lighting;
        public GameObject _Lighting_With_RP;
        public GameObject _Lighting_Local;
        public GameObject Tutorial_Frame;


        [Header("UI Buttons")]
        public Button Btn_Logout;
        public Button Btn_Settings;
        public Button Btn_Close;

        [Header("Choices (Toggle)")]
        public Toggle Light_Toggle;
        public Toggle Light_W_RP;
        public Toggle Light_W_Temp;
        public Toggle Light_Local;
        public Toggle Img_Toggle;

        public Toggle togglePerformant;
        public Toggle toggleBalanced;
        public Toggle toggleHighFidelity;


        [Header("Tutorial Images")]
        public Image Tutorial_Img;
        public Image Tutorial_Img_VR;

        [Header("Others")]
        public Slider renderScaleSlider;
        public Text txt_Render_Scale;

        public Text txt_server_update;
        /// <summary>
        /// Static, so it outlives a scene reload; Start resets it to false.
        /// </summary>
        public static bool Is_Show_Settings = false;

        private void Awake()
        {
            ins = this;
            if (Switch_Mode.isAdmin)
            {
                txt_server_update.gameObject.SetActive(true);
            }
            else
            {
                txt_server_update.gameObject.SetActive(false);
            }
        }

        private void Start()
        {
            Btn_Logout.onClick.AddListener(delegate { StartCoroutine(Logout()); });
            Btn_Settings.onClick.AddListener(delegate { Show_Settings(); });
            Btn_Close.onClick.AddListener(delegate { Show_Settings(); });

            // The isOn argument is ignored, so any change to one of these toggles, on or off,
            // applies its named profile.
            togglePerformant.onValueChanged.AddListener(delegate (bool isOn) { SetQuality("Performant"); });
            toggleBalanced.onValueChanged.AddListener(delegate (bool isOn) { SetQuality("Balanced"); });
            toggleHighFidelity.onValueChanged.AddListener(delegate (bool isOn) { SetQuality("HighFidelity"); });

            // The cast requires the active render pipeline to be URP. The slider gets the asset's
            // current scale before its listener is added, so this first assignment does not call
            // SetRenderScale.
            UniversalRenderPipelineAsset urp = (UniversalRenderPipelineAsset)QualitySettings.renderPipeline;
            renderScaleSlider.value = urp.renderScale;
            renderScaleSlider.onValueChanged.AddListener(SetRenderScale);

            // The quality toggle listeners are already registered, so setting their isOn inside
            // GetSettings can run SetQuality and save during Start.
            GetSettings();
            Is_Show_Settings = false;
            Check_Tutorial_Img_State();
        }

        private void Update()
        {
            // Escape toggles the panel only while the cart panel is hidden. Opening also hides the
            // admin panel, and closing saves the current toggles.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                if (!Basket_Items.ins.Show_Cart_Panel)
                {
                    Is_Show_Settings = !Is_Show_Settings;
                    if (Is_Show_Settings)
                    {
                        Settings_Panel.SetActive(true);
                        AdminItemUI.ins.Admin_Panel.SetActive(false);
                        GetSettings();
                    }
                    else
                    {
                        Settings_Panel.SetActive(false);

                        Is_Show_Settings = false;


                        Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(),Light_Local.isOn.ToString());
                    }

                }
            }
        }

        public void Check_Tutorial_Img_State()
        {
            // Admins never see the tutorial, and the stored preference is left untouched.
            if(Switch_Mode.isAdmin) return;
            // A stored "True" means the tutorial was dismissed, so only the image for the current
            // platform (VR or not) is hidden and the toggle is checked. Any other value shows the
            // frame and that image.
            if (PlayerPrefs.GetString("Tut_Img") == "True")
            {
                
                Tutorial_Frame.SetActive(false);
                if (GetPlatformType.ins.is_VR == true)
                {
                    Tutorial_Img_VR.gameObject.SetActive(false);
                }
                else
                {
                    Tutorial_Img.gameObject.SetActive(false);
                }
                Img_Toggle.isOn = true;
            }
            else
            {
                Tutorial_Frame.SetActive(true);
                if (GetPlatformType.ins.is_VR == true)
                {
                    Tutorial_Img_VR.gameObject.SetActive(true);
                }
                else
                {
                    Tutorial_Img.gameObject.SetActive(true);
                }
                
            }
            // Writes back the toggle's state. When the preference was not "True", whatever the
            // toggle currently holds is stored.
            PlayerPrefs.SetString("Tut_Img", Img_Toggle.isOn.ToString());
        }
        public void Show_Settings()
        {
            // The flag flips only when neither the cart nor the admin panel is open. Otherwise the
            // else branch runs: for example, with the cart panel open the settings panel is hidden
            // and saved even if the flag stays true.
            if (!Basket_Items.ins.Show_Cart_Panel && !AdminItemUI.ins.Admin_Panel.activeSelf)
            {
                Is_Show_Settings = !Is_Show_Settings;
            }
            if (Is_Show_Settings && !Basket_Items.ins.Show_Cart_Panel && !AdminItemUI.ins.Admin_Panel.activeSelf)
            {
                Settings_Panel.SetActive(true);
                GetSettings();
            }
            else
            {
                Settings_Panel.SetActive(false);

                
                Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(),Light_W_Temp.isOn.ToString(),Light_Local.isOn.ToString());
            }
        }
        
        public void Change_Settings()
        {
            // The main light toggle controls the _Lighting group and whether the warm-tint toggle
            // can be used.
            if(!Light_Toggle.isOn)
            {
                _Lighting.SetActive(false);
                Light_W_Temp.interactable = false;
            }
            else
            {
                _Lighting.SetActive(true);
                Light_W_Temp.interactable = true;
            }

            if (!Light_W_RP.isOn)
            {
                _Lighting_With_RP.SetActive(false);
            }
            else
            {
                _Lighting_With_RP.SetActive(true);

            }

            if (!Light_W_Temp.isOn)
            {                
                // Every child of _Lighting must carry a Light component. Tint off sets pure white
                // (255,255,255), and tint on sets a slightly yellow white (255,255,200).
                foreach (Transform child in _Lighting.transform)
                {
                    child.GetComponent<Light>().color = new Color32(255, 255, 255, 255);
                }
            }
            else
            {
                foreach (Transform child in _Lighting.transform)
                {
                    child.GetComponent<Light>().color = new Color32(255, 255, 200, 255);
                }
            }

            if (!Light_Local.isOn)
            {
                _Lighting_Local.SetActive(false);
            }
            else
            {
                _Lighting_Local.SetActive(true);

            }

            Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(), Light_Local.isOn.ToString());

        }

        private void SetQuality(string qualityName)
        {
            // The profile is found by name among the project's quality levels. An unknown name
            // leaves quality unchanged and saves nothing.
            int index = QualitySettings.names.ToList().IndexOf(qualityName);
            if (index >= 0)
            {
                QualitySettings.SetQualityLevel(index);
                Debug.Log("Quality changed to: " + qualityName);

                Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(), Light_Local.isOn.ToString());
            }            
        }
        private void SetRenderScale(float value)
        {
            UniversalRenderPipelineAsset urp = (UniversalRenderPipelineAsset)QualitySettings.renderPipeline;
            // The scale is clamped to 0.5–2.0, but the label shows the unclamped slider value. For
            // example, 0.3 sets a scale of 0.5 while the label reads "0.3".
            urp.renderScale = Mathf.Clamp(value, 0.5f, 2.0f);

            // Update the text label
            txt_Render_Scale.text = value.ToString("F1");
        }

        public IEnumerator Logout()
        {
            // Saves first, then disables both buttons so a second logout or close cannot start
            // while the uploads below run.
            Save_Settings(Light_Toggle.isOn.ToString(), Light_W_RP.isOn.ToString(), Light_W_Temp.isOn.ToString(), Light_Local.isOn.ToString());

            Btn_Close.interactable = false;
            Btn_Logout.interactable = false;

            //// Update cart before logout 
            yield return StartCoroutine(Basket_Updates.ins.UpdateOrAddItemToBasket(StoreData.ins.selected_store_id));

            //// Update server before logout
            yield return StartCoroutine(Update_Server_Before_Quit());

            print("All Updates .. finished");
            // To destroy EventSystem when change scene + not destroyed on the selected page 

            EventSystem eventSystem = FindObjectOfType<EventSystem>();

            // Removes the current EventSystem, unless it sits on this object, before the login
            // scene loads.
            if (eventSystem != null && eventSystem.gameObject != this.gameObject)
            {
                Destroy(eventSystem.gameObject);
            }
            SceneManager.LoadScene("LoginMenu");

        }

        IEnumerator Update_Server_Before_Quit()
        {
            // Unload(true) also destroys assets already loaded from the bundle. UpdateBoards is
            // not awaited; only the fixed two-second wait separates it from destroying the
            // character system.
            AvatarDownloader.ins.bundle.Unload(true);
            StoreDataUploader.ins.UpdateBoards();
            yield return new WaitForSeconds(2);
            Player_references.ins.DestroyCharacterSystem();
            yield return true;
        }
        /// <summary>
        /// The lighting values arrive as the "True"/"False" strings that GetSettings compares
        /// against. Quality and render scale are read from the live settings rather than passed in.
        /// </summary>
        public void Save_Settings(string L_mode, string LRP_mode, string LT_mode,string LT_local)
        {
            PlayerPrefs.SetString("Light_Toggle", L_mode);
            PlayerPrefs.SetString("Light_W_RP", LRP_mode);
            PlayerPrefs.SetString("Light_W_Temp", LT_mode);
            PlayerPrefs.SetString("Light_Local", LT_local);
            PlayerPrefs.SetInt("QualityLevel", QualitySettings.GetQualityLevel());

            float renderScale = ((UniversalRenderPipelineAsset)QualitySettings.renderPipeline).renderScale;
            PlayerPrefs.SetFloat("RenderScale", renderScale);
            PlayerPrefs.Save();
            Debug.Log("Settings saved");
        }
        private void GetSettings()
        {
            // A missing key returns an empty string, which the checks below treat as off.
            string L_state = PlayerPrefs.GetString("Light_Toggle");
            string L_W_RP_state = PlayerPrefs.GetString("Light_W_RP");
            string L_W_Temp_state = PlayerPrefs.GetString("Light_W_Temp"); 
            string L_Local_state = PlayerPrefs.GetString("Light_Local");

            if (L_state == "True") { Light_Toggle.isOn = true; Light_W_Temp.interactable = true; } else { Light_Toggle.isOn = false; Light_W_Temp.interactable = false; }
            if (L_W_RP_state == "True") { Light_W_RP.isOn = true; } else { Light_W_RP.isOn = false; }
            if (L_W_Temp_state == "True") { Light_W_Temp.isOn = true; } else { Light_W_Temp.isOn = false; }
            if (L_Local_state == "True") { Light_Local.isOn = true; } else { Light_Local.isOn = false; }

            // With no saved quality, index 1 is used.
            int savedQuality = PlayerPrefs.GetInt("QualityLevel", 1);
            QualitySettings.SetQualityLevel(savedQuality); // Sync profile with Quality Level
            // The scale is applied before the toggles below, whose SetQuality saves the current scale.
            // With no saved scale, 1.0 is used.
            float savedScale = PlayerPrefs.GetFloat("RenderScale", 1.0f);
            UniversalRenderPipelineAsset urp = (UniversalRenderPipelineAsset)QualitySettings.renderPipeline;
            urp.renderScale = savedScale;

            // A toggle is on only when its profile's index equals the saved one. If a profile name
            // is absent, IndexOf gives -1, which never matches a saved level.
            togglePerformant.isOn = savedQuality == QualitySettings.names.ToList().IndexOf("Performant");
            toggleBalanced.isOn = savedQuality == QualitySettings.names.ToList().IndexOf("Balanced");
            toggleHighFidelity.isOn = savedQuality == QualitySettings.names.ToList().IndexOf("HighFidelity");

            // Assigning the slider can run SetRenderScale, which clamps the scale and rewrites the
            // label.
            renderScaleSlider.value = savedScale;            
            txt_Render_Scale.text = savedScale.ToString("F1");
        }        
    }
}
