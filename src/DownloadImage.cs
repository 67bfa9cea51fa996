/*
 * Loads an image from uriString into this object's UI Image, preferring a copy cached beside the
 * application data folder under the URL's last path segment. StartDownload runs StartDownloadCo,
 * which picks the cached file or the remote URL and starts LoadURI. A remote result is saved as
 * PNG to that cache path before LoadedImage turns it into a sprite.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class DownloadImage : MonoBehaviour
{
    //SERVER URL
    [SerializeField] public string uriString;
    private Uri uri;

    private UnityWebRequest www;

    //final image
    private Texture2D texture;

    private Sprite sprite;

    private string pathImage;

    public IEnumerator StartDownloadCo()
    {
        uri = new Uri(uriString);
      
        // The cache name is the last URL segment: a URL ending in img/photo.png gives photo.png.
        var imageName = uri.Segments[uri.Segments.Length-1];
        var path = Application.dataPath + "/../";
        pathImage = path + imageName;
        
        if (System.IO.File.Exists(pathImage))
        {
            // A cached file switches to a file URI, which makes uri.IsFile true later so the file
            // is not written again.
            uri = new Uri("file://" + pathImage);
        }

        yield return null;

        StartCoroutine(LoadURI(uri));
    }

    public void StartDownload()
    {
        StartCoroutine(StartDownloadCo());
    }


    IEnumerator LoadURI(Uri uri)
    {
        Debug.LogFormat("Start load: {0}", uri);

        //www/request init
        www = UnityWebRequestTexture.GetTexture(uri.AbsoluteUri, false);

        // Send the request and wait for the desired response.
        var progress = www.Send();

        // Wait for download to complete.
        yield return null;

        // Logs progress once per frame as a percentage, so 0.25 logs 25.
        while (!progress.isDone)
        {
            Debug.LogFormat("{0}%", progress.progress * 100f);
            yield return null; //should not be block e frame
        }

        // something wrong happened, show error.
        if (www.error != null)
        {
            // On error the failure is only logged and the Image keeps its sprite.
            Debug.LogFormat("Erro: {0}", www.error);
        }
        else
        {
            texture = DownloadHandlerTexture.GetContent(www);

            Debug.LogFormat("Total Bytes: {0}", www.downloadedBytes);

            //saving image on phone
            if (!uri.IsFile)
            {
                var bytes = texture.EncodeToPNG();
                System.IO.File.WriteAllBytes(pathImage, bytes);
            }
            
            LoadedImage(texture);
        }
    }


    void LoadedImage(Texture2D tx)
    {
        //Set the new image sprite

        if (tx != null)
        {
            var rect = new Rect(0, 0, tx.width, tx.height);
            sprite = Sprite.Create(tx, rect, rect.center);
        }
        else
        {
            Debug.LogError("Texture NULL!");
        }

        // When tx is null the sprite field keeps its earlier value, and that is what gets
        // assigned.
        var image = GetComponent<Image>();
        image.sprite = sprite;
    }
    
}
