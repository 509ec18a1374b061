/*
 * Shows one soccer player on a UI card: name, number, position, ability, rank and five skill
 * stats, frame gradients colored by rank, action badges, an XP level bar, an equipped marker, and
 * a 3D portrait rendered to a texture. A full update goes through UpdatePlayer and then
 * UpdateAllPlayerData. That path first resets or overrides the material id held in the nested
 * TextureUtil, then refreshes each visual in turn. The portrait is looked up by a render-texture
 * key built from the player's template id, the current material id and the Custom-rank flag. On a
 * cache miss, a character model is loaded, posed and rendered by a coroutine, and the result is
 * shown only if it still matches the card's current key. Awake must run first, because it creates
 * texUtil, builds the stat lookup and caches the child components.
 */
using dalnevex.soccer;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using dortelor.loaders.images;
using ZendaTro;

public class PlayerCardView : BaseCardView<ZendaTro.PlayerData>
{
    /// <summary>
    /// Read only by UpdateEquippedLabel; when false, the Equipped group is faded to alpha 0
    /// whatever the lineup says. Reset sets it back to true.
    /// </summary>
    public bool displayEquipped = true; // A toggle used when swapping between Shops and Team Management

    /// <summary>
    /// One row of the stat block, assigned in the Inspector. SkillType and StatAnimator are filled
    /// in by SetSkillLabels: SkillType from the row's index in Stats, and StatAnimator from the
    /// nearest Animator on or above the Name label.
    /// </summary>
    [System.Serializable]
    public class PlayerStat
    {
        [HideInInspector]
        public ZendaTro.SkillTypes SkillType;

        [SerializeField]
        public TMPro.TextMeshProUGUI Name; // Shot, Skill, Pace

        [SerializeField]
        public TMPro.TextMeshProUGUI Value;

        /// <summary>
        /// Awake, EnableStatAnimators and RefreshStatVisuals all dereference this, so every row
        /// needs an Animator on or above its Name label.
        /// </summary>
        [HideInInspector]
        public Animator StatAnimator;
    }

    /// <summary>
    /// Tracks which material the portrait uses: either the default id the GameStateManager gives
    /// for the player, or an override built from a texture id and a palette id. That id is part of
    /// the render-texture key, so each change to it comes with a callback that lets the card
    /// release the texture cached under the old key.
    /// </summary>
    private class TextureUtil
    {
        public string CurrentMaterialId
        {
            get { return currentMaterialId; }
            private set { currentMaterialId = value; }
        }

        /// <summary>
        /// Starts with no override and the default id for a null player; no release callback is
        /// passed because there is no previous player.
        /// </summary>
        public TextureUtil()
        {
            Reset(null, null);
        }
        /// <summary>
        /// The release callback runs only when there was a previous player, a material id is set
        /// and a callback was given. It runs before CurrentMaterialId changes, so a key rebuilt
        /// inside the callback still names the old texture. Afterwards any override is cleared and
        /// the default id for nextPlayer is taken.
        /// </summary>
        public void Reset(ZendaTro.PlayerData nextPlayer, ZendaTro.PlayerData previousPlayer, System.Action OnResourceRelease = null)
        {
            if (((previousPlayer != null) && !string.IsNullOrEmpty(CurrentMaterialId)) && (OnResourceRelease != null))
            {
                OnResourceRelease();
            }
            _overrideTextureId = string.Empty;
            _overridePaletteId = string.Empty;
            CurrentMaterialId = Manager<GameStateManager>.Instance.GetPlayerMaterialId(nextPlayer);
        }

        /// <summary>
        /// A copy of the key is taken before CurrentMaterialId changes, so the callback receives
        /// the key as it was under the previous material. With an empty textureId the default id
        /// for the player is used instead of an override.
        /// </summary>
        public void OverridePlayerMaterial(ZendaTro.PlayerData player, CardRenderManagerBehaviour.RenderTextureUniqueKey key, System.Action<CardRenderManagerBehaviour.RenderTextureUniqueKey> OnMaterialChanged, string textureId, string paletteId)
        {
            Debug.Assert(OnMaterialChanged != null, "No Callback provided to player material override!");
            _overrideTextureId = textureId;
            _overridePaletteId = paletteId;
            CardRenderManagerBehaviour.RenderTextureUniqueKey PrevRenderKey = new CardRenderManagerBehaviour.RenderTextureUniqueKey(key);

            var PrevMaterialId = CurrentMaterialId;
            if (string.IsNullOrEmpty(textureId))
            {
                CurrentMaterialId = Manager<GameStateManager>.Instance.GetPlayerMaterialId(player);
            }
            else
            {
                // A non-empty texture id always gives an id with an underscore: texture "T" with
                // palette "P" gives "T_P", and with an empty palette gives "T_".
                CurrentMaterialId = _overrideTextureId + "_" + (!string.IsNullOrEmpty(_overridePaletteId) ? _overridePaletteId : string.Empty);
            }

            // Nothing is released when the id is unchanged, so applying the same override again
            // keeps the cached texture.
            if ((OnMaterialChanged != null) && (PrevMaterialId != CurrentMaterialId))
            {
                Debug.Assert(!string.IsNullOrEmpty(CurrentMaterialId));
                OnMaterialChanged(PrevRenderKey);
            }
        }

        /// <summary>
        /// Releases the current texture whenever an id is set, even if the id then stays the same.
        /// The default id is recomputed only when no override texture is active; an override id is
        /// kept as it is.
        /// </summary>
        public void ForceRefreshCurrentMaterial(ZendaTro.PlayerData player, System.Action OnResourceRelease)
        {
            Debug.Assert(OnResourceRelease != null, "Failed to provide callback for releasing existing resources!");
            if (!string.IsNullOrEmpty(CurrentMaterialId) && (OnResourceRelease != null))
            {
                OnResourceRelease();
            }
            if (string.IsNullOrEmpty(_overrideTextureId))
            {
                CurrentMaterialId = Manager<GameStateManager>.Instance.GetPlayerMaterialId(player);
            }
        }

        /// <summary>
        /// Without an override, returns the default team texture (own team or enemy). With one,
        /// asks TeamTextureWrangler for a temporary texture for the texture and palette pair from
        /// the texture database.
        /// </summary>
        public Texture GetTexture(ZendaTro.TextureDBData db, bool isPlayerTeam)
        {
            Texture TexResult = null;
            if (string.IsNullOrEmpty(_overrideTextureId))
            {
                TexResult = GetDefaultTexture(isPlayerTeam);
            }
            else
            {
                TexResult = TeamTextureWrangler.getTemporaryTeamTexture(_overrideTextureId, _overridePaletteId, db);
            }
            return TexResult;
        }

