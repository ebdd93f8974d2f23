// Stand-in for the ex2D plug-in (exAtlas, exSprite, exSpriteAnimation): holds atlases, sprites, colours and animation
// state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class exAtlas : Object
{
	public List<string> elementNames = new List<string>();

	public exAtlas(params string[] names) { elementNames.AddRange(names); }

	public int GetIndexByName(string name) => elementNames.IndexOf(name);
}

public class exSprite : MonoBehaviour
{
	public exAtlas atlas;
	public int index = -1;
	public Color color = Color.white;
	public bool useTextureOffset = true;
	public bool isHFlipped { get; private set; }

	public string spriteName => atlas != null && index >= 0 && index < atlas.elementNames.Count ? atlas.elementNames[index] : null;

	void Awake()
	{
		if (renderer == null) gameObject.AddComponent<MeshRenderer>();
		if (renderer.sharedMaterial == null) renderer.sharedMaterial = new Material((Shader)null);
	}

	public void SetSprite(exAtlas newAtlas, int newIndex, bool newUseTextureOffset = true)
	{
		atlas = newAtlas;
		index = newIndex;
		useTextureOffset = newUseTextureOffset;
	}

	public void HFlip() => isHFlipped = !isHFlipped;
}

public class exSpriteAnimation : MonoBehaviour
{
	public string defaultAnimation;
	public bool playAutomatically;
	public string playingAnimation { get; private set; }
	public bool isPlaying => playingAnimation != null;

	void Start()
	{
		if (playAutomatically) PlayDefault();
	}

	public void Play(string name) => playingAnimation = name;
	public void PlayDefault() => playingAnimation = defaultAnimation ?? "";
	public void Stop() => playingAnimation = null;
}
