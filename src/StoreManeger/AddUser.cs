/*
 * Posts a new user's record as JSON to the server's AddUser script and leaves the result in public
 * fields: Success and Status for the UI, and the response body in RegisteredUser. Login runs
 * AddNewUser as a coroutine and reads these fields only after it finishes, so they describe the
 * latest attempt. The static ins is set in Awake, so calls reach the instance that woke last.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System;
using System.Text;

namespace StoreManeger
{
    public class AddUser : MonoBehaviour
    {
        public static AddUser ins;
        public string Status;
        public bool Success;
        public string RegisteredUser;
        private void Awake()
        {
            ins = this;
        }

        // AddUser MonoBehaviour
        [Serializable]
        public class NewUserData
        {
            public string name;
            public string pass;

            public int phone;
            public string email;
            public string basket;
            public string address;
            public string city;
            public string country;
            public string own;
            public int active;
        }
        public IEnumerator AddNewUser(NewUserData newUser)
        {
            string url = "https://app-server.example/res/PHPScripts/AddUser.php";
            // JsonUtility writes each public field of NewUserData as a JSON key, so renaming a
            // field changes what the server receives.
            string jsonData = JsonUtility.ToJson(newUser);
            Debug.Log("Sending new user data ... " + newUser.name);

            using UnityWebRequest request = new UnityWebRequest(url, "POST");
            byte[] bodyRaw = new UTF8Encoding().GetBytes(jsonData);
            request.uploadHandler = new UploadHandlerRaw(bodyRaw);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            yield return request.SendWebRequest();

            if (request.result == UnityWebRequest.Result.Success)
            {
                // On success the whole response body is kept as the new account's identifier,
                // which Login later sends to the verification service.
                Debug.Log("User addition success: " + request.downloadHandler.text);
                // Handle success
                RegisteredUser = request.downloadHandler.text;
                Status = "Your account has been created, Activate it";
                Success = true;
            }
            else
            {
                Debug.LogError("User addition failed: " + request.error);
                // Handle error
                Status = "User sign up failed, try later";
                Success = false;
            }
            yield return true;
        }
    }
}
