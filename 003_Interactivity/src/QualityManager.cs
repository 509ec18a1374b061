/*
 * Picks a device quality tier and turns it into engine settings. Static properties resolve shader
 * quality, post-process quality, lens flares and PCF shadows from the current tier unless an
 * override has been assigned, and on Android Init applies the medium device profile the first time
 * any of them is read. Set maps a tier name to a device profile and, once Start has registered the
 * instance, reapplies it. OnUpdate pushes the result into the BloomAndDOF on the same object, the
 * flare and shadow objects, and the global shader LOD.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(Camera))]
[RequireComponent (typeof(BloomAndDOF))]
[ExecuteInEditMode]
public class QualityManager : MonoBehaviour
{
	public enum pcfShadows
	{
		Off,
		On,
	}
	public enum lensFlares
	{
		Off,
		On,
	}
	public enum shaderQuality
	{
		High,
		Medium,
		Low,
	}
	
	/// <summary>
	/// Declaration order gives Low 0, Lowest 1, Medium 2, High 3 and Highest 4, and the getters
	/// below compare these integer values.
	/// </summary>
	public enum Setting
	{
		Low,
		Lowest,
		Medium,
		High,
		Highest,
	}
	
	public enum postProcessQuality
	{
		Off,
		Low,
		Medium,
		High,
		VeryHigh,
	}
	
	/// <summary>
	/// These names are the keys that Set accepts.
	/// </summary>
	public static readonly string[] DEVICE_SETTINGS = 
		{
			"lowest",
			"low",
			"medium",
			"high",
			"highest"
		};
	
	public LightProbes LightProbe;	
		
	private static bool _initialized = false;
	
	// singleton
	private static QualityManager _instance = null;
	private BloomAndDOF postprocess;
			
	/// <summary>
	/// Stays at the enum default, Low, unless SetAndroid runs, which in this class happens only on
	/// Android.
	/// </summary>
	private static Setting _CurrentQualitySetting;
	public static Setting CurrentQualitySetting { get {return _CurrentQualitySetting;} }
	
	public static QualityManager Instance { get {return _instance;} }
	
	/// <summary>
	/// Holds an optional override per setting; assigning overrideSetting switches shouldOverride
	/// on, and nothing here switches it back off.
	/// </summary>
	public class QualityManagerSettingWrapper<T>
	{
		private bool _shouldOverride = false;
		public bool shouldOverride { get {return _shouldOverride;} }
		
		private T _overrideSetting;
		public T overrideSetting {
			get {return _overrideSetting;} 
			set {
				_overrideSetting = value;
				_shouldOverride = true;
			}
		}
	}
		
	public static bool UseCubeMaps { get {return ShaderQuality == shaderQuality.High;} }
	
	[SerializeField]
	private  shaderQuality __shaderQuality;
	private static QualityManagerSettingWrapper<shaderQuality> _ShaderQuality = new QualityManagerSettingWrapper<shaderQuality>();
	public static shaderQuality ShaderQuality {
		get {
			Init();
			shaderQuality defaultSetting = shaderQuality.Medium;
			
			// Only High and Highest (3 and 4) exceed Medium (2) and get high shaders; Low and
			// Lowest get medium.
			if((int)CurrentQualitySetting > (int)Setting.Medium)
				defaultSetting = shaderQuality.High;
			else
				defaultSetting = shaderQuality.Medium;

			return _ShaderQuality.shouldOverride ? _ShaderQuality.overrideSetting : defaultSetting;
		}
	}
	
	[SerializeField]
	private postProcessQuality __postProcessQuality;
	private static QualityManagerSettingWrapper<postProcessQuality> _PostProcessQuality = new QualityManagerSettingWrapper<postProcessQuality>();
	public static postProcessQuality PostProcessQuality {
		get {
			
			Init();
			postProcessQuality defaultSetting = postProcessQuality.Medium;
			
			// High and Highest map to VeryHigh, and Medium and Low (0) map to High; Lowest (1)
			// matches none of the tests and keeps the Medium default.
			if((int)CurrentQualitySetting >= (int)Setting.High)
				defaultSetting = postProcessQuality.VeryHigh;
			else if(CurrentQualitySetting == Setting.Medium)
				defaultSetting = postProcessQuality.High;
			else if((int)CurrentQualitySetting <= (int)Setting.Low)
				defaultSetting = postProcessQuality.High;

			return _PostProcessQuality.shouldOverride ? _PostProcessQuality.overrideSetting : defaultSetting;
		}
	}
		
	[SerializeField]
	private lensFlares __lensFlares;
	public GameObject ProFlaresObject;
	/// <summary>
	/// Raw value from the device profile; the public getter returns an override instead when one is
	/// set.
	/// </summary>
	private static lensFlares _LensFlares = lensFlares.Off;
	private static QualityManagerSettingWrapper<lensFlares> _LensFlaresSetting = new QualityManagerSettingWrapper<lensFlares>();
	public static lensFlares LensFlares 
	{
		get 
		{ 
			Init();
			return _LensFlaresSetting.shouldOverride ? _LensFlaresSetting.overrideSetting : _LensFlares;
		}
	}

	[SerializeField]
	private pcfShadows __pcfShadows;
	public GameObject Sunshine;
	private static pcfShadows _PCFShadows = pcfShadows.Off;
	private static QualityManagerSettingWrapper<pcfShadows> _PCFShadowsSetting = new QualityManagerSettingWrapper<pcfShadows>();
	public static pcfShadows PCFShadows 
	{ 
		get 
		{
			Init();
			return _PCFShadowsSetting.shouldOverride ? _PCFShadowsSetting.overrideSetting : _PCFShadows;
		}
	}

	private class DeviceQualitySettings {
		public Setting QualitySetting;
		public lensFlares lensFlares;
		public pcfShadows pcfShadows;
		
		public DeviceQualitySettings(Setting _setting, lensFlares _lensFlares, pcfShadows _pcfShadows) {
			QualitySetting = _setting;
			lensFlares = _lensFlares;
			pcfShadows = _pcfShadows;
		}
		
		public override string ToString () {
			return string.Format ("Quality {0}, Flares {1}, Shadows {2}",QualitySetting.ToString(), lensFlares.ToString(),pcfShadows.ToString());
		}
		
	}
	
	void Awake() 
	{
	}
	
	void Start() {	
        // Registering the instance here lets Set reapply settings; a Set before Start changes only
        // the static values.
        _instance = this; // singleton

        QualityManager.Init();
        // The serialized fields receive the resolved values, so they show in the inspector.
        __lensFlares = QualityManager.LensFlares;
        __pcfShadows = QualityManager.PCFShadows;
        __postProcessQuality = QualityManager.PostProcessQuality;
        __shaderQuality = QualityManager.ShaderQuality;
		
		if(LightProbe != null)
		    LightmapSettings.lightProbes = LightProbe;

        OnUpdate();
    }

	private static void Init() {
	
		// Runs once; on iPhone and other platforms the static defaults are kept.
		if(!_initialized) {
			
			_initialized = true;
			
			if(Application.platform == RuntimePlatform.IPhonePlayer)
			{
			}
			else if(Application.platform == RuntimePlatform.Android)
			{
				SetAndroid("AndroidDeviceMedium");
			}
		}
	}
	
	public static void Set(string quality)
	{
		Init();
		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
		}
		else if(Application.platform == RuntimePlatform.Android)
		{
			Dictionary<string, string > qualityDevices = new Dictionary<string, string>() 
			{   
				{ "lowest", "AndroidDeviceLowest" },
				{ "low", "AndroidDeviceLow" },
				{ "medium", "AndroidDeviceMedium" },
				{ "high", "AndroidDeviceHigh" },
				{ "highest", "AndroidDeviceHighest" }
			};

			// An unknown quality name is not in the dictionary, so the indexer throws
			// KeyNotFoundException.
			SetAndroid(qualityDevices[quality]);			
			
			if(Instance != null)
				Instance.OnUpdate();
		}
	}
	
	private static void SetAndroid(string device)
	{
		// Maps each tier to a built-in quality level index: Lowest and Low use 2, Medium and High
		// use 1, Highest uses 0.
		Dictionary<Setting, int> builtInLevelMapping = 
			new Dictionary<Setting, int>() {
				{ Setting.Lowest, 2 },
				{ Setting.Low, 2 },
				{ Setting.Medium, 1 },
				{ Setting.High, 1 },
				{ Setting.Highest, 0 },
			};
		
		DeviceQualitySettings defaultSetting = new DeviceQualitySettings(Setting.Medium, lensFlares.On, pcfShadows.Off);
		
		Dictionary<string, DeviceQualitySettings> deviceSpecificaMapping = 
			new Dictionary<string, DeviceQualitySettings>() {
			
			{ "AndroidDeviceLowest" , new DeviceQualitySettings(Setting.Lowest, lensFlares.Off, pcfShadows.Off) },
			{ "AndroidDeviceLow" , new DeviceQualitySettings(Setting.Low, lensFlares.Off, pcfShadows.Off) },
			{ "AndroidDeviceMedium" , new DeviceQualitySettings(Setting.Low, lensFlares.On, pcfShadows.Off) },
			{ "AndroidDeviceHigh" , new DeviceQualitySettings(Setting.Medium, lensFlares.On, pcfShadows.Off) },
			{ "AndroidDeviceHighest" , new DeviceQualitySettings(Setting.High, lensFlares.On, pcfShadows.On) }
		}; 
		
		DeviceQualitySettings settings = null;
		// A device name missing from the table falls back to Medium with flares on and shadows
		// off.
		if(!deviceSpecificaMapping.TryGetValue(device, out settings))
			settings = defaultSetting;
		
		_CurrentQualitySetting = settings.QualitySetting;
		
		// For example, AndroidDeviceMedium gives tier Low, so built-in level 2 is selected.
		QualitySettings.SetQualityLevel(builtInLevelMapping[_CurrentQualitySetting]);  
		_LensFlares = settings.lensFlares;
		_PCFShadows = settings.pcfShadows;

	}
	
	private void UpdatePostProcessSettings() 
	{	
		if(postprocess == null)
			postprocess = this.gameObject.GetComponent<BloomAndDOF>();
		
		if(postprocess != null) 
		{
			// The tiers differ only in downsample factor (4 or 8) and in which features are on.
			// VeryHigh alone enables depth-buffer effects, and Low drops colour grading. Off still
			// keeps DOF but drops bloom, so BloomAndDOF takes its DOF-only path.
			if(PostProcessQuality == postProcessQuality.VeryHigh) 
			{
				postprocess.bloomBlurSize = 1f;
				postprocess.dofBlurSize = 1f;
				postprocess.downsampleFactor = 4;			
				postprocess.bloomDownsampleFactor = 12;
				
				postprocess.useDof = true;
				postprocess.useBloom = true;
				postprocess.useColorGrading = true;
				postprocess.useDepthBufferFx = true;
			} 
			else if(PostProcessQuality == postProcessQuality.High) 
			{			
				postprocess.bloomBlurSize = 1f;
				postprocess.dofBlurSize = 1f;
				postprocess.downsampleFactor = 4;			
				postprocess.bloomDownsampleFactor = 12;

				postprocess.useDof = true;
				postprocess.useBloom = true;
				postprocess.useColorGrading = true;
				postprocess.useDepthBufferFx = false;
			}
			else if(PostProcessQuality == postProcessQuality.Medium) 
			{			
				postprocess.bloomBlurSize = 1f;
				postprocess.dofBlurSize = 1f;
				postprocess.downsampleFactor = 8;
				postprocess.bloomDownsampleFactor = 12;
				
				postprocess.useDof = true;
				postprocess.useBloom = true;
				postprocess.useColorGrading = true;
				postprocess.useDepthBufferFx = false;
			} 
			else if(PostProcessQuality == postProcessQuality.Low) 
			{
				postprocess.bloomBlurSize = 1f;
				postprocess.dofBlurSize = 1f;
				postprocess.downsampleFactor = 8;
				postprocess.bloomDownsampleFactor = 12;
				
				postprocess.useDof = true;
				postprocess.useBloom = true;
				postprocess.useColorGrading = false;
				postprocess.useDepthBufferFx = false;

			} 
			else if(PostProcessQuality == postProcessQuality.Off) 
			{			
				postprocess.bloomBlurSize = 1f;
				postprocess.dofBlurSize = 1f;
				postprocess.downsampleFactor = 8;
				postprocess.bloomDownsampleFactor = 12;
				
				postprocess.useDof = true;
				postprocess.useBloom = false;
				postprocess.useColorGrading = false;
				postprocess.useDepthBufferFx = false;
			}
		}
	}
	
	private void UpdateShaderMaxLOD() {
	
		if(ShaderQuality == shaderQuality.High) 
		{
			// Shader.globalMaximumLOD skips subshaders whose LOD is above the limit, so the lower
			// tiers cap at 900 and 800.
			Shader.globalMaximumLOD = 1000;
		} 
		else if(ShaderQuality == shaderQuality.Medium) 
		{
			Shader.globalMaximumLOD = 900;
		} 
		else if(ShaderQuality == shaderQuality.Low) 
		{
			Shader.globalMaximumLOD = 800;
		}	
	}
	
	private void UpdateFlaresAndShadows()
	{
		// Reads the raw profile values, not the LensFlares and PCFShadows properties, so overrides
		// do not change which objects are active; SetActive is called only when the state differs.
		bool flaresShouldBeOn = _LensFlares == lensFlares.On;
		if(ProFlaresObject != null && ProFlaresObject.activeSelf != flaresShouldBeOn) {
			ProFlaresObject.SetActive(flaresShouldBeOn);
		}	
		
		bool shadowsShouldBeOn = _PCFShadows == pcfShadows.On;
		if(Sunshine != null && Sunshine.activeSelf != shadowsShouldBeOn) {
			Sunshine.SetActive(shadowsShouldBeOn);
		}
	}
	
	private void OnUpdate() {
		
		// Post-process values are set first, then flares and shadows, then shader LOD; this runs
		// once from Start and again on each Set after Start.
		UpdatePostProcessSettings();
		
		UpdateFlaresAndShadows();
		
		UpdateShaderMaxLOD();
	}
}