        /// <summary>
        /// Static so PreCachePlayerTextureForCard can use it without a card instance; isPlayerTeam
        /// chooses between the player-team and enemy-team textures of the character model manager.
        /// </summary>
        public static Texture GetDefaultTexture(bool isPlayerTeam)
        {
            Texture TexResult = isPlayerTeam ? dortelor.tech.CharacterModelManagerBehaviour.Instance.GetPlayerTeamTexture() : dortelor.tech.CharacterModelManagerBehaviour.Instance.GetEnemyTeamTexture();
            return TexResult;
        }

        string _overrideTextureId;
        string _overridePaletteId;
        public string currentMaterialId;
    }

    private const int DEFAULT_SKILL_VALUE = 0;
    /// <summary>
    /// Uniform scale per card size, used by SetSize and GetCardScale. Large is 1, so Medium draws
    /// the card at three quarters size. Looking up a size that is not in the table makes the
    /// Dictionary indexer throw KeyNotFoundException.
    /// </summary>
    private static Dictionary<CardTypes.CardSize, float> _cardSizeScales = new Dictionary<CardTypes.CardSize, float>()
    {
        { CardTypes.CardSize.Small, 0.4f },
        { CardTypes.CardSize.Medium, 0.75f },
        { CardTypes.CardSize.Large, 1f },
        { CardTypes.CardSize.Mini, 0.2f },
        { CardTypes.CardSize.Upgrade, 0.6f }
    };

    private const CardCamera.LocatorType PLAYER_LOCATOR_TYPE = CardCamera.LocatorType.Player;

    private const int MIN_CARD_POSE_NUMBER = 1;
    private const int MAX_CARD_POST_NUMBER = 10;

    /// <summary>
    /// Grey channel level as a 0–1 fraction (120 of 255), used at the bottom of the default stat
    /// text gradient.
    /// </summary>
    private const float GREY = 120f / 255f;

    private const float ANIM_UPDATE_TIME = 1 / 60f;

    [SerializeField]
    private GameObject statComparisonPanel;
    [SerializeField]
    private TMPro.TextMeshProUGUI statComparisonValue;
    [SerializeField]
    private TMPro.TextMeshProUGUI Number;
    [SerializeField]
    private TMPro.TextMeshProUGUI Position;
    [SerializeField]
    private TMPro.TextMeshProUGUI FirstName;
    [SerializeField]
    private TMPro.TextMeshProUGUI LastName;
    [SerializeField]
    private Image Country;
    [SerializeField]
    private TMPro.TextMeshProUGUI AbilityName;
    [SerializeField]
    private TMPro.TextMeshProUGUI AbilityDescription;
    [SerializeField]
    private TMPro.TextMeshProUGUI Rank;
    [SerializeField]
    private PlayerStat[] Stats;
    [SerializeField]
    private TMPro.TextMeshProUGUI StatTotalValue;
    [SerializeField]
    private TMPro.TextMeshProUGUI StatDiffValue;
    [SerializeField]
    private Slider XPSlider;
    [SerializeField]
    private CustomImage XPSliderFillImage;
    [SerializeField]
    private TMPro.TextMeshProUGUI LevelTotal;
    [SerializeField]
    private Image EvolvedBadge;
    [SerializeField]
    private CanvasGroup Equipped;
    [SerializeField]
    private RawImage PlayerImage;
    [SerializeField]
    private Image Mask;
    [SerializeField]
    private Image CardGlowImage;
    [SerializeField]
    private Image[] CardFrameBackgroundImgs;
    [SerializeField]
    GradientImageVertexEffect[] BGImageGradients;
    [SerializeField]
    GradientImageVertexEffect[] FGImageGradients;
    [SerializeField]
    GradientImageVertexEffect[] StatImageGradients;
    [SerializeField]
    BadgeIcon TrainBadge;
    [SerializeField]
    BadgeIcon CombineBadge;
    [SerializeField]
    BadgeIcon SwapBadge;
    [SerializeField]
    BadgeIcon NewBadge;
    [SerializeField]
    CustomImage SliderBackgroundInnerImage;
    [SerializeField]
    CustomImage SliderBackgroundFillImage;

    /// <summary>
    /// White at the top fading to GREY at the bottom; RefreshPlayerText and VisualizeSkillsDbgHack
    /// restore stat labels to this gradient.
    /// </summary>
    readonly VertexGradient STAT_DEFAULT_GRADIENT = new VertexGradient(
        Color.white,
        Color.white,
        new Color(GREY, GREY, GREY),
        new Color(GREY, GREY, GREY)
    );

    /// <summary>
    /// Scratch object shared by the three gradient setters to convert tuning color arrays. Each
    /// setFromArray overwrites it, so each Color32 is read out before the next call.
    /// </summary>
    ZendaTro.ColorData cachedColorData = new ZendaTro.ColorData();

    /// <summary>
    /// The player being shown. OnUpdateView and OnMinimalUpdate compare it by reference to tell a
    /// new player from a refresh of the same one.
    /// </summary>
    ZendaTro.PlayerData Player;
    TextureUtil texUtil;

    /// <summary>
    /// Filled in Awake from Stats, keyed by the SkillType that SetSkillLabels assigns;
    /// SetSkillStatVal reads it.
    /// </summary>
    private Dictionary<ZendaTro.SkillTypes, PlayerStat> _playerStatDict = new Dictionary<ZendaTro.SkillTypes, PlayerStat>();

    /// <summary>
    /// Full-texture UV rectangle, passed by ref to UpdateMainTexture for the portrait.
    /// </summary>
    Rect mainTextureUVRect = new Rect(0f, 0f, 1f, 1f);

    /// <summary>
    /// One key instance rebuilt by RefreshRenderTextureKeyHelper on each call. Its size comes from
    /// SetSize, and OnMinimalUpdate clears its Custom flag.
    /// </summary>
    CardRenderManagerBehaviour.RenderTextureUniqueKey _rtKey = new CardRenderManagerBehaviour.RenderTextureUniqueKey();

    /// <summary>
    /// Order matters here. texUtil must exist before any update. SetSkillLabels must assign
    /// SkillType and StatAnimator before the loop keys rows by SkillType and disables their
    /// animators. The child component caches are taken once, so BlockEvents does not reach children
    /// added later.
    /// </summary>
    void Awake()
    {
        texUtil = new TextureUtil();

        SetMask(false);

        SetSkillLabels();
        foreach (PlayerStat curStat in Stats)
        {
            _playerStatDict.Add(curStat.SkillType, curStat);
            curStat.StatAnimator.enabled = false; // Player stat display will animiate when changed
        }

        _customImageCache = GetComponentsInChildren<CustomImage>();
        _textMeshCache = GetComponentsInChildren<TMPro.TextMeshProUGUI>();

        SetSelected(false);

        OnAwake();
    }

    /// <summary>
    /// Registers UpdateEquippedLabel as the callback of the optional PlayerCardViewUpdate, so the
    /// equipped marker keeps following lineup changes; EnableViewUpdate turns that component on and
    /// off.
    /// </summary>
    void Start()
    {
        if (_viewUpdate != null)
        {
            _viewUpdate.SetUpdateCallback(UpdateEquippedLabel);
        }
    }

