/*
 * Cycles the textures in Sprites across every UITexture in the list, holding the first texture for
 * StartSwappeTime and each later one for SwappeTime; Reset restarts at the first texture.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteSwapper : MonoBehaviour
{
	public List<Texture> Sprites;

	public float StartSwappeTime;
	public float SwappeTime;

	public List<UITexture> UITextures;

	private int _currentTextureIndex;
	private float m_currentSwappeTime;
	private float m_lastTimeSwap;

	public void Awake()
	{
		Reset();
	}

	public void Reset()
	{
		_currentTextureIndex = 0;
		m_lastTimeSwap = Time.time;
		m_currentSwappeTime = StartSwappeTime;
		SetTexture();
	}

	void SetTexture()
	{
		if (Sprites.Count == 0)
			return;
		foreach (var texture in UITextures)
			texture.mainTexture = Sprites[_currentTextureIndex];
	}

	void Update()
	{
		if (Sprites.Count == 0)
			return;
		if (Time.time > m_lastTimeSwap + m_currentSwappeTime)
		{
			m_lastTimeSwap = Time.time;
			_currentTextureIndex = (_currentTextureIndex + 1) % Sprites.Count;
			SetTexture();
			// The wait applies to the texture just shown; for example, with 3 sprites, stepping
			// from index 2 wraps to 0 and holds it for StartSwappeTime.
			m_currentSwappeTime = _currentTextureIndex == 0 ? StartSwappeTime : SwappeTime;
		}
	}
}
