/*
 * Runs the team customisation screen: it edits the team name through the touch keyboard, picks
 * textures and palettes through two widgets, and shows a rotatable 3D preview player. On its first
 * transition in, the screen takes the name from the user team, or a random placeholder while a
 * tutorial step is incomplete. On every transition in, it initialises the widgets and loads a
 * random outfield player's model. While the keyboard is open, LateUpdate mirrors and filters the
 * typed text into the name field. Leaving the screen commits a changed name through a game-state
 * transform, and going invisible releases the model.
 */
using UnityEngine;
using System.Collections.Generic;
using Input = UnityEngine.Input;
using ZendaTro;
using dortelor.tech;
using dalnevex.soccer;
using TMPro;

public class UIScreen_Customize : UIScreen
{
    #region Inspector Fields

    [SerializeField]
    UnityEngine.UI.GridLayoutGroup uniforms;
    [SerializeField]
    UnityEngine.UI.GridLayoutGroup colors;
    [SerializeField]
    PaginatedCustomizePaletteWidget paletteWidget;
    [SerializeField]
    PaginatedCustomizeTextureWidget textureWidget;
    /// <summary>
    /// Upper limit on the characters kept from keyboard input.
    /// </summary>
    [SerializeField]
    int maxNameLength = 20;
    [SerializeField]
    GameObject playerPosition;
    [SerializeField]
    GameObject playerDeparenter;
    [SerializeField]
    LogoShield teamLogo;
    [SerializeField]
    string previewPlayerId;
    [SerializeField]
    float dragSensitivity = 1.25f;
    [SerializeField]
    string[] customizeAnimations;
    [SerializeField]    
    TextMeshProUGUI teamName;
    [SerializeField]
    GameObject rotationAmount;
    [SerializeField]
    Vector3 playerOffset;
    #endregion Unity Inspector Fields

    #region Variables

    CharacterModel activeModel;
    string characterModelTemplateId;
    /// <summary>
    /// Set as soon as the keyboard opens, even if the text ends up unchanged. It makes OnExitScreen
    /// send the name update.
    /// </summary>
    bool nameChanged;
    bool initialized;
    TouchScreenKeyboard keyboard;
    string originalNameBeforeInput;
    bool inKeyboard;
    /// <summary>
    /// Counts UpdateTexture calls between unloads of unused assets.
    /// </summary>
    int cleanUpCounter; // Counter used for limiting call to Resources.UnloadUnusedAssets 

    #endregion Variables

    #region unity functions
    public override void OnFirstTimeInitialize()
    {
        BackButtonListener backButtonListener = GetComponent<BackButtonListener>();
        // While the keyboard is open, the back-button listener's callback reports true.
        backButtonListener.OnPressCallback = () => { return inKeyboard; };
    }

    /// <summary>
    /// Mirrors the keyboard text into the name field each frame. It keeps only characters the font
    /// has glyphs for and stops at maxNameLength kept characters. For example, with a 3-character
    /// limit, "Ab€cd" with no glyph for € becomes "Abc".
    /// </summary>
    void LateUpdate()
    {
        if (keyboard != null)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string text = keyboard.text;
            foreach (char c in text)
            {
                if (sb.Length == maxNameLength)
                {
                    break;
                }

                if (teamName.font.characterDictionary.ContainsKey(c))
                {
                    sb.Append(c);
                }
            }
            string name = sb.ToString();

            teamName.text = name;
        }

