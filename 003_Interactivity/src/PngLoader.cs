/*
 * Reads a PNG from streaming assets asynchronously and shows it on the sibling RawImage. The
 * texture made in Awake is reused for each load, and the loading flag allows one read at a time.
 * OnDestroy frees the texture.
 */
using UnityEngine;

[RequireComponent(typeof(UnityEngine.UI.RawImage))]
public class PngLoader : MonoBehaviour
{
    private Texture2D texture;

    private bool loading;

    private int num;
 
    void Awake()
    {
        // One-pixel placeholder; LoadImage later resizes it to the PNG's dimensions.
        texture = new Texture2D(1,1, TextureFormat.ARGB32, false);
    }

    public void LoadAsync(string fileName)
    {
        if (! loading)
        {
            loading = true;
            dortelor.tech.FileRW.ReadFromStreamingAssets(fileName, (error, bytes) =>
            {
                if (error == dortelor.tech.FileRW.Error.None)
                {
                    PopulateTexture(bytes);
                }
                // Cleared after success or error; on error the texture and image stay as they
                // were.
                loading = false;
            });
        }
        else
        {
            Debug.LogError("PngLoader.LoadAsync ignored; another load is still pending");
        }
    }


    void PopulateTexture(byte[] data)
    {
        // load png to texture
        bool t = texture.LoadImage(data);
        Debug.Assert(t);
        texture.Apply();
 
        // set as main texture
        UnityEngine.UI.RawImage ri = GetComponent<UnityEngine.UI.RawImage>();
        ri.texture = texture;
    }

    void OnDestroy()
    {
        Destroy(texture);
        texture = null;
        // Also releases any other assets that are no longer referenced.
        Resources.UnloadUnusedAssets();
    }
}
