/*
 * Uploads sprites as PNGs and bundle files to server scripts by HTTP POST, and asks the server to
 * delete a thumbnail, showing progress in the items editor. Each public coroutine builds a
 * multipart form, starts the request, switches the editor to its loading state, then waits on
 * TrackProgress.ins.RequestProgress before checking the result. The outcome is not returned; it is
 * left in the shared status field for a caller that yields on the coroutine and then reads it.
 * Awake must run first so ins is set, and ItemsEditor.ins and TrackProgress.ins must already
 * exist.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using System.Collections.Generic;

public class BundleThumbsManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so with several instances the one that wakes last is used.
    /// </summary>
    public static BundleThumbsManager ins;

    /// <summary>
    /// Field initializers run once per instance, so later changes to PhpPath do not change these
    /// URLs.
    /// </summary>
    private string uploadURL = StoreManeger.StoreDirectory.PhpPath + "uploadThumb.php";
    private string deleteURL = StoreManeger.StoreDirectory.PhpPath + "deleteThumb.php";

    private string uploadImageURL = StoreManeger.StoreDirectory.PhpPath + "uploadImage.php";
    private string uploadFileURL = StoreManeger.StoreDirectory.PhpPath + "uploadBundle.php";

    /// <summary>
    /// True after success or when there was nothing to upload, false after a failed request. It is
    /// not reset when a coroutine starts, so it keeps the previous value until the request ends.
    /// </summary>
    public bool status;
    void Awake()
    {
        ins = this;
    }

    public IEnumerator UploadThumb(Sprite spriteToUpload, string imageFileName)
    {
        if (spriteToUpload == null)
        {
            Debug.LogWarning("No thumb assigned to upload!");
            status = true;
            yield break;
        }

        // This is the sprite's whole texture, so a sprite cut from an atlas uploads the full
        // atlas, and EncodeToPNG needs the texture to be readable.
        Texture2D textureToUpload = spriteToUpload.texture;

        // Convert the image file to bytes
        byte[] imageBytes = textureToUpload.EncodeToPNG();
        // For example "chair" becomes "chair.png", used as both the form's file name and the local
        // file name.
        imageFileName = imageFileName + ".png";
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", imageBytes, imageFileName, "image/png");

        // Upload to server
        using (UnityWebRequest www = UnityWebRequest.Post(uploadURL, form))
        {
            www.SendWebRequest();

            ShowLoadUI();
            ItemsEditor.ins.txt_Status.text = "Uploading thumb image ... ";
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, ItemsEditor.ins.txtProgress));
            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Upload complete! " + www.downloadHandler.text);
                // The path is plain concatenation, so LocalAssetItemsThumpPath must end with a
                // separator. The local copy is written only after a successful upload.
                File.WriteAllBytes(StoreManeger.StoreDirectory.LocalAssetItemsThumpPath + imageFileName, imageBytes);
                status = true;
            }
            else
            {
                HideLoadUI_WithError();
                ItemsEditor.ins.txt_Status.text = "Failed uploading thumb image ... ";
                Debug.LogError("Upload failed: " + www.error);
                status = false;
                // The half-second pause keeps the error visible before the caller goes on.
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    public IEnumerator UploadImage(Sprite imageToUpload, string imageFileName)
    {
        if (imageToUpload == null)
        {
            status = true;
            Debug.LogWarning("No 2d image assigned to upload!");
            yield break;
        }

        Texture2D textureToUpload = imageToUpload.texture;

        // Convert the image file to bytes
        byte[] imageBytes = textureToUpload.EncodeToPNG();
        imageFileName = imageFileName + ".png";
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", imageBytes, imageFileName, "image/png");

        // Upload to server
        using (UnityWebRequest www = UnityWebRequest.Post(uploadImageURL, form))
        {
            www.SendWebRequest();

            ShowLoadUI();
            ItemsEditor.ins.txt_Status.text = "Uploading item`s 2D image ... ";
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, ItemsEditor.ins.txtProgress));
            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Uploading Image complete! " + www.downloadHandler.text);
                // This writes to the same folder as UploadThumb, so a thumb and an image with the
                // same name overwrite each other's local copy.
                File.WriteAllBytes(StoreManeger.StoreDirectory.LocalAssetItemsThumpPath + imageFileName, imageBytes);
                status = true;
            }
            else
            {
                HideLoadUI_WithError();
                ItemsEditor.ins.txt_Status.text = "Failed uploading item`s 2D image ... ";
                Debug.LogError("Upload failed: " + www.error);
                status = false;
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    public IEnumerator UploadBundle(string filePath, string fileName, string customPath)
    {
        // Read file bytes
        if (!File.Exists(filePath))
        {
            status = true;
            Debug.LogWarning("Bundle file not selected");
            yield break;
        }

        byte[] fileBytes = File.ReadAllBytes(filePath);

        // The check is case-sensitive, so "Model.BUNDLE" becomes "Model.BUNDLE.bundle".
        if (!fileName.EndsWith(".bundle"))
        {
            fileName += ".bundle";
        }
        // Create a form with the file data
        WWWForm form = new WWWForm();
        form.AddBinaryData("file", fileBytes, fileName, "application/octet-stream");
        form.AddField("path", customPath);
        // Create a POST request
        using (UnityWebRequest www = UnityWebRequest.Post(uploadFileURL, form))
        {
            www.SendWebRequest();

            ShowLoadUI();
            ItemsEditor.ins.txt_Status.text = "Uploading bundle`s 3D model ... ";
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(www, ItemsEditor.ins.txtProgress));
            if (www.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Upload bundle complete! Server response: " + www.downloadHandler.text);
                status = true;
            }
            else
            {
                HideLoadUI_WithError();
                ItemsEditor.ins.txt_Status.text = "Failed uploading bundle`s 3D model ... ";
                Debug.LogError("Upload failed: " + www.error);
                status = false;
                yield return new WaitForSeconds(0.5f);
            }
        }
    }

    public IEnumerator DeleteThumb(string fileName)
    {

        // Create a form with the filename
        WWWForm form = new WWWForm();
        // The ".png" suffix matches the names UploadThumb sends. Unlike the uploads, a failure
        // here has no pause, and no local copy is removed.
        form.AddField("filename", fileName + ".png"); // Add the file name to the form

        // Create a UnityWebRequest for deleting the file
        using (UnityWebRequest request = UnityWebRequest.Post(deleteURL, form))
        {
            // Send the request and wait for response
            request.SendWebRequest();

            ShowLoadUI();
            ItemsEditor.ins.txt_Status.text = "Deleting thumb image ... ";
            yield return StartCoroutine(TrackProgress.ins.RequestProgress(request, ItemsEditor.ins.txtProgress));
            // Check if there were any errors
            if (request.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("Response: " + request.downloadHandler.text);
                status = true;
            }
            else
            {
                HideLoadUI_WithError();
                ItemsEditor.ins.txt_Status.text = "Failed deleting thumb image ... ";
                Debug.LogError("Error: " + request.error);
                status = false;
            }
        }
    }

    /// <summary>
    /// The shown coroutines call this before waiting. On success they do not touch these indicators
    /// again, so the loading image stays on.
    /// </summary>
    private void ShowLoadUI()
    {
        ItemsEditor.ins.ImgError.SetActive(false);
        ItemsEditor.ins.ImgLoad.SetActive(true);
        ItemsEditor.ins.ImgTick.SetActive(false);
        ItemsEditor.ins.txtProgress.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows only the error image and hides the progress text. The tick stays hidden here as well.
    /// </summary>
    private void HideLoadUI_WithError()
    {
        ItemsEditor.ins.ImgError.SetActive(true);
        ItemsEditor.ins.ImgLoad.SetActive(false);
        ItemsEditor.ins.ImgTick.SetActive(false);
        ItemsEditor.ins.txtProgress.gameObject.SetActive(false);
    }
}
