using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ParallaxSceneController : MonoBehaviour 
{
	public Vector2 ReferenceResolution;
	public GameObject ParallaxCam;
	public GameObject SceneObjectsContainer;
	public float CameraFocusDepth;
	public float CameraPerspective;
	public bool ActiveInEditor;
	
	public bool TiltActive;
	public float TiltSensitivity;
	
	private List<ParallaxObjectController> mSceneObjects = new List<ParallaxObjectController>();
	
	Vector3 mStartPos; //position of the camera object
	Vector3 mLastPos; //position of the camera object
	
	private bool mInitialized;
	
	//fade stuff
	private float mFadeTime;
	private float mFadeTicker;
	private int mFadeState;
	private Action EndAction;
	
	private SpriteRenderer[] mSRArray;
	private MeshRenderer[] mMRArray;
	
	public void Initialize()
	{
		this.LoadSceneObjects();
		
		if(Application.isPlaying)
		{
			this.SetSize();
		}
		
		this.ActiveInEditor = true;
		mInitialized = true;
		mFadeState = 0;
		
		mSRArray = this.gameObject.GetComponentsInChildren<SpriteRenderer>();
		mMRArray = this.gameObject.GetComponentsInChildren<MeshRenderer>();
	}
	
	void Update()
	{
		if(!Application.isPlaying && !ActiveInEditor)
			return;//can force this off as sprites will double-shadow (editor and game at the same time)
		
		if(!mInitialized)
			this.Initialize();
		
		if(mFadeState != 0)
			this.UpdateFade();
		
		//track the camera position
		Vector3 currentPos = ParallaxCam.transform.localPosition;
		
		if(currentPos == mLastPos)
			return;
		
		for(int i = 0; i < mSceneObjects.Count; i++)
		{
			mSceneObjects[i].UpdatePosition(currentPos);
		}
		
		mLastPos = currentPos;
	}
	
	private void UpdateFade()
	{
		float alpha = 0f;
		bool endFade = false;
		
		if(mFadeState < 0) //fading out
		{
			mFadeTicker-=Time.deltaTime;
			endFade = mFadeTicker <= 0.0f;
			alpha = endFade ? 0.0f : mFadeTicker / mFadeTime;
			
			if(endFade && this.EndAction != null)
				EndAction();
		}
		else //fade in
		{
			mFadeTicker+=Time.deltaTime;
			endFade = mFadeTicker >= mFadeTime;
			alpha = endFade ? 1.0f : mFadeTicker / mFadeTime;
		}
		
		this.AlphaObjects(alpha);
		
		if(endFade)
			mFadeState = 0;
	}
	
	public void AlphaObjects(float a)
	{
		for(int i = 0; i < mSRArray.Length; i++)
		{
			Color c = mSRArray[i].color;
			c.a = a;
			mSRArray[i].color = c;
		}
		
		for(int i = 0; i < mMRArray.Length; i++)
		{
			Material m = mMRArray[i].material;
			m.SetFloat("_Alpha", a);
		}
	}
	
	private void LoadSceneObjects()
	{
		//find the script and load it
		if(SceneObjectsContainer == null)
			return;
		
		foreach(Transform t in SceneObjectsContainer.transform)
		{
			ParallaxObjectController parallaxObject = t.gameObject.GetComponent<ParallaxObjectController>();
			
			if(parallaxObject == null) // there is no parallax script attached
				continue;
			
			parallaxObject.Initialize(CameraFocusDepth, CameraPerspective);
			
			mSceneObjects.Add(parallaxObject);
		}
	}
	
	private void SetSize()
	{
		//the width and height ratios -this is so the image resolution we create in photoshop works on all screen resolutions
		float width = (float)Screen.width;
		float height = (float)Screen.height;
		float screenRatio = width / height;
		
		float referenceRatio = ReferenceResolution.x / ReferenceResolution.y;
		
		float screenSizeScale = referenceRatio / screenRatio;//we need to scale the backdrop if the resolution is wider than the png
		
		SceneObjectsContainer.transform.localScale = new Vector3(screenSizeScale, screenSizeScale, screenSizeScale);
	}
	
	public void FadeOut(float time, Action endAction = null)
	{
		if(time < 0.001f)
			return;
		
		this.EndAction = endAction;
		mFadeState = -1;
		mFadeTime = time;
		mFadeTicker = time;
	}
	
	public void FadeIn(float time)
	{
		if(time < 0.001f)
			return;
		
		mFadeState = 1;
		mFadeTime = time;
		mFadeTicker = 0f;
	}
}
