// Stand-in for NGUI's widgets and panels (UIWidget, UISprite, UIAtlas, UILabel, UIFont, UITexture, UIPanel, UIRoot,
// UISlider, UIInput, UIPopupList, UIScrollBar) with this game's UILabel additions: they hold their text, sprite,
// colour, alpha, depth and size; UIInput tells its receiver of each change of its text; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get => color.a;
		set => color = new Color(color.r, color.g, color.b, value);
	}
}

public class UIAtlas : MonoBehaviour
{
	[Serializable]
	public class Sprite
	{
		public string name = "Unity Bug";
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name) => spriteList.Find(s => s.name == name);
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
	float m_fillAmount = 1f;

	public float fillAmount
	{
		get => m_fillAmount;
		set => m_fillAmount = Mathf.Clamp01(value);
	}

	public UIAtlas.Sprite GetAtlasSprite() => atlas != null ? atlas.GetSprite(spriteName) : null;
}

public class UIFont : MonoBehaviour
{
}

public class UILabel : UIWidget
{
	public enum Effect { None, Shadow, Outline }

	// Stand-in hook (not NGUI): how a label's localisation key becomes text; set by the host to the game's TranslationBase
	// and the label's parameters. Without it, or when it has no translation, the key itself is shown.
	public static Func<UILabel, string, string> Localize;

	public UIFont font;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	// Game addition: when true (the default), text set on the label is a localisation key.
	public bool LocalisationAvailable = true;
	string m_key = "";
	bool m_localised;

	// A localised label shows its key's translation in the language of the moment, so a change of language shows at once.
	public string text
	{
		get => m_localised ? Translate(m_key) : m_key;
		set
		{
			m_key = value ?? "";
			m_localised = LocalisationAvailable;
		}
	}

	// Game addition: the localisation key shown; setting it shows its translation.
	public string OriginalText
	{
		get => m_key;
		set
		{
			m_key = value ?? "";
			m_localised = true;
		}
	}

	string Translate(string key)
	{
		if (Localize == null || key.Length == 0) return key;
		string t = Localize(this, key);
		return string.IsNullOrEmpty(t) ? key : t;
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Material material;
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
	// Centre x, y and size z, w of the clipped area.
	public Vector4 clipRange;
}

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;
}

public class UISlider : MonoBehaviour
{
	float m_value = 1f;

	public float value
	{
		get => m_value;
		set => m_value = Mathf.Clamp01(value);
	}
}

public class UIInput : MonoBehaviour
{
	public UILabel label;
	// Told of each change of the text: changeFunctionName is sent to eventReceiver with the text as it was.
	public GameObject eventReceiver;
	public string changeFunctionName;
	string m_text = "";

	public string text
	{
		get => m_text;
		set
		{
			string old = m_text;
			m_text = value ?? "";
			if (label != null) label.text = m_text;
			if (m_text != old && eventReceiver != null && !string.IsNullOrEmpty(changeFunctionName))
				eventReceiver.SendMessage(changeFunctionName, old, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public string value;
}

public class UIScrollBar : MonoBehaviour
{
	public float alpha = 1f;
	public float value;
}
