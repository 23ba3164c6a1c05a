// Stand-in of Unity's UI (UnityEngine.UI): the components as plain state. A Button's onClick is
// invoked by Press, as a touch would; nothing is drawn.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	/// <summary>
	/// Components hold plain fields; Button.Press checks IsInteractable, which walks up the parents
	/// for a blocking CanvasGroup, and the Toggle and InputField setters fire their events only on
	/// a change.
	/// </summary>
	public class UIBehaviour : MonoBehaviour { }

	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		public Material material;
		public bool raycastTarget = true;

		public RectTransform rectTransform { get { return transform as RectTransform; } }
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		public string text = "";
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool resizeTextForBestFit;
		public int resizeTextMinSize = 10;
		public int resizeTextMaxSize = 40;
		public float lineSpacing = 1f;
		public bool supportRichText = true;

		/// The height the text needs: its lines at the font size.
		public float preferredHeight { get { return (string.IsNullOrEmpty(text) ? 0 : text.Split('\n').Length) * fontSize * lineSpacing; } }
		/// <summary>
		/// Each character counts as 0.6 of the font size, while Unity measures the font's glyphs.
		/// </summary>
		public float preferredWidth { get { return (text ?? "").Length * fontSize * 0.6f; } }
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		public Sprite sprite;
		public Type type;
		public float fillAmount = 1f;
		public bool preserveAspect;
		/// <summary>
		/// Unity keeps overrideSprite apart from sprite and falls back to sprite when it is unset;
		/// here both read and write sprite.
		/// </summary>
		public Sprite overrideSprite { get { return sprite; } set { sprite = value; } }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture;
	}

	[Serializable]
	public struct ColorBlock
	{
		public Color normalColor;
		public Color highlightedColor;
		public Color pressedColor;
		public Color disabledColor;
		public float colorMultiplier;
		public float fadeDuration;

		public static ColorBlock defaultColorBlock
		{
			get { return new ColorBlock { normalColor = Color.white, highlightedColor = Color.white, pressedColor = new Color(0.78f, 0.78f, 0.78f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1f, fadeDuration = 0.1f }; }
		}
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public ColorBlock colors = ColorBlock.defaultColorBlock;

		public bool IsInteractable()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				CanvasGroup g = t.GetComponent<CanvasGroup>();
				if (g != null && g.enabled && !g.interactable)
					return false;
			}
			return interactable && isActiveAndEnabled;
		}
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// A touch on the button: invokes onClick when the button can be used; false when it cannot.
		public bool Press()
		{
			if (!IsInteractable())
				return false;
			onClick.Invoke();
			return true;
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool> { }

		bool mIsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public Graphic graphic;

		public bool isOn
		{
			get { return mIsOn; }
			set
			{
				if (mIsOn == value)
					return;
				mIsOn = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> { }

		[Serializable]
		public class SubmitEvent : UnityEvent<string> { }

		string mText = "";
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		public SubmitEvent onEndEdit = new SubmitEvent();
		public Text textComponent;
		public int characterLimit;

		public string text
		{
			get { return mText; }
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit)
					v = v.Substring(0, characterLimit);
				if (mText == v)
					return;
				mText = v;
				if (textComponent != null)
					textComponent.text = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }

		public RectTransform content;
		public MovementType movementType = MovementType.Elastic;
		public bool horizontal = true;
		public bool vertical = true;
		public Vector2 normalizedPosition;
		public Vector2 velocity;

		public float verticalNormalizedPosition { get { return normalizedPosition.y; } set { normalizedPosition.y = value; } }
		public float horizontalNormalizedPosition { get { return normalizedPosition.x; } set { normalizedPosition.x = value; } }

		public void StopMovement() { velocity = Vector2.zero; }
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }

		public ScaleMode uiScaleMode;
		public Vector2 referenceResolution = new Vector2(800, 600);
		public float matchWidthOrHeight;
	}
}
