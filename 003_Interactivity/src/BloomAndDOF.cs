/*
 * Applies a camera image effect that renders bloom, depth of field and colour grading as a chain
 * of blit passes through one material. It downsamples the frame into temporary square textures,
 * blurs them, and then composites with a pass chosen by the use flags. Each frame it also
 * publishes focus distances, falloffs, a light direction and lookup textures as global shader
 * values, so other shaders can read them. SaveState and RestoreState copy most tunable values
 * aside and back as a single pair. The camera's depth texture is switched on only on the branch
 * that composites with depth.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent (typeof(Camera))]
public class BloomAndDOF : MonoBehaviour
{
	public bool AutomaticFocus;
	public Transform focus;
	public float farOffset = 0;
	public float nearOffset = 0;
	public float DofStart;
	public float NearDofEnd;
	public int downsampleFactor = 8;
	public int bloomDownsampleFactor = 8;
	
	
	public float bloomBlurSize=1f;
	public float dofBlurSize = 1f;
	public float threshhold = 0.8f;
	public float intensity = 1.0f;
	public float DofFalloff=1.0f;
	public float NearDofFalloff=1f;
	public float preFxStrength=1f;
	public float postFxStrength=1f;
	[Range(0.0F, 1.0F)]
	public float GreyAmount;
	
	public float NearDepthfx=1f;
	public float FarDepthfx=1f;

	[Range(0.0F, 1.0F)]
	public float FadeToBlack=1f;
	
	public bool useBloom=true;
	public bool useColorGrading=true;
	public bool useDof=true;
	public bool useDepthBufferFx=false;
	
	public GameObject AtmosphericLight;
	public Vector4 AtmosphericLightVec;
	
	[HideInInspector]
	public Shader shader;
	
	[HideInInspector]
	public Material material;
	
	public Texture2D LUT;
	public Texture2D LUT2;
	public Cubemap AmbientCubeMap;
	public Texture2D BRDFTex;
	
	//State used to pop back for replays
	private struct BloomDOFSaveState
	{
		public float threshhold;
		public float intensity;
		public bool	AutomaticFocus;
		public float farOffset;
		public float nearOffset;
		public float DofStart;
		public float DofFalloff;
		public float NearDofEnd;
		public float NearDofFalloff;
		public float preFxStrength;
		public float postFxStrength;
		public float NearDepthfx;
		public float FarDepthfx;
		public float GreyAmount;
		public float FadeToBlack;
		public bool valid;
	};
	
	/// <summary>
	/// Holds at most one saved snapshot; valid marks whether RestoreState has something to apply.
	/// </summary>
	private BloomDOFSaveState savestate = new BloomDOFSaveState();
	
	public void SaveState()
	{
		// A second save with no restore in between logs an error but still overwrites the earlier
		// snapshot.
		if(savestate.valid)
			Debug.LogError("Overwritting BLOOM and DOF state!");
		
		savestate.threshhold = threshhold;
		savestate.intensity = intensity;
		
		savestate.AutomaticFocus = AutomaticFocus;
        savestate.farOffset = farOffset;
        savestate.nearOffset = nearOffset;
        savestate.DofStart = DofStart;
        savestate.DofFalloff = DofFalloff;
        savestate.NearDofEnd = NearDofEnd;
        savestate.NearDofFalloff = NearDofFalloff;
        savestate.preFxStrength = preFxStrength;
        savestate.postFxStrength = postFxStrength;
		
		savestate.NearDepthfx = NearDepthfx;
		savestate.FarDepthfx = FarDepthfx;
		savestate.GreyAmount = GreyAmount;
		savestate.FadeToBlack = FadeToBlack;

          
		savestate.valid = true;
	}
	
	public void RestoreState()
	{
		// Without a prior SaveState this does nothing.
		if(!savestate.valid)
			return;
		
		threshhold = savestate.threshhold;
		intensity = savestate.intensity;

        AutomaticFocus = savestate.AutomaticFocus;
        farOffset = savestate.farOffset;
        nearOffset = savestate.nearOffset;
        DofStart = savestate.DofStart;
        DofFalloff = savestate.DofFalloff;
        NearDofEnd = savestate.NearDofEnd;
        NearDofFalloff = savestate.NearDofFalloff;
        preFxStrength = savestate.preFxStrength;
        postFxStrength = savestate.postFxStrength;

		NearDepthfx = savestate.NearDepthfx;
		FarDepthfx = savestate.FarDepthfx;
		GreyAmount = savestate.GreyAmount;
		// Clearing valid makes each save good for one restore; a second RestoreState in a row is a
		// no-op.
		savestate.valid = false;
    }
	
	void Awake()
	{
		savestate.valid = false;

        // Depth is requested only when depth-buffer effects are on; OnRenderImage sets this again
        // each frame according to the branch it takes.
        camera.depthTextureMode = DepthTextureMode.None;

        if (useDepthBufferFx)
        {
            camera.depthTextureMode = DepthTextureMode.Depth;
        }
	}

	
	// Called by camera to apply image effect
	void OnRenderImage (RenderTexture src, RenderTexture dest) 
	{
		// set up shaders and materials
        if (shader == null)
        {
            // Shader and material are resolved once and then reused across frames.
            shader = Shader.Find("Dortelor/screenfx/Bloom And DOF (Mobile)");
        }
		if(material==null)
            material = new Material(shader);

		if(AtmosphericLight!=null)
		{
			Shader.SetGlobalVector("_AtmosphericLightDirection",AtmosphericLight.transform.forward.normalized);
			// The light's direction is cached, so the last known direction stays in use if
			// AtmosphericLight is later cleared.
			AtmosphericLightVec=AtmosphericLight.transform.forward.normalized;
		}
		else
		{
			Shader.SetGlobalVector("_AtmosphericLightDirection",AtmosphericLightVec);
		}
		
		if(focus!=null&&AutomaticFocus)
		{

            // With automatic focus, the far blur starts farOffset beyond the focus target and the
            // near blur ends nearOffset before it: a target 10 units away with offsets 2 and 3
            // gives 12 and 7.
            Shader.SetGlobalFloat("_DofStart", (Vector3.Distance(transform.position, focus.position) + farOffset));
            Shader.SetGlobalFloat("_NearDofEnd", (Vector3.Distance(transform.position, focus.position) - nearOffset));
		}
		else
		{
		Shader.SetGlobalFloat("_DofStart",DofStart );
		Shader.SetGlobalFloat("_NearDofEnd", NearDofEnd);
		}


        Shader.EnableKeyword("ANDROID_ON");
        Shader.DisableKeyword("ANDROID_OFF");

		
		Shader.SetGlobalTexture("_AmbientCubeIBL",AmbientCubeMap);
		Shader.SetGlobalTexture("_BRDFTex",BRDFTex);
		Shader.SetGlobalFloat("_NearDofFalloff",NearDofFalloff );
		Shader.SetGlobalFloat("_DofFalloff", DofFalloff);
        Shader.SetGlobalFloat("_PreFxStrength", preFxStrength);
        Shader.SetGlobalFloat("_GreyAmount", GreyAmount);
		Shader.SetGlobalFloat("_FadeToBlack", FadeToBlack);
	
		
		// postFxStrength is always derived as the inverse of preFxStrength, overwriting any
		// inspector value; preFxStrength 2 gives 0.5. FadeToBlack then scales it before it reaches
		// the material.
		postFxStrength = 1/preFxStrength;
		
		material.SetFloat("_PostFxStrength", postFxStrength*FadeToBlack);
        // The x component carries the blur size: dofBlurSize here, switched to bloomBlurSize
        // before the bloom blurs, and set back at this line on the next frame.
        material.SetVector("_Parameter", new Vector4(dofBlurSize, 0.0f, threshhold, intensity));

		// get smaller RenderTexture			
        src.filterMode = FilterMode.Trilinear;

        // Integer division is followed by rounding up to a power of two: a 1920x1080 screen with
        // factor 8 gives 240 and 135, which become 256 and 256. A factor of 0 would divide by
        // zero.
        int rtW = Mathf.NextPowerOfTwo(Screen.width / downsampleFactor);
        int rtH = Mathf.NextPowerOfTwo(Screen.height / downsampleFactor);
		
		// Both sides take the larger size, so the DOF buffers are square.
		if(rtW>rtH){
			rtH = rtW;
		}else{
			rtW = rtH;
		}

        // With factor 12 the same screen gives 160 and 90, rounded up to 256 and 128.
        int rtBloomW = Mathf.NextPowerOfTwo(Screen.width / bloomDownsampleFactor);
        int rtBloomH = Mathf.NextPowerOfTwo(Screen.height / bloomDownsampleFactor);
		
		if(rtW>rtH){
			rtH = rtW;
		}else{
			rtW = rtH;
		}
		
		// The bloom buffers are clamped so they are never larger than the DOF buffers on either
		// axis.
		if(rtBloomW>rtW)
			rtBloomW=rtW;
		if(rtBloomH>rtH)
			rtBloomH=rtH;

		// With DOF off, all downsampling is skipped and the frame goes straight through pass 6.
		if(!useDof)
		{
			 Graphics.Blit (src, dest, material,6);
			
		}
		else{
			material.SetTexture("_Lut", LUT);
			// bright pass; used to pull out pixel color values above a certain threshold
			if(QualitySettings.GetQualityLevel()<=3 && useBloom)
        {
            // Pass 0 writes into the small square buffer, then passes 2 and 3 blur it horizontally
            // and vertically, releasing each input as soon as its output exists.
            RenderTexture rtTexture = RenderTexture.GetTemporary(rtW, rtH, 0, src.format);
            rtTexture.filterMode = FilterMode.Trilinear;
            Graphics.Blit (src, rtTexture, material, 0);
				
				// horizontal blur
			RenderTexture rtBlur = RenderTexture.GetTemporary(rtW, rtH, 0,src.format);
            rtBlur.filterMode = FilterMode.Trilinear;
            Graphics.Blit(rtTexture, rtBlur, material, 2);
				
            RenderTexture.ReleaseTemporary(rtTexture);
				
            rtTexture = rtBlur;
				
				// vertical blur
            rtBlur = RenderTexture.GetTemporary(rtW, rtH, 0, src.format);
            rtBlur.filterMode = FilterMode.Trilinear;
            Graphics.Blit(rtTexture, rtBlur, material, 3);
            RenderTexture.ReleaseTemporary(rtTexture);

            rtTexture = rtBlur;

            // The blurred DOF result is blitted with pass 1 into the smaller bloom buffer, which
            // then gets its own two blur passes at bloomBlurSize.
            RenderTexture rtTexture2 = RenderTexture.GetTemporary(rtBloomW, rtBloomH, 0, src.format);
            rtTexture2.filterMode = FilterMode.Trilinear;
            Graphics.Blit(rtTexture, rtTexture2, material, 1);

            material.SetVector("_Parameter", new Vector4(bloomBlurSize, 0.0f, threshhold, intensity));
				
				// horizontal blur
			RenderTexture rtBlur2 = RenderTexture.GetTemporary(rtBloomW, rtBloomH, 0,src.format);
            rtBlur2.filterMode = FilterMode.Trilinear;
            Graphics.Blit(rtTexture2, rtBlur2, material, 2);
				
            RenderTexture.ReleaseTemporary(rtTexture2);
				
            rtTexture2 = rtBlur2;
				
				// vertical blur
            rtBlur2 = RenderTexture.GetTemporary(rtBloomW, rtBloomH, 0, src.format);
            rtBlur2.filterMode = FilterMode.Trilinear;
            Graphics.Blit(rtTexture2, rtBlur2, material, 3);
            RenderTexture.ReleaseTemporary(rtTexture2);

            rtTexture2 = rtBlur2;

            // Both results are published as globals as well as material textures; they are
            // temporaries released at the end of this method.
            Shader.SetGlobalTexture("_SceneTex", rtTexture);
            Shader.SetGlobalTexture("_BloomTex", rtTexture2);
			
			material.SetTexture ("_Bloom", rtTexture2);
			material.SetTexture ("_DOF", rtTexture);
			
			if(useColorGrading)
			{
				
				if(useDepthBufferFx)
				{
                    // Depth is requested only for the depth-effects composite (pass 8), which also
                    // reads the second LUT and the near and far depth strengths.
                    camera.depthTextureMode = DepthTextureMode.Depth;

					material.SetTexture("_Lut2",LUT2);
					material.SetFloat("_FarDepthfx",FarDepthfx);
					material.SetFloat("_NearDepthfx",NearDepthfx);
					Graphics.Blit (src, dest, material,8);
				}
				else
				{
                    camera.depthTextureMode = DepthTextureMode.None;

					Graphics.Blit (src, dest, material,7);
					
				}
			}
			else
			{
                camera.depthTextureMode = DepthTextureMode.None;

				Graphics.Blit (src, dest, material, 4);
			}
            // rtBlur and rtBlur2 now point at the final blurred DOF and bloom buffers, so these
            // releases free the textures just composited.
            RenderTexture.ReleaseTemporary(rtBlur);
				
            RenderTexture.ReleaseTemporary(rtBlur2);
			}
			else
			{
				// DOF-only path: the same pass 0, 2, 3 chain at DOF size, composited with pass 5
				// and no bloom texture.
				RenderTexture rtTexture = RenderTexture.GetTemporary(rtW, rtH, 0, src.format);
            rtTexture.filterMode = FilterMode.Trilinear;
            Graphics.Blit (src, rtTexture, material, 0);
				
				// horizontal blur
			RenderTexture rtBlur = RenderTexture.GetTemporary(rtW, rtH, 0,src.format);
            rtTexture.filterMode = FilterMode.Trilinear;
            Graphics.Blit(rtTexture, rtBlur, material, 2);
				
            RenderTexture.ReleaseTemporary(rtTexture);
				
            rtTexture = rtBlur;
				
				// vertical blur
            rtBlur = RenderTexture.GetTemporary(rtW, rtH, 0, src.format);
            rtBlur.filterMode = FilterMode.Trilinear;
            Graphics.Blit(rtTexture, rtBlur, material, 3);
            RenderTexture.ReleaseTemporary(rtTexture);

            rtTexture = rtBlur;

			material.SetTexture ("_DOF", rtTexture);
            camera.depthTextureMode = DepthTextureMode.None;

			Graphics.Blit (src, dest, material, 5);
            RenderTexture.ReleaseTemporary(rtBlur);
			}
		}
	}
}
