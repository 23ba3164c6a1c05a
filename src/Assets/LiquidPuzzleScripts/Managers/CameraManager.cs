// ----------------------------------------------------------------------------
//
// Cameras Manager
// - Handles Cameras, Lights, and Transformation between coordinate systems on different canvases / cameras
//
// ----------------------------------------------------------------------------

using UnityEngine;
using System;
using System.Collections.Generic;

public class CameraManager : MonoBehaviour
{
	private static CameraManager _instance;
	#region Singleton
	public static CameraManager Instance
	{
		get
		{
			// If no "Cameras" object exists, a new empty one is created. With no child controllers
			// under it, Initialize then returns false because ForceRefresh indexes "Game"
			// directly.
			if (_instance == null)
			{
				GameObject go = GameObject.Find("Cameras");
				if (go)
				{
					_instance = go.GetComponent<CameraManager>();
				}
				else
				{
					go = new GameObject("Cameras");
					_instance = go.AddComponent<CameraManager>();
				}
			}
			return _instance;
		}
	}
	#endregion
	
	
	
	#region Properties
	/// <summary>
	/// Controllers keyed by their Name. Initialize rejects duplicate names.
	/// </summary>
	private Dictionary<string, CameraController> mCameras = new Dictionary<string, CameraController>();
	private Dictionary<CBType, CameraBehavior> mBehaviors = new Dictionary<CBType, CameraBehavior>();
	public float DesiredWorldWidth = 12;
	
    public static float CameraZ = -3.0f;
    
    /// <summary>
    /// orthographicSize is half the visible height, so half the desired width is divided by the
    /// screen ratio. With width 12 and a ratio of 0.5625, the size is 6 / 0.5625 ≈ 10.67.
    /// </summary>
    public float OrthographicViewSize
    {
        get { return DesiredWorldWidth * 0.5f / Utils.ScreenRatio(); }
    }
	
	public bool IsOrthographic = true;
	
	#endregion
	
	/// <summary>
	/// Any exception is caught and turned into false. A duplicate name also returns false, but the
	/// cameras registered before it stay in mCameras.
	/// </summary>
	public bool Initialize()
	{
		try
		{
			//Add all Camera Controllers that are children
			CameraController[] children = this.gameObject.GetComponentsInChildren<CameraController>();
			for(int x = 0; x < children.Length; x++)
			{
				if(mCameras.ContainsKey(children[x].Name))
				{
					Logger.Log("Error - You cannot have two cameras with the same name: " + children[x].Name, LogSeverity.Error, LogTag.Default);
					return false;
				}
				
				mCameras.Add(children[x].Name, children[x]);
				
				// Controllers flagged as UI or Alert become the world camera of the matching
				// canvas.
				if (children[x].UICamera) 
				    SceneManager.Instance.UIParent.GetComponent<Canvas>().worldCamera =children[x].Cam;
				if (children[x].AlertCamera) 
				    SceneManager.Instance.AlertParent.GetComponent<Canvas>().worldCamera = children[x].Cam;
		
			}
            //Setup cameras
            foreach (var cam in mCameras.Values)
            {
                // IsOrthographic is read only here, so changing it afterwards has no effect until
                // Initialize runs again.
                if (IsOrthographic)
                {
                    cam.Cam.orthographic = true;
                    cam.Cam.orthographicSize = OrthographicViewSize;
                    Logger.Log("Setting Orthographic View size of camera " + cam.Name + " to " + OrthographicViewSize, LogSeverity.Detail, LogTag.Default);
                }
            }
			
			// Requires a "Game" camera; a missing one throws and Initialize returns false.
			ForceRefresh();
			
			AttachDefaultBehaviors();
			
			//Success!
			
		}
		catch(Exception e)
		{
			Debug.LogError("Error Encountered Durring Camera Manager Initialize."+e);
			return false;
		}
		return true;
	}
	
	
	private void Update()
	{

	}
	
	public void Reset()
	{
	}
	
	private void AttachDefaultBehaviors()
	{
		// Requires both "Game" and "Alert" cameras and places each at the origin at CameraZ.
		GameObject gameCamObj = GetCameraObject("Game");
		gameCamObj.transform.position = new Vector3(0.0f, 0.0f, CameraZ);
		GameObject alertCamObj = GetCameraObject("Alert");
		alertCamObj.transform.position = new Vector3(0.0f, 0.0f, CameraZ);
	}
	
	/// <summary>
	/// Returns null when the camera is unknown, when the behavior type is not registered in
	/// mBehaviors, or when the camera already has that behavior.
	/// </summary>
	public CameraBehavior AttachBehavior(CBType behavior, string camera, int priority)
	{
		if (!mCameras.ContainsKey(camera) || !mBehaviors.ContainsKey(behavior))
		{
			return null;
		}
		
		if (mCameras[camera].ContainsBehavior(behavior))
		{
			return null;
		}
		
		return mCameras[camera].AddBehavior(behavior, priority);
	}
	
	public void RemoveBehavior(CBType behavior, string camera)
	{
		if (!mCameras.ContainsKey(camera) || !mBehaviors.ContainsKey(behavior))
		{
			return;
		}
		
		if (!mCameras[camera].ContainsBehavior(behavior))
		{
			return;
		}
		mCameras[camera].RemoveBehavior(behavior);
	}
	
	public Camera GetCamera(string s)
	{
		if (mCameras.ContainsKey(s))
		{
			return mCameras[s].Cam;
		}
		return null;
	}
	
	public CameraController GetCameraController(string s)
	{
		if (mCameras.ContainsKey(s))
		{
			return mCameras[s];
		}
		return null;
	}
	
