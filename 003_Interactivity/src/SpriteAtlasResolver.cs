/*
 * Looks up sprites from atlases under Resources and assigns the result to a SpriteRenderer and/or
 * UI Image on the same object. Awake and Reload first pick the SpriteResolution whose scale equals
 * the static scaleFactor, which is fixed once from the platform display quality. Load then fetches
 * the sprite by atlasName and spriteName. Each atlas is loaded whole on its first request and
 * cached in a static map shared by every instance, keyed by atlas name and then by sprite name.
 * ForceHD and ForceSD load one specific scale without falling back to another.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using dortelor.tech;

//***************************************************
//      DO NOT MODIFY OR MOVE -- AUTO-GENERATED
//***************************************************

[ExecuteInEditMode]
public class SpriteAtlasResolver : MonoBehaviour
{
    public const string SPRITE_ATLAS_RESOURCES_PATH = "dortelor/atlases/";

    /// <summary>
    /// These scale values are matched with exact float equality against each SpriteResolution.scale
    /// entry in GetResolution.
    /// </summary>
    public const float SD_SCALE = 1f;
    public const float HD_SCALE = 2f;

    public const string SD_SUFFIX = "";
    public const string HD_SUFFIX = "";

    public string spriteName;
    public string atlasName;
    public List<SpriteResolution> resolutions;

    private SpriteRenderer spriteRenderer;
    private Image imageRenderer;

    /// <summary>
    /// Static initializers run in textual order when the class is first used, so this value is
    /// fixed from the display quality at that moment. SD or any unlisted quality gives 1, and HD
    /// gives 2. Because the field is public and static, changing it affects every instance's later
    /// Reload.
    /// </summary>
    public static float scaleFactor = GetScaleFactor();
    private static string atlasSuffix = GetAtlasSuffix();
    /// <summary>
    /// Holds one inner map per atlas name, from sprite name to Sprite. An atlas is added only by
    /// LoadSpriteAtlas, and only after at least one sprite was found for it.
    /// </summary>
    private static Dictionary<string, Dictionary<string, Sprite>> spriteMap = new Dictionary<string, Dictionary<string, Sprite>>();

    /// <summary>
    /// GetResolution reads resolutions.Count without a null check. Reload, ForceHD and ForceSD
    /// therefore need either this call or a serialized list before they run.
    /// </summary>
    public void Preinitialize()
    {
        if (resolutions == null)
        {
            resolutions = new List<SpriteResolution>();
        }
    }

    void Awake()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        imageRenderer = GetComponent<Image>();

        // With no resolutions, GetResolution would return null and Load would log an error and
        // clear both renderers. Skipping the load keeps whatever sprite they already show.
        if ((resolutions != null) && (resolutions.Count > 0))
        {
            Load(GetResolution());
        }
    }

    public void Reload()
    {
        Load(GetResolution());
    }

    private void Load(SpriteResolution resolution)
    {
        Sprite sprite = GetSprite(resolution);
        // A missing sprite is logged but is still assigned below, so the renderers are set to null
        // instead of keeping the previous sprite.
        if (sprite == null)
        {
            Debug.LogError(string.Format("The sprite {0} doesn't exist", spriteName));
        }

        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = sprite;
        }

        if (imageRenderer != null)
        {
            imageRenderer.sprite = sprite;
        }
    }

    private static float GetScaleFactor()
    {
        PlatformSettings.DisplayQuality quality = PlatformSettings.GetDisplayQuality();
    
        switch (quality)
        {
            case PlatformSettings.DisplayQuality.SD:
                return SD_SCALE;
            case PlatformSettings.DisplayQuality.HD:
                return HD_SCALE;
            default:
                return SD_SCALE;
        }
    }

    private static string GetAtlasSuffix()
    {
        PlatformSettings.DisplayQuality quality = PlatformSettings.GetDisplayQuality();
    
        switch (quality)
        {
            case PlatformSettings.DisplayQuality.SD:
                return string.Empty;
            case PlatformSettings.DisplayQuality.HD:
                return string.Empty;
            default:
                return string.Empty;
        }
    }

    private SpriteResolution GetResolution()
    {
        return GetResolution(scaleFactor);
    }

    /// <summary>
    /// Returns the first entry whose scale exactly equals the requested one. Example: with scales
    /// [1, 2], a request for 2 returns the second entry. A request for 3 logs an error and returns
    /// the scale-1 entry, or returns null when fallback is false. An empty list also gives null.
    /// </summary>
    public SpriteResolution GetResolution(float scale, bool fallback = true)
    {
        for (int i=0; i<resolutions.Count; i++)
        {
            if (resolutions[i].scale == scale)
            {
                return resolutions[i];
            }
        }

        if (fallback && resolutions.Count > 0)
        {
            Debug.LogError(string.Format("The sprite {0} doesn't exist at scale {1}, falling back to scale {2}", spriteName, scale, resolutions[0].scale));
            return resolutions[0];
        }

        return null;
    }

    /// <summary>
    /// The resolution only decides whether a lookup happens. The sprite itself is found by
    /// atlasName and spriteName alone, so every non-null resolution yields the same sprite.
    /// </summary>
    private Sprite GetSprite(SpriteResolution resolution)
    {
        if (resolution == null)
        {
            return null;
        }

        return GetSprite(atlasName, spriteName);
    }

    /// <summary>
    /// Without fallback, a missing HD entry gives null, so Load logs an error and clears the
    /// renderers.
    /// </summary>
    public void ForceHD()
    {
        Load(GetResolution(HD_SCALE, false));
    }

    public void ForceSD()
    {
        Load(GetResolution(SD_SCALE, false));
    }

    public static void LoadSpriteAtlas(string atlasName)
    {
        // An atlas is read from Resources only once; every later request is served from spriteMap.
        if (!spriteMap.ContainsKey(atlasName))
        {
            // The path is the fixed prefix plus atlas name plus suffix, e.g. "dortelor/atlases/" +
            // "menu" gives "dortelor/atlases/menu".
            Sprite[] sprites = Resources.LoadAll<Sprite>(SPRITE_ATLAS_RESOURCES_PATH + atlasName + atlasSuffix);

            // A failed load stores nothing. The next request for the same atlas therefore calls
            // Resources.LoadAll again and logs the error again.
            if (sprites == null || sprites.Length < 1)
            {
                Debug.LogError("No sprite assets can be found at the path " + atlasName + atlasSuffix + ". Please be sure to reprocess sprites");
                return;
            }

            spriteMap[atlasName] = new Dictionary<string, Sprite>();

            for (int i=0; i<sprites.Length; i++)
            {
                Sprite sprite = sprites[i];
                // If two sprites in one atlas share a name, the one later in the loaded array
                // overwrites the earlier one.
                spriteMap[atlasName][sprite.name] = sprite;
            }
        }
    }

    /// <summary>
    /// Loads the atlas on demand, then returns null when the atlas could not be loaded or has no
    /// sprite with that name.
    /// </summary>
    public static Sprite GetSprite(string atlasName, string spriteName)
    {
        LoadSpriteAtlas(atlasName);

        Sprite sprite = null;

        if (spriteMap.ContainsKey(atlasName) && spriteMap[atlasName].ContainsKey(spriteName))
        {
            sprite = spriteMap[atlasName][spriteName];
        }

        return sprite;
    }
}

//***************************************************
//      SPRITE RESOLUTION CLASS
//***************************************************

[Serializable]
public class SpriteResolution
{
    public string suffix;
    /// <summary>
    /// Unless serialized data sets another value, each new entry matches the SD scale of 1.
    /// </summary>
    public float scale = SpriteAtlasResolver.SD_SCALE;
}
