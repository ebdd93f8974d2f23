/*
 * Builds the level-up banner. Start parents and places it, writes the new level number into its
 * labels, and fills hexagon slots with the tech-tree nodes that are new at the player's level.
 * Initialize must be called before Start runs, because Start reads the tree and level that it
 * stores. At most seven nodes are shown, nodes the tree colours red are skipped, and the banner's
 * SpriteAnimable timings are adjusted to the node count.
 */
using UnityEngine;
using System.Collections.Generic;
using TechTreeSpace;

public class LevelUpFeedbackManager : MonoBehaviour
{
    public Transform NewNodesParent;
    public Transform NewNodesParent2;
    public UISprite NewNodesParentSprite;
    public UILabel[] LevelLabelsArray;
    
    private Transform m_rootFront;
    private TechTree m_tree;
    private int m_level;
    /// <summary>
    /// Extra seconds added to animation 4 for each node after the first.
    /// </summary>
    public float AddingDelayPerNewNode = 0.1f;
    /// <summary>
    /// Reduced by 2.25 s when there are no new nodes.
    /// </summary>
    public float TimeToWait = 5.5f;

    public void Initialize(int level, TechTree tree, Transform root)
    {
        this.m_rootFront = root;
        this.m_tree = tree;
        this.m_level = level;
    }

    void Start()
    {
        this.transform.parent = m_rootFront;
        // The final parent is the scene object named AnchorLeft, so the local position and scale
        // below are relative to it.
        this.transform.parent = GameObject.Find("AnchorLeft").transform;

        this.transform.localPosition = new Vector3(550f, 0f, 0f);
        this.transform.localScale = new Vector3(1f, 1f, 1f);
        // m_level counts from zero, so a stored 4 is shown as 5.
        LevelLabelsArray[0].text = string.Empty + (this.m_level + 1);
        LevelLabelsArray[1].text = string.Empty + (this.m_level + 1);

        this.name = "LevelUpFeedback";

        // The nodes come from the player's current level, not from m_level.
        List<TechTreeNode> newApparaittedModulesList = m_tree.GetNewNodesAtLevel(GameTools.Player.Level);

        //Make sure we don't display more than 7 modules
        if (newApparaittedModulesList.Count > 7)
            newApparaittedModulesList = newApparaittedModulesList.GetRange(0,7);

        // With no nodes, animation 3 goes straight to Leaving and the wait shrinks from 5.5 s to
        // 3.25 s. With 4 nodes and the default delay, animation 4 lasts 0.3 s longer.
        if (newApparaittedModulesList.Count <= 0)
        {
            GetComponent<SpriteAnimable>().Animations[3].NextAnimationName = "Leaving";
            TimeToWait -= 2.25f;
        }
        else if (newApparaittedModulesList.Count > 1)
        {
            GetComponent<SpriteAnimable>().Animations[4].AnimDuration += (newApparaittedModulesList.Count - 1) * AddingDelayPerNewNode;
        }


        // Slots are the children of NewNodesParent, then those of NewNodesParent2, and offsetChild
        // maps a list index to a child index. For example, with 4 children under the first parent,
        // index 4 sets offsetChild to -4 and uses child 0 of the second.
        Transform newNodesParentIndex = NewNodesParent;
        int offsetChild = 0;
        for (int index = 0; index < newApparaittedModulesList.Count; ++index)
        {
            if (index == newNodesParentIndex.childCount)
            {
                offsetChild -= newNodesParentIndex.childCount;
                newNodesParentIndex = NewNodesParent2;
            }

            Transform childObject = newNodesParentIndex.GetChild(index + offsetChild);

            // A child without a UISprite is not a slot: its node is dropped, but the child still
            // counts for indexing.
            if (childObject.GetComponent<UISprite>() == null)
                continue;

            // Everything added below is moved under the slot's first child, which must exist.
            Transform addedParent = childObject.GetChild(0);

            TechTreeNode node = newApparaittedModulesList[index];
            UnityEngine.Color nodeColor = m_tree.GetNodeColor(node);
            // A red node is not shown, and decrementing offsetChild makes the next node use this
            // same slot.
            if (nodeColor.Equals(UnityEngine.Color.red))
            {
                offsetChild--;
                continue;
            }

            // Two stacked hexagons: a 122x106 frame at depth 10200 and a 118x102 fill tinted with
            // the node colour at depth 10201.
            UISprite sprite = NGUITools.AddSprite(childObject.gameObject, NewNodesParentSprite.atlas, "Hexa_Select_0001");
            sprite.width = 122;
            sprite.height = 106;

            sprite.transform.parent = addedParent;
            sprite.name = "Hexa_Select_0001";
            sprite.transform.localPosition = Vector3.zero;
            sprite.transform.localScale = Vector3.one;
            sprite.transform.localRotation = Quaternion.identity;
            sprite.depth = 10200;

            sprite = NGUITools.AddSprite(childObject.gameObject, NewNodesParentSprite.atlas, "Hexa_Select_0002");
            sprite.width = 118;
            sprite.height = 102;

            sprite.color = nodeColor;

            sprite.transform.parent = addedParent;
            sprite.name = "Hexa_Select_0002";
            sprite.transform.localPosition = Vector3.zero;
            sprite.transform.localScale = Vector3.one;
            sprite.transform.localRotation = Quaternion.identity;
            sprite.depth = 10201;
            

            // Icon parts take their sprite names, sizes and transforms from the node, with depths
            // offset from 10200.
            foreach (SpriteIconPart spriteIcon in node.IconSprites)
            {
                sprite = NGUITools.AddSprite(childObject.gameObject, NewNodesParentSprite.atlas, spriteIcon.SpriteName);
                sprite.width = (int)spriteIcon.Size.x;
                sprite.height = (int)spriteIcon.Size.y;

                sprite.transform.parent = addedParent;
                sprite.name = spriteIcon.SpriteName;
                sprite.transform.localPosition = spriteIcon.Position;
                sprite.transform.localScale = new Vector3(spriteIcon.Scale.x, spriteIcon.Scale.y, 1f);
                sprite.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, spriteIcon.Rotation));
                sprite.depth = 10200 + spriteIcon.Depth;
            }

            foreach (LabelIconPart labelIcon in node.IconLabel)
            {
                // Labels are created on the banner and then moved under the slot. Their depth sits
                // 10 above icon sprites with the same Depth value.
                UILabel label = NGUITools.AddWidget<UILabel>(base.gameObject);
                label.font = labelIcon.font;
                label.text = labelIcon.text;

                label.transform.parent = addedParent;
                label.name = labelIcon.text + "Label";
                label.transform.localPosition = labelIcon.Position;
                label.transform.localScale = new Vector3(labelIcon.Scale.x, labelIcon.Scale.y, 1f);
                label.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, labelIcon.Rotation));
                label.depth = 10210 + labelIcon.Depth;
                label.color = labelIcon.Tint;
            }
        }
    }
    
    
    public void PlayTurnEvent()
    {
        AudioController.Play("Mus_Jingle_Macro_LevelUp_B");
    }
    
    public void PlayVanishEvent()
    {
        AudioController.Play("Mus_Jingle_Macro_LevelUp_C");
    }
}
