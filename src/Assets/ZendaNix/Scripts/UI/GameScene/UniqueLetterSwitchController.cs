/*
 * Dialog controller for one unique-letter card. It holds the letter and its shown or hidden state,
 * and exposes them as display text and a card colour: white when shown, grey when hidden. Toggling
 * sends a UniqueLetterToggle signal carrying the inverted state instead of flipping it locally.
 * The state changes only through SetUp or Show.
 */
using UnityEngine;

public class UniqueLetterSwitchController : DialogController {
    public UniqueLetterSwitchController() {

    }

    public string UniqueLetter {
        get { return mLetter.ToString(); }
    }

    public Color CardColor {
        get {
            return (mShow ? Color.white : Color.grey);
        }
    }

    public string StateText {
        get {
            return (mShow ? "Show" : "Hide");
        }
    }

    #region Dialog Callbacks

    public override bool Initialize(string name) {
        base.Initialize(name);
        return true;
    }

    public void SetUp(LetterType type, bool show, bool available){
        mLetter = type;
        mShow = show;
    }

    public override void Terminate() {
        base.Terminate();
    }

    public override void Enter() {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate) {
        base.Exit(terminate);
        Exited();
    }
    #endregion

    public void ToggleLetter () {
        Logger.Log("Toggle Letter State: " + (mShow ? "Show" : "Hide"), 0, LogTag.Default);
        // mShow is not changed here, so it stays as is until Show or SetUp is called.
        Signal.Send(SigType.UniqueLetterToggle, mLetter, !mShow);
    }

    public void Show(bool show) {
        mShow = show;
    }

    #region Private

    private bool mShow;
    private LetterType mLetter;

    #endregion
}
