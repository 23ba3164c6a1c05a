/*
 * On start, caps the frame rate and initializes the logger before its first message is logged.
 */
using UnityEngine;

public class CoreSystems : MonoBehaviour
{
	private void Start()
	{
		Application.targetFrameRate = 60;
		Logger.Initialize(LogSeverity.Normal, LogTag.Default);
		Logger.Log("Entered Game Control...", LogSeverity.Detail, LogTag.Default);
	}
	
	private void Update()
	{	

	}
}
