using System.Collections.Generic;
using UnityEngine;

public class DialogModule : MonoBehaviour
{
    protected DialogController Parent;
    protected string Name;
    protected List<DialogModule> Modules = new List<DialogModule>();

    protected RectTransform Rect;

    // Use this for initialization
    void Start()
    {

    }


    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Setup the Module
    /// </summary>
    /// <param name="name"></param>
    public virtual void Initialize( string name, DialogController parent, Vector2 pos )
    {
        Parent = parent;
        Name = name;
        gameObject.name = name;
        Rect = gameObject.GetComponent<RectTransform>();
        if ( Rect != null )
        {
            Rect.anchoredPosition = pos;
        }
    }
    public virtual void Terminate()
    {
        for ( int i = 0; i < Modules.Count; ++i )
            Modules[i].Terminate();
        Modules.Clear();
        Destroy( this.gameObject );
    }

    /// <summary>
    /// Try to create module
    /// </summary>
    /// <param name="name"></param>
    /// <param name="panel"></param>
    /// <returns></returns>
    public DialogModule AddModule( string name, GameObject panel, Vector2 pos = default( Vector2 ) )
    {
        return AddModule<DialogModule>( name, panel, pos );
    }

    public T AddModule<T>( string name, GameObject panel, Vector2 pos = default( Vector2 ) ) where T : DialogModule
    {
        T module = DialogManager.Instance.CreateModule<T>( name );
        if ( module == null )
        {
            Debug.LogError( "DialogModule Does not exist." );
            return null;
        }
        
        // we have the container module on our hand here, now we have to link it.
        module.gameObject.transform.SetParent( panel.transform, false );

        // initialize this module and add our relationship.
        module.Initialize( name, Parent, pos );
        Modules.Add( module );

        return module;
    }
}
