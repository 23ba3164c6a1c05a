/*
 * Shows a theme banner and title in a panel at the top of the screen. Initialize parks TopContent
 * 250 units above its place, and Enter reports Entered at once, so the panel stays off-screen
 * until Show slides it down. Hide and Exit slide it back up and report Exited. SetData stores the
 * theme, and SetTint derives the banner sprite and tint from it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;

public class SliceCompleteController : DialogController
{
    public Image Banner;
    public Text Title;
    public GameObject TopContent;

    private LifeFocusType mTheme;

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        MoveBy(TopContent, new Vector3(0.0f, 250.0f, 0.0f));

        return true;
    }

    public void SetData(LifeFocusType theme)
    {
        mTheme = theme;

        Banner.sprite = ResourceManager.GetSprite("ThemeBanner_" + theme.ToString());
        // The key is "mood_" plus the lowercased natural theme name, so a name "Work" gives
        // "mood_work".
        Title.text = Translator.Instance.GetCopy("mood_" + GameUtils.GetNaturalThemeName(theme).ToLower()).ToUpper();
        // SetTint reads mTheme and replaces the sprite set just above with the theme icon.
        SetTint();
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        SlideUp(TopContent, 250.0f, 0.75f, Exited, 0.0f, EaseType.EaseOutQuart);
    }

    public void Show()
    {
        SlideDown(TopContent, 250.0f, 0.5f, null, 0.0f, EaseType.EaseOutQuad);
    }

    public void Hide()
    {
        SlideUp(TopContent, 250.0f, 0.75f, Exited, 0.0f, EaseType.EaseOutQuart);
    }

    public void SpinTheWheel()
    {
    }

    public void SetTint()
    {
        Banner.sprite = ResourceManager.GetSprite("ThemeIcon_" + GameUtils.GetThemeColorName(mTheme));
        Color tint = ColorUtils.GetThemeShadowColor(mTheme);
        // Keeps the shadow colour's RGB but forces alpha to 0.5.
        tint = new Color(tint.r, tint.g, tint.b, 0.5f);
        Banner.color = tint;
    }
}
