// Stand-in for the Unity engine's UI (UnityEngine.UI), canvases, animators and assets. Nothing is drawn:
// each element keeps its state (text, colour, sprite, enabled) so the player can show it.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.Events;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public bool overrideSorting;
		public int sortingOrder;
	}
	public class CanvasGroup : Behaviour { public float alpha = 1f; public bool interactable = true, blocksRaycasts = true; }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1f;
		public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && (bool)v; }
		public void SetBool(string name, bool v) { parameters[name] = v; }
		public int GetInteger(string name) { return parameters.TryGetValue(name, out object v) ? (int)v : 0; }
		public void SetInteger(string name, int v) { parameters[name] = v; }
		public void SetTrigger(string name) { parameters[name] = true; }
		public void ResetTrigger(string name) { parameters.Remove(name); }
		public void Play(string state) { }
	}

	public class Texture : Object
	{
		public virtual int width { get; protected set; }
		public virtual int height { get; protected set; }
	}
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public class Texture2D : Texture
	{
		public byte[] EncodedBytes { get; private set; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		/// <summary>Takes a PNG; the size comes from its header.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24 || data[0] != 0x89 || data[1] != (byte)'P') return false;
			width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
			height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			EncodedBytes = data;
			return true;
		}
		public byte[] EncodeToPNG() { return EncodedBytes; }
		public void Apply() { }
	}
	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}
	public class Font : Object { public string[] fontNames { get { return new[] { name }; } } }
	public class Material : Object { }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
	public enum CanvasUpdate { Prelayout, Layout, PostLayout, PreRender, LatePreRender }

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
		public Material material;
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
		public void SetAllDirty() { }
	}
	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string m_text = "";
		public string text { get { return m_text; } set { m_text = value ?? ""; } }
		public Font font;
		public int fontSize = 14;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public float lineSpacing = 1f;
		public bool supportRichText = true, resizeTextForBestFit;
		// No glyphs are drawn: a full-width character counts one em, any other half an em.
		public float preferredWidth
		{
			get
			{
				float w = 0, max = 0;
				foreach (char c in m_text) { if (c == '\n') { max = Math.Max(max, w); w = 0; } else w += c < 0x100 || (c >= 0xFF61 && c <= 0xFF9F) ? fontSize * 0.5f : fontSize; }
				return Math.Max(max, w);
			}
		}
		public float preferredHeight { get { return (m_text.Split('\n').Length) * fontSize * lineSpacing * 1.2f; } }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite, overrideSprite;
		public float fillAmount = 1f;
		public bool preserveAspect;
		public Type type;
		public enum Type { Simple, Sliced, Tiled, Filled }
	}
	public class RawImage : MaskableGraphic { public Texture texture; }

	public class Selectable : Behaviour
	{
		public bool interactable = true;
		public Graphic targetGraphic;
		public Image image { get { return GetComponent<Image>(); } }
	}
	public class Button : Selectable
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}
	public class Toggle : Selectable { public bool isOn; }
	public class Scrollbar : Selectable
	{
		public float value, size = 1f;
		public int numberOfSteps;
	}
	public class ScrollRect : Behaviour
	{
		public RectTransform content;
		public Vector2 normalizedPosition;
		public float verticalNormalizedPosition = 1f, horizontalNormalizedPosition;
	}

	public class InputField : Selectable
	{
		string m_text = "";
		public Text textComponent;
		public Graphic placeholder;
		public int characterLimit;
		public bool isFocused;
		public class SubmitEvent : UnityEvent<string> { }
		public class OnChangeEvent : UnityEvent<string> { }
		public SubmitEvent onEndEdit = new SubmitEvent();
		public OnChangeEvent onValueChanged = new OnChangeEvent();
		/// <summary>The typed text shows in the field's text component (a child Text unless the scene names another).</summary>
		public string text
		{
			get { return m_text; }
			set
			{
				m_text = value ?? "";
				(textComponent ?? transform.Find("Text").GetComponent<Text>()).text = m_text;
				onValueChanged.Invoke(m_text);
			}
		}
		public void MoveTextEnd(bool shift) { }
		public void MoveTextStart(bool shift) { }
		public void Rebuild(CanvasUpdate update) { }
		public void ActivateInputField() { isFocused = true; }
		public void DeactivateInputField() { isFocused = false; }
	}
	public class LayoutElement : Behaviour { public float preferredHeight, preferredWidth, minHeight, minWidth; }
	public class ContentSizeFitter : Behaviour { }
}
