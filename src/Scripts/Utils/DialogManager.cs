using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogManager
{
    public const string kDialogFolder = "Dialogs";
    public const string kModulesFolder = "Dialogs";
    public const string kInGameEditorDialogFolder = "GameEditor/Dialogs";

    private static DialogManager s_instance;

    /// <summary>
    /// mLoadedDialogs holds prefabs, keyed by resource name. The active and inactive maps hold
    /// scene instances under the same key, and a name is in at most one of them.
    /// </summary>
    public Dictionary<string, GameObject> mLoadedDialogs = new Dictionary<string, GameObject>();
    public Dictionary<string, DialogController> mActiveDialogs = new Dictionary<string, DialogController>();
    public Dictionary<string, DialogController> mInactiveDialogs = new Dictionary<string, DialogController>();
    public List<CanvasGroup> DisabledDialogs = new List<CanvasGroup>();
    public Dictionary<string, GameObject> mLoadedModules = new Dictionary<string, GameObject>();

    private int mModalCount = 0;
    private bool mInitialized = false;

    public Transform UIParent;
    public Transform TutorialParent;

    /// <summary>
    /// Initialize searches the scene for canvas beacons. The first access to Instance must come
    /// after those canvases exist, or UIParent and TutorialParent stay null.
    /// </summary>
    public DialogManager()
    {
        if (!mInitialized)
            Initialize();
    }

    public static DialogManager Instance
    {
        get {
            if (s_instance == null)
                s_instance = new DialogManager();

            return s_instance;
        }
    }

    /// <summary>
    /// Only the x scale is read, so the canvas is expected to scale uniformly. Without a main
    /// canvas this is 1.
    /// </summary>
    public float UIScale { 
        get
        {
            if (UIParent == null)
                return 1.0f;

            return UIParent.GetComponent<RectTransform>().localScale.x;
        } 
    }

    public float TutorialScale
    {
        get
        {
            if (TutorialParent == null)
                return 1.0f;

            return TutorialParent.GetComponent<RectTransform>().localScale.x;
        }
    }

    public Vector2 UISize
    {
        get
        {
            if (UIParent == null)
                return Vector2.one;

            return UIParent.GetComponent<RectTransform>().sizeDelta;
        }
    }

    public bool ModalActive { get { return mModalCount > 0; } }

    /// <summary>
    /// Initialize the DialogManager.  This function is called automatically the first time the manager 
    /// is accessed
    /// </summary>
    /// <returns></returns>
    public bool Initialize()
    {
        // A failure while finding canvases is only logged. The manager is still marked
        // initialized, and this always returns true.
        try
        {
            SetDialogParents();					// Set up our base canvases
        }
        catch ( Exception e )
        {
            Debug.LogError( "DialogManager Failed to load all Dialogs." );
        }

        mInitialized = true;
        return true;
    }

    /// <summary>
    /// Find all the Canvases we have in the scene and set the dialog parent based on the setting
    /// in the Canvas Beacons
    /// </summary>
    void SetDialogParents()
    {
        // Only the first beacon of each type is kept and later ones are logged. The order
        // FindObjectsOfType returns is not defined, so which duplicate wins is not fixed.
        CanvasBeacon[] beacons = UnityEngine.Object.FindObjectsOfType<CanvasBeacon>();
        for ( int i = 0; i < beacons.Length; i++ )
        {
            if ( beacons[i].Type == DialogType.Main )
            {
                if ( UIParent != null )
                {
                    Debug.LogError( "You cannot add multiple of the same canvas." );
                    continue;
                }

                UIParent = beacons[i].gameObject.transform;
            }

            if ( beacons[i].Type == DialogType.Tutorial )
            {
                if ( TutorialParent != null )
                {
                    Debug.LogError( "You cannot add multiple of the same canvas." );
                    continue;
                }

                TutorialParent = beacons[i].gameObject.transform;
            }
        }
    }

    /// <summary>
    /// Special Load to grab the editor dialogs
    /// </summary>
    void LoadEditorDialogs()
    {
        // Names already loaded keep their first entry. Every asset in the folder must be a
        // GameObject for the cast to succeed.
        UnityEngine.Object[] dialogs = Resources.LoadAll( kInGameEditorDialogFolder );

        for ( int k = 0; k < dialogs.Length; k++ )
        {
            if ( !mLoadedDialogs.ContainsKey( dialogs[k].name ) )
                mLoadedDialogs.Add( dialogs[k].name, ( GameObject )dialogs[k] );
        }
    }

    /// <summary>
    /// Load a dialog controller from a specific Resources folder
    /// </summary>
    /// <param name="i_name"></param>
    /// <returns></returns>
    bool LoadDialogController( string i_name )
    {
        GameObject obj = Resources.Load<GameObject>( kDialogFolder + "/" + i_name );
        if ( obj == null )
        {
            Debug.Log( "Unable to load dialog: " + i_name );
            return false;
        }

        // Add throws on a duplicate name, so callers check mLoadedDialogs first.
        mLoadedDialogs.Add( i_name, obj );
        return true;
    }

    /// <summary>
    /// Load a dialog module from a specific Resources folder
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    bool LoadDialogModule( string name )
    {
        GameObject obj = Resources.Load<GameObject>( kDialogFolder + "/" + name );
        if ( obj == null )
        {
            Debug.Log( "Unable to load dialog: " + name );
            return false;
        }

        // Add throws on a duplicate name, so CreateModule checks mLoadedModules first.
        mLoadedModules.Add( name, obj );
        return true;
    }

    /// <summary>
    /// Sort our UIs based on encoded sorting order
    /// </summary>
    void SortActiveUIs()
    {
        List<DialogController> list = new List<DialogController>();

        // Insertion sort by SortingOrder, ascending. An item goes after every entry with an equal
        // or lower order, so ties keep the dictionary's enumeration order. Example: orders [1, 3,
        // 3, 5] and a new 3 gives newIndex 3, so it lands before the 5.
        foreach ( var item in mActiveDialogs )
        {
            int newIndex = 0;
            for ( int i = 0; i < list.Count; ++i )
            {
                if ( item.Value.SortingOrder >= list[i].SortingOrder )
                {
                    newIndex = i + 1;
                }
                else
                    break;
            }

            if ( newIndex >= list.Count )
                list.Add( item.Value );
            else
                list.Insert( newIndex, item.Value );
        }

        // Moving each one to last sibling in ascending order leaves the highest SortingOrder last,
        // drawn on top. Only active dialogs are moved, so other children of the canvas end up
        // beneath them.
        for ( int i = 0; i < list.Count; ++i )
        {
            list[i].gameObject.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// An internal show function that will find the dialog and apply all the setting before showing
    /// </summary>
    /// <typeparam name="T">The expected type of the DialogController</typeparam>
    /// <param name="name">The UI Prefab path and name</param>
    /// <param name="canvas">Which canvas do we want to load onto</param>
    /// <param name="onComplete">What to call when the fade is complete</param>
    /// <param name="setup">An expected function to set the values of the instantiated object</param>
    /// <returns>The instantiated dialog</returns>
    T ShowInternal<T>( string name, CanvasTarget canvas, Action onComplete, Action<T> setup = null ) where T : DialogController
    {
        // if the dialog is active, we just need to call a transition.
        if ( mActiveDialogs.ContainsKey( name ) )
        {
            DialogController dialog = mActiveDialogs[name];
            if ( dialog.IsExiting )
            {
                Debug.Log( "Cannot show the active dialog " + name + " yet, Exited() has not been called!" );
                // A dialog still exiting cannot re-enter. The show is queued to run after the exit
                // finishes. IsExiting is cleared first so the queued call does not land back in
                // this branch. The re-show uses the base type and no setup, so a setup passed now
                // never runs.
                dialog.ExitCompleteActions.Add( () => {
                    dialog.IsExiting = false;
                    ShowInternal<DialogController>( name, canvas, onComplete, null );
                } );
                // Remove clears this flag when it takes over an exit that has a queued re-show.
                dialog.ExitActionIsEnter = true;
                return dialog as T;
            }
            else if ( dialog.IsEntering )
            {
                Debug.Log( "This dialog is already on it's way in. Do not need to call Enter again." );
                // The entry already in progress is joined rather than restarted, so Enter is
                // called only once.
                dialog.EnterCompleteActions.Add( onComplete );

                return dialog as T;
            }
            else if ( dialog.IsEntered )
            {
                Debug.Log( "This dialog has already entered. Invoking onComplete immediately." );
                if ( onComplete != null )
                    onComplete();

                return dialog as T;
            }

            // Active but neither entering, exiting nor entered: the transition is started again.
            dialog.EnterCompleteActions.Add( onComplete );
            dialog.Enter();
            return mActiveDialogs[name] as T;
        }

        // if it is inactive, bring it back to the active 
        if ( mInactiveDialogs.ContainsKey( name ) )
        {
            DialogController dialog = mInactiveDialogs[name];
            if ( dialog.IsExiting )
            {
                Debug.Log( "Cannot show the inactive dialog " + name + " yet, Exited() has not been called!" );
                dialog.ExitCompleteActions.Add( () => {
                    dialog.IsExiting = false;
                    ShowInternal<DialogController>( name, canvas, onComplete, null );
                } );
                dialog.ExitActionIsEnter = true;
                return dialog as T;
            }

            // The modal count goes up exactly when a dialog moves into mActiveDialogs, and Hide
            // lowers it when one moves out. This keeps ModalActive true only while an active modal
            // dialog exists.
            mInactiveDialogs.Remove( name );
            mModalCount += dialog.Modal ? 1 : 0;
            mActiveDialogs.Add( name, dialog );
            dialog.gameObject.SetActive( true );

            dialog.EnterCompleteActions.Add( onComplete );
            dialog.Enter();

            // A reused dialog keeps its old sibling position, so the active set is re-sorted.
            SortActiveUIs();
            return dialog as T;
        }

        // if it isnt in the pool or already loaded, load it
        if ( !mLoadedDialogs.ContainsKey( name ) )
        {
            Debug.Log( "Dialog Manager doesnt contain a dialog named: " + name );
            return null;
        }

        GameObject go = UnityEngine.Object.Instantiate<GameObject>( mLoadedDialogs[name] );
        // The instance name is set to the key so RemoveDisabledDialog can match its CanvasGroup by
        // GameObject name.
        go.name = name;
        go.SetActive( true );

        DialogController dc = go.GetComponent<DialogController>();
        if ( dc == null )
        {
            Debug.LogWarning( "The Dialog " + name + " does not have a controller." );
            return null;
        }

        // increase our modal?
        dc.Name = name;
        mModalCount += dc.Modal ? 1 : 0;
        mActiveDialogs.Add( name, dc );

        // general setup of the UI
        if ( canvas == CanvasTarget.Tutorial )
        {
            // False keeps the prefab's local layout instead of preserving its world position under
            // the new parent.
            go.transform.SetParent( Instance.TutorialParent, false );
        }
        else
        {
            go.transform.SetParent( Instance.UIParent, false );
        }

        // allow for some specific setup for that particular UI
        if ( setup != null )
        {
            setup( dc as T );
        }

        // initialize the UI
        dc.Initialize( name );
        dc.EnterCompleteActions.Add( onComplete );
        dc.Enter();
        SortActiveUIs();

        // return the script variation
        return dc as T;
    }

    /// <summary>
    /// Find our disabled dialog to alter the necessary component
    /// </summary>
    /// <param name="dc"></param>
    private void RemoveDisabledDialog( DialogController dc )
    {
        for ( int i = 0; i < DisabledDialogs.Count; ++i )
        {
            string name = DisabledDialogs[i].gameObject.name;
            if ( name == dc.Name )
            {
                DisabledDialogs.RemoveAt( i );
                break;
            }
        }
    }

    /// <summary>
    /// Show a Main Canvas Dialog and recieve an onEntered call back.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="onEntered"></param>
    public DialogController Show( string name, Action onEntered = null )
    {
        return Show<DialogController>( name, CanvasTarget.Main, null, onEntered );
    }

    /// <summary>
    /// Show a dialog on the target canvas
    /// </summary>
    /// <param name="name"></param>
    /// <param name="canvas"></param>
    /// <param name="onEntered"></param>
    public DialogController Show( string name, CanvasTarget canvas, Action onEntered = null )
    {
        return Show<DialogController>( name, canvas, null, onEntered );
    }

    /// <summary>
    /// Show a dialog on the main canvas and recieve the script variation.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <param name="canvas"></param>
    /// <param name="onEntered"></param>
    /// <returns></returns>
    public T Show<T>( string name, CanvasTarget canvas = CanvasTarget.Main, Action onEntered = null ) where T : DialogController
    {
        return Show<T>( name, canvas, null, onEntered );
    }

    /// <summary>
    /// Show a dialog and the var setup on the main canvas
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <param name="setup"></param>
    /// <param name="onEnter"></param>
    /// <returns></returns>
    public T Show<T>( string name, Action<T> setup, Action onEnter = null ) where T : DialogController
    {
        return Show<T>( name, CanvasTarget.Main, setup, onEnter );
    }

    /// <summary>
    /// Show all the variations on the canvas.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="name"></param>
    /// <param name="canvas"></param>
    /// <param name="setup"></param>
    /// <param name="onEntered"></param>
    /// <returns></returns>
    public T Show<T>( string name, CanvasTarget canvas, Action<T> setup, Action onEntered = null ) where T : DialogController
    {
        T uiCard = null;

        // see if the dialog is already loaded, if not, load the dialog.
        if ( !mLoadedDialogs.ContainsKey( name ) && !LoadDialogController( name ) )
        {
            Debug.LogWarning( "Could not Load Dialog: " + name );
            return null;
        }

        // The prefab's component is checked, so a type mismatch is rejected before anything is
        // instantiated.
        uiCard = mLoadedDialogs[name].GetComponent<DialogController>() as T;
        if ( uiCard == null )
        {
            Debug.LogError( "The Dialog " + name + " does not have a DialogController Component. Type" + mLoadedDialogs[name].GetType().ToString() );
            return null;
        }

        return ShowInternal<T>( name, canvas, onEntered, setup );
    }

    /// <summary>
    /// Hide a Dialog
    /// </summary>
    /// <param name="name"></param>
    /// <param name="onComplete"></param>
    public void Hide( string name, Action onComplete = null )
    {
        if ( !mLoadedDialogs.ContainsKey( name ) )
        {
            Debug.LogWarning( "The Dialog " + name + " has yet to be loaded." );
            return;
        }

        if ( !mActiveDialogs.ContainsKey( name ) )
        {
            Debug.LogWarning( "The Dialog " + name + " is not currently active." );
            if ( onComplete != null )
                onComplete();
            return;
        }

        DialogController dc = mActiveDialogs[name];
        if ( dc == null )
        {
            Debug.LogWarning( "The Dialod" + name + " does not exist." );
            mActiveDialogs.Remove( name );
            if ( onComplete != null )
                onComplete();
            return;
        }

        // A dialog cannot be hidden mid-entry, so the hide is queued behind the entry. IsEntering
        // is cleared in the callback so the repeated Hide gets past this check.
        if ( dc.IsEntering )
        {
            Debug.LogWarning( $"Cannot hide {name} yet, Entered() has not been called!" );
            dc.EnterCompleteActions.Add( () => {
                dc.IsEntering = false;
                Hide( name, onComplete );
            } );
            return;
        }

        // if its already exiting, just add the actions.
        if ( dc.IsExiting )
        {
            Debug.LogWarning( "Dialog " + name + " is already exiting" );
            dc.ExitCompleteActions.Add( onComplete );
            return;
        }

        // if it is a modal, remove it from our modal count
        mModalCount -= mActiveDialogs[name].Modal ? 1 : 0;

        mActiveDialogs.Remove( name );

        // move it to the inactive 
        if ( !mInactiveDialogs.ContainsKey( name ) )
            mInactiveDialogs.Add( name, dc );

        dc.ExitCompleteActions.Add( onComplete );
        // Exit(false) keeps the instance. It stays in mInactiveDialogs so ShowInternal can reuse
        // it without instantiating.
        dc.Exit( false );
    }

    /// <summary>
    /// Remove dialog and destroy all assets
    /// </summary>
    /// <param name="name"></param>
    /// <param name="onComplete"></param>
    public void Remove( string name, Action onComplete = null )
    {
        // Unlike Hide, an unknown name still invokes onComplete so callers waiting on it carry on.
        if ( !mLoadedDialogs.ContainsKey( name ) )
        {
            Debug.LogWarning( "The Dialog " + name + " has yet to be loaded." );
            if ( onComplete != null )
                onComplete();
            return;
        }

        // destroy the active dialog
        if ( mActiveDialogs.ContainsKey( name ) )
        {
            DialogController dc = mActiveDialogs[name];

            // Same rule as Hide: the remove is queued until the entry finishes.
            if ( dc.IsEntering )
            {
                Debug.LogWarning( "Remove called while " + name + " is entering. Queueing up Remove action." );
                dc.EnterCompleteActions.Add( () => {
                    dc.IsEntering = false;
                    Remove( name, onComplete );
                } );
                return;
            }

            // The callback is registered before the exiting check so it fires on either path.
            dc.ExitCompleteActions.Add( onComplete );

            if ( dc.IsExiting )
            {
                Debug.LogWarning( "Dialog " + name + " is already exiting" );
                // this will call the exit and alter is state back to inactive
                if ( dc.ExitCompleteActions.Count > 0 && dc.ExitActionIsEnter )
                {
                    dc.ExitActionIsEnter = false;
                }
                return;
            }

            // if it is a modal, remove it from our modal count
            mModalCount -= mActiveDialogs[name].Modal ? 1 : 0;

            dc.Exit( true );
        }
        else if ( mInactiveDialogs.ContainsKey( name ) )
        {
            // Inactive dialogs have no exit transition, so they are terminated at once and
            // onComplete runs synchronously.
            mInactiveDialogs[name].Terminate();
            RemoveDisabledDialog( mInactiveDialogs[name] );
            mInactiveDialogs.Remove( name );
            if ( onComplete != null )
                onComplete();
        }
        else
        {
            Debug.Log( "The Dialog " + name + " does not exist and cannot be removed" );
            if ( onComplete != null )
                onComplete();
        }
    }

    /// <summary>
    /// Get rid of all our UIs
    /// </summary>
    public void HideAll()
    {
        // The keys are copied because Hide removes entries from mActiveDialogs. Modifying a
        // dictionary while enumerating it throws InvalidOperationException.
        foreach ( string name in new List<string>( mActiveDialogs.Keys ) )
        {
            Hide( name );
        }
    }

    /// <summary>
    /// Just remove the all from our active UIs
    /// </summary>
    public void RemoveAll()
    {
        // The keys are copied for the same reason as in HideAll.
        foreach ( string name in new List<string>( mActiveDialogs.Keys ) )
        {
            Remove( name );
        }
    }

    /// <summary>
    /// Create a dialog module.  Creates just the object and does not create any 
    /// structure for it.
    /// </summary>
    /// <typeparam name="T">The expected module</typeparam>
    /// <param name="name">Where is the asset located and what is its name</param>
    /// <returns></returns>
    public T CreateModule<T>( string name ) where T : DialogModule
    {
        // If it isnt loaded, load it
        if ( !mLoadedModules.ContainsKey( name ) && !LoadDialogModule( name ) )
        {
            Debug.LogWarning( "The Module " + name + " could not be loaded." );
            return null;
        }

        // The prefab is checked before instantiating. The returned module is not parented or
        // tracked by the manager.
        DialogModule module = mLoadedModules[name].GetComponent<DialogModule>();
        if ( module == null )
        {
            Debug.LogWarning( "The Module " + name + " does not have a DialogModule Component." );
            return null;
        }

        GameObject go = UnityEngine.Object.Instantiate<GameObject>( mLoadedModules[name] );
        if ( go == null )
        {
            Debug.LogWarning( "Warning: cound not instantiate Module: " + name );
            return null;
        }

        go.name = name;

        T dc = go.GetComponent<T>();
        if ( dc == null )
        {
            Debug.LogWarning( "The Dialog " + name + " does not have a controller." );
            return null;
        }
        return go.GetComponent<T>();
    }
    
    /// <summary>
    /// Legacy module function: instantiate a dialog controller as a module of another dialog
    /// </summary>
    /// <param name="name"></param>
    /// <param name="dc"></param>
    /// <param name="panel"></param>
    /// <returns></returns>
    public DialogController AddModuleOld( string name, DialogController dc, GameObject panel )
    {
        // If it isnt loaded, load it
        if ( !mLoadedDialogs.ContainsKey( name ) && !LoadDialogController( name ) )
        {
            Debug.LogWarning( "The Module " + name + " could not be loaded." );
            return null;
        }

        DialogController ctrl = mLoadedDialogs[name].GetComponent<DialogController>();
        if ( ctrl == null )
        {
            Debug.LogWarning( "The Module " + name + " does not have a DialogController Component." );
            return null;
        }

        GameObject go = UnityEngine.Object.Instantiate<GameObject>( mLoadedDialogs[name] );
        if ( go == null )
        {
            Debug.LogWarning( "Warning: cound not instantiate Module: " + name );
            return null;
        }

        go.name = name;

        DialogController newDc = go.GetComponent<DialogController>();
        if ( newDc == null )
        {
            Debug.LogWarning( "The Dialog " + name + " does not have a controller." );
            return null;
        }

        // The module is parented to the panel, not a canvas, and is never entered in
        // mActiveDialogs. ModuleParent is set only after Initialize.
        go.transform.SetParent( panel.transform, false );
        dc.AddModuleOld( newDc );
        newDc.Initialize( name );
        newDc.ModuleParent = dc;
        return newDc;
    }

    public void RemoveModuleOld( DialogController module, DialogController controller )
    {
        controller.RemoveModuleOld( module );
        if ( module != null )
            module.Exit( true );
    }

    /// <summary>
    /// Find out if the dialog is an active dialog or not
    /// </summary>
    /// <param name="dialog"></param>
    /// <returns></returns>
    public bool IsActiveUI( DialogController dialog )
    {
        // Relies on dialog.Name matching its dictionary key, which ShowInternal and ForceGetDialog
        // set.
        return mActiveDialogs.ContainsKey( dialog.Name );
    }

    /// <summary>
    /// Find out if the dialog is an active dialog or not
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool IsActiveUI( string name )
    {
        return mActiveDialogs.ContainsKey( name );
    }

    /// <summary>
    /// Get an active dialog by its names
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public DialogController GetActiveDialog( string name )
    {
        if ( mActiveDialogs.ContainsKey( name ) )
        {
            return mActiveDialogs[name];
        }
        else
            return null;
    }

    /// <summary>
    /// Get the dialog, creating it inactive if it does not exist yet.
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public DialogController ForceGetDialog( string name )
    {
        if ( mActiveDialogs.ContainsKey( name ) )
            return mActiveDialogs[name];

        if ( mInactiveDialogs.ContainsKey( name ) )
            return mInactiveDialogs[name];

        if ( !mLoadedDialogs.ContainsKey( name ) && !LoadDialogController( name ) )
            return null;

        // This creates the instance hidden and stores it as inactive. A later Show takes the
        // inactive path, which counts it as modal and calls Enter. It is always parented to
        // UIParent, whatever canvas Show later asks for.
        GameObject go = UnityEngine.Object.Instantiate<GameObject>( mLoadedDialogs[name] );
        go.name = name;
        go.SetActive( false );
        go.transform.SetParent( UIParent, false );

        DialogController dc = go.GetComponent<DialogController>();
        if ( dc == null )
        {
            Debug.LogWarning( "The Dialog " + name + " does not have a controller." );
            return null;
        }
        dc.Name = name;
        mInactiveDialogs.Add( name, dc );

        dc.Initialize( name );

        return dc;
    }

    /// <summary>
    /// Get an active dialog by its names
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public T GetActiveDialog<T>( string name ) where T : class
    {
        // Also returns inactive dialogs. The cast gives null if the controller is not a T.
        if ( mActiveDialogs.ContainsKey( name ) )
        {
            Debug.Log( "UI " + name + " found in active list" );
            return mActiveDialogs[name] as T;
        }

        if ( mInactiveDialogs.ContainsKey( name ) )
        {
            Debug.Log( "UI " + name + " found in inactive list" );
            return mInactiveDialogs[name] as T;
        }

        Debug.LogWarning( "Error - could not get UI: " + name );
        return null;
    }

    /// <summary>
    /// Move the dialog to the front of the current sorting orders
    /// </summary>
    /// <param name="name"></param>
    public void MoveToFront( string name )
    {
        // The new sibling position for an active dialog holds only until the next SortActiveUIs.
        if ( mActiveDialogs.ContainsKey( name ) )
        {
            mActiveDialogs[name].gameObject.transform.SetAsLastSibling();
        }
        else if ( mInactiveDialogs.ContainsKey( name ) )
        {
            mInactiveDialogs[name].gameObject.transform.SetAsLastSibling();
        }
        else
        {
            Debug.LogWarning( "Dialog " + name + " not found." );
        }
    }

    /// <summary>
    /// Move the dialog to the back of the current sorting orders
    /// </summary>
    /// <param name="name"></param>
    public void MoveToBack( string name )
    {
        if ( mActiveDialogs.ContainsKey( name ) )
        {
            mActiveDialogs[name].gameObject.transform.SetAsFirstSibling();
        }
        else if ( mInactiveDialogs.ContainsKey( name ) )
        {
            mInactiveDialogs[name].gameObject.transform.SetAsFirstSibling();
        }
        else
        {
            Debug.LogWarning( "Dialog " + name + " not found." );
        }
    }

    /// <summary>
    /// Disable the active dialogs, skipping the highlight and tutorial dialogs.
    /// </summary>
    public void DisableDialogs( string fadeException = "" )
    {
        foreach ( var item in mActiveDialogs )
        {
            if ( item.Key == "UIHighlightDialog" )
                continue;

            // The length check keeps Substring from throwing on keys shorter than eight
            // characters.
            if ( item.Key.Length >= 8 && item.Key.Substring( 0, 8 ) == "Tutorial" )
                continue;

            // If AddComponent returns null, the existing CanvasGroup is used instead.
            CanvasGroup g = item.Value.gameObject.AddComponent<CanvasGroup>();
            if ( g == null )
                g = item.Value.gameObject.GetComponent<CanvasGroup>();

            if ( g == null )
                continue;

            g.interactable = false;

            // Tutorial dialogs and fadeException still lose interaction but keep full alpha. All
            // others dim to 0.35.
            if ( !item.Value.Tutorial && item.Value.Name != fadeException )
            {
                g.alpha = 0.35f;
            }

            DisabledDialogs.Add( g );
        }
    }

    /// <summary>
    /// Enable the dialogs disabled by DisableDialogs.
    /// </summary>
    public void EnableDialogs()
    {
        for ( int i = 0; i < DisabledDialogs.Count; ++i )
        {
            // Unity's overloaded null check also catches groups whose objects were destroyed after
            // being disabled.
            if ( DisabledDialogs[i] == null )
                continue;

            DisabledDialogs[i].interactable = true;
            // Alpha is restored to 1, not to whatever it was before DisableDialogs.
            DisabledDialogs[i].alpha = 1;
        }

        DisabledDialogs.Clear();
    }

    /// <summary>
    /// List the dialogs
    /// </summary>
    public void PrintDialogs()
    {
        string names = " --------------- Loaded Dialogs ------------------- \n";
        foreach ( var item in mLoadedDialogs.Values )
        {
            names += "     " + item.name + "\n";
        }

        names += " --------------- Active Dialogs------------------- \n";
        foreach ( var item in mActiveDialogs.Values )
        {
            names += "     " + item.name + "\n";

            for ( int i = 0; i < item.ModulesOld.Count; ++i )
            {
                names += "          - " + item.ModulesOld[i].name + "\n";
            }
        }

        names += " --------------- InActive Dialogs------------------- \n";
        foreach ( var item in mInactiveDialogs.Values )
        {
            names += "     " + item.name + "\n";
        }
        Debug.Log( names );
    }
}
