/*
 * Reads the basket rows shown under Basket_Items.ins._Container and groups them into lists keyed
 * by store id as a string, taking each row's child 8 Text as the item code and its child 1 Text as
 * the quantity. GetBasketItems builds such a map from the screen alone, under the selected store.
 * The other two methods first load the user's stored basket JSON through GetUsersData, then merge
 * the rows into it for one store id. Only the coroutine posts the result to UpdateUserBasket.php,
 * and AddStoreIdToBasket starts it when the store id is not yet in the stored basket.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using StoreManeger;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class Basket_Updates : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so any call through ins before that Awake runs finds null.
    /// </summary>
    public static Basket_Updates ins;

    private void Awake()
    {
        ins = this;
    }

    /// <summary>
    /// Every row gets the store id read from StoreData on each pass, so with one selected store the
    /// result has a single key. Three rows under store 5 give {"5": [three items]}, and an empty
    /// container gives an empty map.
    /// </summary>
    public Dictionary<string, List<BasketItem>> GetBasketItems()
    {
        // Side effect: refreshes the shared row count on Basket_Items before the loop uses it as
        // its bound.
        Basket_Items.ins.Basket_Items_Count = Basket_Items.ins._Container.transform.childCount;

        Dictionary<string, List<BasketItem>> basketItem = new Dictionary<string, List<BasketItem>>();
        for (int ii = 0; ii < Basket_Items.ins.Basket_Items_Count; ii++)
        {
            int store_id = StoreData.ins.selected_store_id;
            // int.Parse throws FormatException if the quantity Text is not a whole number, and
            // nothing here catches it.
            BasketItem item = new BasketItem
            {
                itemCode = Basket_Items.ins._Container.transform.GetChild(ii).GetChild(8).GetComponent<Text>().text,
                ItemQty = int.Parse(Basket_Items.ins._Container.transform.GetChild(ii).GetChild(1).GetComponent<Text>().text)
            };

            if (!basketItem.ContainsKey(store_id.ToString()))
            {
                basketItem[store_id.ToString()] = new List<BasketItem>();
            }

            basketItem[store_id.ToString()].Add(item);
        }

        return basketItem;
    }

    /// <summary>
    /// Adds the on-screen rows only as a new store entry and saves the basket on the server. An
    /// existing entry for store_id is left unchanged, and an empty container adds nothing.
    /// </summary>
    public void AddStoreIdToBasket(int store_id)
    {
        Dictionary<string, List<BasketItem>> mainBasket = new Dictionary<string, List<BasketItem>>();

        // Retrieve the existing basket data
        string basket = GetUsersData.ins.GetBasketString(Login.ins.userID);
        // A null or empty stored string leaves mainBasket empty, so the new store entry becomes
        // its only key.
        if (!string.IsNullOrEmpty(basket))
        {
            try
            {
                mainBasket = JsonMapper.ToObject<Dictionary<string, List<BasketItem>>>(basket);
                Debug.Log("Successfully deserialized mainBasket JSON.");
            }
            catch (JsonException ex)
            {
                Debug.LogError("Error deserializing basket JSON: " + ex.Message);
                return; // Exit here to prevent the serialization of an empty dictionary
            }
        }
        else
        {
            Debug.Log("No existing mainBasket JSON found, creating a new one.");
        }

        string storeIdStr = store_id.ToString();
        List<BasketItem> updatedItems = new List<BasketItem>();
        int childCount = Basket_Items.ins._Container.transform.childCount;
        Debug.Log("Container child count: " + childCount);

        // If there are items in the container, collect and add them
        if (childCount > 0)
        {
            for (int ii = 0; ii < childCount; ii++)
            {
                string itemCode = Basket_Items.ins._Container.transform.GetChild(ii).GetChild(8).GetComponent<Text>().text;
                int qty = int.Parse(Basket_Items.ins._Container.transform.GetChild(ii).GetChild(1).GetComponent<Text>().text);

                BasketItem item = new BasketItem
                {
                    itemCode = itemCode,
                    ItemQty = qty
                };
                updatedItems.Add(item);
                Debug.Log(string.Format("Added item to updatedItems: {0}, Qty: {1}", itemCode, qty));
            }

            // Check if store_id already exists in mainBasket and add it if it doesn't
            if (!mainBasket.ContainsKey(storeIdStr))
            {
                // The map built here is logged below but not sent; the coroutine reloads the
                // stored basket and rebuilds the entry from the container on its own.
                mainBasket.Add(storeIdStr, updatedItems);
                Debug.Log("Added new store ID " + storeIdStr + " to mainBasket.");
                // UpdateOrAddItemToBasket adds this same new entry and posts the basket to the server.
                StartCoroutine(UpdateOrAddItemToBasket(store_id));
            }
            else
            {
                // When the store is already present nothing is posted, so changed quantities for
                // that store are not saved by this method; UpdateOrAddItemToBasket replaces them.
                Debug.LogWarning("Store ID " + storeIdStr + " already exists in mainBasket. Skipping addition.");
            }

            // Serialize mainBasket into a JSON string
            string updatedBasketJson = JsonMapper.ToJson(mainBasket);
            Debug.Log("Updated basket JSON after adding new store ID: " + updatedBasketJson);
        }
        else
        {
            Debug.Log("No items in _Container to add to mainBasket.");
        }
    }

    /// <summary>
    /// Makes the stored entry for store_id match the container and then posts the whole basket. An
    /// empty container drops the entry; otherwise the list is replaced as a whole, not merged item
    /// by item. Example: the stored basket is {"5":[A×2]}, the screen shows A×3 and B×1, and
    /// store_id is 5, so {"5":[A×3, B×1]} is posted. Entries of other stores pass through
    /// unchanged.
    /// </summary>
    public IEnumerator UpdateOrAddItemToBasket(int store_id)
    {
        Dictionary<string, List<BasketItem>> mainBasket = new Dictionary<string, List<BasketItem>>();

        // Retrieve the existing basket data
        string basket = GetUsersData.ins.GetBasketString(Login.ins.userID);
        if (!string.IsNullOrEmpty(basket))
        {
            try
            {
                mainBasket = JsonMapper.ToObject<Dictionary<string, List<BasketItem>>>(basket);
                Debug.Log("Successfully deserialized mainBasket JSON.");
            }
            catch (JsonException ex)
            {
                Debug.LogError("Error deserializing basket JSON: " + ex.Message);
                // When the stored JSON can't be read nothing is posted, so the server copy is not
                // overwritten with a basket holding only this store.
                yield break; // Exit the coroutine here
            }
        }
        else
        {
            Debug.Log("No existing mainBasket JSON found, creating a new one.");
        }

        string storeIdStr = store_id.ToString();
        int childCount = Basket_Items.ins._Container.transform.childCount;
        Debug.Log("Container child count: " + childCount);

        // If there are no items in the container, remove the store ID from mainBasket
        if (childCount == 0)
        {
            // Whether or not the key existed, the basket is still serialized and posted below.
            if (mainBasket.ContainsKey(storeIdStr))
            {
                mainBasket.Remove(storeIdStr);
                Debug.Log("Removed store ID " + storeIdStr + " from mainBasket because _Container is empty.");
            }
            else
            {
                Debug.Log("Store ID " + storeIdStr + " not found in mainBasket.");
            }
        }
        else
        {
            // Collect the items from the container
            List<BasketItem> updatedItems = new List<BasketItem>();
            for (int ii = 0; ii < childCount; ii++)
            {
                string itemCode = Basket_Items.ins._Container.transform.GetChild(ii).GetChild(8).GetComponent<Text>().text;
                int qty = int.Parse(Basket_Items.ins._Container.transform.GetChild(ii).GetChild(1).GetComponent<Text>().text);
                BasketItem item = new BasketItem
                {
                    itemCode = itemCode,
                    ItemQty = qty
                };
                updatedItems.Add(item);
            }

            // Update mainBasket for the store ID
            if (mainBasket.ContainsKey(storeIdStr))
            {
                // Rows no longer on screen drop out of this store's list because the list is
                // replaced, not edited.
                mainBasket[storeIdStr] = updatedItems;
                Debug.Log("Updated existing store ID " + storeIdStr + " in mainBasket.");
            }
            else
            {
                mainBasket.Add(storeIdStr, updatedItems);
                Debug.Log("Added new store ID " + storeIdStr + " to mainBasket.");
            }
        }

        // Serialize mainBasket after the operation
        string basket_Json = JsonMapper.ToJson(mainBasket);
        Debug.Log("Updated basket JSON");

        // The form sends the full basket JSON in the field basket and the user id in the field
        // userID.
        string url = StoreDirectory.PhpPath + "UpdateUserBasket.php";

        WWWForm form = new WWWForm();
        form.AddField("basket", basket_Json);
        form.AddField("userID", Login.ins.userID);

        using UnityWebRequest updateRequest = UnityWebRequest.Post(url, form);
        yield return updateRequest.SendWebRequest();

        if (updateRequest.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Basket updated successfully! Response: " + updateRequest.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error updating basket: " + updateRequest.error);
        }

        // Unity treats this value, which is not a yield instruction, as a wait of one frame before
        // the coroutine ends.
        yield return true;
    }



}
