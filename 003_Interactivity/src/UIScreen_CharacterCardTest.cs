/*
 * Test screen that shows one character, named by resourceId, as a rendered card texture in a
 * RawImage. A test click first cleans up, then asks the card render manager for a cached texture
 * under a Large key with that name. On a miss, it loads the model, poses it on a random animation
 * frame, renders it through the card camera, and releases the model. Clean releases the texture
 * key and clears the image, and runs on test, clean and back.
 */
using UnityEngine;
using UnityEngine.UI;
using dortelor.tech;
using dalnevex.soccer;

public class UIScreen_CharacterCardTest : UIScreen
{
	private const int SKELETON_INDEX = 0;
	private const TextureManager.TextureSize TEXTURE_SIZE = TextureManager.TextureSize.Large;
	private const CardCamera.LocatorType LOCATOR_TYPE = CardCamera.LocatorType.Player;
	private const string ANIMATION_NAME = "Take 001";

	[SerializeField]
	private RawImage CharacterImage;

	[SerializeField]
	private string resourceId = string.Empty;

	/// <summary>
	/// Card camera position read in Start and passed to every render.
	/// </summary>
	private Vector3 _camLocalPos = new Vector3();
	/// <summary>
	/// Resource id taken at click time, so the load callbacks and Clean use that value even if
	/// resourceId changes later.
	/// </summary>
	private string _activeResourceId = string.Empty;

	#region Unity

	void Start()
	{
		this._camLocalPos = CardRenderManagerBehaviour.instance.CardCamPosition;
	}

	#endregion

	#region UI Callbacks

	public void OnTestButtonClick()
	{
		//	Clean, if necessary.
		Clean();

		//	Cache
		_activeResourceId = resourceId;

		//	Check for cache first.
		CardRenderManagerBehaviour.RenderTextureUniqueKey key = new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);
		key.ItemName = resourceId;

		// On a hit, OnRenderTextureLoadComplete receives the texture. On a miss, the model is
		// loaded and rendered instead.
		bool cached = CardRenderManagerBehaviour.instance.GetCachedRenderTexture(key, OnRenderTextureLoadComplete);

		//	Otherwise, we will need to load a new model and render it.
		if (!cached)
		{
			CharacterModelManagerBehaviour.Instance.Load(resourceId, SKELETON_INDEX, OnCharacterModelLoaded);
		}
	}

	private void OnRenderTextureLoadComplete(System.Object data)
	{
		CardRenderManagerBehaviour.RenderTextureLoadData loadData = data as CardRenderManagerBehaviour.RenderTextureLoadData;
		CharacterImage.texture = loadData.tex;
	}

	private void OnCharacterModelLoaded(System.Object data)
	{
		CharacterModelManagerBehaviour.LoadData mLoadData = data as CharacterModelManagerBehaviour.LoadData;

		// The model is activated before the animator is set up and updated.
		mLoadData.model.gameObject.SetActive(true);

		Animator animator = mLoadData.model.animator;
		animator.updateMode = AnimatorUpdateMode.Normal;
		animator.applyRootMotion = true;
		
		animator.enabled = true;
		
		// A random normalized start time puts the model in a random pose of the clip.
		animator.Play(ANIMATION_NAME, 0, UnityEngine.Random.value);
		// Advances the animator by 0.33 s so a pose is applied before the camera renders.
		animator.Update(0.33f);

		CardRenderManagerBehaviour.RenderTextureUniqueKey key = new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);
		key.ItemName = _activeResourceId;

		StartCoroutine(CardRenderManagerBehaviour.instance.RenderCamera(mLoadData.model.gameObject, _camLocalPos, CardCamera.LocatorType.Player, key, delegate(System.Object tData) {
			var loadData = tData as CardRenderManagerBehaviour.RenderTextureLoadData;
			CharacterImage.texture = loadData.tex;

			// The model goes back once its texture is shown. The texture itself stays under the
			// key until Clean releases it.
			CharacterModelManagerBehaviour.Instance.Release(mLoadData.model);
		}));
	}

	public void OnCleanButtonClick()
	{
		//	Clean, if necessary.
		Clean();
	}

	public override void BackButtonSelected()
	{
		//	Clean, if necessary.
		Clean();
		
		base.BackButtonSelected();
	}
	#endregion

	#region Clean Up
	private void Clean()
	{
		// A release is asked for only when a texture is shown and a resource id is active.
		if (CharacterImage.texture != null && !string.IsNullOrEmpty(_activeResourceId))
		{
			CardRenderManagerBehaviour.RenderTextureUniqueKey key = new CardRenderManagerBehaviour.RenderTextureUniqueKey(TextureManager.TextureSize.Large);
			key.ItemName = _activeResourceId;
			CardRenderManagerBehaviour.instance.ReleaseTexture(key);
		}

		// The image and id are cleared in every case.
		this.CharacterImage.texture = null;
		this._activeResourceId = string.Empty;
	}
	#endregion
}
