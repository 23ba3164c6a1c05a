/*
 * Confirmation dialog shown when the player asks to quit or restart a level. Initialize shows
 * either the heart-break animation or the infinite-lives image and parks the content below the
 * screen. Enter slides the content in and makes the back button act as keep playing.
 * SetCallingFunction must be called to choose the label and GiveUpAction. In restart mode it
 * spends a life at once, and HandleContinueButton refunds that life if the player keeps playing.
 * mClosing lets only the first choice made after Enter take effect.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine;

public class QuitConfirmController : DialogController {
    public GameObject Darken;
    public GameObject Content;
    public GameObject DestinationText;
    public SkeletonAnimation HeartBreak;

    public System.Action GiveUpAction;

    bool mRestarting;
    bool mClosing;      // give up or keep playing was chosen: later taps do nothing

    public GameObject InfiniteLivesImg;
    bool mInfinite;

    // ------------------------------------------------------------
    // Initialize
    // ------------------------------------------------------------
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // With infinite lives there is no life to lose, so the heart-break animation is hidden and
        // quitting skips it.
        if (LifeManager.Instance.HasInfinite) {
            HeartBreak.gameObject.SetActive(false);
            InfiniteLivesImg.SetActive(true);
            mInfinite = true;
        }
        else {
            HeartBreak.gameObject.SetActive(true);
            InfiniteLivesImg.SetActive(false);
            mInfinite = false;
        }

        // The content starts 1100 units down, the same distance that Enter slides it up and Exit
        // slides it back down.
        MoveBy(Content, new Vector3(0.0f, -1100.0f));
        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);

        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();
        
        Logger.Log("Init quit confirm");
        return true;
    }

    // ------------------------------------------------------------
    // Terminate
    // ------------------------------------------------------------
    public override void Terminate()
    {
        base.Terminate();
    }

    // ------------------------------------------------------------
    // Enter
    // ------------------------------------------------------------
    public override void Enter()
    {
        Logger.Log("Enter quit confirm");
        mClosing = false;
        SlideUp(Content, 1100.0f, 0.75f, Entered, 0.2f, EaseType.EaseOutQuint);
        // Passing Entered as the slide's callback marks the dialog entered only once the content
        // has arrived.
        Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.2f, EaseType.EaseOutSine);

        Signal.AddListener(SigType.BackButton, new Callback(HandleBackButton));

        base.Enter();
    }

    // ------------------------------------------------------------
    // Exit
    // ------------------------------------------------------------
    public override void Exit(bool terminate)
    {    
        Logger.Log("Exit quit confirm");
        SlideDown(Content, 1100.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart);
        // Exited is the fade's callback, so exit completes only when the darken fade ends.
        Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);

        // Removes the back-button listener added in Enter, so the back button stops continuing the
        // level once the dialog closes.
        Signal.RemoveListener(SigType.BackButton, new Callback(HandleBackButton));
        
        base.Exit(terminate);
    }

    // ------------------------------------------------------------
    // Exited
    // ------------------------------------------------------------
    public override void Exited()
    {
        base.Exited();
    }

    public void SetCallingFunction(bool restarting, bool episode) {
        Logger.Log("In set calling function");
        mRestarting = restarting;
        if (restarting) {
            DestinationText.GetComponent<Text>().text = Translator.Instance.GetCopy("ui_restart").ToUpper();

            GiveUpAction = HandleRestartLevel;

            // Restarting clears doom and charges a life before the player confirms;
            // HandleContinueButton refunds that life if the player keeps playing.
            LifeManager.Instance.RemoveDoom();
            LifeManager.Instance.UseLife();

            if (episode)
            {
                EpisodeManager.Instance.ProcessLevelFail();
            }
        }
        else {
            DestinationText.GetComponent<Text>().text = Translator.Instance.GetCopy("ui_quit").ToUpper();

            GiveUpAction = HandleQuitGame;
        }
    }

    public void HandleQuitButton(){
        if (mClosing) {
            return;
        }
        mClosing = true;

        if (mInfinite) {
            // With infinite lives the dialog closes immediately and GiveUpAction is passed along
            // with the removal.
            DialogManager.Instance.Remove("QuitConfirmDialog", GiveUpAction);
        }
        else {
            HeartBreak.AnimationName = "heartBreak";

            // Otherwise the dialog waits for the heartBreak Spine animation to end before closing,
            // so the player sees the life break.
            HeartBreak.state.End += delegate(Spine.AnimationState state, int trackIndex) {
                DialogManager.Instance.Remove("QuitConfirmDialog", GiveUpAction);
            };
        }
    }

    public void HandleQuitGame() {
        Game.Instance.CurrentLevel.LevelGiveUp(true);
    }

    public void HandleRestartLevel() {
        // The restart route depends on the level source: episode levels get a pre-game dialog set
        // up by EpisodeManager, editor levels reload their data directly, and any other level gets
        // a pre-game dialog for its level ID.
        if (Game.Instance.CurrentLevel.Source == LevelSource.Episode) {
            DialogManager.Instance.Show<PreGameController>("PreGameDialog", EpisodeManager.Instance.SetUpPreGameDialog);
        }
        else if (Game.Instance.CurrentLevel.Source == LevelSource.Editor) {
            Game.Instance.TransitionToEditorLevel(Game.Instance.CurrentLevel.Data);
        }
        else {
            DialogManager.Instance.Show<PreGameController>("PreGameDialog", SetUpDialog);
        }
    }

    void SetUpDialog(PreGameController ctrl) {
        ctrl.SetUpForNormalLevel(Game.Instance.CurrentLevel.Data.ID, true);
    }

    public void HandleContinueButton() {
        if (mClosing) {
            return;
        }
        mClosing = true;

        DialogManager.Instance.Remove("QuitConfirmDialog");

        // Undoes SetCallingFunction's restart charge by returning one life and setting doom again,
        // but only for episode levels.
        if (mRestarting) {
            bool startDoom = Game.Instance.CurrentLevel.Source == LevelSource.Episode;
            LifeManager.Instance.SetDoom(startDoom);
            Inventory.Add(RCRID.Life, 1);
        }

        // Brings back the HUD and resumes both the goals and the level that were paused behind the
        // dialog.
        DialogManager.Instance.Show("GameHUD");

        Globals.Level.Goals.ResumeGame();
        Game.Instance.CurrentLevel.Resume(true, false);
    }

    void HandleBackButton() {
        // Back means keep playing and goes through the same mClosing guard.
        HandleContinueButton();
    }
}
