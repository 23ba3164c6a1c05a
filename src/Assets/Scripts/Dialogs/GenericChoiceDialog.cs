using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "GenericChoiceDialog": a question with confirm and cancel buttons. The body text shows only when
/// UseText is set; the confirm action runs once the dialog is gone.
/// </summary>
public class GenericChoiceDialog : DialogController
{
    public Text TitleText;
    public Text TextBody;
    public Text ConfirmText;
    public Text CancelText;
    public bool UseText = false;

    Action mConfirmAction;

    public void SetConfirmAction( Action action )
    {
        mConfirmAction = action;
    }

    public override void Enter()
    {
        base.Enter();
        TextBody.gameObject.SetActive( UseText );
        Entered();
    }

    public override void Exit( bool terminate )
    {
        base.Exit( terminate );
        Exited();
    }

    public void OnConfirm()
    {
        Action action = mConfirmAction;
        mConfirmAction = null;
        DialogManager.Instance.Remove( Name, action );
    }

    public void OnCancel()
    {
        mConfirmAction = null;
        DialogManager.Instance.Remove( Name );
    }
}
