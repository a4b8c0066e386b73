/*
 * Writes the current store to its local layout file and posts that file and the store's items
 * file, one at a time, as form fields to the server's upload script from a coroutine. The upload
 * reads the files from disk, so WriteToLocal has to run first for the layout to carry unsaved
 * changes. status only holds its final value once the coroutine has run through both files.
 */
using System.Collections;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace StoreManeger
{
    /// <summary>
    /// Saves the store in use (Login.ins.AdminOwn, as ItemsEditor names its items file) to its
    /// local layout file and uploads its layout and items files to the server (UploadStore.php).
    /// status tells whether the last upload went through.
    /// </summary>
    public class StoreDataUploader : MonoBehaviour
    {
        /// <summary>
        /// Set by the most recent Awake, and null until one has run.
        /// </summary>
        public static StoreDataUploader ins;
        public bool status;

        private void Awake()
        {
            ins = this;
        }

        public void WriteToLocal()
        {
            File.WriteAllText(StoreDirectory.LocalAssetsPath + "Store-" + Login.ins.AdminOwn + ".json", JsonUtility.ToJson(StoreData.ins.theStore));
        }

        public void UpdateBoards()
        {
            StartCoroutine(UpdateBoardsCoroutine());
        }

        public IEnumerator UpdateBoardsCoroutine()
        {
            int storeId = Login.ins.AdminOwn;
            // Reset before the loop, so a pass where neither file exists reports true. One failed
            // file makes the whole pass false, even if the other file uploads.
            status = true;
            foreach (string fileName in new[] { "Store-" + storeId + ".json", StoreDirectory.itemsJsonFileName + "-" + storeId + ".json" })
            {
                // A missing file is skipped without marking the pass as failed.
                if (!File.Exists(StoreDirectory.LocalAssetsPath + fileName))
                    continue;

                UploadData upload = new UploadData
                {
                    fileName = fileName,
                    jsonData = File.ReadAllText(StoreDirectory.LocalAssetsPath + fileName),
                    userId = Login.ins.userID
                };
                WWWForm form = new WWWForm();
                form.AddField("fileName", upload.fileName);
                form.AddField("jsonData", upload.jsonData);
                form.AddField("userId", upload.userId);

                using (UnityWebRequest www = UnityWebRequest.Post(StoreDirectory.PhpPath + "UploadStore.php", form))
                {
                    yield return www.SendWebRequest();
                    if (www.result == UnityWebRequest.Result.Success)
                    {
                        Debug.Log("Store file uploaded: " + fileName);
                    }
                    else
                    {
                        Debug.LogError("Error uploading " + fileName + ": " + www.error);
                        status = false;
                    }
                }
            }
        }
    }
}
