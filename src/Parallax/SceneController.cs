/*
 * Sets up a scene object handed in from outside. Initialize first makes sure the main game object
 * exists, then runs setup for one role: game board colors, the map manager or the episode map. It
 * can then center the scene on the "Game" camera and reassign each renderer's shader by name. Name
 * and GetObject report the stored scene object, and ReCenterNonMapScene repeats the centering step
 * later. Both need a successful Initialize to have stored that object first.
 */
using UnityEngine;
using System;

public class SceneController : MonoBehaviour
{
	public Color BoardBaseColor;
	public Color BoardAltColor;
	public Color BoardHighlightColor;

	public bool IsGameBoardBackground;
	public bool IsMapBackground;
	public bool IsEpisode;
	
	/// <summary>
	/// Set only by Initialize with a non-null object. Until then Name falls back to this
	/// component's object name, and GetObject returns null.
	/// </summary>
	GameObject mSceneObject;
	
	public string Name
	{
		get
		{
			return mSceneObject != null ? mSceneObject.name : this.gameObject.name;
		}
	}
	
	public string Area
	{
		get
		{
			return "AreaName";
		}
	}
	
	public void Initialize(GameObject go, bool centerCam)
	{
		Logger.Log("Initializing New Scene", LogType.Debug, LogTag.Default);

		// A null object returns before anything else, so the previously stored scene object is
		// kept.
		if(go == null)
		{
			Logger.Log("The Scene object is null", LogType.Error, LogTag.Default);
			return;
		}
		
		mSceneObject = go;
		
		this.CheckMainScene();
		
		// The role flags are checked in this order and only the first true one runs. With none
		// set, the scene is only centered and has its shaders refreshed.
		if(this.IsGameBoardBackground)
		{
			this.SetLevelColors();
			if(Globals.Level != null)
				Globals.Level.Environment = this;
		}
		else if(this.IsMapBackground)
		{
			MapManager mapManager = this.gameObject.GetComponentInChildren<MapManager>();
			
			if (mapManager == null)
			{
				Logger.Log("There is no Map Manager attached to this scene!!!", LogType.Error, LogTag.Default);
				// Returning here also skips the centering and the shader pass below.
				return;
			}
			
			mapManager.Initialize();
		}
		else if(this.IsEpisode)
		{
			EpisodeMapManager episodeMapManager = this.gameObject.GetComponentInChildren<EpisodeMapManager> ();
			
			if (episodeMapManager == null)
			{
				Logger.Log("There is no Episode Map Manager attached to this scene!!!", LogType.Error, LogTag.Episodes);
				return;
			}
			
			EpisodeManager.Instance.InitializeMap(episodeMapManager);
		}
		
		if(centerCam)
		{
			//position the scene so it is centered
			Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
			// Only x and y follow the camera. Depth comes from this component's object, not from
			// the scene object.
			mSceneObject.transform.position = new Vector3(camPos.x, camPos.y, this.gameObject.transform.position.z);
		}

		ParticleSystemRenderer[] particlerenderers;
		particlerenderers = mSceneObject.GetComponentsInChildren<ParticleSystemRenderer>();

		// Each shader is looked up by its own name and reassigned. If Find returns null, a warning
		// is logged and the material keeps its shader.
		for(int i=0; i<particlerenderers.Length; i++) 
		{
			string nameCheck = particlerenderers[i].material.shader.name;
			Shader s = Shader.Find(nameCheck);
			if(s!=null)
			{
				particlerenderers[i].material.shader = s;
			}
			else
			{
				Debug.LogWarning("unable to refresh shader: "+nameCheck+" in material "+particlerenderers[i].material.name);
			}
		}

		MeshRenderer[] meshrenderers;
		meshrenderers = mSceneObject.GetComponentsInChildren<MeshRenderer>();
		
		for(int i=0; i<meshrenderers.Length; i++) 
		{
			string nameCheck = meshrenderers[i].material.shader.name;
			Shader s = Shader.Find(nameCheck);
			if(s!=null)
			{
				meshrenderers[i].material.shader = s;
			}
			else
			{
				Debug.LogWarning("unable to refresh shader: "+nameCheck+" in material "+meshrenderers[i].material.name);
			}
		}

		SpriteRenderer[] spriterenderers;
		spriterenderers = mSceneObject.GetComponentsInChildren<SpriteRenderer>();

		for(int i=0; i<spriterenderers.Length; i++) 
		{
			string nameCheck = spriterenderers[i].material.shader.name;
			Shader s = Shader.Find(nameCheck);
			if(s!=null)
			{
				spriterenderers[i].material.shader = s;
			}
			else
			{
				Debug.LogWarning("unable to refresh shader: "+nameCheck+" in material "+spriterenderers[i].material.name);
			}
		}
	}
	
	public void ReCenterNonMapScene()
	{
		//position the scene so it is centered
		Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
		mSceneObject.transform.position = new Vector3(camPos.x, camPos.y, this.gameObject.transform.position.z);
	}
	
	private void CheckMainScene()
	{
		// The main object is loaded and instantiated only when no GameControl instance exists, and
		// the copy is named "Main".
		if(GameControl.Instance == null)
		{
			//load up the main scene
			GameObject go = Resources.Load("Game/Objects/Main") as GameObject;
			GameObject instance = UnityEngine.Object.Instantiate (go);
			instance.name = "Main";
		}
	}
	
	public GameObject GetObject()
	{
		return mSceneObject;
	}

	private void SetLevelColors()
	{
		// Returns without change when there is no current level or board to color.
		if(!this.IsGameBoardBackground || Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.Board == null)
			return;
		
		Game.Instance.CurrentLevel.Board.SetColors(this.BoardBaseColor, this.BoardAltColor, this.BoardHighlightColor);
	}
}
