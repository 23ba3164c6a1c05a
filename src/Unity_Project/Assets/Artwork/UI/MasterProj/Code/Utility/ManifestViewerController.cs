/*
 * Debug dialog that fills three text fields once at initialization: the formatted manifest, the
 * current build type followed by " Build", and the initialization log. CloseDialog removes it by
 * its dialog name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using JsonFx.Json;

public class ManifestViewerController : DialogController
{
	public Text ManifestText;
	public Text BuildType;
	public Text InitializationLog;
	
	public override bool Initialize( string name )
	{
		base.Initialize( name );
		ManifestText.text = Utils.FormatSerializableObject( ManifestManager.Instance.Manifest );
		BuildType.text = ManifestManager.Instance.CurrentBuildType.ToString() + " Build";
		InitializationLog.text = GameControl.Instance.Init.GetLog();
		return true;
	}
	
	public override void Terminate()
	{
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		Entered();
	}
	
	public override void Exit( bool terminate )
	{
		base.Exit( terminate );
		Exited();
	}
	
	public void CloseDialog()
	{
		// Removal goes through DialogManager by name rather than calling Exit directly.
		DialogManager.Instance.Remove( "ManifestViewerDialog", null );
	}
}
