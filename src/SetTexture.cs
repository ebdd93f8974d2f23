/*
 * Behavior node that switches the owning TileItem's sprite to the atlas entry named TextureName.
 * When there is no sprite, no atlas or no such entry, it instead enables the child Top renderer
 * only for the name "geyser" and disables it for any other name. It always reports Success and
 * keeps no state, so Reset does nothing.
 */
using UnityEngine;

[System.Serializable]
[CategorizeClass("Macro")]
public class SetTexture : BehaviorNode
{
	public string TextureName;
	
	public SetTexture()
	{
		
	}

	public override string TypeName
    {
		get { return "SetTexture"; }
	}
	
	protected override NodeState UpdateInternal()
    {
        GameObject target = GetRootOwner() as GameObject;
        TileItem tileItem = target.GetComponent<TileItem>();

        bool textureNotFind = false;
        exSprite sprite = tileItem.GetComponentInChildren<exSprite>();
        if (sprite != null && sprite.atlas != null)
        {
            // GetIndexByName gives -1 when the atlas has no entry with that name, which leads to
            // the fallback.
            int index = sprite.atlas.GetIndexByName(TextureName);
            if(index != -1)
            {
                sprite.SetSprite(sprite.atlas, index, false);
            }
            else
            {
                textureNotFind = true;
            }
        }
        else
        {
            textureNotFind = true;
        }

        if(textureNotFind)
        {
            GameObject top = tileItem.transform.FindChild("Top").gameObject;
            if (TextureName == "geyser")
            {
                top.renderer.enabled = true;
            }
            else
            {
                top.renderer.enabled = false;
            }
        }

        return NodeState.Success;
	}
	
	public override void Reset()
    {
	
	}
	
	protected override BehaviorNode CopyInternal()
    {
		SetTexture copy = new SetTexture();
		
		copy.TextureName = TextureName;
		
		return copy;
	}
}
