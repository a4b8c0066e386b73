/*
 * Sends the basket as an order. `Check_Out_Order` fills in a default note if the note field is
 * empty, then starts `SendOrderToServer`. That coroutine reads each basket row from the UI,
 * serialises the rows to a JSON array and posts them, with the user id, store id and note, to the
 * InsertOrder script. While the request runs, a cover panel shows progress and the settings button
 * is disabled. On success, the response body is taken as the new order id and passed to
 * `Order_Send_Email`, the basket rows are destroyed and the basket is reloaded. On failure, an
 * error state shows for 1.2 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using StoreManeger;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SendOrder : MonoBehaviour
{
    public static SendOrder ins;

    /// <summary>
    /// Its text is both read and overwritten by `Check_Out_Order`.
    /// </summary>
    public TMP_InputField Input_Note;

    string apiSend = "https://mailer.shopserver.example/orderUpdate";
    string authorizationToken = "YOUR_AUTHORIZATION_TOKEN";
    private void Awake()
    {
        ins = this;
    }

    public void Check_Out_Order()
    {
        if(string.IsNullOrEmpty(Input_Note.text))
        {
            Input_Note.text = "Theres no not with this order";
        }
        StartCoroutine(SendOrderToServer(Login.ins.userID, StoreData.ins.selected_store_id, Input_Note.text));
    }

    public IEnumerator SendOrderToServer(int userId, int storeId, string Notes)
    {
        // Prepare the order items as a JSON array
        List<BasketItemData> basketItems = new();
        int count = Basket_Items.ins._Container.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            Transform row = Basket_Items.ins._Container.transform.GetChild(i);
            // Reads each row by child index: 3 is the name, 1 the quantity and 0 the price, so the
            // row prefab's child order must match. The dollar sign is stripped so that "$3.35"
            // parses as 3.35.
            string itemNameText = row.GetChild(3).GetComponent<Text>().text;
            string quantityText = row.GetChild(1).GetComponent<Text>().text.Replace("$","");
            string priceText = row.GetChild(0).GetComponent<Text>().text.Replace("$","");

            // `int.Parse` and `float.Parse` throw on text they cannot read, which ends the
            // coroutine before anything is sent. The invariant culture makes a dot decimal parse
            // under any locale.
            BasketItemData itemData = new()
            {
                ItemName = itemNameText,
                quantity = int.Parse(quantityText),
                price = float.Parse(priceText, CultureInfo.InvariantCulture)
            };

            basketItems.Add(itemData);
        }

        // Convert the array of BasketItemData to a JSON string
        string orderItemsJson = JsonUtility.ToJson(new BasketItems { ItemsData = basketItems.ToArray() });

        // `JsonUtility` cannot serialise a bare array, so the items are wrapped in `BasketItems`
        // and the wrapper is then cut away: {"ItemsData":[...]} becomes [...].
        orderItemsJson = orderItemsJson.Replace("{\"ItemsData\":", "");
        // `TrimEnd` removes every trailing '}', but the array ends in ']', so only the wrapper's
        // closing brace is removed.
        orderItemsJson = orderItemsJson.TrimEnd('}');
        Debug.Log($"Order Items JSON: {orderItemsJson}");

        // Create a WWWForm to send the data
        WWWForm form = new WWWForm();
        form.AddField("user_id", userId);
        form.AddField("store_id", storeId);
        form.AddField("order_items", orderItemsJson);
        form.AddField("note", Notes);
        print("Notes : " + Notes);

        string serverUrl = StoreDirectory.PhpPath + "InsertOrder.php";
        print(serverUrl);

        using UnityWebRequest request = UnityWebRequest.Post(serverUrl, form);
        // The cover goes up before the request is sent, and the settings button stays disabled
        // until either result branch re-enables it.
        Basket_Items.ins.Cart_Panel_Cover.SetActive(true);
        Basket_Items.ins.Cart_Panel_Cover.GetComponentInChildren<Text>().color = Color.black;
        Basket_Items.ins.Cart_Panel_Cover.GetComponentInChildren<Text>().text = $"Sending your order ... Please wait";
        Basket_Items.ins.Tick_Img.SetActive(false);
        Basket_Items.ins.Error_Img.SetActive(false);
        Basket_Items.ins.Load_Img.SetActive(true);
        User_Settings.ins.Btn_Settings.interactable = false;
        // Send the request and wait for a response
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Order sent successfully! Last order ID: " + request.downloadHandler.text);
            Basket_Items.ins.Cart_Panel_Cover.GetComponentInChildren<Text>().color = Color.blue;
            Basket_Items.ins.Cart_Panel_Cover.GetComponentInChildren<Text>().text = $"Your order has been sent."; 
            Basket_Items.ins.Tick_Img.SetActive(true);
            Basket_Items.ins.Error_Img.SetActive(false);
            Basket_Items.ins.Load_Img.SetActive(false);
            /////******* Send Email
            StartCoroutine(Order_Send_Email(request.downloadHandler.text));

            ////// Clear UI
            foreach (Transform row in Basket_Items.ins._Container.transform)
            {
                // Unity destroys objects at the end of the frame, so the rows are gone by the time
                // the short wait below lets the basket reload.
                Destroy(row.gameObject);
            }
            Basket_Items.ins.Check_Out_btn.interactable = false;
            User_Settings.ins.Btn_Settings.interactable = true;
            yield return new WaitForSeconds(0.2f);
            // Rebuilds the basket for the current store now that the old rows are cleared.
            StartCoroutine(Basket_Updates.ins.UpdateOrAddItemToBasket(StoreData.ins.selected_store_id));

            // Leaves the success message visible for one more second before hiding the cover.
            yield return new WaitForSeconds(1);
            Basket_Items.ins.Cart_Panel_Cover.SetActive(false);
            User_Settings.ins.Btn_Settings.interactable = true;
        }
        else
        {
            Basket_Items.ins.Cart_Panel_Cover.GetComponentInChildren<Text>().color = Color.red;
            Basket_Items.ins.Cart_Panel_Cover.GetComponentInChildren<Text>().text = $"Error sending order, please try later."; 
            Basket_Items.ins.Tick_Img.SetActive(false);
            Basket_Items.ins.Error_Img.SetActive(true);
            Basket_Items.ins.Load_Img.SetActive(false);
            yield return new WaitForSeconds(1.2f);
            Basket_Items.ins.Cart_Panel_Cover.SetActive(false);
            User_Settings.ins.Btn_Settings.interactable = true;
            Debug.LogError("Error sending order: " + request.error);
        }
    }

    /// <summary>
    /// Posts the order id as a JSON body, with a bearer Authorization header, to the mail endpoint.
    /// The result is only logged and never changes the checkout UI.
    /// </summary>
    public IEnumerator Order_Send_Email(string OrderID)
    {
        // Create the data object
        OrderEmailRequest emailDetails = new()
        {
            orderID = OrderID
        };
                
        // `JsonUtility` writes `OrderEmailRequest`'s fields, giving an object with an orderID
        // member.
        string jsonData = JsonUtility.ToJson(emailDetails);

        // Create a UnityWebRequest instance
        using UnityWebRequest request = new(apiSend, "POST");

        // Convert the JSON string to bytes and attach it to the request
        byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(jsonData);
        request.uploadHandler = new UploadHandlerRaw(bodyRaw);
        request.downloadHandler = new DownloadHandlerBuffer();

        // Set the Content-Type header to application/json
        request.SetRequestHeader("Content-Type", "application/json");
        request.SetRequestHeader("Authorization", "Bearer " + authorizationToken);
        Debug.Log($"Request URL: {apiSend}");

        // Send the request and wait for the response
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log($"Response: {request.downloadHandler.text}");
        }
        else
        {
            Debug.LogError("Error: " + request.downloadHandler.text + "::" + request.error);
        }
        yield return true;
    }



}
