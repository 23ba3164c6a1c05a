/*
 * Scales every active Text under this object once at Start by screen width divided by 600.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontStabilizer : MonoBehaviour 
{
    int mHorzRes;
    int mVertRes;
    int mAdjustedFontSize;

    float mDefaultScreenHeight;
    float mDefaultScreenWidth = 600f;

	// Use this for initialization
	void Start () 
    {
        mHorzRes = Screen.width;
        Text[] texts = gameObject.GetComponentsInChildren<Text>();
        for (int i = 0; i < texts.Length; i++)
            SetFontSize(texts[i]);
	}
	

    void SetFontSize(Text t)
    {
        int oldFontSize = t.fontSize;
        float sizeFactor = (float)mHorzRes / mDefaultScreenWidth;
        // Rounds down: at width 900, size 15 becomes floor(22.5) = 22.
        mAdjustedFontSize = (int)Mathf.Floor(((float)oldFontSize) * sizeFactor);
        t.fontSize = mAdjustedFontSize;
    } 
}
