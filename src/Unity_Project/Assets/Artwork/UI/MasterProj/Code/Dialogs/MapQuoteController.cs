/*
 * Shows at most one quote module for a map progress point, keeping the previous quote as
 * TransitionQuote while it hides. ShowQuote ignores a repeated level, swaps back to the hiding
 * quote when its level matches, or hides the visible quote and creates a new module. EndHide
 * removes a module once its hide has finished.
 */
using UnityEngine;

public class MapQuoteController : DialogController
{
	public GameObject Content;
	
	private MapQuoteModuleController CurrentQuote;
	/// <summary>
	/// Holds the quote that is hiding, so that ShowQuote can swap it back in for the same level.
	/// </summary>
	private MapQuoteModuleController TransitionQuote;
	
	public bool ShowingQuote
	{
		get
		{
			if ( CurrentQuote != null
				&& ( CurrentQuote.State == "Visible" || CurrentQuote.State == "Showing" )
			)
			{
				return true;
			}
			
			return false;
		}
	}
	
	public override bool Initialize( string name )
	{
		base.Initialize( name );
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

	public void ShowQuote( ProgressPoint data )
	{
		if ( CurrentQuote != null
			&& CurrentQuote.Level == data.Id )
		{
			return;
		}
		else if ( TransitionQuote != null
			&& TransitionQuote.Level == data.Id )
		{
			// This reuses the module that is still hiding instead of creating one; the two quotes
			// swap roles.
			MapQuoteModuleController temp = CurrentQuote;
			CurrentQuote = TransitionQuote;
			CurrentQuote.Show();
			if ( temp != null )
			{
				TransitionQuote = temp;
				TransitionQuote.Hide();
			}
			return;
		}
		else if ( ShowingQuote )
		{
			// A current quote is moved to the transition slot only when it is Visible or Showing.
			TransitionQuote = CurrentQuote;
			TransitionQuote.Hide();
		}
	
		CurrentQuote = (MapQuoteModuleController)DialogManager.Instance.AddModuleOld( "MapQuoteModule", this, Content );
		CurrentQuote.SetData( data, this );
		CurrentQuote.Show();
	}
	
	public BoxCollider2D GetQuoteBoundingBox()
	{
		if ( CurrentQuote != null
			&& CurrentQuote.QuoteComplete )
		{
			return CurrentQuote.SelectQuote;
		}
		
		return null;
	}
	
	public void LaunchQuoteJournal()
	{
		CurrentQuote.LaunchQuoteJournal();
	}
	
	public void HideCurrent()
	{
		if ( CurrentQuote == null )
		{
			return;
		}
		
		TransitionQuote = CurrentQuote;
		CurrentQuote = null;
		TransitionQuote.Hide();
	}
	
	public void EndHide( MapQuoteModuleController quote )
	{
		// The module is always removed, but TransitionQuote is cleared only when it matches, so a
		// newer hiding quote stays tracked.
		DialogManager.Instance.RemoveModuleOld( quote, this );
		if ( TransitionQuote == quote )
		{
			TransitionQuote = null;
		}
	}
	
	public void EndShow()
	{}
}
