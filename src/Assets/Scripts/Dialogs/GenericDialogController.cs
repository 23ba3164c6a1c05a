using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "GenericDialog": a message with an OK button. SetData gives the message, what to do once it is
/// closed, and whether it darkens what is behind it.
/// </summary>
public class GenericDialogController : DialogController
{
    public Text Message;
    public GameObject Darken;

    Action mOnClose;

    public void SetData( string message, Action onClose = null, bool darken = true )
    {
        Message.text = message;
        mOnClose = onClose;
        if ( Darken != null )
            Darken.SetActive( darken );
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

    public void OnOk()
    {
        Action onClose = mOnClose;
        mOnClose = null;
        DialogManager.Instance.Hide( Name, onClose );
    }
}
