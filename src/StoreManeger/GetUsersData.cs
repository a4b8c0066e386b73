/*
 * Downloads the user rows from the server's GetUsersData script into tableData and answers basket
 * queries from that cached copy; Login reads the same rows for credential and name checks. A fetch
 * starts each time the component is enabled, and other classes also run it as a coroutine. The
 * rows change only when a fetch succeeds and parses. Basket lookups decode a user's basket JSON
 * into lists keyed by store ID and keep the chosen list in basketItems and ItemsCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using LitJson;
using StoreManeger;


namespace StoreManeger
{
    public class GetUsersData : MonoBehaviour
    {
        public static GetUsersData ins;

        public RowDataList tableData = new RowDataList();

        public int ItemsCount; // basket items count
        public List<BasketItem> basketItems; // basket items list
        private void Awake()
        {
            ins = this;
        }
        private void OnEnable()
        {
            StartCoroutine(FetchDataFromServer());
        }
        public IEnumerator FetchDataFromServer()
        {
            yield return new WaitForSeconds(0.3f);

            string url = StoreDirectory.PhpPath + "GetUsersData.php";
            using UnityWebRequest www = UnityWebRequest.Get(url);
            // The request is started without yielding on it, and its result is read only after
            // TrackProgress.ins.RequestProgress, given the same request, has finished.
            www.SendWebRequest();
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, TrackProgress.ins.progressBar));

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("Error: " + www.error);
            }
            else
            {
                string json = www.downloadHandler.text;
                Debug.Log("User data received ...");
                try
                {
                    // If FromJson throws, the assignment never happens and tableData keeps the
                    // rows from the last good fetch.
                    tableData = JsonUtility.FromJson<RowDataList>(json);
                }
                catch (Exception ex)
                {
                    Debug.LogError($"JSON Parsing Error: {ex.Message}");
                    yield break; // Exit if parsing fails
                }
                StoreData.ins.Status = "Getting users ready .. Done";
                yield return true;
            }
        }
        public string GetBasketString(int userId)
        {
            // Find the row by user ID
            var user = tableData.rows.Find(row => row.id == userId);
            print("User current basket");
            if (user == null)
            {
                // Return null if user is not found
                return null;
            }

            // Return the basket string for the specified user
            return user.basket;
        }
        /// <summary>
        /// Example: basket text {"3":[...]} with targetId 3 matches key "3" and sets both fields.
        /// With targetId 5 nothing is assigned, so basketItems and ItemsCount keep their earlier
        /// values.
        /// </summary>
        public void GetBasketItemsById(int userId, int targetId)
        {
            // Parse the basket JSON into a Dictionary
            var basket = JsonMapper.ToObject<Dictionary<string, List<BasketItem>>>(GetBasketString(userId) ?? "{}"); // no such user: an empty basket

            // Check if the target ID exists in the dictionary
            if (basket.ContainsKey(targetId.ToString()))
            {
                basketItems = basket[targetId.ToString()];
                ItemsCount = basketItems.Count;
            }
            else
            {
                Debug.LogWarning($"ID not found in the basket, New Store ID Added for you");
            }
        }
        public List<BasketItem> GetBasketItems()
        {
            return basketItems;
        }
    }
}
