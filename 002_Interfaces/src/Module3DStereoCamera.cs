/*
 * Init extends a camera module into a stereo rig by adding an s3dCamera and feeding it XML values
 * clamped to fixed ranges. The static fields count live stereo cameras. They also keep the main
 * camera's clear flags and the UI camera's culling mask as seen before the first stereo camera
 * changed them. Each Init sets the main camera to clear nothing and narrows the UI mask. OnDestroy
 * puts back the saved values when the count returns to zero.
 */
using UnityEngine;

public class Module3DStereoCamera : Module3DCamera
{
	private static int CAMERA_COUNT;
	private static CameraClearFlags s_MainCamClear;
	private static int s_CullingMaskUI;
	private CameraClearFlags m_MainCamClear;
	private int m_CullingMaskUI;
	private Camera m_UICamera = null;
	
	public override void Init(XMLNode node)
	{
		base.Init (node);
		
		// Avoid black image behind stereo camera !!!
		if(CAMERA_COUNT == 0)
			s_MainCamClear = Camera.main.clearFlags;
		// Each instance copies the values captured by the first one, so whichever stereo camera is
		// destroyed last restores the originals.
		m_MainCamClear = s_MainCamClear;
		Camera.main.clearFlags = CameraClearFlags.Nothing;
				
		foreach(Camera cam in Camera.allCameras)
		{
			if(cam.tag == "UICamera")
			{
				m_UICamera = cam;
				if(CAMERA_COUNT == 0)
					s_CullingMaskUI = m_UICamera.cullingMask;
				m_CullingMaskUI = s_CullingMaskUI;
				// The UI camera is left rendering the single layer bit for "Nothing" while stereo
				// cameras exist.
				m_UICamera.cullingMask = 1 << LayerMask.NameToLayer("Nothing");
				break;
			}
		}
		
		gameObject.AddComponent<GUILayer>();
		var stereoCamera = gameObject.AddComponent<s3dCamera>();
		stereoCamera.usePhoneMask = false;
		
		Camera[] cameras = GetComponentsInChildren<Camera>();
		foreach(Camera camera in cameras)
		{
			if(camera.transform.name == "guiCam")
				camera.orthographic = true;
		}
		
		XMLPropertyManager xmlPropertyManager = XMLPropertyManager.getInstance;
				
		// interaxial
		float fInteraxial = 130;
		// Interaxial defaults to 130 and is clamped to 0..1000; for example, 1500 becomes 1000.
		if(xmlPropertyManager.hasTag(node, "interaxial"))
		{
			fInteraxial = xmlPropertyManager.GetFloat(node, "interaxial");
			if(fInteraxial < 0)
				fInteraxial = 0;
			else if(fInteraxial > 1000)
				fInteraxial = 1000;
		}
		stereoCamera.interaxial = fInteraxial;
		
		// zeroParallaxDistance
		float fZeroParallaxDistance = 5;
		// Zero parallax distance defaults to 5 and is clamped to 0..100; for example, -3 becomes
		// 0.
		if(xmlPropertyManager.hasTag(node, "zeroParallaxDistance"))
		{
			fZeroParallaxDistance = xmlPropertyManager.GetFloat(node, "zeroParallaxDistance");
			if(fZeroParallaxDistance < 0)
				fZeroParallaxDistance = 0;
			else if(fZeroParallaxDistance > 100)
				fZeroParallaxDistance = 100;
		}
		stereoCamera.zeroPrlxDist = fZeroParallaxDistance;
		
		// HIT
		if(xmlPropertyManager.hasTag(node, "HIT"))
		{
			// HIT has no default and is only set when tagged, clamped to -25..25; for example, -40
			// becomes -25.
			float fHIT = xmlPropertyManager.GetFloat(node, "HIT");
			if(fHIT < -25)
				fHIT = -25;
			else if(fHIT > 25)
				fHIT = 25;
			stereoCamera.H_I_T = fHIT;
		}
		
		// squeezed
		if(xmlPropertyManager.hasTag(node, "squeezed"))
			stereoCamera.sideBySideSqueezed = xmlPropertyManager.GetBool(node, "squeezed");
		
		// The count is raised last, so the CAMERA_COUNT == 0 checks above hold only during the
		// first stereo camera's Init.
		CAMERA_COUNT++;
	}
	
	void OnDestroy()
	{
		CAMERA_COUNT--;
		if(CAMERA_COUNT == 0)
		{
			if(Camera.main != null)
				Camera.main.clearFlags = m_MainCamClear;
			
			if(m_UICamera != null)
				m_UICamera.cullingMask = m_CullingMaskUI;
		}
	}

	public override void SetVisible(bool visible)
	{
		var cameras = GetComponentsInChildren<Camera>();
		foreach (var camera in cameras)
		{
			camera.enabled = visible;
			// GetComponentsInChildren includes this object's own camera, and each pass disables it
			// again, so only child cameras follow the visible flag.
			transform.GetComponent<Camera>().enabled = false;
		}
	}

	/// <summary>
	/// Check if the camera is also the camera that paints (renders) the scene.
	/// </summary>
	/// <returns><c>true</c>, if paint visible was ised, <c>false</c> otherwise.</returns>
	public override bool IsPaintVisible()
	{
		// Index 2 takes the third camera in GetComponentsInChildren order, so this object and its
		// children must hold at least three cameras.
		return GetComponentsInChildren<Camera>()[2].enabled;
	}
}