	public GameObject GetCameraObject(string s)
	{
		if (mCameras.ContainsKey(s))
		{
			return mCameras[s].Obj;
		}
		return null;
	}
	
	//Forces the cameras to update their position manually
	private void ForceRefresh()
	{
		//Force Update
		mCameras["Game"].Cam.enabled = false;
		// Disabling and then re-enabling the camera makes it refresh its position.
		mCameras["Game"].Cam.enabled = true;
	}
	
	public void MoveCameraTo(string cam, Vector2 pos)
	{
		MoveCameraTo(cam, new Vector3(pos.x, pos.y, CameraZ));
	}
	
	private void MoveCameraTo(string cam, Vector3 pos)
	{
		Logger.Log("Manually Moving Camera: " + cam + " to " + pos, LogSeverity.Detail, LogTag.Default);
		// Unlike the conversion methods, an unknown name here throws KeyNotFoundException;
		// ResetCamera and GetCameraTransform behave the same way.
		mCameras[cam].Cam.transform.position = pos;
	}
	
	public void ResetCamera(string cam)
	{
		mCameras[cam].Cam.transform.position = new Vector3(0.0f, 0.0f, CameraZ);
	}
	
	public Vector3 ScreenToWorldPos(Vector2 pos, string cam)
	{
		if (!mCameras.ContainsKey(cam))
		{
			Logger.Log("Screen to World Pos Error - Camera Does Not Exist!", LogSeverity.Error, LogTag.Default);
			return Vector3.zero;
		}
		return mCameras[cam].Cam.ScreenToWorldPoint(pos);
	}
	
	public Vector3 ScreenToWorldDir(Vector2 dir, string cam)
	{
		if (!mCameras.ContainsKey(cam))
		{
			Logger.Log("Screen to World Pos Error - Camera Does Not Exist!", LogSeverity.Error, LogTag.Default);
			return Vector3.zero;
		}
		
		// Subtracting two mapped points cancels the camera's position, leaving only the scaled
		// direction.
		Vector3 pointA = mCameras[cam].Cam.ScreenToWorldPoint(Vector2.zero);
		Vector3 pointB = mCameras[cam].Cam.ScreenToWorldPoint(dir);
		return pointB - pointA;
		
	}
	
	public Vector3 ViewToWorldPos(Vector2 pos, string cam)
	{
		if (!mCameras.ContainsKey(cam))
		{
			Logger.Log("View to World Pos Error - Camera Does Not Exist!", LogSeverity.Error, LogTag.Default);
			return Vector3.zero;
		}
		return mCameras[cam].Cam.ViewportToWorldPoint(pos);
	}
	
    public Vector2 ConvertPositionFromTouchSpaceToCanvasSpace(Vector2 pos)
    {
        RectTransform rTran = SceneManager.Instance.UIParent.GetComponent<RectTransform>();
        // Moves the origin to the screen centre and scales it to the canvas rectangle. For
        // example, x = 810 on a 1080-wide screen with a 720-wide canvas gives (0.75 - 0.5) * 720 =
        // 180.
        return new Vector2((pos.x / Screen.width - 0.5f) * rTran.rect.width, (pos.y / Screen.height - 0.5f) * rTran.rect.height);
    }

    public Vector2 ConvertVectorFromTouchSpaceToCanvasSpace(Vector2 vec)
    {
        RectTransform rTran = SceneManager.Instance.UIParent.GetComponent<RectTransform>();
        // Same scaling as the position version but without the centring offset, because a vector
        // has no origin.
        return new Vector2(vec.x / Screen.width * rTran.rect.width, vec.y / Screen.height * rTran.rect.height);
    }
    
	public Vector3 FromWorldToCamera(Vector3 pos, string cam)
	{
		if (!mCameras.ContainsKey(cam))
		{
			Logger.Log("World To Camera Pos Error - Camera Does Not Exist!", LogSeverity.Error, LogTag.Default);
			return Vector3.zero;
		}
		return mCameras[cam].Cam.transform.InverseTransformPoint(pos);
	}
	
	public Vector3 FromWorldToView(Vector3 pos, string cam)
	{
		if (!mCameras.ContainsKey(cam))
		{
			Logger.Log("World To Camera View Pos Error - Camera Does Not Exist!", LogSeverity.Error, LogTag.Default);
			return Vector3.zero;
		}
		return mCameras[cam].Cam.WorldToViewportPoint(pos);
	}
	
	public Vector3 FromCameraToCamera(Vector3 pos, string source, string dest)
	{
		if (!mCameras.ContainsKey(source) || !mCameras.ContainsKey(dest))
		{
			Logger.Log("World To Camera Pos Error - Camera Does Not Exist!", LogSeverity.Error, LogTag.Default);
			return Vector3.zero;
		}
        // Keeps the point's offset relative to the source camera's transform and reapplies it to
        // the destination camera, ignoring projection.
        return mCameras[dest].Cam.transform.TransformPoint(
		    mCameras[source].Cam.transform.InverseTransformPoint(pos));
	}
    
    public Vector3 FromCameraToCamera(Vector3 pos, Camera source, Camera dest)
    {
        // Unlike the named overload, this maps through viewport space, so the point lands at the
        // same screen fraction in both cameras.
        Vector3 sourcePos = source.WorldToViewportPoint(pos);
        return dest.ViewportToWorldPoint(sourcePos);
    }
    
    public Transform GetCameraTransform(string cam)
    {
        return mCameras[cam].Cam.transform;
    }
}
