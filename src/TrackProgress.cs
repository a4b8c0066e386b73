/*
 * Polls a running `UnityWebRequest` once per frame until it is done, mirroring its progress in the
 * UI. The Text overload shows upload progress as a rounded percentage. The Slider overload writes
 * download progress, from 0 to 1, into the slider.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class TrackProgress : MonoBehaviour
{
    public static TrackProgress ins;
    public Slider progressBar;

    private void Awake()
    {
        ins = this;
    }

    public IEnumerator RequestProgress(UnityWebRequest request, Text progressText = null)
    {
        while (!request.isDone)
        {
            float progress = request.uploadProgress;
            if (progressText != null)
            {
                // A progress of 0.456 shows as "46%".
                progressText.text = $"{Mathf.Round(progress * 100f)}%";
            }
            yield return null;
        }
    }

    /// <summary>
    /// The parameter hides the `progressBar` field, so only the slider passed in is updated.
    /// </summary>
    public IEnumerator RequestProgress(UnityWebRequest request, Slider progressBar)
    {
        while (!request.isDone)
        {
            float progress = request.downloadProgress;
            if (progressBar != null)
            {
                progressBar.value = progress;
            }
            else
            {
                print("No assigned progress bar");
            }
            yield return null;
        }
    }
}
