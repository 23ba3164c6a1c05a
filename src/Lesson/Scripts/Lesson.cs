/*
 * Runs a lesson popup. Initialize points the canvases at the UI camera, loads the icon and fetches
 * a module from LessonManager. It then builds the page dots and the three message labels and
 * tweens the panels in, starting the module only when that tween ends. Move asks the module to
 * change page and, if it succeeds, animates the dots and slides the messages. HandleClose tweens
 * everything out and then asks LessonManager to end the lesson. Terminate stops the module, runs
 * the callback, kills the Sets in mSets and destroys the object. Each tween Set is added to mSets
 * before it plays and removes itself when it ends, so Terminate can kill any still running.
 */
using RedTween;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Lesson : MonoBehaviour {

    // Public variables
    public Image Darken;
    public RectTransform CancelButton;
    public List<Canvas> Canvases;
    public List<RectTransform> Panels;
    LessonModule mLessonModule;
    public GameObject ModuleContainer;
    bool mAnimating;
    public GameObject PageDot;
    public GameObject PageDotArea;
    List<Image> mPageDots;
    int mActiveDot;
    List<Set> mSets;
    public List<Text> Messages;
    public RectTransform MessageArea;
    /// <summary>
    /// Spacing between the three message slots, which sit at -850, 0 and 850 inside MessageArea.
    /// </summary>
    float mMessageDistance = 850;
    public Image LessonIcon;

    // Setup on launch
    public void Initialize(LessonType type) {

        mSets = new List<Set>();

        // Adjust canvas to be on top of main camera
        for (int i = 0; i < Canvases.Count; i++) {
            Canvases[i].worldCamera = CameraManager.Instance.GetCamera("UI");
        }

        // Icon
        LessonIcon.sprite = ResourceManager.GetSprite("LessonIcon_" + type.ToString());
        // No sprite is named after this lesson type, so the icon is hidden instead of showing an
        // empty image.
        if (LessonIcon.sprite == null) {
            LessonIcon.gameObject.SetActive(false);
        }

        // Fetch correct module
        mLessonModule = LessonManager.Instance.GetModule(type);
        // Passing false keeps the module's local layout instead of its world position.
        mLessonModule.transform.SetParent(ModuleContainer.transform, false);
        mLessonModule.Initialize();

        // Page dot tracking
        SetupPageDots();
        SetupMessages();

        // Animate panels moving in
        MoveThingsIn();
    }

    // Move panels into place
    void MoveThingsIn() {

        // Start at default pos
        Darken.color = new Color(0, 0, 0, 0);
        // The cancel button starts at y 100 and moves by -120 to y -20. HandleClose moves it back
        // by +120.
        CancelButton.anchoredPosition = new Vector2(20, 100);

        // The module's Begin runs only after the move-in set has finished.
        Set moveIn = RedTween.RedTween.CreateSet("MoveInLesson", delegate {
            mLessonModule.Begin();
        });

        // Hide cancel button
        moveIn.Track(0).AddUIMoveBy(CancelButton, new Vector3(0, -120), 0.3f, EaseType.EaseOutQuint);

        // Panel movement
        for (int i = 0; i < Panels.Count; i++) {
            // Each panel starts 1000 units above its place and moves down 1000 to y 0. HandleClose
            // moves it down another 1000.
            Panels[i].anchoredPosition = new Vector2(0, 1000);
            moveIn.Track(i+1).AddUIMoveBy(Panels[i], new Vector3(0, -1000), 0.7f, EaseType.EaseOutBack);
        }

        // Darken
        moveIn.Track(Panels.Count + 1).AddStepFunction(FadeIn, 0.5f, EaseType.Linear);

        // On end
        moveIn.SetEndAction(delegate {
            mSets.Remove(moveIn);
        });

        // Launch it
        mSets.Add(moveIn);
        moveIn.Play();
    }

    // Fade in
    void FadeIn(float f) {
        // The alpha goes from 0 to 0.75. FadeOut feeds 1 - f, so it runs from 0.75 back to 0.
        Darken.color = new Color(0, 0, 0, f * 0.75f);
    }

    void FadeOut(float f) {
        FadeIn(1 - f);
    }

    // Called before destroy
    public void Terminate(Action onComplete) {

        mLessonModule.Terminate();

        // The callback runs before the sets are killed and the object is destroyed.
        if (onComplete != null) {
            onComplete();
        }

        // Destroy all sets
        for (int i = 0; i < mSets.Count; i++) {
            mSets[i].Kill();
        }

        Destroy(this.gameObject);
    }

    public void HandleClose() {

        // This shouldn't be a problem, but just in case
        if (mAnimating) {
            return;
        }
        // Blocks a second close until the first move-out set has finished. Its end callback clears
        // this flag.
        mAnimating = true;

        Set moveout = RedTween.RedTween.CreateSet("MoveInLesson", delegate {
            LessonManager.Instance.EndLesson();
            mAnimating = false;
        });

        // Fade darken out
        moveout.Track(0).AddStepFunction(FadeOut, 0.5f, EaseType.Linear);

        // Panel movement
        for (int i = 0; i < Panels.Count; i++) {
            moveout.Track(i + 1).AddUIMoveBy(Panels[i], new Vector3(0, -1000), 0.5f, EaseType.EaseInCubic);
        }

        // Show Cancel button
        moveout.Track(Panels.Count + 1).AddUIMoveBy(CancelButton, new Vector3(0, 120), 0.3f, EaseType.EaseInQuint);

        // On end
        moveout.SetEndAction(delegate {
            mSets.Remove(moveout);
        });

        // Launch it
        mSets.Add(moveout);
        moveout.Play();
    }

    public void Move(bool right) {

        string message;
        int dot;
        // When the module refuses the move, the dots and messages stay as they are.
        if (mLessonModule.Move(right, out dot, out message)) {
            ActivatePageDot(dot);
            MoveMessages(right, message);
        }
    }

    void SetupMessages() {

        Messages[0].GetComponent<RectTransform>().anchoredPosition = new Vector2(-mMessageDistance, 0);
        // Page messages hold a literal backslash-n, which is turned into a real line break.
        Messages[1].text = mLessonModule.PageMessages[0].Replace("\\n", "\n");
        Messages[2].GetComponent<RectTransform>().anchoredPosition = new Vector2(mMessageDistance, 0);
    }

    void MoveMessages(bool right, string newMessage) {

        newMessage = newMessage.Replace("\\n", "\n");

        // The three labels rotate. The new text goes into the right label, and the left label
        // moves to the end of the list. It is pushed 3 × 850 = 2550 to the right, for example from
        // -850 to 1700. MessageArea then slides 850 left, so the new text lands in the centre.
        if (right) {
            Text oldText = Messages[0];
            Messages[2].text = newMessage;
            RectTransform rect = oldText.GetComponent<RectTransform>();

            Messages.RemoveAt(0);
            Messages.Add(oldText);

            // Adjust to match
            Vector2 pos = rect.anchoredPosition;
            pos.x += mMessageDistance * 3;
            rect.anchoredPosition = pos;

            // Move set
            Set rightSet = RedTween.RedTween.CreateSet("textRight", null);
            rightSet.Track(0).AddUIMoveBy(MessageArea, new Vector2(-mMessageDistance, 0), 0.5f, EaseType.EaseInOutQuart);

            rightSet.SetEndAction(delegate {
                mSets.Remove(rightSet);
            });

            mSets.Add(rightSet);
            rightSet.Play();
        }
        else {
            // Mirror of the right case. The new text goes into the left label, and the right label
            // is moved to the front and pushed 2550 to the left.
            Text oldText = Messages[2];
			Messages[0].text = newMessage;
            RectTransform rect = oldText.GetComponent<RectTransform>();

            Messages.RemoveAt(2);
            Messages.Insert(0, oldText);

            // Adjust to match
            Vector2 pos = rect.anchoredPosition;
            pos.x -= mMessageDistance * 3;
            rect.anchoredPosition = pos;

            // Move set
            Set leftSet = RedTween.RedTween.CreateSet("textLeft", null);
            leftSet.Track(0).AddUIMoveBy(MessageArea, new Vector2(mMessageDistance, 0), 0.5f, EaseType.EaseInOutQuart);

            leftSet.SetEndAction(delegate {
                mSets.Remove(leftSet);
            });

            mSets.Add(leftSet);
            leftSet.Play();
        }
    }

    void SetupPageDots() {

        mPageDots = new List<Image>();
        int pages = mLessonModule.TotalFrames;
        // With a single page the template dot is hidden and no dots are built.
        if (pages == 1) {
            PageDot.SetActive(false);
            return;
        }

        // First dot set
        mPageDots.Add(PageDot.GetComponent<Image>());

        // The rest
        for (int i = 1; i < pages; i++) {
            GameObject go = Instantiate(PageDot);
            go.transform.SetParent(PageDotArea.transform, false);
            mPageDots.Add(go.GetComponent<Image>());
        }

        // Move into place
        float padding = 27;
        for (int i = 0; i < pages; i++) {
            RectTransform rect = mPageDots[i].GetComponent<RectTransform>();

            // Get our offset
            float offset = padding * pages * 0.5f;
            // With 4 pages the offset is 27 × 4 × 0.5 = 54, so the dots land at x -54, -27, 0 and
            // 27.
            rect.anchoredPosition = new Vector2((padding * i) - offset, 0);

            // Dark across the board
            mPageDots[i].color = new Color(0f, 0f, 0f, 0.5f);
        }

        // First one light
        mPageDots[0].color = Color.white;
    }

    void ActivatePageDot(int index) {

        // mActiveDot starts at 0, which matches the first dot lit in SetupPageDots.
        if (mActiveDot == index) {
            return;
        }

        Set fadeOut = RedTween.RedTween.CreateSet("fadeOutBlip", null);
        // The indices are copied into locals so each closure keeps the dot it was made for, even
        // after mActiveDot changes.
        int oldDot = mActiveDot;
        fadeOut.Track(0).AddStepFunction(delegate (float f) {
            float c = (1f-f);
            // The old dot goes from white at alpha 1 to black at alpha 0.5.
            mPageDots[oldDot].color = new Color(c, c, c, 1f - (f * 0.5f));
        }, 0.3f, EaseType.Linear);

        mActiveDot = index;
        int newDot = mActiveDot;
        fadeOut.Track(1).AddStepFunction(delegate (float f) {

            // The new dot goes from black at alpha 0.5 to white at alpha 1.
            mPageDots[newDot].color = new Color(f, f, f, (f * 0.5f) + 0.5f);
        }, 0.3f, EaseType.Linear);

        // On end
        fadeOut.SetEndAction(delegate {
            mSets.Remove(fadeOut);
        });

        // Launch it
        mSets.Add(fadeOut);
        fadeOut.Play();
    }
}
