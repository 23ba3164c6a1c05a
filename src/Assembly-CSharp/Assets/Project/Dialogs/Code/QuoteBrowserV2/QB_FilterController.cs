/*
 * A single theme filter button in the quote browser: it draws its icon and caption for a
 * LifeFocusType, passes presses to the parent QuoteBrowserController, and switches between a
 * selected and an unselected look. SetData stores the type and paints the unselected look, Select
 * recolors over it, and Unselect repaints through SetData, so SetData must have run before either
 * of them.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_FilterController : DialogController {

    public Image	Base;
    public Image    Icon;
    public Text     ThemeText;

    /// <summary>
    /// Type shown by this button, kept so Select, Unselect and HandlePress can reuse it.
    /// </summary>
    LifeFocusType mType;

    // ------------------------------------------------------------
    // Initialize
    // ------------------------------------------------------------
    public override bool Initialize(string name)
    {
        base.Initialize(name);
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
        base.Enter();
        Entered();
    }

    // ------------------------------------------------------------
    // Exit
    // ------------------------------------------------------------
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void SetData(LifeFocusType type) {
        mType = type;

        // Disabled stands for the all-quotes filter; any other type builds its sprite name as
        // "Icon_" plus the natural theme name, and its caption key as "mood_" plus that name in
        // lower case.
        if (type != LifeFocusType.Disabled) {
            string lifeFocusTypeName = GameUtils.GetNaturalThemeName( type );
            Icon.sprite = ResourceManager.GetSprite("Icon_" + lifeFocusTypeName);
            Icon.color = ColorUtils.GetThemeIconColor(type);
            ThemeText.text = Translator.Instance.GetCopy("mood_" + lifeFocusTypeName.ToLower()).ToUpper();
        }
        else { //must be all icon
            Icon.sprite = ResourceManager.GetSprite("Icon_AllQuotes");
            Icon.color = ColorUtils.GetThemeIconColor(type);
            ThemeText.text = Translator.Instance.GetCopy("ui_all").ToUpper();
        }

        // These three lines restore the unselected look: an opaque white base, the default
        // material and grey caption text.
        Base.GetComponent<Image>().color = new Color(1, 1, 1, 1);
        Base.material = null;
        ThemeText.color = Utils.PSDColor(92, 92, 92);
    }
    
    public void HandlePress() {
        QuoteBrowserController ctrl = ModuleParent as QuoteBrowserController;
        // Presses are ignored while the filter strip is sliding, and also when the parent is not a
        // QuoteBrowserController.
        if (ctrl != null && !ctrl.SlidingFilters) {
            ctrl.SelectFilter( mType );
        }
    }

    public void Select()
    {
        // Selected look: the base takes the theme color, and the icon and caption turn white.
        Base.GetComponent<Image>().color = ColorUtils.GetThemeIconColor(mType);
        Icon.GetComponentInChildren<Image>().color = Color.white;
        ThemeText.GetComponentInChildren<Text>().color = Color.white;
    }

    public void Unselect() {
        SetData(mType);
    }
}
