/// <summary>
/// Set which predefined shader set to use (will fallback to desktop shaders on desktop if auto is selected)
/// </summary>
public enum SunshineShaderSets {
	/// <summary>
	/// Auto is 0, so an unset field of this type picks shaders automatically.
	/// </summary>
	Auto, ///< Choose on platform: DesktopShaders on desktop and MobileShaders on mobile platforms
	DesktopShaders, ///< Uses shadows in deferred shading. Only available for deferred rendering mode
	MobileShaders, ///< Uses shadow map as alpha texture. Needed for mobile platforms and for higher graphic settings
}

/// <summary>
/// Set the format for creating the shadow render information.
/// </summary>
public enum SunshineShadowFormats {
	/// <summary>
	/// The only member, so Linear is also the default value 0.
	/// </summary>
	Linear, ///< ARGB32 linear format. Game is rendered served in linear color space to deferred shader and is converted to gamma color space afterwards. Needed for Unity 4 and OpenGL.
}

/// <summary>
/// Set the shadow filter quality.
/// </summary>
public enum SunshineShadowFilters {
	/// <summary>
	/// Ordered from cheapest to costliest filter. Hard is the default value 0.
	/// </summary>
	Hard, ///< No filter (low graphics). Color alpha is either 0 or 1.
	PCF2x2, ///< 2x2 PCF filter (medium graphics). Color alpha is a percentage.
	PCF3x3, ///< 3x3 PCF filter (high graphics). Color alpha is a percentage.
	PCF4x4 ///< 4x4 PCF filter (very high graphics). Color alpha is a percentage.
}

/// <summary>
/// Set the number of shadow cascades.
/// </summary>
public enum SunshineCascadeCounts {
	/// <summary>
	/// The names mean 0, 2 and 4 cascades, but the integer values are 0, 1 and 2, so a cast does
	/// not give the count.
	/// </summary>
	NoCascades,
	TwoCascades,
	FourCascades,
}

/// <summary>
/// Set the resolution for cascade shadow mapping.
/// </summary>
public enum SunshineCascadeResolutions {
	/// <summary>
	/// Each step doubles the side length. Value 0 is 128 and value 3 is 1024, so the side is 128
	/// shifted left by the value.
	/// </summary>
	Square128, ///< 128x128 shadow texture resolution
	Square256, ///< 256x256 shadow texture resolution
	Square512, ///< 512x512 shadow texture resolution
	Square1024, ///< 1024x1024 shadow texture resolution
}

/// <summary>
/// Set the debug view mode to see behind the scenes.
/// </summary>
public enum SunshineDebugViews {
	/// <summary>
	/// None is 0, so an unset field of this type gives regular shadow rendering.
	/// </summary>
	None, ///< Regular shadow rendering
	Status, ///< Show status. Green is light on, red it off.
	Cascades, ///< Show cascades. Red is used for the closest cascade.
	Scatter, ///< Show scatter. A black texture means no scatter happening at all.
}

/// <summary>
/// Set the resolution for each Sunshine-enabled light.
/// </summary>
public enum SunshineLightResolutions {
	LowResolution, ///< 64x64 light source shadow map resolution. Points light are using cube maps (4096 pixels), spot and directional lights are using a 2D texture.
	MediumResolution, ///< 128x128 light source shadow map resolution. Points light are using cube maps (16384 pixels), spot and directional lights are using a 2D texture.
	HighResolution, ///< 256x256 light source shadow map resolution. Points light are using cube maps (65536 pixels), spot and directional lights are using a 2D texture.
	VeryHighResolution, ///< 512x512 light source shadow map resolution. Points light are using cube maps (262144 pixels), spot and directional lights are using a 2D texture.
	Custom ///< Any resolution. Points light are using cube maps (width * width * 6 pixels), spot and directional lights are using a 2D texture.
}

/// <summary>
/// Set the resolution relative to the screen resolution for offscreen rendering, for example the scatter or the custom depth mask.
/// </summary>
public enum SunshineRelativeResolutions {
	/// <summary>
	/// Each member divides both sides by its value plus one. For example, Quarter is value 3 and
	/// divides by 4, so 1024x768 becomes 256x192.
	/// </summary>
	Full, ///< 100% of the screen resolution i.e. 1024x768 -> 1024x768
	Half, ///< 50% of the screen resolution i.e. 1024x768 -> 512x384
	Third, ///< 33% of the screen resolution i.e. 1024x768 -> 341x256
	Quarter, ///< 25% of the screen resolution i.e. 1024x768 -> 256x192
	Fifth, ///< 20% of the screen resolution i.e. 1024x768 -> 205x153
	Sixth, ///< 16% of the screen resolution i.e. 1024x768 -> 170x128
	Seventh, ///< 14% of the screen resolution i.e. 1024x768 -> 146x109
	Eighth, ///< 12% of the screen resolution i.e. 1024x768 -> 128x96
}

/// <summary>
/// Set the quality for sampling the frustum for scatter. The sample count is based on the scatter light count.
/// </summary>
public enum SunshineScatterSamplingQualities {
	/// <summary>
	/// The rate is 4 times 2 to the power of the value. High is value 2, giving 4 * 4 = 16.
	/// </summary>
	Low, ///< Sample rate 4
	Medium, ///< Sample rate 8
	High, ///< Sample rate 16
	VeryHigh, ///< Sample rate 32
}

/// <summary>
/// Set the update interval for scatter rendering.
/// </summary>
public enum SunshineUpdateInterval {
	/// <summary>
	/// EveryFrame is 0 and is the default. Manual needs an explicit ForceUpdate call, as its note
	/// says.
	/// </summary>
	EveryFrame, ///< Always update
	AfterXFrames, ///< Update every <minFrameUpdateInterval> frames
	AfterXMovement, ///< Update after <totalPositionMovement> Unity-units of movement (per frame)
	Manual, ///< No automated updates. You have to call 'boxFrustum.ForceUpdate()' when the frustum box has been changed.
}
