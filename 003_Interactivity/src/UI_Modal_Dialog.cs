/*
 * Shows a modal message box whose buttons report back by id, or hosts an instantiated custom
 * dialog prefab in place of the standard box. Content comes either from a MessageBoxConfig in
 * OnSetup, which adds Accept or Yes/No buttons, or from callers adding buttons through
 * RegisterButton. Each button gets an id from the callback dictionary and an entry in the
 * per-frame update list. A click disables the buttons, marks the dialog dirty, fires the close
 * callback and that button's callback once each, then asks ModalDialogManager for the next dialog.
 * Teardown is lazy: the dirty flag lets only the first Cleanup after a close destroy old content,
 * so later registrations add to the dialog instead of wiping it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using dortelor.tech.ui;
using TMPro;

public class UI_Modal_Dialog : UIOverlay
{
	private const int BACK_BUTTON_PRIORITY = 100;
	public const float DEFAULT_BUTTON_DELAY = 0.1f;

	/// <summary>
	/// Starts true so the first Cleanup creates the callback dictionary and update list, which are
	/// null until then.
	/// </summary>
	private bool _dirty = true;
	public EnergyBarPercentage eventEnergy;
	public EnergyBarPercentage gameEnergy;

	// Prefabs
	[SerializeField]
	private UnityEngine.UI.Button	GenericModalButtonPrefab;

	[SerializeField]
	private GameObject				ButtonListHorizontal;

	[SerializeField]
	private GameObject				ButtonListVertical;

	[SerializeField]
	private GameObject				ButtonListGrid;

	[SerializeField]
	private TextMeshProUGUI			TitleText;

	[SerializeField]
	private TextMeshProUGUI			MessageText;

	[SerializeField]
	private GameObject				DecoratorObject;

	[SerializeField]
	private GameObject				BatteryGameDecoratorObject;

	[SerializeField]
	private GameObject				BatteryEventDecoratorObject;

	[SerializeField]
	private GameObject				GoldDecoratorObject;

	[SerializeField]
	private GameObject				BucksDecoratorObject;

	[SerializeField]
	private GameObject				TrophyDecoratorObject;

	[SerializeField]
	private UnityEngine.UI.Button CloseButton;
	public static string ButtonSound_OK = "Button_OK";
	public static string ButtonSound_YES ="Button_Yes";
	public static string ButtonSound_NO ="Button_No";

	[SerializeField]
	private GameObject				DialogBoxParent;

	[SerializeField]
	private GameObject				ModalDialogBox;

	[SerializeField]
	private List<UnityEngine.UI.Button> _Buttons;

	public UnityEngine.UI.Button DefaultButton { get; set; }

	// Button Variable
	public delegate void ButtonCallbackFunc();

	public delegate void DialogClosedCallback(int selectionIdx);

	public enum ButtonAlign
	{
		AlignVertical,
		AlignHorizontal,
		AlignGrid
	}

	public enum ModalDialogDecorator
	{
		Deco_Bucks,
		Deco_Gold,
		Deco_Battery_Game,
		Deco_Battery_Event,
		Deco_Trophy,
		Deco_None
	}


	//Button Update Variables
	public delegate void ButtonUpdateFunc();

	/// <summary>
	/// Polling entry for one button, keyed by the same id as the callback dictionary.
	/// </summary>
	private struct	ButtonUpdateDataStruct
	{
		public int					ButtonID;
		public ButtonUpdateFunc		updateCB;
		public Coroutine			UpdateCoroutine;
		public float				UpdateRate;
		public float				DeltaUpdateTime;
	}

	// Callback Functions
	private DialogClosedCallback					onDialogClosed 		= null;
	/// <summary>
	/// Keyed by button id starting at 1. Entries are set to null after firing but never removed, so
	/// Count keeps growing and each new id stays unique until Cleanup.
	/// </summary>
	private Dictionary<int, ButtonCallbackFunc>		ButtonCallbackMap	= null;
	private List<ButtonUpdateDataStruct>			ButtonUpdateFuncMap = null;
	protected override void Awake()
	{
		base.Awake();

		// Replaces any serialized list, so only buttons registered at runtime are tracked for
		// disabling on click.
		_Buttons = new List<UnityEngine.UI.Button>();
	}

	public bool IsActive()
	{
		return _isActive;
	}

	public override void OnPreTransitionOut()
	{
		_isActive = false;

		base.OnPreTransitionOut();
	}

	public override void OnTransitionOutComplete()
	{
		// Restores the 3DGUI layer hidden in OnPreTransitionIn. If that layer name is missing,
		// NameToLayer returns -1, and -1 & 31 gives 31, so bit 31 is the one toggled.
		ScreenManager.Instance.UICamera.cullingMask |= 1 << (LayerMask.NameToLayer("3DGUI") & 31);

		Cleanup();

		base.OnTransitionOutComplete();
	}

	/// <summary>
	/// Public entry to the protected pre-transition step, so outside code can run the camera, input
	/// and cleanup setup directly.
	/// </summary>
	public void OnPreTransitionInHelper()
	{
		OnPreTransitionIn();
	}

	protected override void OnPreTransitionIn()
	{
		// Hides the 3DGUI layer from the UI camera while the dialog is up, and enables global
		// input. Cleanup then removes content left by a dialog that was closed.
		ScreenManager.Instance.UICamera.cullingMask &= ~(1 << (LayerMask.NameToLayer("3DGUI") & 31));
		ScreenManager.Instance.UICamera.enabled = true;
		ScreenManager.Instance.ToggleGlobalInput(true);
		Cleanup();

		_isActive = true;

		base.OnPreTransitionIn();
	}

	public override void OnTransitionInComplete()
	{
		base.OnTransitionInComplete();
	}

	private void OnClick_Button(int idx)
	{
		// Disabling every button first stops a second click from firing callbacks again before the
		// next dialog takes over. The null check skips buttons already destroyed by Cleanup.
		foreach(var button in _Buttons)
		{
			if(button != null)
			{
				button.interactable = false;
			}
		}

		_dirty = true;

		// The close callback gets the clicked button's id, so the second registered button reports
		// 2. Both this callback and the button's callback are nulled after running, so each fires
		// at most once.
		if(onDialogClosed != null)
		{
			onDialogClosed(idx);
			onDialogClosed = null;
		}

		if(ButtonCallbackMap[idx] != null)
		{
			ButtonCallbackMap[idx]();
			ButtonCallbackMap[idx] = null;
		}

		ModalDialogManager.Instance.NextDialog();
	}
	
	public void ForceClose()
	{
		// Does nothing if the dialog is not showing. Otherwise it reports -1 to the close
		// callback, skips every button callback, and advances to the next dialog.
		if( !_isActive )
		{
			return;
		}
		_dirty = true;
		
		if(onDialogClosed != null)
		{
			onDialogClosed(-1);
			onDialogClosed = null;
		}
		
		ModalDialogManager.Instance.NextDialog();

	}

	public void applyDecorator(ModalDialogDecorator decorator)
	{
		// The shared frame shows for any decorator except Deco_None, with at most one icon active.
		// The close button is always hidden here, so ShowCloseButton has to be called after this.
		DecoratorObject.SetActive(decorator != ModalDialogDecorator.Deco_None);
		GoldDecoratorObject.SetActive(decorator == ModalDialogDecorator.Deco_Gold);
		BucksDecoratorObject.SetActive(decorator == ModalDialogDecorator.Deco_Bucks);
		BatteryGameDecoratorObject.SetActive(decorator == ModalDialogDecorator.Deco_Battery_Game);
		BatteryEventDecoratorObject.SetActive(decorator == ModalDialogDecorator.Deco_Battery_Event);
		TrophyDecoratorObject.SetActive(decorator == ModalDialogDecorator.Deco_Trophy);
		CloseButton.gameObject.SetActive(false);
	}
	
	public void ShowCloseButton(bool value)
	{
		CloseButton.gameObject.SetActive(value);
		// Each true call adds another sound listener. False removes every listener on the close
		// button, including any attached elsewhere.
		if(value)
		{
		    CloseButton.onClick.AddListener(() => AudioController.Play(ButtonSound_OK));
		}
		else
		{
			CloseButton.onClick.RemoveAllListeners();
		}
	}
	
	public void Setup(string title, string message, DialogClosedCallback callback = null)
	{
		MessageBoxConfig config = new MessageBoxConfig();
		config.title = title;
		config.message = message;
		config.buttonConfig = MessageBoxConfig.ButtonConfig.Triple;

		Setup(config);

		// Stored after the config overload has run, so the callback receives the id of whichever
		// button closes the dialog.
		onDialogClosed = callback;
	}
	
	private void LimitMessageSize()
	{
	}

	protected override void OnSetup(IModel model, bool cachedModel)
	{
		// Casts the model directly, so it has to be a MessageBoxConfig. Cleanup here clears
		// content only if the previous dialog was closed.
		MessageBoxConfig config = (MessageBoxConfig)model;
		ModalDialogBox.SetActive(true);
		Cleanup();

		MessageText.fontSize = MessageText.fontSizeMax;
		TitleText.text = config.title;
		MessageText.text = config.message;

		MessageText.enabled = false;
		MessageText.enabled = true;
		// Cleared here because Cleanup does not touch this list.
		_Buttons.Clear();
		if(config.buttonConfig == MessageBoxConfig.ButtonConfig.Accept)
		{
			RegisterButton(config.acceptButtonText,
			               ButtonAlign.AlignHorizontal,
						   () => 
						   { 
								if(config.callback != null)
								{
									config.callback(MessageBoxConfig.Button.Accept);
								}
								AudioController.Play(ButtonSound_OK);
							},
						   null,
						   0.1f,
						   null,
						   true);
		}
		else if(config.buttonConfig == MessageBoxConfig.ButtonConfig.YesNo)
		{
			// Yes takes the back button only when ListenForBackButton is Yes. Any other value
			// gives it to No, so exactly one of the pair is the default.
			bool yesListensForback = config.ListenForBackButton == MessageBoxConfig.Button.Yes;
			RegisterButton(config.yesButtonText,
			               ButtonAlign.AlignHorizontal,
						   () => 
						   { 
								if(config.callback != null)
								{
									config.callback(MessageBoxConfig.Button.Yes);
								}
								AudioController.Play(ButtonSound_YES);
						   },
						   null,
						   0.1f, 
			               null,
			               yesListensForback);
			bool noListensForback = !(config.ListenForBackButton == MessageBoxConfig.Button.Yes);
			RegisterButton(config.noButtonText,
			               ButtonAlign.AlignHorizontal,
						   () => 
						   { 
								if(config.callback != null)
								{ 
									config.callback(MessageBoxConfig.Button.No);
								}
								AudioController.Play(ButtonSound_NO);
						   },
						   null,
						   0.1f, 
			               null,
			               noListensForback);
		}
	}
	
	public GameObject RegisterCustomDialog(GameObject dialog, DialogClosedCallback callback = null)
	{
		// Clears old content if dirty and hides the standard box, because the instantiated prefab
		// is shown under DialogBoxParent instead.
		Cleanup();
		ModalDialogBox.SetActive(false);

		GameObject obj = Instantiate(dialog) as GameObject;
		customDialog = obj.GetComponent<UI_Custom_Modal_Dialog>();
		customDialog.transform.SetParent(DialogBoxParent.transform,false);

		foreach(UI_Custom_Modal_Dialog.CustomButton button in customDialog.GetButtons()) 
		{
			// Custom buttons take ids after any already registered, with a null callback and a
			// null update function. Their clicks only report the id to the close callback, and
			// Update skips their entries.
			int idx = ButtonCallbackMap.Count + 1;
			ButtonCallbackMap[idx] = null;
			ButtonUpdateDataStruct updateData = new ButtonUpdateDataStruct();
			updateData.updateCB = null;
			updateData.UpdateRate = 0.1f;
			updateData.DeltaUpdateTime = 0.1f;
			updateData.ButtonID = idx;
			ButtonUpdateFuncMap.Add( updateData );
			button.button.onClick.AddListener(() => { OnClick_Button(idx); AudioController.Play(button.sound == null ? ButtonSound_OK : button.sound); });
		}

		// The prefab chooses the back button, replacing any set by earlier registrations.
		DefaultButton = customDialog.getRegisteredBackButton();
		
		onDialogClosed = callback;
		
		return obj;
	}
	private UI_Custom_Modal_Dialog					customDialog		= null;
	private bool									_isActive;

	public int RegisterButton(string buttonText, ButtonAlign alignment = ButtonAlign.AlignVertical,
	                          ButtonCallbackFunc callback = null, ButtonUpdateFunc onUpdate = null, 
	                          float UpdateRateSec = 0.1f, string sound = null, bool listensForBackButton=false)
	{
		// Creates a button from the generic prefab, sets its label, and hands it to the Button
		// overload.
		var button = Instantiate(GenericModalButtonPrefab) as UnityEngine.UI.Button;
		button.GetComponentInChildren<TextMeshProUGUI>().text = buttonText;
		return RegisterButton(button, alignment, callback, onUpdate, UpdateRateSec, sound, listensForBackButton);
	}

	public int RegisterButton(UnityEngine.UI.Button button, ButtonAlign alignment = ButtonAlign.AlignVertical,
	                          ButtonCallbackFunc callback = null, ButtonUpdateFunc onUpdate = null, 
	                          float UpdateRateSec = 0.1f, string sound = null, bool listensForBackButton = false)
	{
		// Clears only when dirty, so consecutive registrations for one dialog accumulate.
		Cleanup();
		GameObject obj = null;
		switch(alignment)
		{
			case ButtonAlign.AlignVertical:
				obj = ButtonListVertical;
				break;
			case ButtonAlign.AlignHorizontal:
				obj = ButtonListHorizontal;
				break;
			case ButtonAlign.AlignGrid:
				obj = ButtonListGrid;
				break;
		}
		Transform parent = obj.transform;

		Debug.Assert(button.gameObject.transform.parent != parent
					 , "Modal Dialog: Attemping to add button already added to Dialog!");
		button.gameObject.transform.SetParent(parent, false);
		

		// With two buttons already registered, this one gets id 3. The lambda captures this call's
		// idx, so each button reports its own id, and a null sound falls back to ButtonSound_OK.
		int idx = ButtonCallbackMap.Count + 1;
		ButtonCallbackMap[idx] = callback;
		ButtonUpdateDataStruct updateData = new ButtonUpdateDataStruct();
		updateData.updateCB = onUpdate;
		updateData.UpdateRate = UpdateRateSec;
		updateData.DeltaUpdateTime = UpdateRateSec;
		updateData.ButtonID = idx;
		ButtonUpdateFuncMap.Add( updateData );
		button.onClick.AddListener(() => { OnClick_Button(idx); AudioController.Play(sound == null ? ButtonSound_OK : sound); });
		// If several buttons are flagged, the last one registered becomes DefaultButton.
		if ( listensForBackButton )
		{
			DefaultButton = button;
		}
		button.interactable = true;
		_Buttons.Add(button);
		return idx;
	}
	public void SetButtonGridConstraintCount(int value)
	{
		// Cleanup resets this to 2, so a custom column count must be set after any Cleanup that
		// runs for the new dialog.
		ButtonListGrid.GetComponent<GridLayoutGroup>().constraintCount = value;
	}

	private void Cleanup()
	{
		// Runs only on first use or after a close. Unity's Destroy takes effect at the end of the
		// frame, so the destroyed children are still present during this frame.
		if(_dirty)
		{
		    if(customDialog != null)
		    {
		        GameObject.Destroy(customDialog.gameObject);
		        customDialog = null;
		    }
			if(ButtonCallbackMap != null)
			{
				ButtonCallbackMap.Clear();
			}

			ButtonCallbackMap = new Dictionary<int, ButtonCallbackFunc>();
			
			ButtonUpdateFuncMap = new List< ButtonUpdateDataStruct >();

		    foreach(Transform child in ButtonListHorizontal.transform.GetChildren())
		    {
		        GameObject.Destroy(child.gameObject);
		    }
		    foreach(Transform child in ButtonListVertical.transform.GetChildren())
		    {
		        GameObject.Destroy(child.gameObject);
		    }
		    foreach(Transform child in ButtonListGrid.transform.GetChildren())
		    {
		        GameObject.Destroy(child.gameObject);
		    }

			ButtonListGrid.GetComponent<GridLayoutGroup>().constraintCount = 2;

			applyDecorator(ModalDialogDecorator.Deco_None);
		    _dirty = false;
			DefaultButton = null;
		}
	}
	
	void Update()
	{
		// Check Update to button callbacks
		if(ButtonUpdateFuncMap != null)
		{
			// Each entry starts with DeltaUpdateTime equal to UpdateRate, so its callback fires on
			// the first frame. With a rate of 0.5 it then fires again once about 0.5 seconds of
			// frame time have built up.
			for(int i=0; i < ButtonUpdateFuncMap.Count; ++i)
			{
				var UpdateStruct = ButtonUpdateFuncMap[i];

				if( UpdateStruct.updateCB != null )
				{
					UpdateStruct.DeltaUpdateTime += Time.deltaTime;
					if( UpdateStruct.DeltaUpdateTime >= UpdateStruct.UpdateRate )
					{
						UpdateStruct.DeltaUpdateTime = 0f;
						UpdateStruct.updateCB();
					}
					// The struct was copied out of the list. Without this write-back,
					// DeltaUpdateTime would stay at its initial value and the callback would fire
					// every frame.
					ButtonUpdateFuncMap[i] = UpdateStruct;
				}
			}
		}
	}
}