        bool keyboardDone = keyboard != null && (keyboard.done || keyboard.wasCanceled);
        // Also ends editing when the keyboard is dismissed without done or cancel, meaning it is
        // no longer active, or when it is gone.
        bool inputExited = inKeyboard && (keyboard == null || (keyboard != null && !keyboard.active));
        if (keyboardDone || inputExited)
        {
            // An empty or cancelled name is never kept; the name from before editing is restored.
            if (teamName.text == string.Empty || (keyboard != null && keyboard.wasCanceled))
            {
                teamName.text = originalNameBeforeInput;
            }

            keyboard = null;
            inKeyboard = false;
            // Restores the global input that OpenKeyBoard disabled.
            ScreenManager.Instance.ToggleGlobalInput(true);
        }
    }
    /// <summary>
    /// Maps the drag handle's x position to yaw. For example, x = 100 with sensitivity 1.25 gives
    /// -125 degrees.
    /// </summary>
    public void RotatePlayer()
    {
        playerPosition.transform.localEulerAngles = new Vector3(0, rotationAmount.transform.localPosition.x * dragSensitivity *-1, 0);
    }

    public void OpenKeyBoard()
    {
        // The guard prevents a second keyboard from opening over the first, which would overwrite
        // originalNameBeforeInput with half-edited text.
        if (!inKeyboard)
        {
            ScreenManager.Instance.ToggleGlobalInput(false);
            nameChanged = true;
            inKeyboard = true;
            originalNameBeforeInput = teamName.text;
            keyboard = TouchScreenKeyboard.Open(teamName.text, TouchScreenKeyboardType.NamePhonePad);
        }
}
    
	/// <summary>
	/// Applies the user team's current texture and palette to the preview model and refreshes every
	/// logo shield.
	/// </summary>
	public void UpdateTexture()
	{
        var gameManager = dalnevex.soccer.GameStateManager.Instance;
		var team = gameManager.GetGameStateProxy(ZendaTro.TeamType.User).userTeam;
		Texture2D texture = TeamTextureWrangler.getLocalTeamTexture(team.textureId, team.paletteId, gameManager.tuning.texturedb);
		if(texture != null)
		{
			activeModel.skinnedMesh.sharedMaterial.mainTexture = texture;
		}

		teamLogo.AssignLocalPlayerColorSet();
		LogoShield.UpdateShields();

        // The counter runs 0 to 3, so unused assets are unloaded on the 4th call and then on every
        // 4th call after that.
        if (cleanUpCounter >= 3)
        {
            cleanUpCounter = 0;
            Resources.UnloadUnusedAssets();
        }
        else
        {
            cleanUpCounter++;
        }
        
	}

	protected override void OnPreTransitionIn()
	{
		base.OnPreTransitionIn();
		// The name is seeded only once per screen instance, so later visits keep any name being
		// edited. The widgets and the model reload on every visit.
		if(!initialized)
		{
			initialized = true;
            var gameManager = dalnevex.soccer.GameStateManager.Instance;
            ZendaTro.TeamData userTeam = gameManager.GetGameStateProxy(ZendaTro.TeamType.User).userTeam;
			teamName.text = userTeam.name;

		if(!TutorialManagerBehaviour.IsTutorialComplete("PostMatch_B_2"))
			{
				// Random.Range with integers excludes the maximum, giving a number from 1000 to
				// 9998.
				teamName.text = "NewTeam-" + Random.Range(1000, 9999);
			}
			textureWidget.gameObject.SetActive(true);
			paletteWidget.gameObject.SetActive(false);
		}
		textureWidget.Initialize();
		paletteWidget.Initialize();
		LoadPlayerModel();
	}

	/// <summary>
	/// Inverse of RotatePlayer. It places the drag handle so that its x matches the preview's
	/// current yaw.
	/// </summary>
	void Start()
	{
		rotationAmount.transform.localPosition = new Vector3 (playerPosition.transform.localEulerAngles.y / dragSensitivity * -1, 0, 0);
	}

	/// <summary>
	/// Keeps drawing random lineup players until one isn't a keeper (KPR). Random.Range excludes
	/// players.Count, so every index is valid.
	/// </summary>
	void LoadPlayerModel()
	{
		var players = dalnevex.soccer.GameStateManager.Instance.GetMyTeamData().lineup.players;
		PlayerData data = null;
		do
		{
			int index = Random.Range(0, players.Count);
			string playerId = players[index];
            var gameManager = dalnevex.soccer.GameStateManager.Instance;
			ZendaTro.GameStateProxy state = gameManager.GetGameStateProxy(ZendaTro.TeamType.User);
			data = state.players[playerId];
		}
		while(data.role == ZendaTro.PlayerRole.KPR);
		characterModelTemplateId = data.templateId;
		// The load completes through a callback. A result whose template no longer matches
		// characterModelTemplateId is not set up, which includes loads that finish after
		// OnSceneBecameInvisible set it to null.
		CharacterModelManagerBehaviour.Instance.Load(characterModelTemplateId, 0, (cData) => {
			var loadData = (cData as CharacterModelManagerBehaviour.LoadData);
			activeModel = loadData.model;
			if(loadData.templateId == characterModelTemplateId && activeModel != null)
			{
				loadData.model.gameObject.SetActive(true);
				loadData.model.name = data.templateId;
				// The render-texture material is assigned first, so the team texture and player
				// attributes land on that material.
				loadData.model.skinnedMesh.material = CharacterModelManagerBehaviour.Instance.RenderTextureMaterial;
				loadData.model.skinnedMesh.material.mainTexture = CharacterModelManagerBehaviour.Instance.GetPlayerTeamTexture();
				CharacterModelManagerBehaviour.ApplyPlayerAttributesToMaterial(data, loadData.model.skinnedMesh.sharedMaterial);
				loadData.model.transform.SetParent(playerPosition.transform);
				loadData.model.transform.localScale = Vector3.one;
				loadData.model.transform.localPosition = playerOffset;
				loadData.model.transform.localRotation = Quaternion.identity;
				loadData.model.gameObject.SetActive(true);
                AnimateIdle();
				
				// Moves the model onto the 3DGUI layer, then applies the team texture through
				// UpdateTexture.
				LayerChanger.MoveToLayer(loadData.model.transform, "3DGUI", false);
				UpdateTexture();
			}
			else
			{
				if( activeModel == null )
				{
					Debug.LogError( "Could not load model for: " + characterModelTemplateId );
				}
			}
		});
	}

    public void AnimateIdle()
    {
        if (activeModel != null)
        {
            Animator animator = activeModel.animator;
            animator.updateMode = AnimatorUpdateMode.Normal;
            animator.applyRootMotion = true;
            animator.enabled = true;
            // Starts the first customise animation at a random normalised time, so the idle pose
            // doesn't always begin at the same frame.
            animator.Play(customizeAnimations[0], 0, Random.value);
        }
    }

	public override void OnSceneBecameInvisible()
	{
		base.OnSceneBecameInvisible();
		if(activeModel != null)
		{
			// Hands the model back under playerDeparenter with a reset transform before releasing
			// it to the manager.
			activeModel.transform.SetParent(playerDeparenter.transform);
			activeModel.transform.localScale = Vector3.one;
			activeModel.transform.localPosition = Vector3.zero;
			activeModel.transform.localRotation = Quaternion.identity;
			CharacterModelManagerBehaviour.Instance.Release(activeModel);
			activeModel = null;
		}
		characterModelTemplateId = null;
		textureWidget.Remove();
		paletteWidget.Remove();
		Resources.UnloadUnusedAssets();
	}

    /// <summary>
    /// Sends the name update only when the keyboard was opened. An empty name falls back to the
    /// text from before editing.
    /// </summary>
    private void OnExitScreen()
    {
        var gameManager = dalnevex.soccer.GameStateManager.Instance;
        if (nameChanged)
        {
            nameChanged = false;
            if (teamName.text == string.Empty)
            {
                teamName.text = originalNameBeforeInput;
            }
            gameManager.DoTransform
                                <ZendaTro.TransformApi.UpdateTeamNameParams>
                                        (ZendaTro.TransformApi.UpdateTeamName, new ZendaTro.TransformApi.UpdateTeamNameParams(teamName.text));
        }

        keyboard = null;
        inKeyboard = false;
        ScreenManager.Instance.ToggleGlobalInput(true);
    }

    public override void OnPreTransitionOut()
    {
        base.OnPreTransitionOut();
        OnExitScreen();
    }
    #endregion unity functions

}
