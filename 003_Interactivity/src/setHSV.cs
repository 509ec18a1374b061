/*
 * Builds a colour matrix that converts RGB to YIQ, rotates chroma by HSV.x degrees, scales chroma
 * by saturation and value, and converts back. It writes the matrix as _HSV on the renderer's
 * shared material, so every renderer using that material changes. Start fills the YIQ matrices,
 * and Update reapplies the matrix only while EnableUpdate is set.
 */
using UnityEngine;

public class setHSV : MonoBehaviour {


	public bool EnableUpdate;
	public Vector3 HSV = new Vector3(0, 1, 1);
	private Matrix4x4 YIQin = Matrix4x4.identity;
	private Matrix4x4 YIQout = Matrix4x4.identity;

	
	// Use this for initialization
	void Start () {
		YIQout.SetRow(0, new Vector4(1.0f, 0.956f, 0.621f, 0));
		YIQout.SetRow(1, new Vector4(1.0f, -0.272f, -0.647f, 0));
		YIQout.SetRow(2, new Vector4(1.0f, -1.107f, 1.705f, 0));
	
		YIQin.SetRow(0, new Vector4(0.299f, 0.587f, 0.114f, 0));
		YIQin.SetRow(1, new Vector4(0.596f, -0.274f, -0.321f, 0));
		YIQin.SetRow(2, new Vector4(0.211f, -0.523f, 0.311f, 0));
	}
	
	public void updateHSVcolorOnMaterial(){
		
		// sinAngle holds value times saturation times cos(hue), and cosAngle the sine term. The
		// default (0,1,1) gives 1 and 0, so the middle matrix is the identity and the product is
		// the identity up to rounding.
		float sinAngle = HSV.z * HSV.y * Mathf.Cos(HSV.x * Mathf.PI/180); 
		float cosAngle = HSV.z * HSV.y * Mathf.Sin(HSV.x * Mathf.PI/180); 
		Matrix4x4 RGB_from_x = Matrix4x4.identity;
		RGB_from_x.SetRow(0, new Vector4(HSV.z, 0, 0, 0));
		RGB_from_x.SetRow(1, new Vector4(0, sinAngle, -cosAngle, 0));
		RGB_from_x.SetRow(2, new Vector4(0, cosAngle, sinAngle, 0));
		RGB_from_x = YIQout * RGB_from_x * YIQin;	

		renderer.sharedMaterial.SetMatrix("_HSV", RGB_from_x);
	
	}
	
	
	
	void Update () {
		if(EnableUpdate){
			updateHSVcolorOnMaterial();
		}
	}

}
