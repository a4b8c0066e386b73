/*
 * Sends JSON to, and reads JSON from, a fixed base URL. Start runs `Upload`, which sends the store
 * `TextAsset` as a multipart file field. `PostStoreData` and `PostItemsData` post a `TextAsset`'s
 * bytes as the raw request body with a JSON content type. `GetJsonData` fetches from the getJson
 * endpoint. Every coroutine here only logs its outcome.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class ServerTest : MonoBehaviour
{
    // Define base URL and endpoints
    private const string BaseUrl = "https://data.shopserver.example";
    /// <summary>
    /// Each endpoint is appended directly to `BaseUrl`, so each one begins with a slash.
    /// </summary>
    private const string StoreEndpoint = "/api/store";
    private const string ItemsEndpoint = "/api/basket";
    private const string GetJsonEndpoint = "/api/getJson";

    // These are your old JSON TextAsset references
    public TextAsset storeJson;
    public TextAsset itemsJson;

    private void Start()
    {
        StartCoroutine(Upload());
    }

    private IEnumerator PostStoreData()
    {
        string url = BaseUrl + StoreEndpoint; // Combine base url + endpoint
        // `TextAsset.bytes` gives the file's raw contents, which are sent as they are, without
        // parsing.
        byte[] jsonData = storeJson.bytes; // Get bytes from the .json file

        // Create the UnityWebRequest
        UnityWebRequest request = new UnityWebRequest(url, "POST");
        // A raw upload handler plus the Content-Type header below sends the bytes as the whole
        // body rather than as form fields.
        request.uploadHandler = new UploadHandlerRaw(jsonData);
        // A buffer download handler is what makes `downloadHandler.text` readable in the log
        // below.
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        // Send the request
        yield return request.SendWebRequest();

        // Check for errors or success
        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Store data posted successfully: " + request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error posting store data: " + request.error);
        }
    }

    private IEnumerator PostItemsData()
    {
        string url = BaseUrl + ItemsEndpoint;
        byte[] jsonData = itemsJson.bytes;    // from your separate .json file

        UnityWebRequest request = new UnityWebRequest(url, "POST");
        request.uploadHandler = new UploadHandlerRaw(jsonData);
        request.downloadHandler = new DownloadHandlerBuffer();
        request.SetRequestHeader("Content-Type", "application/json");

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Items data posted successfully: " + request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error posting basket data: " + request.error);
        }
    }

    private IEnumerator GetJsonData()
    {
        string url = BaseUrl + GetJsonEndpoint;
        UnityWebRequest request = UnityWebRequest.Get(url);
        request.downloadHandler = new DownloadHandlerBuffer();

        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("JSON data retrieved successfully: " + request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error retrieving JSON data: " + request.error);
        }
    }


    IEnumerator Upload()
    {
        string url = BaseUrl + StoreEndpoint;
        byte[] jsonData = storeJson.bytes;

        // Posting a list of sections sends multipart/form-data. The server receives a file field
        // named storeFile, with file name TestingStoreFile and an octet-stream type.
        List<IMultipartFormSection> fileUploadForm = new List<IMultipartFormSection>
        {
            // Add JSON file as a binary part
            new MultipartFormFileSection("storeFile", jsonData, "TestingStoreFile", "application/octet-stream")
        };

        // The using block disposes the request once its result has been logged.
        using (UnityWebRequest www = UnityWebRequest.Post(url, fileUploadForm))
        {
            yield return www.SendWebRequest();

            // Any result other than success, HTTP errors included, logs only the error text.
            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log("Form upload complete!");
            }
        }
    }
}
