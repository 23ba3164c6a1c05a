/*
 * Maps each UI theme (LifeFocusType) to the colours and gradient materials its screens are tinted
 * with, and maps each level-editor save status to the colour of its light. Colours come from fixed
 * per-theme tables read through Lookup, so a theme absent from a table gets that table's None
 * entry instead of an error. Materials are not held here. Each material method builds a Resources
 * path from kMaterialsPath and a fixed prefix, and themed ones add the theme's art name from
 * mThemeArtNames; the material is loaded anew on every call. Nothing changes after the static
 * tables are built, so the methods need no call order.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The colours and gradient materials of the themed UI: one entry per theme (LifeFocusType) or save status.
/// Materials are art in Resources (Materials/...).
/// </summary>
public static class ColorUtils
{
	/// <summary>
	/// Prefix of every material path below, so the assets sit in a Materials folder under a
	/// Resources folder; for example LargeDialogThemedGradient(LifeFocusType.Nature) loads
	/// "Materials/LargeDialogGradient_Green".
	/// </summary>
	private const string kMaterialsPath = "Materials/";

	// Name of each theme in its art's file names (as the ThemeIcon_ sprites are named).
	private static readonly Dictionary<LifeFocusType, string> mThemeArtNames = new Dictionary<LifeFocusType, string>
	{
		{ LifeFocusType.None,         "Default" },
		{ LifeFocusType.Creativity,   "Yellow" },
		{ LifeFocusType.Nature,       "Green" },
		{ LifeFocusType.Spirituality, "Blue" },
		{ LifeFocusType.Wellness,     "Pink" },
		{ LifeFocusType.Knowledge,    "Purple" },
		{ LifeFocusType.Love,         "Red" },
		{ LifeFocusType.Event,        "Event" },
		{ LifeFocusType.Disabled,     "Disabled" },
	};

	// Buttons and other coloured graphics of a themed dialog.
	private static readonly Dictionary<LifeFocusType, Color> mButtonColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(74, 144, 226) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(255, 194, 51) },
		{ LifeFocusType.Nature,       Utils.PSDColor(111, 191, 74) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(38, 186, 196) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(240, 115, 170) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(146, 96, 204) },
		{ LifeFocusType.Love,         Utils.PSDColor(230, 70, 80) },
		{ LifeFocusType.Event,        Utils.PSDColor(250, 130, 40) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(110, 110, 110) },
	};

	// Theme icons (quote browser filters).
	private static readonly Dictionary<LifeFocusType, Color> mIconColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(67, 130, 203) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(230, 175, 46) },
		{ LifeFocusType.Nature,       Utils.PSDColor(100, 172, 67) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(34, 167, 176) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(216, 104, 153) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(131, 86, 184) },
		{ LifeFocusType.Love,         Utils.PSDColor(207, 63, 72) },
		{ LifeFocusType.Event,        Utils.PSDColor(225, 117, 36) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(99, 99, 99) },
	};

	// Centre of a theme marker: the icon shown before a level has a score.
	private static readonly Dictionary<LifeFocusType, Color> mMarkerCenterColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(119, 172, 233) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(255, 209, 102) },
		{ LifeFocusType.Nature,       Utils.PSDColor(147, 207, 119) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(92, 203, 211) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(244, 150, 191) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(173, 136, 217) },
		{ LifeFocusType.Love,         Utils.PSDColor(236, 116, 124) },
		{ LifeFocusType.Event,        Utils.PSDColor(251, 161, 94) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(146, 146, 146) },
	};

	// Folds of the banner, behind its front.
	private static readonly Dictionary<LifeFocusType, Color> mRearBannerColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(52, 101, 158) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(178, 136, 36) },
		{ LifeFocusType.Nature,       Utils.PSDColor(78, 134, 52) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(27, 130, 137) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(168, 80, 119) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(102, 67, 143) },
		{ LifeFocusType.Love,         Utils.PSDColor(161, 49, 56) },
		{ LifeFocusType.Event,        Utils.PSDColor(175, 91, 28) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(77, 77, 77) },
	};

	// The pale card the score sits on.
	private static readonly Dictionary<LifeFocusType, Color> mScoreCardColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(228, 238, 251) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(255, 246, 224) },
		{ LifeFocusType.Nature,       Utils.PSDColor(233, 245, 228) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(222, 245, 246) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(253, 234, 242) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(239, 231, 247) },
		{ LifeFocusType.Love,         Utils.PSDColor(251, 227, 229) },
		{ LifeFocusType.Event,        Utils.PSDColor(254, 236, 223) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(233, 233, 233) },
	};

	// Shadow tint under a theme banner.
	private static readonly Dictionary<LifeFocusType, Color> mShadowColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(33, 65, 102) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(115, 87, 23) },
		{ LifeFocusType.Nature,       Utils.PSDColor(50, 86, 33) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(17, 84, 88) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(108, 52, 76) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(66, 43, 92) },
		{ LifeFocusType.Love,         Utils.PSDColor(104, 32, 36) },
		{ LifeFocusType.Event,        Utils.PSDColor(112, 58, 18) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(50, 50, 50) },
	};

	// The play triangle on the play button.
	private static readonly Dictionary<LifeFocusType, Color> mPlayIconColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(59, 115, 181) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(204, 155, 41) },
		{ LifeFocusType.Nature,       Utils.PSDColor(89, 153, 59) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(30, 149, 157) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(192, 92, 136) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(117, 77, 163) },
		{ LifeFocusType.Love,         Utils.PSDColor(184, 56, 64) },
		{ LifeFocusType.Event,        Utils.PSDColor(200, 104, 32) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(88, 88, 88) },
	};

	// Solve screen background: solid back.
	private static readonly Dictionary<LifeFocusType, Color> mSolveSolidColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(41, 79, 124) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(140, 107, 28) },
		{ LifeFocusType.Nature,       Utils.PSDColor(61, 105, 41) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(21, 102, 108) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(132, 63, 94) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(80, 53, 112) },
		{ LifeFocusType.Love,         Utils.PSDColor(127, 38, 44) },
		{ LifeFocusType.Event,        Utils.PSDColor(138, 72, 22) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(61, 61, 61) },
	};

	// Solve screen background: gradient.
	private static readonly Dictionary<LifeFocusType, Color> mSolveGradientColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(74, 144, 226) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(255, 194, 51) },
		{ LifeFocusType.Nature,       Utils.PSDColor(111, 191, 74) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(38, 186, 196) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(240, 115, 170) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(146, 96, 204) },
		{ LifeFocusType.Love,         Utils.PSDColor(230, 70, 80) },
		{ LifeFocusType.Event,        Utils.PSDColor(250, 130, 40) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(110, 110, 110) },
	};

	// Solve screen background: glow.
	private static readonly Dictionary<LifeFocusType, Color> mSolveGlowColors = new Dictionary<LifeFocusType, Color>
	{
		{ LifeFocusType.None,         Utils.PSDColor(164, 200, 240) },
		{ LifeFocusType.Creativity,   Utils.PSDColor(255, 224, 153) },
		{ LifeFocusType.Nature,       Utils.PSDColor(183, 223, 164) },
		{ LifeFocusType.Spirituality, Utils.PSDColor(146, 220, 226) },
		{ LifeFocusType.Wellness,     Utils.PSDColor(248, 185, 212) },
		{ LifeFocusType.Knowledge,    Utils.PSDColor(200, 176, 230) },
		{ LifeFocusType.Love,         Utils.PSDColor(242, 162, 168) },
		{ LifeFocusType.Event,        Utils.PSDColor(252, 192, 148) },
		{ LifeFocusType.Disabled,     Utils.PSDColor(182, 182, 182) },
	};

	// Light of the level editor's save state.
	private static readonly Dictionary<ColorStatus, Color> mStatusColors = new Dictionary<ColorStatus, Color>
	{
		{ ColorStatus.Transparent, Color.clear },
		{ ColorStatus.Warning,     Utils.PSDColor(255, 200, 40) },
		{ ColorStatus.Error,       Utils.PSDColor(220, 50, 50) },
	};

	#region Colors
	/// <summary>
	/// Tint for a themed dialog's buttons and other coloured graphics, read from mButtonColors with
	/// the None fallback of Lookup.
	/// </summary>
	public static Color LifeFocusButtonColor(LifeFocusType theme)
	{
		return Lookup(mButtonColors, theme);
	}

	/// <summary>
	/// Tint of the theme icons used as quote browser filters; each entry is a little darker than
	/// the same theme's button colour.
	/// </summary>
	public static Color GetThemeIconColor(LifeFocusType theme)
	{
		return Lookup(mIconColors, theme);
	}

	/// <summary>
	/// Centre colour of a theme marker, the lightest of the theme's marker-related tints here.
	/// </summary>
	public static Color GetThemeMarkerCenterColor(LifeFocusType theme)
	{
		return Lookup(mMarkerCenterColors, theme);
	}

	/// <summary>
	/// Darker tint for the banner folds, so the folds read as lying behind the front of the banner.
	/// </summary>
	public static Color PreGameRearBannerColor(LifeFocusType theme)
	{
		return Lookup(mRearBannerColors, theme);
	}

	/// <summary>
	/// Pale tint behind the score; Disabled gives a light grey rather than a theme colour.
	/// </summary>
	public static Color PreGameScoreCardColor(LifeFocusType theme)
	{
		return Lookup(mScoreCardColors, theme);
	}

	/// <summary>
	/// Darkest tint of each theme, for the shadow under its banner.
	/// </summary>
	public static Color GetThemeShadowColor(LifeFocusType theme)
	{
		return Lookup(mShadowColors, theme);
	}

	/// <summary>
	/// Tint of the play triangle, taken from its own table rather than derived from the button
	/// colour.
	/// </summary>
	public static Color PlayIconColor(LifeFocusType theme)
	{
		return Lookup(mPlayIconColors, theme);
	}

	/// <summary>
	/// The three colours of the solve screen's background for the theme.
	/// </summary>
	public static void SolveColors(LifeFocusType theme, out Color solid, out Color gradient, out Color glow)
	{
		// The three reads are independent lookups, so a theme missing from one table falls back to
		// None for that colour alone while the other two keep the theme's own entries.
		solid = Lookup(mSolveSolidColors, theme);
		// mSolveGradientColors holds the same values as mButtonColors, but it is a separate table:
		// a change to a button colour leaves the solve gradient as it was.
		gradient = Lookup(mSolveGradientColors, theme);
		// The glow table holds the palest solve colour for each theme, set against the darker
		// solid back read two lines up.
		glow = Lookup(mSolveGlowColors, theme);
	}

	/// <summary>
	/// Unlike the theme colours there is no None fallback here. Transparent maps to Color.clear,
	/// and any status not listed in mStatusColors also gives Color.clear, so its light does not
	/// show.
	/// </summary>
	public static Color GetColorForStatus(ColorStatus status)
	{
		Color color;
		return mStatusColors.TryGetValue(status, out color) ? color : Color.clear;
	}
	#endregion

	#region Materials
	/// <summary>
	/// The gradient of the plain (unthemed) dialogs.
	/// </summary>
	public static Material GenericMaterial()
	{
		// Resources.Load gives null when no material sits at the path, and that null is passed on
		// to the caller unchanged.
		return Resources.Load<Material>(kMaterialsPath + "DialogGradient_Generic");
	}

	public static Material LargeDialogThemedGradient(LifeFocusType theme)
	{
		// The file suffix is the theme's art name, not the enum name: Love loads
		// "LargeDialogGradient_Red", and a theme not in mThemeArtNames loads
		// "LargeDialogGradient_Default".
		return Resources.Load<Material>(kMaterialsPath + "LargeDialogGradient_" + Lookup(mThemeArtNames, theme));
	}

	public static Material ScoreBannerCenterGradient(LifeFocusType theme)
	{
		// The centre, left and right banner pieces all take the same art-name suffix, so a theme's
		// three pieces come from one colour family of assets.
		return Resources.Load<Material>(kMaterialsPath + "ScoreBannerCenter_" + Lookup(mThemeArtNames, theme));
	}

	public static Material ScoreBannerLeftGradient(LifeFocusType theme)
	{
		// Same lookup as the centre piece with a different prefix; for Wellness this loads
		// "Materials/ScoreBannerLeft_Pink".
		return Resources.Load<Material>(kMaterialsPath + "ScoreBannerLeft_" + Lookup(mThemeArtNames, theme));
	}

	public static Material ScoreBannerRightGradient(LifeFocusType theme)
	{
		// For Disabled this loads "Materials/ScoreBannerRight_Disabled", since that theme keeps
		// its own name in mThemeArtNames.
		return Resources.Load<Material>(kMaterialsPath + "ScoreBannerRight_" + Lookup(mThemeArtNames, theme));
	}

	/// <summary>
	/// The gradient of the side menu's panel.
	/// </summary>
	public static Material MenuPanelMaterial()
	{
		// Unthemed, so every caller gets the same asset path whatever theme is active.
		return Resources.Load<Material>(kMaterialsPath + "MenuPanelGradient");
	}

	/// <summary>
	/// The gradient of the side menu's tab of that number (from 1).
	/// </summary>
	public static Material MenuTabMaterial(int tab)
	{
		// The number goes into the name as written, with no range check: tab 3 loads
		// "Materials/MenuTabGradient_3", and a number with no matching asset gives null.
		return Resources.Load<Material>(kMaterialsPath + "MenuTabGradient_" + tab);
	}
	#endregion

	// An entry of a theme table; a theme missing from it reads as None.
	private static T Lookup<T>(Dictionary<LifeFocusType, T> table, LifeFocusType theme)
	{
		// T is Color for the colour tables and string for mThemeArtNames, so this one lookup
		// serves both the colour methods and the material paths.
		T value;
		// TryGetValue returns the theme's own entry when there is one; otherwise the None entry is
		// read with the indexer. Every theme table here has a None entry, so that read finds a
		// value. A table added without one would throw KeyNotFoundException for an unlisted theme.
		// Example: a theme absent from mShadowColors gets the None shadow, PSDColor(33, 65, 102).
		return table.TryGetValue(theme, out value) ? value : table[LifeFocusType.None];
	}
}
