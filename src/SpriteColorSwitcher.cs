/*
 * Swaps sprite names on the listed exSprite and UISprite components: enabling maps each previous
 * name to the new name at the same index, and Reset maps them back and disables the component.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpriteColorSwitcher : MonoBehaviour
{
	public List<exSprite>       listExSprite;
	public List<UISprite>       listUISprite;
	
	public List<string>         previousSpriteNames;
	public List<string>         newSpriteNames;
	
	void OnEnable()
	{
		// Swaps run in order, so pairs A to B then B to C turn A into C; newSpriteNames needs at
		// least as many entries as previousSpriteNames.
		for (int i = 0; i < this.previousSpriteNames.Count; ++i)
		{
			ReplaceTexture(this.previousSpriteNames[i], this.newSpriteNames[i]);
		}
	}
	
	void ReplaceTexture(string previousSpriteName, string newSpriteName)
	{
		foreach (exSprite sprite in this.listExSprite)
		{	
			if (sprite.index == sprite.atlas.GetIndexByName(previousSpriteName))
				sprite.SetSprite(sprite.atlas, sprite.atlas.GetIndexByName(newSpriteName));
		}
		
		foreach (UISprite sprite in this.listUISprite)
		{	
			if (sprite.spriteName == previousSpriteName)
				sprite.spriteName = newSpriteName;
		}
	}
	
	public void Reset()
	{
		for (int i = 0; i < this.newSpriteNames.Count; ++i)
		{
			ReplaceTexture(this.newSpriteNames[i], this.
				previousSpriteNames[i]);
		}
		
		enabled = false;
	}
}