    public void EnableViewUpdate(bool enable)
    {
        if (_viewUpdate != null)
        {
            _viewUpdate.enabled = enable;
        }
    }

    /// <summary>
    /// Template id of the shown player, used as the key's item name and as the model's name; null
    /// when there is no player.
    /// </summary>
    string GetPlayerItemName()
    {
        return (null != Player) ? Player.templateId : null;
    }

    /// <summary>
    /// True only for Custom-rank players. UpdatePlayerMaterialToCountry skips the override for
    /// them, so they keep their default material id.
    /// </summary>
    bool GetPlayerCustomRender()
    {
        bool isPresetCustom = false;
        if (null != Player)
        {
            isPresetCustom = (Player.rank == ZendaTro.ItemRank.Custom);
        }
        return isPresetCustom;
    }

    CardRenderManagerBehaviour.RenderTextureUniqueKey RefreshRenderTextureKey()
    {
        return RefreshRenderTextureKeyHelper();
    }

    CardRenderManagerBehaviour.RenderTextureUniqueKey RefreshRenderTextureKeyNoValidate()
    {
        return RefreshRenderTextureKeyHelper(false);
    }

    /// <summary>
    /// Writes the current item name, material id and Custom flag into _rtKey and returns it. The
    /// texture size set by SetSize is left as it is. Both wrappers above end here.
    /// </summary>
    CardRenderManagerBehaviour.RenderTextureUniqueKey RefreshRenderTextureKeyHelper(bool validate = true)
    {
        _rtKey.ItemName = GetPlayerItemName();
        _rtKey.MaterialId = texUtil.CurrentMaterialId;
        _rtKey.Custom = GetPlayerCustomRender();
        return _rtKey;
    }

