/*
 * Loads a tournament banner sprite asynchronously from Resources and shows it, keeping the image
 * black while it loads; Clear unloads the sprite and blacks the image out again.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

public class TournamentBannerImage : MonoBehaviour
{
    [SerializeField]
    private Image BannerImage;

    [SerializeField]
    private Image[] DebugImages;

    public void OnAwake()
    {
        foreach (var img in DebugImages)
        {
            img.gameObject.SetActive(false);
        }

        BannerImage.gameObject.SetActive(true);
    }

    /// <summary>
    /// A coroutine, so callers run it with StartCoroutine; the path prefix matches
    /// TournamentUtil.ART_PATH, and a missing sprite leaves a null sprite on a white image.
    /// </summary>
    public IEnumerator Set(string spriteName)
    {
        BannerImage.color = Color.black;
        ResourceRequest request = Resources.LoadAsync("dortelor/eventart/" + spriteName, typeof(Sprite));
        yield return request;
        BannerImage.color = Color.white;
        BannerImage.sprite = (Sprite)request.asset;
    }

    /// <summary>
    /// Unloads the shown sprite asset before dropping the reference to it.
    /// </summary>
    public void Clear()
    {
        Resources.UnloadAsset(BannerImage.sprite);
        BannerImage.sprite = null;
        BannerImage.color = Color.black;
    }
}
