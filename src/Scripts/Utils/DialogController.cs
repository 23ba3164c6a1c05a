/*
 * Tracks a dialog's show and hide cycle with three flags and runs one-shot callbacks when an entry
 * or exit finishes. Exit records whether the dialog is being removed or only hidden, and Exited
 * weighs that against ExitActionIsEnter to leave the object up, deactivate it, or unregister and
 * destroy it. Both module lists are torn down with their owner, and the animation helpers write
 * alpha and position themselves from each tween update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The base of every dialog and dialog module. DialogManager creates it from its prefab, calls
/// Initialize, then Enter; the dialog animates in and calls Entered. Hiding or removing calls Exit;
/// the dialog animates out and calls Exited, which returns a hidden dialog to the pool (inactive) and
/// terminates and destroys a removed one.
/// </summary>
public class DialogController : MonoBehaviour
{
    public bool Modal = false;
    public int SortingOrder = 0;
    public bool Tutorial = false;

    public float tInSpeed = 0.35f;
    public float tInSpeedOff = 0.0f;
    public float tOutSpeed = 0.25f;

    /// <summary>
    /// Set by Initialize; Exited uses it to find this dialog's entry in DialogManager's active
    /// dialogs.
    /// </summary>
    [HideInInspector]
    public string Name;
    [HideInInspector]
    public DialogController ModuleParent;

    /// <summary>
    /// One-shot lists: RunActions empties each before calling its actions, so an action added while
    /// they run waits for the next Entered or Exited.
    /// </summary>
    public List<Action> EnterCompleteActions = new List<Action>();
    public List<Action> ExitCompleteActions = new List<Action>();
    public List<DialogController> ModulesOld = new List<DialogController>();

    public bool IsEntering { get; set; }
    public bool IsEntered { get; set; }
    public bool IsExiting { get; set; }

    /// <summary>
    /// True while the exit actions will bring the dialog straight back in: Exited then leaves it up.
    /// </summary>
    public bool ExitActionIsEnter { get; set; }

    protected bool mTerminating = false;
    List<DialogModule> mModules = new List<DialogModule>();

    public virtual bool Initialize( string name )
    {
        Name = name;
        return true;
    }

    /// <summary>
    /// The base Terminate never calls RemoveModuleOld, so ModulesOld does not shift while this loop
    /// walks it by index.
    /// </summary>
    public virtual void Terminate()
    {
        for ( int i = 0; i < mModules.Count; ++i )
        {
            if ( mModules[i] != null )
                mModules[i].Terminate();
        }
        mModules.Clear();

        for ( int i = 0; i < ModulesOld.Count; ++i )
        {
            if ( ModulesOld[i] != null )
                ModulesOld[i].Terminate();
        }
        ModulesOld.Clear();

        // Unity destroys at the end of the frame, so Exited can still run its callbacks on this
        // object afterwards.
        Destroy( gameObject );
    }

    public virtual void Enter()
    {
        IsEntering = true;
        IsEntered = false;
        IsExiting = false;
    }

    public virtual void Entered()
    {
        IsEntering = false;
        IsEntered = true;
        RunActions( EnterCompleteActions );
    }

    public virtual void Exit( bool terminate )
    {
        mTerminating = terminate;
        IsExiting = true;
        IsEntering = false;
        IsEntered = false;
    }

    public virtual void Exited()
    {
        IsExiting = false;
        // Read and cleared before anything else, so the flag covers this one exit only.
        bool reenter = ExitActionIsEnter;
        ExitActionIsEnter = false;

        // Three cases: removing without re-entering tears down; hiding without re-entering
        // deactivates; re-entering leaves the object active either way.
        if ( mTerminating && !reenter )
        {
            mTerminating = false;
            // Removes the manager's entry only when it still points at this instance, so a newer
            // dialog registered under the same name stays listed.
            if ( DialogManager.Instance.mActiveDialogs.ContainsKey( Name ) && DialogManager.Instance.mActiveDialogs[Name] == this )
                DialogManager.Instance.mActiveDialogs.Remove( Name );
            if ( ModuleParent != null )
                ModuleParent.RemoveModuleOld( this );
            Terminate();
        }
        else if ( !reenter )
        {
            gameObject.SetActive( false );
        }

        // Runs in all three cases, after the teardown or hiding; with ExitActionIsEnter set these
        // are the actions that bring the dialog back.
        RunActions( ExitCompleteActions );
    }

    static void RunActions( List<Action> actions )
    {
        // Copies then clears first, so actions that add new actions or start another entry or exit
        // neither change the array being run nor get run twice.
        Action[] toRun = actions.ToArray();
        actions.Clear();
        for ( int i = 0; i < toRun.Length; ++i )
        {
            if ( toRun[i] != null )
                toRun[i]();
        }
    }

    #region Modules

    public DialogModule AddModule( string name, GameObject panel, Vector2 pos )
    {
        DialogModule module = DialogManager.Instance.CreateModule<DialogModule>( name );
        if ( module == null )
            return null;

        // false keeps the module's local position, rotation and scale instead of preserving its
        // world placement under the new parent.
        module.gameObject.transform.SetParent( panel.transform, false );
        module.Initialize( name, this, pos );
        mModules.Add( module );
        return module;
    }

    public void AddModuleOld( DialogController module )
    {
        ModulesOld.Add( module );
    }

    public void RemoveModuleOld( DialogController module )
    {
        ModulesOld.Remove( module );
    }

    public void SetPosition( Vector2 pos )
    {
        RectTransform rect = GetComponent<RectTransform>();
        if ( rect != null )
            rect.anchoredPosition = pos;
        else
            transform.localPosition = pos;
    }

    #endregion

    #region Animation helpers

    /// <summary>
    /// Fades the graphic on the object from one alpha to another.
    /// </summary>
    public void Fade( GameObject go, float from, float to, float time, Action onComplete = null, float delay = 0.0f, EaseType ease = EaseType.Linear )
    {
        // Only the object's own Graphic; without one the tween still plays over an empty set and
        // changes nothing.
        Graphic graphic = go.GetComponent<Graphic>();
        AnimateAlpha( go, graphic == null ? new Graphic[0] : new[] { graphic }, from, to, time, onComplete, delay, ease );
    }

    /// <summary>
    /// Fades every graphic under the object from one alpha to another.
    /// </summary>
    public void FadeContents( GameObject go, float from, float to, float time, Action onComplete = null, float delay = 0.0f, EaseType ease = EaseType.Linear )
    {
        AnimateAlpha( go, go.GetComponentsInChildren<Graphic>( true ), from, to, time, onComplete, delay, ease );
    }

    /// <summary>
    /// Keeps each graphic's current RGB and writes only alpha, lerped unclamped so overshooting
    /// eases go past the end value; with from 1 and to 0, a value of 0.25 gives alpha 0.75.
    /// </summary>
    void AnimateAlpha( GameObject go, Graphic[] graphics, float from, float to, float time, Action onComplete, float delay, EaseType ease )
    {
        Action<float> setAlpha = ( t ) =>
        {
            for ( int i = 0; i < graphics.Length; ++i )
            {
                Color c = graphics[i].color;
                graphics[i].color = new Color( c.r, c.g, c.b, Mathf.LerpUnclamped( from, to, t ) );
            }
        };
        setAlpha( 0.0f );
        Tween.CreateSequence( "Fade", go, onComplete, delay ).AddClip( Tween.OnUpdate( setAlpha, time, ease ) ).Play();
    }

    /// <summary>
    /// Moves the object at once.
    /// </summary>
    public void MoveBy( GameObject go, Vector3 by )
    {
        RectTransform rect = go.GetComponent<RectTransform>();
        if ( rect != null )
            rect.anchoredPosition3D += by;
        else
            go.transform.localPosition += by;
    }

    public void SlideUp( GameObject go, float distance, float time, Action onComplete = null, float delay = 0.0f, EaseType ease = EaseType.Linear )
    {
        Slide( go, new Vector3( 0.0f, distance, 0.0f ), time, onComplete, delay, ease );
    }

    public void SlideDown( GameObject go, float distance, float time, Action onComplete = null, float delay = 0.0f, EaseType ease = EaseType.Linear )
    {
        Slide( go, new Vector3( 0.0f, -distance, 0.0f ), time, onComplete, delay, ease );
    }

    public void SlideLeft( GameObject go, float distance, float time, Action onComplete = null, float delay = 0.0f, EaseType ease = EaseType.Linear )
    {
        Slide( go, new Vector3( -distance, 0.0f, 0.0f ), time, onComplete, delay, ease );
    }

    public void SlideRight( GameObject go, float distance, float time, Action onComplete = null, float delay = 0.0f, EaseType ease = EaseType.Linear )
    {
        Slide( go, new Vector3( distance, 0.0f, 0.0f ), time, onComplete, delay, ease );
    }

    /// <summary>
    /// Moves by the change since the last step, so other motion on the object adds up; with by
    /// (0,100,0) and values 0.3 then 0.5, it moves 30 then 20.
    /// </summary>
    void Slide( GameObject go, Vector3 by, float time, Action onComplete, float delay, EaseType ease )
    {
        Vector3 moved = Vector3.zero;
        Action<float> step = ( t ) =>
        {
            Vector3 target = by * t;
            MoveBy( go, target - moved );
            moved = target;
        };
        Tween.CreateSequence( "Slide", go, onComplete, delay ).AddClip( Tween.OnUpdate( step, time, ease ) ).Play();
    }

    #endregion
}
