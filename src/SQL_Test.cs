using System.Collections;
using System.Collections.Generic;
using StoreManeger;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Sends one fixed order on Start to the same InsertOrder.php used by SendOrder: user 8, store 1.
/// </summary>
public class SQL_Test : MonoBehaviour
{
    IEnumerator Start()
    {
        // Create a WWWForm to send the data
        WWWForm form = new WWWForm();
        form.AddField("user_id",8);
        form.AddField("store_id",1);
        // Uses the bare-array shape SendOrder produces after stripping its wrapper. The note field
        // is absent here.
        form.AddField("order_items","[{\"ItemName\":\"Coffee -Ex C\",\"quantity\":1,\"price\":3.35}]");

        string serverUrl = StoreDirectory.PhpPath + "InsertOrder.php";
        print(serverUrl);

        using UnityWebRequest request = UnityWebRequest.Post(serverUrl, form);
        
        // Send the request and wait for a response
        yield return request.SendWebRequest();

        if (request.result == UnityWebRequest.Result.Success)
        {
            Debug.Log("Order sent successfully! Server response: " + request.downloadHandler.text);
        }
        else
        {
            Debug.LogError("Error sending order: " + request.error);
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
