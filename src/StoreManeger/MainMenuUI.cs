/*
 * Shows a loading overlay until StoreData.ins reports its data loaded, then hides it and lets
 * Login decide whether to show the instructions. Each frame the overlay's text mirrors
 * StoreData.ins.Status, with a default text while the status is empty. Refresh reopens the overlay
 * and reloads store data, users and avatar thumbnails in that order.
 */
using UnityEngine;
using UnityEngine.UI;

namespace StoreManeger
{
    public class MainMenuUI : MonoBehaviour
    {
        public GameObject StoreData_Load_UI;
        public Text txt_Loading_Status;
        private void Awake()
        {
            StartCoroutine(Check_Store_Is_Loaded());
        }

        System.Collections.IEnumerator Check_Store_Is_Loaded()
        {
            yield return new WaitUntil(() => StoreData.ins.storeDataIsLoaded);
            StoreData_Load_UI.SetActive(false);
            Login.ins.Get_Tutorial_Info();
        }
        private void Update()
        {
            if(string.IsNullOrEmpty(StoreData.ins.Status))
            {
                txt_Loading_Status.text = $"Loading ... please wait";
            }
            else
            { txt_Loading_Status.text = $"{StoreData.ins.Status}"; }
        }
        public void Refresh()
        {
            StoreData_Load_UI.SetActive(true);
            StartCoroutine(Refreshing());
        }
        System.Collections.IEnumerator Refreshing()
        {
            StoreData.ins.storeDataIsLoaded = false;
            Login.ins.Btn_Login.interactable = true;
            Login.ins.Img_Load.SetActive(false);
            // Each fetch finishes before the next starts, and the overlay then stays up for two
            // more seconds.
            yield return StartCoroutine(StoreData.ins.FetchDataFromServer());
            yield return StartCoroutine(GetUsersData.ins.FetchDataFromServer());
            yield return StartCoroutine(AvatarDownloader.ins.LoadCharThumbs());
            yield return new WaitForSeconds(2);
            StoreData_Load_UI.SetActive(false);
        }
    }
}
