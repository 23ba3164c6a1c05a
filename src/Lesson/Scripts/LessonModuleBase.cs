/*
 * Drives a paged lesson. Initialize resets the container's position, Begin opens frame 0, and Move
 * steps CurrentFrame one page left or right while a half-second tween slides the container. While
 * a tween runs, mMovingFrame blocks further moves. The tween's end action calls StartFrame for the
 * new frame, which clears that flag and kills the tracked sets. LoopSet records each set in mSets
 * so that StartFrame and Terminate can stop it.
 */
using RedTween;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LessonModule : MonoBehaviour {

    // Public variables
    public int TotalFrames;

    // Private variables
    protected int CurrentFrame;
    bool mMovingFrame;
    public GameObject MainContainer;
    RectTransform mMainRect;
    public List<string> PageMessages;

    // Track sets
    protected List<Set> mSets = new List<Set>();

    // Called from Lesson
    public virtual void Initialize() {
        mMainRect = MainContainer.GetComponent<RectTransform>();
        mMainRect.anchoredPosition = Vector2.zero;
    }

    public void Begin() {
        StartFrame(0);
    }

    public virtual void Terminate() {

        // Destroy all sets
        for (int i=0;i< mSets.Count; i++) {
            mSets[i].Kill();
        }
    }

    // Override to handle start of frame
    protected virtual void StartFrame(int frame) {

        // Set no moving
        mMovingFrame = false;

        // Kill all active sets
        for (int i = 0; i < mSets.Count; i++) {
            mSets[i].Kill();
        }
        mSets.Clear();
    }

    public bool Move(bool right, out int frame, out string message) {
        frame = CurrentFrame;
        message = string.Empty;

        // Moving forward passes -700 on x and moving back passes +700, so two forward moves from
        // frame 0 add up to -1400.
        float dist = 700;

        if (mMovingFrame) {
            return false;
        }

        if (right) {

            // Can you move?
            if (CurrentFrame + 1 == TotalFrames) {
                return false;
            }

            // Move to next tutorial
            CurrentFrame++;
            mMovingFrame = true;

            // Move out current
            Set moveOut = RedTween.RedTween.CreateSet("MoveFramesRight", null);
            moveOut.AddTrack(0).AddUIMoveBy(mMainRect, new Vector2(-dist, 0), 0.5f, EaseType.EaseInOutQuart);
            LoopSet(moveOut, () => {
                StartFrame(CurrentFrame);
            });
        }
        else {

            // Can you move?
            if (CurrentFrame == 0) {
                return false;
            }

            // Move to previous tutorial
            CurrentFrame--;
            mMovingFrame = true;

            // Move out current
            Set moveOut = RedTween.RedTween.CreateSet("MoveFramesLeft", null);
            moveOut.AddTrack(0).AddUIMoveBy(mMainRect, new Vector2(dist, 0), 0.5f, EaseType.EaseInOutQuart);
            LoopSet(moveOut, () => {
                StartFrame(CurrentFrame);
            });
        }

        // The frame and message returned are for the new frame, even though the tween has not
        // finished and StartFrame has not yet run.
        frame = CurrentFrame;

        // A page with no matching entry in PageMessages gets an empty message.
        if (PageMessages.Count > CurrentFrame && CurrentFrame >= 0) {
            message = PageMessages[CurrentFrame];
        }
        else {
            message = string.Empty;
        }

        return true;
    }

    protected void LoopSet(Set redSet, Action initAction) {

        mSets.Add(redSet);

        // The set removes itself before initAction runs, so StartFrame does not kill the set that
        // is just ending.
        redSet.SetEndAction(delegate {
            mSets.Remove(redSet);

            if (initAction != null) {
                initAction();
            }
        });

        redSet.Play();
    }
}
