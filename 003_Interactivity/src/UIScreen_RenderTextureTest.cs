/*
 * Timing test that goes through a fixed list of models one at a time and shows each as a card
 * render texture. Each model comes from the render manager's cache or is loaded from Resources and
 * rendered. A Stopwatch times every fetch, and a result line is appended. Toggles choose between
 * RawImage and Image-with-Sprite display, and decide whether textures are kept in memory between
 * items. _testActive blocks clicks and toggles during a run. _loading is the handshake between
 * StartTest and SetMainTexture, which every load path ends in. Reset deletes the on-disk render
 * texture files, and on closing also releases every model's key.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using dortelor.tech;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dalnevex.soccer;

public class UIScreen_RenderTextureTest : UIScreen
{
    [SerializeField]
    private Image MainImage;

    [SerializeField]
    private RawImage MainRawImage;

    [SerializeField]
    private Text MainText;

    [SerializeField]
    private Text FeedbackText;

    [SerializeField]
    private Toggle RawImageToggle;

    [SerializeField]
    private Toggle MemoryCacheToggle;

    /// <summary>
    /// Seconds each result stays on screen before the next model starts.
    /// </summary>
    [SerializeField]
    private float WaitTime = 2.5f;

    /// <summary>
    /// Restarted for each model. SetMainTexture copies its elapsed milliseconds into _ms.
    /// </summary>
    private Stopwatch _sw;
    private long _ms;
	private const TextureManager.TextureSize TEXTURE_SIZE = TextureManager.TextureSize.Large;
    /// <summary>
    /// Set before each fetch and cleared by SetMainTexture. StartTest waits on it each frame.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// True for a whole run. Clicks and toggle changes are refused with feedback while it is set.
    /// </summary>
    private bool _testActive;
    private bool _useRawImage;
    private bool _cacheTextures;
    /// <summary>
    /// Names whose textures were kept in memory. They are released when caching is switched off.
    /// </summary>
    private List<string> _cachedModelNames;

    private const CardCamera.LocatorType LOCATOR_TYPE = CardCamera.LocatorType.Player;
    private Rect _cachedRect = new Rect();
    private Vector2 _cachedPivot = new Vector2();
    private Vector3 _camLocalPos = new Vector3();

    private const string RESOURCES_PATH = "dortelor/characters/debug/Evolution/";
    private const string MODEL_PREFIX = "Evolution_";

    /// <summary>
    /// Test order. Each name is both the render texture key and the suffix of its Resources path.
    /// </summary>
    private readonly string[] _modelNames =
    {
        "Apple",
        "Banana",
        "Cake",
        "Cheese",
        "Chicken",
        "ChocolateBar",
        "Donut",
        "Eggplant",
        "Fish",
        "HotDog",
        "IceCream",
    };

    #region Unity

    private void Start()
    {
        this._cachedModelNames = new List<string>();

        this._camLocalPos = CardRenderManagerBehaviour.instance.CardCamPosition;

        MainText.text = string.Empty;
        FeedbackText.text = string.Empty;

        SetupImages(RawImageToggle.isOn);
        SetupCachesModelNames(MemoryCacheToggle.isOn);
    }

    private void SetupImages(bool useRawImage)
    {
        // The state is taken from the toggle itself.
        this._useRawImage = this.RawImageToggle.isOn;
        this.MainRawImage.gameObject.SetActive(this._useRawImage);
        this.MainImage.gameObject.SetActive(!this._useRawImage);
    }

    private void SetupCachesModelNames(bool cacheModelNames)
    {
        this._cacheTextures = cacheModelNames;

        // Switching caching off releases every texture kept so far. One key is reused, with only
        // its ItemName changing.
        if (!cacheModelNames && this._cachedModelNames != null)
        {
            CardRenderManagerBehaviour.RenderTextureUniqueKey key = new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);

            foreach (var itemName in this._cachedModelNames)
            {
                key.ItemName = itemName;
                CardRenderManagerBehaviour.instance.ReleaseTexture(key);
            }
            this._cachedModelNames.Clear();
        }
    }

    public override void BackButtonSelected()
    {
        // Back closes the screen only through the callback, so during a run the back press is
        // ignored.
        this.ResetHelper(true, delegate ()
        {
            base.BackButtonSelected();
        });
    }
    #endregion

    #region Load Tests
    public void OnStartTestClick()
    {
        if (this._testActive)
        {
            this.StartCoroutine(this.PostFeedback("Ignoring Click ..."));
            return;
        }

        this.StartCoroutine(this.StartTest());
    }

    public void OnDeleteCacheClick()
    {
        this.ResetHelper(false, null);
    }

    private void ResetHelper(bool closingScreen, Action cb)
    {
        if (_testActive)
        {
            this.StartCoroutine(this.PostFeedback("Ignoring Click ..."));
            return;
        }

        // The on-disk files are deleted on both the delete-cache button and on closing. In-memory
        // textures are released only when closing.
        CacheManager<string>.DeleteFiles(Application.temporaryCachePath + "/RenderTextures/");
        
        if (closingScreen)
        {
            // Every model's key is released, whether or not it was kept.
            for (int i = 0; i < _modelNames.Length; ++i)
            {
                CardRenderManagerBehaviour.RenderTextureUniqueKey key = new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);
                key.ItemName = _modelNames[i];
                CardRenderManagerBehaviour.instance.ReleaseTexture(key);
            }
            
            this.MainText.text = string.Empty;
            this.FeedbackText.text = string.Empty;

            if (_useRawImage)
            {
                this.MainRawImage.texture = null;
            }
            else
            {
                this.MainImage.sprite = null;
            }

            this._cachedModelNames.Clear();
        }
        
        if (cb != null)
            cb();
    }

    public void OnRawImageToggleChange(bool value)
    {
        if (this._testActive)
        {
            this.StartCoroutine(this.PostFeedback("Ignoring Image Toggle ..."));
            return;
        }

        SetupImages(value);
    }
    
    public void OnMemoryCacheToggleChange (bool value)
    {
        if (this._testActive)
        {
            this.StartCoroutine(this.PostFeedback("Ignoring Mem Toggle ..."));
            return;
        }

        SetupCachesModelNames(value);
    }
    
    private IEnumerator PostFeedback(string message)
    {
        FeedbackText.text = message;
        // Each call runs its own timer, so an earlier message's timer can blank a newer one.
        yield return new WaitForSeconds(2.5f);
        FeedbackText.text = string.Empty;
    }
    
    private IEnumerator StartTest()
    {
        MainText.text = string.Empty;
        FeedbackText.text = string.Empty;

        // Both toggles are read again at the start of each run.
        this.SetupImages(this.RawImageToggle.isOn);
        this.SetupCachesModelNames(this.MemoryCacheToggle.isOn);

        this._testActive = true;

        int index = 0;
        while(index < this._modelNames.Length)
        {
            var modelName = this._modelNames[index];
            
            this._sw = System.Diagnostics.Stopwatch.StartNew();

            _loading = true;

            CardRenderManagerBehaviour.RenderTextureUniqueKey rtKey = new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);
            rtKey.ItemName = modelName;

            // On a hit, OnLoadComplete receives the texture. On a miss, LoadAndRenderModel renders
            // it. Both end in SetMainTexture, which clears _loading.
            var cached = CardRenderManagerBehaviour.instance.GetCachedRenderTexture(rtKey, OnLoadComplete);
            if (!cached)
            {
                this.StartCoroutine(LoadAndRenderModel(modelName));
            }

            while (_loading)
                yield return null;

            // _ms is the time from the stopwatch start to SetMainTexture for this model.
            UpdateText(modelName, cached);
            yield return new WaitForSeconds(this.WaitTime);
            // The name is recorded only while caching is on.
            UpdateCachedModels(modelName);

            // Without caching, the texture is released after display, so the next run must render
            // it again.
            if (!this._cacheTextures)
            {
                CardRenderManagerBehaviour.instance.ReleaseTexture(rtKey);
            }
            
            index++;
        }

        this._testActive = false;
        
        // Appended below the last result line.
        this.MainText.text += "FINISHED!";
    }
    
    private void OnLoadComplete (System.Object data)
    {
        CardRenderManagerBehaviour.RenderTextureLoadData loadData = data as CardRenderManagerBehaviour.RenderTextureLoadData;
        SetMainTexture(loadData.tex);
    }

    private IEnumerator LoadAndRenderModel(string modelName)
    {
        // For example, "Apple" gives "dortelor/characters/debug/Evolution/Evolution_Apple".
        var fullPath = RESOURCES_PATH + MODEL_PREFIX + modelName;
        // A missing asset gives a null asset after the request completes.
        ResourceRequest request = Resources.LoadAsync(fullPath);
        yield return request;

        GameObject originalModel = request.asset as GameObject;

        if (originalModel == null)
        {
            // A null texture still clears _loading and records the time, so the run goes on to the
            // next model.
            SetMainTexture(null);
            yield break;
        }

        GameObject itemModel = GameObject.Instantiate(originalModel) as GameObject;

        CardRenderManagerBehaviour.RenderTextureUniqueKey rtKey = new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);
        rtKey.ItemName = modelName;

        StartCoroutine(CardRenderManagerBehaviour.instance.RenderCamera(itemModel, _camLocalPos, CardCamera.LocatorType.Player, rtKey , delegate (System.Object tData) {
            var loadData = tData as CardRenderManagerBehaviour.RenderTextureLoadData;
            SetMainTexture(loadData.tex);
            
            // The instance is destroyed once rendered. Its texture stays under the key.
            Destroy(itemModel);
        }));
    }

    private void SetMainTexture(Texture tex)
    {
        if (tex != null && this.MainImage != null)
        {
            if (this._useRawImage)
            {
                this.MainRawImage.texture = tex;
            }
            else
            {
                // The rect covers the whole texture, for example (0, 0, 512, 512) for a 512×512
                // render.
                this._cachedRect.Set(0, 0, tex.width, tex.height);
                this._cachedPivot.Set(tex.width / 2f, tex.height / 2f);
                this.MainImage.sprite = Sprite.Create((Texture2D)tex, this._cachedRect, this._cachedPivot);
            }
        }

        // Cleared whatever the texture was, which releases the wait in StartTest.
        this._loading = false;
        if (this._sw != null)
            this._ms = this._sw.ElapsedMilliseconds;
    }

    private void UpdateText (string modelName, bool cached)
    {
        // For example, "Apple: NOT Cached 812ms" on its own line.
        this.MainText.text += modelName + ": " + (cached ? "Cached " : "NOT Cached ") + this._ms + "ms\n";
    }

    private void UpdateCachedModels(string modelName)
    {
        if (this._cacheTextures)
        {
            this._cachedModelNames.Add(modelName);
        }
    }
    #endregion
}
