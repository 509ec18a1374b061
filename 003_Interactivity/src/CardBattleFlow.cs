/*
 * Runs the on-screen card battle that plays before a match moment. Each moment's GameScript raises
 * CardBattle_Start, which calls StartBattle with a BattleParams. StartBattle stores those params,
 * drives the battle Animator and shows the target, ball and hints UI. The rest of the public
 * methods are then called during the battle, most likely from animation events: they fade stats,
 * tint the target ring, play sounds and move the UI objects onto their world counterparts through
 * the moment camera. EndBattle resets the animator, the camera mask, the transforms and both
 * cards, then fires the end callbacks. All of these share BattleParameters, so StartBattle (or
 * InitialCardBattleParamInit) must run before any method that reads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using dalnevex.soccer;
using UnityEngine.UI;
using ZendaTro;
using Interactivity;

public partial class CardBattleFlow : MonoBehaviour
{
	/// <summary>
	/// Names of Animator parameters on the battle, stat and ball animators; they must match the
	/// parameters set up in those controllers exactly.
	/// </summary>
	const string kStartBattleTriggerName = "StartBattle";
	const string kRemoveStatTriggerName = "RemoveStats";
	const string kUseStatTriggerName = "CombineStats";
	const string kResetStatTriggerName = "ResetStats";
	public const string kResetBattleTriggerName = "ResetBattle";
	/// <summary>
	/// Set with SetInteger, so in the controller this is an integer parameter rather than a
	/// trigger.
	/// </summary>
	const string kMomentTriggerName = "Moment";
	const string kResultTriggerName = "Result";
	/// <summary>
	/// Unity's built-in UI layer index; the transitions reduce the card battle camera's culling
	/// mask to this layer alone.
	/// </summary>
	const int kUILayer = 5;
	const string kBallBeginStateName = "Begin";
	const string kBallJoinTriggerName = "Join";
	const string kBallDropTriggerName = "Drop";
	const string kBallSelectedTriggerName = "Selected";
	
	public CardProxyBase PlayerCard;
	public CardProxyBase OpponentCard;

	public TextMeshProUGUI ResultText;
	public TextMeshProUGUI DiffText;
	
	public GameObject Hints;
	public GameObject Ball;
	public GameObject Target;
	public GameObject BlackInPanel;

	/// <summary>
	/// Per-battle data handed in by the GameScript that starts the battle, and kept in
	/// BattleParameters until the next battle replaces it.
	/// </summary>
	public class BattleParams
	{
		public enum CardBattleResult
		{
			Win = 0,
			Lose = 1,
			Tie = 2
		}

		public enum RelevantGameObjectTypes
		{
			Ball = 0, 
			Target = 1, 
			Hints = 2, 
			Count = 3
		}

		/// <summary>
		/// Looked up by key with the Dictionary indexer, so a battle that calls ShowHints or
		/// StartTransitionUIToWorld_TargetOnBall must have filled in the Hints, Target and Ball
		/// entries, or a KeyNotFoundException is thrown.
		/// </summary>
		public Dictionary<RelevantGameObjectTypes, GameObject> RelevantGameObjects = new Dictionary<RelevantGameObjectTypes, GameObject>();
		/// <summary>
		/// Added to BattleEnd_CB in StartBattle and removed again at the end of EndBattle, so it
		/// fires only for the battle it came with.
		/// </summary>
		public System.Action CardBattleEndCB = null;
		/// <summary>
		/// Invoked without a null check by the StartTransitionUIToWorld_* methods other than
		/// _Nothing, so it must be set whenever they run.
		/// </summary>
		public System.Action TransitionStartCB = null;
		
		public MatchFlowData.Moment Moment = MatchFlowData.Moment.Invalid;
		public Camera MomentCamera = null;
		public CardBattleResult Result = CardBattleResult.Win;
		public GameScript ActiveGameScript = null;
		/// <summary>
		/// Count is the default, and no loop index in BeginBallAnimaton equals it, so with the
		/// default no known ball is shown.
		/// </summary>
		public ZendaTro.BallSpeed SelectedBallSpeed = ZendaTro.BallSpeed.Count;
	};
	
	/// <summary>
	/// Child object names of the stat views on a docked card; RemoveStats casts each index to
	/// SkillTypes, so this order must follow that enum.
	/// </summary>
	public static readonly string[] kStatNames = new string[]
		{ "StatA", "StatB", "StatC", "StatD", "StatE" };

	public RectTransform canvasRect;

	public System.Action BattleStart_CB;
	public System.Action BattleEnd_CB;
	
	Animator CardBattleAnimator;
	Camera CardBattleCamera;

	public bool Debug_EndBattle = false;

	BattleParams BattleParameters;
	/// <summary>
	/// Camera culling mask saved in StartBattle before the transitions narrow it to the UI layer;
	/// EndBattle puts it back.
	/// </summary>
	int originalCullingMask;
	public Animator blueBallAnimator;
	public Animator redBallAnimator;
	public Animator yellowBallAnimator;
	public Animator whiteBallAnimator;
	/// <summary>
	/// Filled in Start for Slow, Medium and Fast only; the white middle ball is driven through
	/// whiteBallAnimator directly.
	/// </summary>
	Dictionary<ZendaTro.BallSpeed, Animator> ballAnimators;
///////////////////////////////////////////////////////////////////////
	
	void Start ()
	{
		// The camera is found by its scene path, so StartBattle and EndBattle depend on
		// "Root_Boot/Camera" existing when this component starts.
		CardBattleAnimator = GetComponent<Animator>();
		CardBattleCamera = GameObject.Find("Root_Boot/Camera").GetComponent<Camera>();
		ballAnimators = new Dictionary<BallSpeed, Animator>();
		ballAnimators[BallSpeed.Slow] = blueBallAnimator;
		ballAnimators[BallSpeed.Medium] = yellowBallAnimator;
		ballAnimators[BallSpeed.Fast] = redBallAnimator;
	}
	
	void Update()
	{
		// Inspector toggle used to end a battle by hand; it is cleared right away, so EndBattle
		// runs once per tick of the box.
		if(Debug_EndBattle)
		{
			EndBattle();
			Debug_EndBattle = false;
		}
	}

	public void InitialCardBattleParamInit(MatchFlowData.Moment m)
	{
		// Gives methods that read BattleParameters a Moment before StartBattle runs; StartBattle
		// then replaces the whole object.
		BattleParameters             = new BattleParams();
		BattleParameters.Moment      = m;
	}
	public void SetupInteractivityLinks(Interactivity.InteractivityManager interactivityManager)
	{
		// Hooks the first seven moments, cast from 0 to 6, so each of those GameScripts starts the
		// card battle through its CardBattle_Start event.
		for(int countElems = 0; countElems < 7; ++countElems)
		{
			GameObject elem      = interactivityManager.mGameScriptObjects[(MatchFlowData.Moment)countElems];
			GameScript gameScript = elem.GetComponent<GameScript>();
			gameScript.CardBattle_Start += StartBattle;
		}
	}
	
	public void StartBattle(BattleParams battleParams)
	{
		if(BattleStart_CB != null)
		{
			BattleStart_CB();
		}

		// Subscribed here and removed after it is invoked in EndBattle, so each battle's end
		// callback runs once.
		BattleEnd_CB        += battleParams.CardBattleEndCB;
		BattleParameters     = battleParams;
		
		// The moment and result integers let the animator pick which battle animation and outcome
		// to play.
		CardBattleAnimator.SetTrigger(kStartBattleTriggerName);
		CardBattleAnimator.SetInteger(kMomentTriggerName, (int)battleParams.Moment);
		CardBattleAnimator.SetInteger(kResultTriggerName, (int)battleParams.Result);
		
		// The label shows the difficulty level of the active game script, not the win/lose result,
		// and GetResultColor colours it to match.
		ResultText.text = MatchFlowUtil.GetDifficultyLevelLoc(battleParams.ActiveGameScript.GetDifficultyLevel());
		ResultText.color = GetResultColor();

		// Must be saved before any transition coroutine narrows the mask; saving it after would
		// make EndBattle restore the UI-only mask.
		originalCullingMask = CardBattleCamera.cullingMask;

		if(Target != null)
		{
			Target.SetActive(true);
		}
		if(Ball != null)
		{
			Ball.SetActive(true);
		}
		if(Hints != null)
		{
			Hints.SetActive(true);
		}

		// Tutorial moments run the start setup and then end the battle at once, so the end
		// callback fires in the same call.
		if(BattleParameters.ActiveGameScript.IsTutorial())
		{
			EndBattle();
		}
	}

	public void PlayerCardRemoveUnusedStats()
	{
		RemoveStats(PlayerCard, true, false);
	}
	
	public void OpponentCardRemoveUnusedStats()
	{
		RemoveStats(OpponentCard, false, false);
	}

	public void PlayerCardRemoveUsedStats()
	{
		RemoveStats(PlayerCard, true, true);
	}

	public void OpponentCardRemoveUsedStats()
	{
		RemoveStats(OpponentCard, false, true);
	}
	
	public void PlayAudio(string eventId)
    {
        AudioController.Play(eventId);
    }
	
	/// <summary>
	/// Expects one sound per result in enum order, separated by commas. With "a, b, c" and Result
	/// Tie (2), "c" is played. If only two names are given, a Tie plays nothing.
	/// </summary>
	public void PlayAudioFromResult_WLD(string sounds)
	{
		char[] sep                 = new char[]{ ',' };
		string[] soundNames        = sounds.Split(sep);
		int index                  = (int)(BattleParameters.Result);
		if(index < soundNames.Length)
		{
			AudioController.Play(soundNames[index].Trim());
		}
	}
	
	/// <summary>
	/// For each of the five stats, asks MatchFlowBehaviour whether that skill was used for the
	/// player (true) or opponent (false). When usedStats is true, only used stats get the combine
	/// trigger; when it is false, only unused stats get the remove trigger. So the two calls per
	/// card together cover every stat.
	/// </summary>
	void RemoveStats(ICardProxy card, bool player, bool usedStats)
	{
		for(int countStats = 0; countStats < kStatNames.Length; ++countStats)
		{
			GameObject statGameObject = card.GetDockedPlayerCardView().transform.FindChildByName(kStatNames[countStats]).gameObject;
			if(MatchFlowBehaviour.Instance.IsSkillUsed((SkillTypes)countStats, player) == true )
			{
                if(usedStats)
				    UsedStat(statGameObject);
			}
			else
			{
                if(usedStats == false)
				    RemoveStat(statGameObject);
			}
		}
	}

	void RemoveStat(GameObject stat)
	{
		Animator statAnimator = stat.GetComponent<Animator>();
		statAnimator.SetTrigger(kRemoveStatTriggerName);
	}
	
	void UsedStat(GameObject stat)
	{
		Animator statAnimator = stat.GetComponent<Animator>();
		statAnimator.SetTrigger(kUseStatTriggerName);
	}
	
	/// <summary>
	/// Indexes DIFFICULTY_TO_COLOR by the active script's difficulty, so ResultText's colour always
	/// matches the difficulty text set in StartBattle.
	/// </summary>
	public Color GetResultColor()
	{
		return MatchFlowUtil.DIFFICULTY_TO_COLOR[BattleParameters.ActiveGameScript.GetDifficultyLevel()];
	}
	
	//current animation in move used state is to have target reveal it's rings, starting with one ring
	GameObject GetTargetUsedRing()
	{
		// Returns the "Ring0" object nested inside the Target's "Ring0" child, or null if Target
		// is unset or either level is missing; the warning is logged only when the outer ring is
		// missing.
		GameObject ring = null;
		if(Target != null)
		{
			Transform midRing = Target.transform.FindChildOnlyByName("Ring0");
			if(midRing != null)
			{
				ring = midRing.FindChildOnlyByName("Ring0").gameObject;
			}
			else
			{
				Debug.LogWarning("Cannot find ring target in moment: " + BattleParameters.Moment.ToString(), gameObject);
			}
		}
		return ring;
	}
	
    public void StartTargetBlendIn()
    {
        // Sets the ring to the average-difficulty tint with zero alpha at once, then fades it to
        // half alpha over a third of a second.
        float blendTime = 1.0f / 3.0f;
        
        Color c = NetTrigger.GetTargetColorTint(DifficultyLevel.AVERAGE, 0);
        c.a = 0;
		
		GameObject ring = GetTargetUsedRing();
		if(ring != null)
		{
			ring.GetComponent<Renderer>().material.SetColor("_TintColor", c);
		}

        Color newColor = c;
        newColor.a = 0.5f;
        StartCoroutine(TargetColorBlend(GetTargetUsedRing(), c, newColor, blendTime));
    }
	
	//disable if we are not using it
	public void StartTargetColorBlendStage1()
	{
	}
    
    //this should be hooked up to the animation, careful about moments where we don't do target
    public void StartTargetColorBlendStage2()
    {
        // Blends from whatever tint the ring has now (white when no ring is found) to the tint for
        // the script's difficulty and progress within it, over a third of a second.
        float blendTime = 1.0f / 3.0f;

        DifficultyLevel diff = BattleParameters.ActiveGameScript.GetDifficultyLevel();
        float percentSlider = BattleParameters.ActiveGameScript.GetPercentIntoDifficulty();
        Color oldColor = Color.white;
		GameObject ring = GetTargetUsedRing();
		if(ring != null)
		{
			oldColor = ring.GetComponent<Renderer>().material.GetColor("_TintColor");
		}
        Color netTintColor = NetTrigger.GetTargetColorTint(diff, percentSlider);
        StartCoroutine(TargetColorBlend(GetTargetUsedRing(), oldColor, netTintColor, blendTime));
    }

    /// <summary>
    /// Uses real time, so it runs at the same speed when Time.timeScale is changed. The factor is
    /// not clamped, but Color.Lerp clamps it, so the last frame writes exactly endColor. A null obj
    /// ends the coroutine at once.
    /// </summary>
    private IEnumerator TargetColorBlend(GameObject obj, Color startColor, Color endColor, float timeAllowed)
    {
		if(obj != null)
		{
        	float timeStart = Time.realtimeSinceStartup;
        	float timeDiff = 0.0f;
        	while (timeDiff < timeAllowed)
        	{
            	timeDiff = Time.realtimeSinceStartup - timeStart;
            	float factor = timeDiff / timeAllowed;
            	Color newColor = Color.Lerp(startColor, endColor, factor);
            
            	obj.GetComponent<Renderer>().material.SetColor("_TintColor", newColor);
				
            	yield return null;
			}
        }
        
        yield break;
    }
	
	/// <summary>
	/// The first moment (index 0) starts with a clear overlay; every later moment starts fully
	/// black so that StartFadeInFromBlack can fade it out.
	/// </summary>
	public void SetupBlackOverlay()
	{
		if(BlackInPanel == null)
		{
			return;
		}
		
		Image overlayImage = BlackInPanel.GetComponent<Image>();
		int currentMomentIndex = MatchFlowBehaviour.Instance.GetCurrentMomentIndex();
		if(currentMomentIndex != 0)
		{
			overlayImage.color = new Color(0, 0, 0, 1.0f);
		}
		else
		{
			overlayImage.color = new Color(0, 0, 0, 0);
		}
	}
	
	/// <summary>
	/// The overlay is reset first, so the fade always begins from the state SetupBlackOverlay
	/// chose; for moment 0 no fade runs and the overlay stays clear.
	/// </summary>
	public void StartFadeInFromBlack(float fadeInTime)
	{
		SetupBlackOverlay();
		int currentMomentIndex = MatchFlowBehaviour.Instance.GetCurrentMomentIndex();
		if(currentMomentIndex != 0)
		{
			StartCoroutine(FadeInFromBlack(fadeInTime));
		}
	}
	
	/// <summary>
	/// Uses Time.deltaTime, unlike the real-time blends, so this fade follows Time.timeScale.
	/// Mathf.Lerp clamps the factor, so an overshooting last frame still ends at alpha 0.
	/// </summary>
	private IEnumerator FadeInFromBlack(float fadeInTime)
	{
		if(BlackInPanel != null)
		{
			Image image = BlackInPanel.GetComponent<Image>();
            float timeDiff = 0.0f;
            while (timeDiff < fadeInTime)
            {
				timeDiff += Time.deltaTime;
            	float factor = timeDiff / fadeInTime;
				Color black = Color.black;
				black.a = 1.0f;
            	black.a = Mathf.Lerp(1.0f, 0.0f, factor);
            
            	image.color = black;
				
            	yield return null;
			}
        }
        
        yield break;
	}
	
	/// <summary>
	/// Walks the whole hierarchy depth first, passing validBounds and fullBounds by reference so
	/// every child adds into one shared box.
	/// </summary>
	void GetObjectFullBounds(GameObject obj, ref bool validBounds, ref Bounds fullBounds)
	{
		//validBounds doubles as an evaluation mechanism and a first run normalization
		EncapsulateObjectBounds(obj, ref validBounds, ref fullBounds);
		for(int countChild = 0; countChild < obj.transform.childCount; ++countChild)
		{
			GameObject stepObj = obj.transform.GetChild(countChild).gameObject;
			GetObjectFullBounds(stepObj, ref validBounds, ref fullBounds);
		}
	}
	
	/// <summary>
	/// The same name is used both as the key for the game script's text and as the name of the
	/// child to write it into; a missing child is skipped with no error.
	/// </summary>
	public void SetTextFromGameScript(string uiTextName)
	{
		string text = BattleParameters.ActiveGameScript.GetTextStringForCardBattleUIText(uiTextName);
		
		Transform objectToAttributeTo = transform.FindChildOnlyByName(uiTextName);
		if(objectToAttributeTo != null)
		{
			objectToAttributeTo.GetComponent<TextMeshProUGUI>().SetText(text, 0f);
		}
	}
	
	public void StartTransitionUIToWorld_TargetOnBall()
	{
		// Places the Target entry of RelevantGameObjects on the world ball, turns it to face the
		// moment camera, then animates the card's Target onto it. Rotation is switched off because
		// the facing is already set here.
		BattleParameters.TransitionStartCB();
		
		GameObject uiObject = BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Target];
		GameObject worldObject = BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Ball];
		
		uiObject.transform.position = worldObject.transform.position;
		uiObject.transform.LookAt(BattleParameters.MomentCamera.transform.position);
		
		StartCoroutine(TransitionUIToWorld_Target(Target, uiObject.GetComponent<NetTrigger>().gameObject, true));
	}
	
	public void StartTransitionUIToWorld_Target()
	{
		BattleParameters.TransitionStartCB();
		
        // The world destination is the NetTrigger found under the game script's temporary objects,
        // so that hierarchy must contain one.
        StartCoroutine(TransitionUIToWorld_Target(Target, BattleParameters.ActiveGameScript.GetTempGameObjects().transform.GetComponentInChildren<NetTrigger>().gameObject));
	}
	
	/// <summary>
	/// Makes the card battle camera draw only the UI layer and clear depth only, so the world
	/// camera's image shows behind it without an object being moved.
	/// </summary>
	public void StartTransitionUIToWorld_Nothing()
	{
		Camera active = CardBattleCamera;
		active.cullingMask = LayerMask.GetMask(LayerMask.LayerToName(kUILayer));
        active.clearFlags = CameraClearFlags.Depth;
	}
	
	public void StartTransitionUIToWorld_Hints()
	{
	}
	
    public void TransitionBallsToLowerScreen(float timeAllowed)
    {
        StartCoroutine(_TransitionBallsToLowerScreen(timeAllowed));
    }
    
    /// <summary>
    /// Moves the ball down by a quarter of the canvas height in world units. For example,
    /// sizeDelta.y 1080 and localScale.y 0.01 give 10.8, so the ball drops 2.7 units over
    /// timeAllowed seconds of real time.
    /// </summary>
    public IEnumerator _TransitionBallsToLowerScreen(float timeAllowed)
    {
        float timeDiff = 0.0f;
        float timeStart = Time.realtimeSinceStartup;
        
        float startPos = Ball.transform.position.y;
        Vector2 uiSize = new Vector2(canvasRect.sizeDelta.x * canvasRect.localScale.x,
            canvasRect.sizeDelta.y * canvasRect.localScale.y);
        
        float endPos = startPos - (uiSize.y / 4);
        while (timeDiff < timeAllowed)
        {
            timeDiff = Time.realtimeSinceStartup - timeStart;
            float factor = (timeDiff / timeAllowed);
            factor = Mathf.Clamp(factor, 0, 1);
            Ball.transform.position = new Vector3(Ball.transform.position.x, Mathf.Lerp(startPos, endPos, factor), Ball.transform.position.z);
			
            yield return null;
		}
        
        yield break;
    }
    
    public void StartTransitionUIToWorld_Ball()
	{
		BattleParameters.TransitionStartCB();
		
		StartCoroutine(TransitionUIToWorld_Ball(Ball, BattleParameters.ActiveGameScript.GetTempGameObjects().transform.GetComponentInChildren<Interactivity.Ball>().gameObject));
	}

	/// <summary>
	/// Sizes the UI object so its on-screen half width and half height match those of the world
	/// object's bounds, scaling x and y apart. It moves the object along the UI camera ray through
	/// the world object's screen point, then swaps it for the real object.
	/// </summary>
	public IEnumerator TransitionUIToWorld_FlatFloorPoly(GameObject uiObject, GameObject worldObject)
	{
		float timeStart = Time.realtimeSinceStartup;
		float timeAllowed = 1.0f;
		float timeDiff = 0.0f;
		
		//HELPER OBJECTS/VARS
		Camera worldCamera = BattleParameters.MomentCamera;
		Camera uiCamera = CardBattleCamera;
		uiCamera.cullingMask = LayerMask.GetMask(LayerMask.LayerToName(kUILayer));
        uiCamera.clearFlags = CameraClearFlags.Depth;
		
		//WORLD SETUP
		Transform worldObjectTransform = worldObject.transform;
		Vector3 worldObjectPos = worldObjectTransform.position;
		Vector3 worldObjectScreenPos = worldCamera.WorldToScreenPoint(worldObjectPos);
		Bounds worldObjectBounds = new Bounds();
		bool validBounds = false;
		GetObjectFullBounds(worldObjectTransform.gameObject, ref validBounds, ref worldObjectBounds);
		Debug_DrawBounds(worldObjectBounds, Color.red, 5.0f, false);
		// The bounds' max corner stands for the world object's top-right corner on screen; its
		// offset from the object's screen position gives the half sizes.
		Vector3 worldObjectTopCornerScreenPos = worldCamera.WorldToScreenPoint(worldObjectBounds.max);
        Debug.DrawLine(worldObjectPos, worldObjectBounds.max, Color.green, 5.0f, false);
		float halfHeightOfWorldObjectScreen = Mathf.Abs(worldObjectTopCornerScreenPos.y - worldObjectScreenPos.y);
		float halfWidthOfWorldObjectScreen = Mathf.Abs(worldObjectTopCornerScreenPos.x - worldObjectScreenPos.x);
		
		//UI SETUP
		Bounds uiObjectBounds = new Bounds();
		validBounds = false;
		GetObjectFullBounds(uiObject, ref validBounds, ref uiObjectBounds);
		float xExtents = uiObjectBounds.extents.x;
		float yExtents = uiObjectBounds.extents.y;
        Vector3 uiWorldPosition = uiObject.transform.position;
		Debug_DrawBounds(uiObjectBounds, Color.blue, 5.0f, false);
		Vector3 uiObjectScreenPos = uiCamera.WorldToScreenPoint(uiWorldPosition);
        Vector3 uiObjectEdgePos = uiWorldPosition + (uiCamera.transform.right * xExtents) + (uiCamera.transform.up * yExtents);
        Vector3 uiObjectEdgeScreenPos = uiCamera.WorldToScreenPoint(uiObjectEdgePos);
        
        Debug.DrawLine(uiWorldPosition, uiObjectEdgePos, Color.green, 5.0f, false);
        float halfHeightOfuiObjectScreen = Mathf.Abs(uiObjectEdgeScreenPos.y - uiObjectScreenPos.y);
        float halfWidthOfuiObjectScreen = Mathf.Abs(uiObjectEdgeScreenPos.x - uiObjectScreenPos.x);
		
		//ANIMATION TARGETS
		Vector3 startScale = uiObject.transform.localScale;
		// Each axis is the ratio of world to UI size on screen. For example, a world half width of
		// 120 px against a UI half width of 60 px gives an x scale of 2.
		Vector3 endScale = new Vector3(halfWidthOfWorldObjectScreen / halfWidthOfuiObjectScreen, 
			halfHeightOfWorldObjectScreen /  halfHeightOfuiObjectScreen,
			1.0f);
			
        Ray worldObjectPosRayToUISpace = uiCamera.ScreenPointToRay(worldObjectScreenPos);
        
        //modify ray point to actual UI space
        float zTarget = uiWorldPosition.z;
        // Finds how far along the ray the UI object's z plane lies. With origin z 0, UI z 10 and
        // direction z 0.5, tPos is 20, which lands on z 10. The Abs assumes the ray points toward
        // that plane.
        float zDistPos = worldObjectPosRayToUISpace.origin.z - zTarget;
        float tPos = Mathf.Abs(zDistPos / worldObjectPosRayToUISpace.direction.z);
        
        //UI related movement
		Vector3 startPos= uiWorldPosition;
		Vector3 endPos = worldObjectPosRayToUISpace.GetPoint(tPos);
		
        //Game World Reveal
        worldObject.SetActive(false);
		
		while (timeDiff < timeAllowed)
        {
			timeDiff = Time.realtimeSinceStartup - timeStart;
            float factor = (timeDiff / timeAllowed);
            factor = Mathf.Clamp(factor, 0, 1);
            uiObject.transform.position = Vector3.Lerp(startPos, endPos, factor);
            uiObject.transform.localScale = Vector3.Lerp(startScale, endScale, factor);
            yield return null;
        }
        worldObject.SetActive(true);
		uiObject.SetActive(false);
        ResetObject(uiObject);
        yield break;
	}
	
	/// <summary>
	/// Same fly-in as the flat-floor version, but it uses one uniform scale from heights only. It
	/// measures the "Ring0" child where there is one, and it can spin the UI target toward the
	/// world target's facing.
	/// </summary>
	public IEnumerator TransitionUIToWorld_Target(GameObject uiObject, GameObject worldObject, bool noRotate = false)
	{
		float timeStart = Time.realtimeSinceStartup;
		float timeAllowed = 1.0f;
		float timeDiff = 0.0f;
		
		//HELPER OBJECTS/VARS
		Camera worldCamera = BattleParameters.MomentCamera;
		Camera uiCamera = CardBattleCamera;
		uiCamera.cullingMask = LayerMask.GetMask(LayerMask.LayerToName(kUILayer));
        uiCamera.clearFlags = CameraClearFlags.Depth;
		
		//WORLD SETUP
		Transform worldObjectTransform = worldObject.transform;
		Vector3 worldObjectPos = worldObjectTransform.position;
		Vector3 worldObjectScreenPos = worldCamera.WorldToScreenPoint(worldObjectPos);
		
		
		float swdth = (float)Screen.width;
	    float shght = (float)Screen.height;
		
		// Ends without animating when the world target's screen point is off screen. The culling
		// and clear flags above are already applied at this point, and neither object has been
		// hidden or moved.
		if(worldObjectScreenPos.x < 0 || worldObjectScreenPos.y < 0 
			|| worldObjectScreenPos.x > swdth || worldObjectScreenPos.y > shght )	{
			yield break;
		}
		
		Bounds worldObjectBounds = new Bounds();
		bool validBounds = false;
		Transform ringObject = worldObjectTransform.FindChildOnlyByName("Ring0");
		if(ringObject != null)
		{
			GetObjectFullBounds(ringObject.gameObject, ref validBounds, ref worldObjectBounds);
		}
		else
		{
			Debug.Log("Couldn't find child object 'Ring0' on target, falling back to full object renderbounds but shadows will mess it up (if it's off the ground)");
			GetObjectFullBounds(worldObject, ref validBounds, ref worldObjectBounds);
		}
		Debug_DrawBounds(worldObjectBounds, Color.red, 5.0f, false);
		// Half height on screen is measured by stepping up along the world camera's up vector by
		// the bounds' y extent and projecting that point.
		Vector3 worldObjectEdgePos = worldObjectPos + (worldCamera.transform.up * (worldObjectBounds.extents.y));
		Vector3 worldObjectEdgeScreenPos = worldCamera.WorldToScreenPoint(worldObjectEdgePos);
		float halfHeightOfWorldObjectScreen = Mathf.Abs(worldObjectEdgeScreenPos.y - worldObjectScreenPos.y);
		
		//UI SETUP
		Bounds uiObjectBounds = new Bounds();
		validBounds = false;
		Transform uiRingObject = uiObject.transform.FindChildOnlyByName("Ring0");
		if(uiRingObject != null)
		{
			GetObjectFullBounds(uiRingObject.gameObject, ref validBounds, ref uiObjectBounds);
		}
		else
		{
			Debug.Log("Couldn't find child object 'Ring0' on uitarget, falling back to full object renderbounds but shadows will mess it up (if it's off the ground)");
			GetObjectFullBounds(uiObject, ref validBounds, ref uiObjectBounds);
		}
        float yExtents = uiObjectBounds.extents.y;
        Vector3 uiWorldPosition = uiObject.transform.position;
		Debug_DrawBounds(uiObjectBounds, Color.blue, 5.0f, false);
		
		
		Vector3 uiObjectScreenPos = uiCamera.WorldToScreenPoint(uiWorldPosition);
        Vector3 uiObjectEdgePos = uiWorldPosition + (uiCamera.transform.up * (yExtents));
        Vector3 uiObjectEdgeScreenPos = uiCamera.WorldToScreenPoint(uiObjectEdgePos);
        
        float halfHeightOfuiObjectScreen = Mathf.Abs(uiObjectEdgeScreenPos.y - uiObjectScreenPos.y);
        
		//ANIMATION TARGETS
		Vector3 startScale = uiObject.transform.localScale;
		// For example, a world ring 80 px tall on screen against a UI ring 40 px tall gives a
		// uniform end scale of 2.
		float endScaleFloat = halfHeightOfWorldObjectScreen / halfHeightOfuiObjectScreen;
		Vector3 endScale = new Vector3(endScaleFloat, endScaleFloat,
			1.0f);
			
        Ray worldObjectPosRayToUISpace = uiCamera.ScreenPointToRay(worldObjectScreenPos);
        
        //modify ray point to actual UI space
        float zTarget = uiWorldPosition.z;
        float zDistPos = worldObjectPosRayToUISpace.origin.z - zTarget;
        float tPos = Mathf.Abs(zDistPos / worldObjectPosRayToUISpace.direction.z);
        
        //UI related movement
		Vector3 startPos= uiWorldPosition;
        Vector3 endPos = worldObjectPosRayToUISpace.GetPoint(tPos);
        
        // The turn rate spreads the angle between the target's forward and the camera's forward
        // over the one-second transition. Each frame's Rotate step grows with elapsed time.
        float angleBetween = Vector3.Angle(worldObjectTransform.forward, worldCamera.transform.forward);
        float turnSpeed = Mathf.Deg2Rad * angleBetween / timeAllowed;
		
        //Game World Reveal
        worldObject.SetActive(false);
		
		while (timeDiff < timeAllowed)
        {
			timeDiff = Time.realtimeSinceStartup - timeStart;
            float factor = (timeDiff / timeAllowed);
            factor = Mathf.Clamp(factor, 0, 1);
            float rotateStep = turnSpeed * timeDiff;
            if(!noRotate)
            	uiObject.transform.Rotate(Vector3.up, rotateStep);
            uiObject.transform.position = Vector3.Lerp(startPos, endPos, factor);
            uiObject.transform.localScale = Vector3.Lerp(startScale, endScale, factor);
            yield return null;
        }
        worldObject.SetActive(true);
		uiObject.SetActive(false);
		ResetObject(uiObject);
		yield break;
	}
	
	/// <summary>
	/// Same fly-in for the ball, but it measures the UI ball from the world corners of its first
	/// CanvasRenderer's RectTransform, since a UI image has no renderer bounds. Without a
	/// CanvasRenderer it ends after only the camera change.
	/// </summary>
	public IEnumerator TransitionUIToWorld_Ball(GameObject uiObject, GameObject worldObject)
	{
		float timeStart = Time.realtimeSinceStartup;
		float timeAllowed = 1.0f;
		float timeDiff = 0.0f;
		
		//HELPER OBJECTS/VARS
		Camera worldCamera = BattleParameters.MomentCamera;
		Camera uiCamera = CardBattleCamera;
		uiCamera.cullingMask = LayerMask.GetMask(LayerMask.LayerToName(kUILayer));
        uiCamera.clearFlags = CameraClearFlags.Depth;
		
		//WORLD SETUP
		Transform worldObjectTransform = worldObject.transform;
		Vector3 worldObjectPos = worldObjectTransform.position;
		Vector3 worldObjectScreenPos = worldCamera.WorldToScreenPoint(worldObjectPos);
		Bounds worldObjectBounds = new Bounds();
		bool validBounds = false;
		GetObjectFullBounds(worldObjectTransform.gameObject, ref validBounds, ref worldObjectBounds);
		Debug_DrawBounds(worldObjectBounds, Color.red, 5.0f, false);
		Vector3 worldObjectEdgePos = worldObjectPos + (worldCamera.transform.up * worldObjectBounds.extents.y);
		Vector3 worldObjectEdgeScreenPos = worldCamera.WorldToScreenPoint(worldObjectEdgePos);
		float halfHeightOfWorldObjectScreen = Mathf.Abs(worldObjectEdgeScreenPos.y - worldObjectScreenPos.y);
		
		//UI SETUP
		float yExtents = 0.0f;
        Vector3 uiWorldPosition = Vector3.zero;
        CanvasRenderer renderComponent = uiObject.GetComponentInChildren<CanvasRenderer>();
        if(renderComponent != null)
        {
            GameObject renderObj = renderComponent.gameObject;
            RectTransform rectTransform = renderObj.GetComponent<RectTransform>();
            Vector3[] worldCorners = new Vector3[4];
            rectTransform.GetWorldCorners(worldCorners);
            // Averages the four corners to get the visual centre and takes half the corner height
            // span as the y extent.
            float ymax = worldCorners[0].y;
            float ymin = worldCorners[0].y;
            for(int countCorners = 0; countCorners < 4; ++countCorners)
            {
                ymax = Mathf.Max(ymax, worldCorners[countCorners].y);
                ymin = Mathf.Min(ymin, worldCorners[countCorners].y);
                uiWorldPosition += worldCorners[countCorners];
            }
            yExtents = (ymax - ymin) / 2;
            uiWorldPosition /= 4;
		}
		else
        {
            yield break;
        }

		Vector3 uiObjectScreenPos = uiCamera.WorldToScreenPoint(uiWorldPosition);
        Vector3 uiObjectEdgePos = uiWorldPosition + (uiCamera.transform.up * yExtents);
        Vector3 uiObjectEdgeScreenPos = uiCamera.WorldToScreenPoint(uiObjectEdgePos);
        
        float halfHeightOfuiObjectScreen = Mathf.Abs(uiObjectEdgeScreenPos.y - uiObjectScreenPos.y);
        
		//ANIMATION TARGETS
		Vector3 startScale = uiObject.transform.localScale;
		float endScaleFloat = halfHeightOfWorldObjectScreen / halfHeightOfuiObjectScreen;
		Vector3 endScale = new Vector3(endScaleFloat, endScaleFloat, 1.0f);
			
        Ray worldObjectPosRayToUISpace = uiCamera.ScreenPointToRay(worldObjectScreenPos);
        
        //modify ray point to actual UI space
        float zTarget = uiWorldPosition.z;
        float zDistPos = worldObjectPosRayToUISpace.origin.z - zTarget;
        float tPos = Mathf.Abs(zDistPos / worldObjectPosRayToUISpace.direction.z);
        
        //we calc center, but center is not canvas pos(which will control where child anchored items end up), anchor point difference comes off there
        Vector3 childOffset = uiWorldPosition - uiObject.transform.position;
        Vector3 scaledOffset = new Vector3(childOffset.x * endScale.x, childOffset.y * endScale.y, childOffset.z * endScale.z);
        
        //UI related movement
		Vector3 startPos= uiObject.transform.position;
		Vector3 endPos = worldObjectPosRayToUISpace.GetPoint(tPos) - scaledOffset;
        
        float angleBetween = Vector3.Angle(worldObjectTransform.forward, worldCamera.transform.forward);
        float turnSpeed = Mathf.Deg2Rad * angleBetween / timeAllowed;
		while (timeDiff < timeAllowed)
        {
			timeDiff = Time.realtimeSinceStartup - timeStart;
            float factor = (timeDiff / timeAllowed);
            factor = Mathf.Clamp(factor, 0, 1);
            float rotateStep = turnSpeed * timeDiff;
            uiObject.transform.Rotate(Vector3.up, rotateStep);
            Vector3 desiredPostion =  Vector3.Lerp(startPos, endPos, factor);
            Vector3 desiredScale = Vector3.Lerp(startScale, endScale, factor);
            uiObject.transform.localScale = desiredScale;
            uiObject.transform.position = desiredPostion;
            yield return null;
        }
        // Unlike the other two transitions, the world ball is not hidden first; it is only set
        // active at the end, before the UI ball is hidden and reset.
        worldObject.SetActive(true);
		uiObject.SetActive(false);
		ResetObject(uiObject);
		yield break;
	}
	
	public void BlendBloom()
	{
	}
	
	void Debug_DrawBounds(Bounds objectBounds, Color color, float duration, bool depthTest)
	{
		// point000 is the max corner, and each 1 in a point's name marks an axis where a full size
		// is subtracted. The twelve lines draw the front face, the back face and the four edges
		// joining them.
		Vector3 point000 = new Vector3(objectBounds.center.x + objectBounds.extents.x, objectBounds.center.y + objectBounds.extents.y, objectBounds.center.z + objectBounds.extents.z);
		Vector3 point100 = new Vector3(point000.x - objectBounds.size.x, point000.y, point000.z);
		Vector3 point110 = new Vector3(point000.x - objectBounds.size.x, point000.y - objectBounds.size.y, point000.z);
		Vector3 point010 = new Vector3(point000.x, point000.y - objectBounds.size.y, point000.z);
		Vector3 point001 = new Vector3(point000.x, point000.y, point000.z - objectBounds.size.z);
		Vector3 point101 = new Vector3(point000.x - objectBounds.size.x, point000.y, point000.z - objectBounds.size.z);
		Vector3 point111 = new Vector3(point000.x - objectBounds.size.x, point000.y - objectBounds.size.y, point000.z - objectBounds.size.z);
		Vector3 point011 = new Vector3(point000.x, point000.y - objectBounds.size.y, point000.z - objectBounds.size.z);
		
		Debug.DrawLine(point000, point100, color, duration, depthTest);
		Debug.DrawLine(point100, point110, color, duration, depthTest);
		Debug.DrawLine(point110, point010, color, duration, depthTest);
		Debug.DrawLine(point010, point000, color, duration, depthTest);
		Debug.DrawLine(point001, point101, color, duration, depthTest);
		Debug.DrawLine(point101, point111, color, duration, depthTest);
		Debug.DrawLine(point111, point011, color, duration, depthTest);
		Debug.DrawLine(point011, point001, color, duration, depthTest);
		Debug.DrawLine(point000, point001, color, duration, depthTest);
		Debug.DrawLine(point100, point101, color, duration, depthTest);
		Debug.DrawLine(point110, point111, color, duration, depthTest);
		Debug.DrawLine(point010, point011, color, duration, depthTest);
	}
	
	public void BeginBallAnimaton()
	{
		// The cast throws unless the active game script is a KickInterceptorGameScript, so only
		// those moments may trigger this animation.
		KickInterceptorGameScript kickInterceptorGameScript = (KickInterceptorGameScript)BattleParameters.ActiveGameScript;
		bool showMidBall = kickInterceptorGameScript.ShouldShowCorrectBall();
		
		// Clears triggers left pending by an earlier battle so that a stale Join, Drop or Selected
		// does not fire as soon as a ball restarts.
		for(BallSpeed countBalls = 0; countBalls < BallSpeed.Count; ++countBalls)
		{
			ballAnimators[countBalls].ResetTrigger(kBallSelectedTriggerName);
			ballAnimators[countBalls].ResetTrigger(kBallJoinTriggerName);
			ballAnimators[countBalls].ResetTrigger(kBallDropTriggerName);
		}
		
		whiteBallAnimator.ResetTrigger(kBallSelectedTriggerName);
		whiteBallAnimator.ResetTrigger(kBallJoinTriggerName);
		whiteBallAnimator.ResetTrigger(kBallDropTriggerName);
						
		for(BallSpeed countBalls = 0; countBalls < BallSpeed.Count; ++countBalls)
		{
			// In known-ball mode only the selected speed's ball is switched on, playing
			// "KnownBall". Otherwise every speed ball restarts at Begin and then joins if its
			// chance is above zero, or drops if not.
			if(showMidBall)
			{
				//known ball on left, handle and show here
				if(BattleParameters.SelectedBallSpeed == countBalls)
				{
					ballAnimators[countBalls].gameObject.SetActive(true);
					ballAnimators[countBalls].Play("KnownBall");
				}
			}
			else
			{
				ballAnimators[countBalls].gameObject.SetActive(true);
				ballAnimators[countBalls].Play(kBallBeginStateName);
	
				if(kickInterceptorGameScript.GetBallSpeedChance(countBalls) > 0)
				{
					ballAnimators[countBalls].SetTrigger(kBallJoinTriggerName);
				}
				else
				{
					ballAnimators[countBalls].SetTrigger(kBallDropTriggerName);
				}
			}
		}

		// The white middle ball is used only when the ball is not known, and it always goes to
		// Selected.
		if(!showMidBall)
		{	
			//middle ball
			whiteBallAnimator.gameObject.SetActive(true);
			whiteBallAnimator.Play(kBallBeginStateName);

			whiteBallAnimator.SetTrigger(kBallSelectedTriggerName);
		}
	}

	public void ShowHints()
	{
		BattleParameters.RelevantGameObjects[BattleParams.RelevantGameObjectTypes.Hints].SetActive(true);
	}
	
	void ResetCard(ICardProxy card)
	{
		for(int countStats = 0; countStats < kStatNames.Length; ++countStats)
		{
			// Each stat's pending remove and combine triggers are cleared before the reset
			// trigger, so the view returns to its full state before the card goes back to its
			// manager.
			GameObject statGameObject = card.GetDockedPlayerCardView().transform.FindChildByName(kStatNames[countStats]).gameObject;
			
			if(statGameObject != null)
			{
				Animator animator = statGameObject.GetComponent<Animator>();
				animator.ResetTrigger(kRemoveStatTriggerName);
				animator.ResetTrigger(kUseStatTriggerName);
				animator.SetTrigger(kResetStatTriggerName);
			}
		}
		
		card.ReturnDockedCardToManager();
	}
	
	public void EndBattle()
	{
		// Clearing a still-pending start trigger stops the battle from starting again right after
		// the reset.
		CardBattleAnimator.ResetTrigger(kStartBattleTriggerName);
		CardBattleAnimator.SetTrigger(kResetBattleTriggerName);
		CardBattleCamera.cullingMask = originalCullingMask;
		
		ResetObject(Target);
		ResetObject(Ball);
		ResetObject(Hints);
		ResetCard(PlayerCard);
		ResetCard(OpponentCard);

		if(BattleEnd_CB != null)
		{
			BattleEnd_CB();
		}

		// Removed after the invoke, so this battle's callback still fires but will not fire again
		// at the end of later battles.
		BattleEnd_CB -= BattleParameters.CardBattleEndCB;
	}
	
	/// <summary>
	/// Puts a transform back to its local rest pose, so UI objects moved or scaled by a transition
	/// start from the same place in the next battle.
	/// </summary>
	void ResetObject(GameObject gameObject)
	{
		if(gameObject != null)
		{
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localScale = Vector3.one;
		}
	}
}