    /// <summary>
    /// Reads the rank's background start and end colors from tuning. It sets each non-null frame
    /// image to the rank's background sprite from the MainGui atlas, then applies the two colors to
    /// each non-null background gradient.
    /// </summary>
    void SetBGImageGradients(ZendaTro.ItemRank rank)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        var gm = Manager<GameStateManager>.Instance;
        cachedColorData.setFromArray(gm.tuning.clientdisplay.Cards.Colors[rank].BackgroundStart);
        Color32 BGColorStart = ImageCombiner.ToUnityColor(cachedColorData);
        cachedColorData.setFromArray(gm.tuning.clientdisplay.Cards.Colors[rank].BackgroundEnd);
        Color32 BGColorEnd = ImageCombiner.ToUnityColor(cachedColorData);
        for (int curIndex = 0; curIndex < CardFrameBackgroundImgs.Length; curIndex++)
        {
            if (CardFrameBackgroundImgs[curIndex])
            {
                CardFrameBackgroundImgs[curIndex].sprite = SpriteAtlasResolver.GetSprite("MainGui", gm.tuning.clientdisplay.Cards.Colors[rank].BackgroundName);
            }
        }
        for (int curIndex = 0; curIndex < BGImageGradients.Length; curIndex++)
        {
            if (BGImageGradients[curIndex])
            {
                BGImageGradients[curIndex].SetColours(BGColorStart, BGColorEnd);
            }
        }
    }

    /// <summary>
    /// The flag sprite is found in the MainGui atlas by the name of the Country enum value.
    /// </summary>
    void SetCountry(ZendaTro.Country country)
    {
        Country.sprite = SpriteAtlasResolver.GetSprite("MainGui", country.ToString());
    }

    /// <summary>
    /// Same steps as SetBGImageGradients but with the foreground colors; it sets the frame images
    /// to the rank's background sprite again.
    /// </summary>
    void SetFGImageGradients(ZendaTro.ItemRank rank)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        var gm = Manager<GameStateManager>.Instance;
        cachedColorData.setFromArray(gm.tuning.clientdisplay.Cards.Colors[rank].ForegroundStart);
        Color32 FGColorStart = ImageCombiner.ToUnityColor(cachedColorData);
        cachedColorData.setFromArray(gm.tuning.clientdisplay.Cards.Colors[rank].ForegroundEnd);
        Color32 FGColorEnd = ImageCombiner.ToUnityColor(cachedColorData);
        for (int curIndex = 0; curIndex < CardFrameBackgroundImgs.Length; curIndex++)
        {
            if (CardFrameBackgroundImgs[curIndex])
            {
                CardFrameBackgroundImgs[curIndex].sprite = SpriteAtlasResolver.GetSprite("MainGui", gm.tuning.clientdisplay.Cards.Colors[rank].BackgroundName);
            }
        }

        for (int curIndex = 0; curIndex < FGImageGradients.Length; curIndex++)
        {
            if (FGImageGradients[curIndex])
            {
                FGImageGradients[curIndex].SetColours(FGColorStart, FGColorEnd);
            }
        }
    }

    /// <summary>
    /// Toggles both the GameObject and the Image component. SetEnabled calls this with the inverse,
    /// so a disabled card shows the mask.
    /// </summary>
    public void SetMask(bool enabled)
    {
        if (Mask != null)
        {
            Mask.gameObject.SetActive(enabled);
            Mask.enabled = enabled;
        }
    }

    /// <summary>
    /// Same steps as SetBGImageGradients but with the stat colors, applied to the stat gradients.
    /// </summary>
    void SetStatImageGradients(ZendaTro.ItemRank rank)
    {
        Debug.Assert(Manager<GameStateManager>.Initialized);
        var gm = Manager<GameStateManager>.Instance;
        cachedColorData.setFromArray(gm.tuning.clientdisplay.Cards.Colors[rank].StatStart);
        Color32 StatColorStart = ImageCombiner.ToUnityColor(cachedColorData);
        cachedColorData.setFromArray(gm.tuning.clientdisplay.Cards.Colors[rank].StatEnd);
        Color32 StatColorEnd = ImageCombiner.ToUnityColor(cachedColorData);
        for (int curIndex = 0; curIndex < CardFrameBackgroundImgs.Length; curIndex++)
        {
            if (CardFrameBackgroundImgs[curIndex])
            {
                CardFrameBackgroundImgs[curIndex].sprite = SpriteAtlasResolver.GetSprite("MainGui", gm.tuning.clientdisplay.Cards.Colors[rank].BackgroundName);
            }
        }
        for (int curIndex = 0; curIndex < StatImageGradients.Length; curIndex++)
        {
            if (StatImageGradients[curIndex])
            {
                StatImageGradients[curIndex].SetColours(StatColorStart, StatColorEnd);
            }
        }
    }

    /// <summary>
    /// Expects Stats to have at least five entries, with row i showing skill (SkillTypes)i; for
    /// example, row 2 gets the SkillTypes value 2. Each row gets its abbreviated localized name and
    /// a value of 0 until RefreshPlayerText writes the player's number.
    /// </summary>
    private void SetSkillLabels()
    {
        for (int i = 0; i < 5; i++)
        {
            if (Stats[i] != null)
            {
                Stats[i].SkillType = (ZendaTro.SkillTypes)i;
                string SkillString = Stats[i].SkillType.ToLocString_AsAbbrev();
                SetLabel(Stats[i].Name, SkillString);
                SetLabel(Stats[i].Value, DEFAULT_SKILL_VALUE.ToString());
                // The Animator is searched from the Name label upward, so the row's animated
                // container must be the label itself or one of its ancestors.
                Stats[i].StatAnimator = Stats[i].Name.GetComponentInParent<Animator>();
            }
        }
    }

    /// <summary>
    /// Activates the portrait image, then assigns the texture and UV rect; DisableMainTexture hides
    /// the image again.
    /// </summary>
    protected override void SetMainTexture(Texture tex, ref Rect uvRect)
    {
        Debug.Assert(tex != null);
        PlayerImage.gameObject.SetActive(true);
        PlayerImage.texture = tex;
        PlayerImage.uvRect = uvRect;
    }

    protected override void DisableMainTexture()
    {
        PlayerImage.gameObject.SetActive(false);
    }

    /// <summary>
    /// Unlike SetMainTexture, this does not activate PlayerImage.
    /// </summary>
    protected override void SetMainSprite(Sprite s, ref Rect uvRect)
    {
        Debug.Assert(s != null);
        PlayerImage.texture = s.texture; // Set the texture instead of the sprite to prevent it from automatically resizing the container
        PlayerImage.uvRect = uvRect;
    }

    void SetLabel(TMPro.TextMeshProUGUI label, string text)
    {
        if (label != null)
        {
            label.text = text;
        }
    }

    /// <summary>
    /// Begins by resetting every stat label, so with a null Player the card shows skill names and
    /// zeros and nothing else changes. With a player, stat values are cast to int (73.9 shows as
    /// 73), and the stat gradients go back to the default, which undoes any VisualizeSkillsDbgHack
    /// tint.
    /// </summary>
    void RefreshPlayerText()
    {
        SetSkillLabels();
        if (null != Player)
        {
            var PositionString = Player.role.ToLocString_AsAbbrev();
            // An invalid special ability leaves both the ability name and the description empty.
            var AbilityNameString = Player.specialAbilityType.IsValid() ? Player.specialAbilityType.ToLocString() : string.Empty;
            var AbilityDescString = Player.specialAbilityType.IsValid() ? Player.specialAbilityType.ToLocString_AsDescription() : string.Empty;
            var RankString = Player.rank.ToLocString();

            SetLabel(Position, PositionString);
            SetLabel(Number, Player.number.ToString());
            SetLabel(FirstName, Player.firstName);
            SetLabel(LastName, Player.lastName);
            SetLabel(AbilityName, AbilityNameString);
            SetLabel(AbilityDescription, AbilityDescString);
            SetLabel(Rank, RankString);
            SetCountry(Player.country);
            for (int i = 0; i < 5; i++)
            {
                SetLabel(Stats[i].Value, ((int)Player.ro_skills[(ZendaTro.SkillTypes)i]).ToString());
                Stats[i].Name.ColorGradient = STAT_DEFAULT_GRADIENT;
                Stats[i].Value.ColorGradient = STAT_DEFAULT_GRADIENT;
            }

            // The rank drives all three gradient sets, so a rank change recolors the frame on the
            // next text refresh.
            SetBGImageGradients(Player.rank);
            SetFGImageGradients(Player.rank);
            SetStatImageGradients(Player.rank);
        }
    }

    /// <summary>
    /// Reset runs while Player is still the old player. That way the release callback, which
    /// rebuilds the key from Player and the old material id, names the old texture. Only after that
    /// is Player replaced and everything refreshed.
    /// </summary>
    void UpdatePlayer(ZendaTro.PlayerData pData, CardTypes.CardInitParams initParams)
    {
        texUtil.Reset(pData, Player, () =>
        {
            CardRenderManagerBehaviour.instance.ReleaseTexture((CardRenderManagerBehaviour.RenderTextureUniqueKey)RefreshRenderTextureKey());
        });
        Player = pData;
        UpdateAllPlayerData(initParams);
    }

    /// <summary>
    /// The three action badges are set only when all three are assigned, from one badge type
    /// computed for the player; with no player they are all hidden. The new badge is handled on its
    /// own.
    /// </summary>
    void UpdateBadges()
    {
        if (TrainBadge != null && CombineBadge != null && SwapBadge != null)
        {
            bool IsNewPlayerVisible = false;
            bool IsCombineBadgeVisible = false;
            bool IsSwapBadgeVisible = false;

            if (Player != null)
            {
                BadgeManagerBehaviour.BadgeType BthType = BadgeManagerBehaviour.Instance.GetPlayerCardBadgeType(Player, true);
                // TrainBadge follows the train-visibility test on the badge type.
                IsNewPlayerVisible = BadgeManagerBehaviour.GetIsTrainBadgeVisible(BthType);
                IsCombineBadgeVisible = BadgeManagerBehaviour.GetIsCombineBadgeVisible(BthType);
                IsSwapBadgeVisible = BadgeManagerBehaviour.GetIsSwapBadgeVisible(BthType);
            }

            TrainBadge.Set(IsNewPlayerVisible);
            CombineBadge.Set(IsCombineBadgeVisible);
            SwapBadge.Set(IsSwapBadgeVisible);
        }

        if (NewBadge != null)
        {
            bool IsNewPlayerBadgeVisible = (Player != null) ? BadgeManagerBehaviour.Instance.GetIsNewPlayer(Player) : false;
            NewBadge.Set(IsNewPlayerBadgeVisible);
        }
    }

    /// <summary>
    /// The material override runs first because UpdatePlayerImage builds its cache key from the
    /// material id that step sets. With null initParams, as from OnForceRefresh, the override step
    /// does nothing and the current material id stays.
    /// </summary>
    void UpdateAllPlayerData(CardTypes.CardInitParams initParams)
    {
        UpdatePlayerMaterialToCountry(initParams);
        UpdateBadges();
        RefreshPlayerText();
        RefreshStatBarVisuals();
        RefreshEvolutionBadgeVisual();
        UpdatePlayerImage();
        UpdateEquippedLabel();
        UpdateAceVisuals();
    }

    /// <summary>
    /// Alpha is 1 only when every condition holds: displayEquipped is on, a player is shown, the
    /// card is not a dummy, no active InteractivityManager exists, the game state is initialized,
    /// and the user's team has the player in its lineup. Every other case gives 0. Alpha is written
    /// only when it differs, so repeated calls from PlayerCardViewUpdate change nothing in the
    /// steady case.
    /// </summary>
    public void UpdateEquippedLabel()
    {
        if (Equipped != null)
        {
            float EquippedAlpha = 0f;
            if (displayEquipped && (null != Player) && !IsDummyCard())
            {
				Interactivity.InteractivityManager tutorialManager = Interactivity.InteractivityManager.Get();
				if (tutorialManager != null && tutorialManager.gameObject.activeSelf) // Hide on tutorial hand cards
				{
					EquippedAlpha = 0f;
				}
				else
				{
					ZendaTro.TeamData userData = null;
					if (Manager<GameStateManager>.Initialized)
					{
						var localGameStateProxy = Manager<GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
						// The null-conditional leaves userData null when there is no proxy, which
						// keeps the alpha at 0.
						userData = localGameStateProxy?.userTeam;
					}

					if (userData != null) // Show on hand cards, and team management cards
					{
						EquippedAlpha = userData.IsPlayerInLineup(Player._id) ? 1f : 0f;
					}
				}
			}
            if (!Mathf.Approximately(Equipped.alpha, EquippedAlpha))
            {
                Equipped.alpha = EquippedAlpha;
            }
        }
    }

    /// <summary>
    /// A player counts as ace when it has reached its max evolution potential, unless forceNonAce
    /// is set. This test differs from RefreshEvolutionBadgeVisual, which checks evolutionState. An
    /// ace gets the ace level-bar sprites, and with at least two background gradients the second is
    /// shown instead of the first.
    /// </summary>
    public void UpdateAceVisuals(bool forceNonAce=false)
    {
        bool IsAce = (null != Player) && Player.HasReachedMaxEvolutionPotential();
        if (forceNonAce)
        {
            IsAce = false;
        }

        if (SliderBackgroundInnerImage)
        {
            string SpriteName = IsAce ? "Card_AceLevelBar" : "Card_LevelBar";
            SliderBackgroundInnerImage.sprite = SpriteAtlasResolver.GetSprite("MainGui", SpriteName);
            Debug.Assert(SliderBackgroundInnerImage.sprite != null, "Could not get sprite '" + SpriteName + "' for 'MainGui' atlas!");
        }

        if (SliderBackgroundFillImage)
        {
            SliderBackgroundFillImage.sprite = SpriteAtlasResolver.GetSprite("MainGui", IsAce ? "Card_AceLevelBar_Fill" : "Card_LevelBar_Fill");
        }

        if (BGImageGradients.Length >= 2)
        {
            BGImageGradients[0].gameObject.SetActive(!IsAce);
            BGImageGradients[1].gameObject.SetActive(IsAce);
        }
    }

    /// <summary>
    /// With UseCountryTexture, the texture id is the country enum name and there is no palette;
    /// otherwise the team texture and palette from initParams are used. Custom-rank players and
    /// null initParams skip the override. A missing player is only logged.
    /// </summary>
    private void UpdatePlayerMaterialToCountry(CardTypes.CardInitParams initParams)
    {
        if (null != initParams)
        {
            if (Player != null)
            {
                if (!GetPlayerCustomRender())
                {
                    string TexId = initParams.UseCountryTexture ? Player.country.ToString() : initParams.TeamTextureId;
                    string PalId = initParams.UseCountryTexture ? string.Empty : initParams.TeamPaletteId;

                    // The key is refreshed before the override so it still carries the old
                    // material id. The callback releases the texture under that old key only if
                    // the id actually changes.
                    texUtil.OverridePlayerMaterial(Player, (CardRenderManagerBehaviour.RenderTextureUniqueKey)RefreshRenderTextureKey(), (prevKey) =>
                    {
                        CardRenderManagerBehaviour.instance.ReleaseTexture(prevKey);
                    }, TexId, PalId);
                }
                else { Debug.Log("Skipping material override on Custom Render!"); }
            }
            else { Debug.LogError("Attempt to set material to player country with null player data!"); }
        }
    }

    /// <summary>
    /// Fills the render cache for a player before any card shows it. callback goes to
    /// GetCachedRenderTexture; if that reports a cached texture, nothing else is done. Otherwise
    /// the given model is activated, given the render-texture material and the player's attributes,
    /// and textured with the default team texture. It is then reset to the origin, posed, and
    /// rendered to rtKey by a coroutine. No material override is applied on this path.
    /// </summary>
    public static void PreCachePlayerTextureForCard(CardRenderManagerBehaviour.RenderTextureUniqueKey rtKey, ZendaTro.PlayerData playerToCache, dortelor.tech.CharacterModel character, dortelor.tech.CacheManager<string>.LoadCompleteCallback callback)
    {
        Debug.Assert(callback != null, "No CB provided to PreCachePlayerTextureForCard()!");
        if (callback != null)
        {
            var PlayerTemplateId = playerToCache.templateId;
            var PlayerTeamId = playerToCache.teamid;
            var PlayerTeamRank = playerToCache.rank;
            var PlayerCardPose = playerToCache.pose;

            // A player counts as on the local team when its team id matches the local one or is
            // empty; for example, a player with no team id gets the player-team texture.
            bool isPlayerTeam = (PlayerTeamId == dalnevex.soccer.Manager<GameStateManager>.Instance.GetLocalTeamId() || string.IsNullOrEmpty(PlayerTeamId));
            bool isRenderTextureCached = CardRenderManagerBehaviour.instance.GetCachedRenderTexture(rtKey, callback);
            if (!isRenderTextureCached)
            {
                character.gameObject.SetActive(true);
                character.name = PlayerTemplateId;
                character.animator.enabled = true;
                character.skinnedMesh.material = dortelor.tech.CharacterModelManagerBehaviour.Instance.RenderTextureMaterial;

                dortelor.tech.CharacterModelManagerBehaviour.ApplyPlayerAttributesToMaterial(playerToCache, character.skinnedMesh.sharedMaterial);

                character.skinnedMesh.material.mainTexture = TextureUtil.GetDefaultTexture(isPlayerTeam);

                string cardRankName = PlayerTeamRank.ToString().ToLower();
                // The pose animation name is the lower-case rank name, an underscore and the pose
                // number; a rank named Abc with pose 3 plays "abc_3".
                string defaultPoseAnim = cardRankName + "_" + PlayerCardPose;

                // Transforms of both the model and its skeleton are reset to the origin, unit
                // scale and no rotation, so the card camera always frames the model the same way.
                character.gameObject.transform.position = Vector3.zero;
                character.gameObject.transform.localScale = Vector3.one;
                character.gameObject.transform.rotation = Quaternion.identity;

                character.skeleton.transform.localScale = Vector3.one;
                character.skeleton.transform.rotation = Quaternion.identity;
                character.skeleton.position = Vector3.zero;

                Animator anim = character.animator;
                anim.updateMode = AnimatorUpdateMode.Normal;
                anim.applyRootMotion = true;
                anim.enabled = true;

                float norm_time = 0.0f;
                // Normalized time 0 starts the pose on its first frame in layer 0.
                anim.Play(defaultPoseAnim, 0, norm_time);

                ApplyDecoratorsToCharacterModel(playerToCache, character.gameObject);

                // render at root position
                Vector3 CamPos = CardRenderManagerBehaviour.instance.CardCamPosition;
                CoroutineManager.StartCoroutine(CardRenderManagerBehaviour.instance.RenderCamera(character.gameObject, CamPos, PLAYER_LOCATOR_TYPE, rtKey, callback));
            }
        }
    }

    static void ApplyDecoratorsToCharacterModel(ZendaTro.PlayerData playerData, GameObject plr)
    {
    }

    /// <summary>
    /// Shows the loading sprite first, then asks the render manager for the texture under the
    /// current key; the callback passed to that lookup applies the texture. On a miss, loads the
    /// character model for the template id and skeleton, and the load callback sets the model up
    /// and renders it.
    /// </summary>
    void UpdatePlayerImage()
    {
        AttemptSetLoadingSprite();

        if (null != Player)
        {
            var RenderTexKey = RefreshRenderTextureKey();
            var IsCachedRenderTexture = CardRenderManagerBehaviour.instance.GetCachedRenderTexture(RenderTexKey, (data) =>
            {
                var LData = data as CardRenderManagerBehaviour.RenderTextureLoadData;
                UpdateMainTexture(LData.tex, ref mainTextureUVRect);
            });

            if (!IsCachedRenderTexture)
            {
                dortelor.tech.CharacterModelManagerBehaviour.Instance.Load(GetPlayerItemName(), (int)Player.appearance.Skeleton, (cData) =>
                {
                    var cLoadData = cData as dortelor.tech.CharacterModelManagerBehaviour.LoadData;
                    // The load is asynchronous, so the model is used only if the card still shows
                    // a player with the same template id; otherwise the model is released at once.
                    if ((cLoadData.model != null) && (Player != null) && (Player.templateId == cLoadData.templateId))
                    {
                        cLoadData.model.gameObject.SetActive(true);
                        cLoadData.model.name = GetPlayerItemName();
                        cLoadData.model.animator.enabled = true;
                        cLoadData.model.skinnedMesh.material = dortelor.tech.CharacterModelManagerBehaviour.Instance.RenderTextureMaterial;

                        dortelor.tech.CharacterModelManagerBehaviour.ApplyPlayerAttributesToMaterial(Player, cLoadData.model.skinnedMesh.sharedMaterial);

                        Debug.Assert(dalnevex.soccer.Manager<GameStateManager>.Initialized);
                        var GameStateMgr = dalnevex.soccer.Manager<GameStateManager>.Instance;
                        // Same local-team rule as the pre-cache path, but the texture comes from
                        // texUtil, so an active override texture is applied here.
                        bool isPlayerTeam = (Player.teamid == GameStateMgr.GetLocalTeamId() || string.IsNullOrEmpty(Player.teamid));
                        cLoadData.model.skinnedMesh.material.mainTexture = texUtil.GetTexture(GameStateMgr.tuning.texturedb, isPlayerTeam);

                        string cardRankName = Player.rank.ToString().ToLower();
                        int cardPose = Player.pose;

                        string defaultPoseAnim = cardRankName + "_" + cardPose;
                        cLoadData.model.gameObject.transform.position = Vector3.zero;
                        cLoadData.model.gameObject.transform.localScale = Vector3.one;
                        cLoadData.model.gameObject.transform.rotation = Quaternion.identity;

                        cLoadData.model.skeleton.transform.localScale = Vector3.one;
                        cLoadData.model.skeleton.transform.rotation = Quaternion.identity;
                        cLoadData.model.skeleton.position = Vector3.zero;

                        Animator anim = cLoadData.model.animator;
                        anim.updateMode = AnimatorUpdateMode.Normal;
                        anim.applyRootMotion = true;
                        anim.enabled = true;

                        float norm_time = 0.0f;
                        anim.Play(defaultPoseAnim, 0, norm_time);

                        ApplyDecoratorsToCharacterModel(Player, cLoadData.model.gameObject);

                        Debug.Assert(!string.IsNullOrEmpty(texUtil.CurrentMaterialId), "Pre-Render: Invalid MaterialId!");

                        // render at root position
                        Vector3 CamPos = CardRenderManagerBehaviour.instance.CardCamPosition;
                        // The key is rebuilt when the render starts, from the Player and material
                        // id the card has at that moment.
                        CoroutineManager.StartCoroutine(CardRenderManagerBehaviour.instance.RenderCamera(cLoadData.model.gameObject, CamPos, PLAYER_LOCATOR_TYPE, RefreshRenderTextureKey(), (tData) =>
                        {
                            // The model goes back to the manager as soon as the render finishes,
                            // whatever the result.
                            dortelor.tech.CharacterModelManagerBehaviour.Instance.Release(cLoadData.model);

                            var CResult = tData as CardRenderManagerBehaviour.RenderTextureLoadData;
                            string DebugExpectedTexName = RefreshRenderTextureKeyNoValidate().GetTextureFileNameNoValidate();
                            string DebugReturnedTexName = CResult.name;
                            // The texture is shown only if its name matches the texture name for
                            // the card's current key, so a render that finishes after the card has
                            // switched player or material is not displayed. A non-null texture
                            // that is not shown is released by name.
                            if ((CResult.tex != null) && (Player != null) && DebugExpectedTexName == DebugReturnedTexName)
                            {
                                UpdateMainTexture(CResult.tex, ref mainTextureUVRect);
                            }
                            else
                            {
                                if (CResult.tex != null)
                                {
                                    CardRenderManagerBehaviour.instance.ReleaseTexture(DebugReturnedTexName);
                                }
                            }
                        }));
                    }
                    else
                    {
                        if (cLoadData.model != null)
                        {
                            dortelor.tech.CharacterModelManagerBehaviour.Instance.Release(cLoadData.model);
                        }
                    }
                });
            }
        }
    }

    /// <summary>
    /// A different PlayerData reference triggers the full update, including the material and the
    /// portrait. The same reference only refreshes text and badges, so the material, level bar and
    /// portrait stay as they were.
    /// </summary>
    protected override void OnUpdateView(ZendaTro.PlayerData data, CardTypes.CardInitParams initParams)
    {
        if (Player != data)
        {
            UpdatePlayer(data, initParams);
        }
        else
        {
            RefreshPlayerText();
            UpdateBadges();
        }
    }

    /// <summary>
    /// Swaps in a new player without rendering: it clears the key's Custom flag and shows the
    /// loading sprite, but leaves texUtil's material id unchanged and skips the portrait, badges
    /// and bars. Text and the equipped marker refresh on every call.
    /// </summary>
    protected override void OnMinimalUpdate(ZendaTro.PlayerData data)
    {
        if (Player != data)
        {
            Player = data;
            _rtKey.Custom = false;
            AttemptSetLoadingSprite();
        }

        RefreshPlayerText();
        UpdateEquippedLabel();
    }

    /// <summary>
    /// Releases the texture under the current key and recomputes the default material id unless an
    /// override is active. It then reruns every refresh with null initParams, so no new override is
    /// applied and UpdatePlayerImage looks up the key again after its texture was released.
    /// </summary>
    protected override void OnForceRefresh()
    {
        texUtil.ForceRefreshCurrentMaterial(Player, () =>
        {
            CardRenderManagerBehaviour.instance.ReleaseTexture((CardRenderManagerBehaviour.RenderTextureUniqueKey)RefreshRenderTextureKey());
        });
        UpdateAllPlayerData(null);
    }

    /// <summary>
    /// Clears the view by updating it with null player data and no init params.
    /// </summary>
    protected override void OnDisableView()
    {
        UpdateView(null, null);
    }

    /// <summary>
    /// For each stat row whose index equals a listed skill, multiplies the row's current name and
    /// value gradients by c; every other row goes back to the default. The tint compounds: two
    /// calls with the same c multiply by c twice, until RefreshPlayerText resets it. A null list
    /// resets every row.
    /// </summary>
    public void VisualizeSkillsDbgHack(List<ZendaTro.SkillTypes> skills, Color c)
    {
        int NUM_STATS = Stats.Length;
        for (int i = 0; i < NUM_STATS; i++)
        {
            bool matchesSkill = false;
            if (null != skills)
            {
                foreach (var curSkill in skills)
                {
                    int curSkillIndex = (int)curSkill;
                    if (curSkillIndex == i)
                    {
                        matchesSkill = true;
                        break;
                    }
                }
            }

            if (matchesSkill)
            {
                VertexGradient nam = new VertexGradient(
                    Stats[i].Name.ColorGradient.topLeft * c,
                    Stats[i].Name.ColorGradient.topRight * c,
                    Stats[i].Name.ColorGradient.bottomLeft * c,
                    Stats[i].Name.ColorGradient.bottomRight * c
                );
                Stats[i].Name.ColorGradient = nam;

                VertexGradient val = new VertexGradient(
                    Stats[i].Value.ColorGradient.topLeft * c,
                    Stats[i].Value.ColorGradient.topRight * c,
                    Stats[i].Value.ColorGradient.bottomLeft * c,
                    Stats[i].Value.ColorGradient.bottomRight * c
                );
                Stats[i].Value.ColorGradient = val;
            }
            else
            {
                Stats[i].Name.ColorGradient = STAT_DEFAULT_GRADIENT;
                Stats[i].Value.ColorGradient = STAT_DEFAULT_GRADIENT;
            }
        }
    }

    /// <summary>
    /// Shows the total and the difference, then colors the difference by the difficulty level
    /// MatchFlowUtil derives from it. Very easy and easy use the OVERMATCH_NONE colors, average
    /// uses the OVERMATCH_MEDIUM colors, and hard and very hard use the OVERMATCH_STRONG colors.
    /// Any other level leaves the gradient as it was.
    /// </summary>
    public void VisualizeSkillSummaryDbgHack(int playerSkillTotal, int skillDifference)
    {
        StatTotalValue.text = playerSkillTotal.ToString();
        StatDiffValue.text = skillDifference.ToString();
        Color OVERMATCH_STRONG = Color.red;
        Color OVERMATCH_STRONG_STROKE = new Color(0.4705882f, 0f, 0f);
        Color OVERMATCH_MEDIUM = new Color(0.9960784f, 0.827451f, 0.3058824f);
        Color OVERMATCH_MEDIUM_STROKE = new Color(0.9960784f, 0.5970595f, 0.24609f);
        Color OVERMATCH_NONE = Color.green;
        Color OVERMATCH_NONE_STROKE = new Color(0f, 0.4705882f, 0f);
        var diff = MatchFlowUtil.GetDifficultyLevel(skillDifference, ZendaTro.DifficultyLevel.Count);
        switch (diff)
        {
            case ZendaTro.DifficultyLevel.VERY_EASY:
            case ZendaTro.DifficultyLevel.EASY:
            {
                VertexGradient val = new VertexGradient(
                    OVERMATCH_NONE,
                    OVERMATCH_NONE,
                    OVERMATCH_NONE_STROKE,
                    OVERMATCH_NONE_STROKE
                );
                StatDiffValue.ColorGradient = val;
                break;
            }
            case ZendaTro.DifficultyLevel.AVERAGE:
            {
                VertexGradient val = new VertexGradient(
                    OVERMATCH_MEDIUM,
                    OVERMATCH_MEDIUM,
                    OVERMATCH_MEDIUM_STROKE,
                    OVERMATCH_MEDIUM_STROKE
                );
                StatDiffValue.ColorGradient = val;
                break;
            }
            case ZendaTro.DifficultyLevel.HARD:
            case ZendaTro.DifficultyLevel.VERY_HARD:
            {
                VertexGradient val = new VertexGradient(
                    OVERMATCH_STRONG,
                    OVERMATCH_STRONG,
                    OVERMATCH_STRONG_STROKE,
                    OVERMATCH_STRONG_STROKE
                );
                StatDiffValue.ColorGradient = val;
                break;
            }
        }
    }

    /// <summary>
    /// Prefers the user game state's entry for this card's id, so changes made to the stored player
    /// show even if Player is older. If that lookup throws for any reason, the card's own Player is
    /// returned.
    /// </summary>
    public ZendaTro.PlayerData GetPlayerData()
    {
        try
        {
            var GameStateProxy = dalnevex.soccer.Manager<GameStateManager>.Instance.GetGameStateProxy(ZendaTro.TeamType.User);
            return GameStateProxy.players[GetId()];
        }
        catch
        {
            return Player;
        }
    }

    /// <summary>
    /// Throws NullReferenceException when no player is set.
    /// </summary>
    public string GetTemplateID()
    {
        return Player.templateId;
    }

    public void UpdateView()
    {
        UpdateView(Player, null);
    }

    /// <summary>
    /// An enabled card hides the mask; a disabled one shows it.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        SetMask(!enabled);
    }

    public void ShowStatComparison(bool shown)
    {
        if (statComparisonPanel != null)
        {
            statComparisonPanel.SetActive(shown);
        }
    }

    /// <summary>
    /// Zero and positive values get a plus sign and turn green, so 5 shows "+5" and 0 shows "+0";
    /// negative values keep their minus sign and turn red.
    /// </summary>
    public void SetStatComparisonValue(float value)
    {
        if (value >= 0)
        {
            statComparisonValue.color = Color.green;
            statComparisonValue.text = "+" + value.ToString();
        }
        else
        {
            statComparisonValue.color = Color.red;
            statComparisonValue.text = value.ToString();
        }
    }

    /// <summary>
    /// The glow is toggled both by activating its GameObject and, when it has a CanvasGroup, by
    /// setting that group's alpha.
    /// </summary>
    public void SetSelected(bool val)
    {
        CardGlowImage.gameObject.SetActive(val);
        CanvasGroup GlowCanvasGrp = CardGlowImage.GetComponent<CanvasGroup>();
        if (GlowCanvasGrp)
        {
            GlowCanvasGrp.alpha = val ? 1f : 0f;
        }
    }

    CustomImage[] _customImageCache;
    TMPro.TextMeshProUGUI[] _textMeshCache;

    /// <summary>
    /// Acts on the children cached in Awake, so it needs Awake to have run; before that the arrays
    /// are null.
    /// </summary>
    public void BlockEvents(bool val)
    {
        foreach (var customImage in _customImageCache)
        {
            customImage.BlockEvents = val;
        }

        foreach (var text in _textMeshCache)
        {
            text.BlockEvents = val;
        }
    }

    /// <summary>
    /// Returns the card to its interactive defaults: the equipped marker is allowed, events are
    /// unblocked, and the glow and stat comparison are hidden. Player data is left alone.
    /// </summary>
    public void Reset()
    {
        displayEquipped = true;
        BlockEvents(false);
        SetSelected(false);
        ShowStatComparison(false);
    }

    /// <summary>
    /// Finds the row by SkillType, fires its Bounce trigger and writes the player's current value
    /// cast to int. Needs a player, a matching row and that row's Animator.
    /// </summary>
    public void RefreshStatVisuals(ZendaTro.SkillTypes skillType)
    {
        PlayerStat StatVisual = null;
        foreach (var stat in Stats)
        {
            if (stat.SkillType == skillType)
            {
                StatVisual = stat;
                break;
            }
        }

        int StatValue = (int)Player.ro_skills[skillType];
        StatVisual.StatAnimator.SetTrigger("Bounce");
        StatVisual.Value.text = StatValue.ToString();
    }

    /// <summary>
    /// Writes a raw value with no animation or gradient change; the skill must be in
    /// _playerStatDict, or the Dictionary indexer throws.
    /// </summary>
    public void SetSkillStatVal(ZendaTro.SkillTypes skillType, int val)
    {
        _playerStatDict[skillType].Value.text = val.ToString();
    }

    /// <summary>
    /// Optional component that calls UpdateEquippedLabel on its own schedule; when it is null,
    /// Start registers nothing and EnableViewUpdate does nothing.
    /// </summary>
    [SerializeField]
    private PlayerCardViewUpdate _viewUpdate;
    /// <summary>
    /// Uses the player-level tuning and the card-pack tuning for the player's rank to get the
    /// current level, the max potential level and the bar fill for the player's XP, then passes
    /// them on to SetLevelBarVisuals.
    /// </summary>
    public void RefreshStatBarVisuals()
    {
        if (Player != null)
        {
            var PlayerLevelData = dalnevex.soccer.Manager<GameStateManager>.Instance.tuning.playerlevels;
            var PackCardGenData = dalnevex.soccer.Manager<GameStateManager>.Instance.tuning.cardpacks.Cards.Player[Player.rank];
            int curLevel = Player.GetLevel(PlayerLevelData);
            int potentialLevel = Player.GetMaxPotentialLevel(PackCardGenData);
            double barPct = Player.GetStatBarFillPercentageForXP(PlayerLevelData, PackCardGenData, Player.xp);

            SetLevelBarVisuals(curLevel, potentialLevel, barPct);
        }
    }

    /// <summary>
    /// A level above the max is capped and the bar is filled; for example, level 12 of max 10 shows
    /// "LVL 10/10" with a full bar. Unity's Slider clamps the value to its own range. The fill
    /// image's vertices are marked dirty so its mesh is rebuilt for the new value.
    /// </summary>
    public void SetLevelBarVisuals(int currentLevel, int maxLevel, double barXPPct)
    {
        if (currentLevel > maxLevel)
        {
            Debug.LogWarning(string.Format("Player {0}'s current level ({1}) exceeds the max ({2}) - capping at max!", Player.templateId, currentLevel, maxLevel));
            currentLevel = maxLevel;
            barXPPct = 1;
        }

        if (XPSlider)
        {
            XPSlider.value = (float)barXPPct;
            if (XPSliderFillImage)
            {
                XPSliderFillImage.SetVerticesDirty();
            }
        }

        if (LevelTotal)
        {
            LevelTotal.text = string.Format("LVL {0}/{1}", currentLevel, maxLevel);
        }
    }

    /// <summary>
    /// The badge is shown only when the player's evolutionState is Ace; with no player it is
    /// hidden.
    /// </summary>
    public void RefreshEvolutionBadgeVisual()
    {
        if (EvolvedBadge != null)
        {
            EvolvedBadge.enabled = (Player != null) ? (Player.evolutionState == ZendaTro.EvolutionState.Ace) : false;
        }
    }

    /// <summary>
    /// Looks under each stat value's parent for a child named UpgradeStat and toggles it; rows
    /// without one are skipped.
    /// </summary>
    public void SetUpgradeStatActive(bool active)
    {
        foreach (var cStat in Stats)
        {
            Transform ParentTransform = cStat.Value.gameObject.transform.parent;
            if (ParentTransform != null)
            {
                Transform UpgradeTransform = ParentTransform.FindChildOnlyByName("UpgradeStat");
                if (UpgradeTransform != null)
                {
                    UpgradeTransform.gameObject.SetActive(active);
                }
            }
        }
    }

    /// <summary>
    /// Scales the card uniformly from the size table and resets its anchored position and rotation.
    /// Mini cards use a small render texture and every other size a large one; for example, Medium
    /// scales to 0.75 and uses the large texture. The size is stored in _rtKey, so keys built from
    /// then on carry it.
    /// </summary>
    public void SetSize(CardTypes.CardSize size)
    {
        RectTransform RTTransform = this.RectTransform();
        float NewScale = _cardSizeScales[size];
        RTTransform.localScale = new Vector3(NewScale, NewScale, 1f);
        RTTransform.anchoredPosition3D = Vector3.zero;
        RTTransform.localRotation = Quaternion.identity;

        dortelor.tech.TextureManager.TextureSize newTexSize = (size == CardTypes.CardSize.Mini ? dortelor.tech.TextureManager.TextureSize.Small : dortelor.tech.TextureManager.TextureSize.Large);
        _rtKey.SetSize(newTexSize);
    }

    public static float GetCardScale(CardTypes.CardSize cardSize)
    {
        return _cardSizeScales[cardSize];
    }

    /// <summary>
    /// Awake disables every stat animator, so stat rows animate only after this is called with
    /// true; every row needs an animator.
    /// </summary>
    public void EnableStatAnimators(bool enable)
    {
        foreach (var playerStat in Stats)
        {
            playerStat.StatAnimator.enabled = enable;
        }
    }
}
