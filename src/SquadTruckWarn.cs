/*
 * Shows or clears turn-indicator objects on the first truck of the owning squad. It also outputs
 * the truck's transform and a random side sign in the same two-entry layout as SquadTruckManeuver.
 * With EnableWarning off, every object parented under the four indicator reference points is
 * destroyed. With it on, two "clignotant" objects are spawned on the side picked by the sign.
 * Every update returns Success.
 */
using UnityEngine;
using System.Xml.Serialization;
using System;
using System.ComponentModel;

[Serializable]
[CategorizeClass( "Micro/SquadAction")]
public class SquadTruckWarn : BehaviorNode, IOutableBehavior
{
    public bool EnableWarning;

    GenericUnit m_unit;
    Squad m_squad;

    public SquadTruckWarn()
    {

    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(310, 90);
        }
    }

    protected override NodeState UpdateInternal()
    {
         // The owner and unit are read again on every update, so the node needs no initialization
         // step or Reset state.
         m_squad = BehaviorNode.CurrentOwner as Squad;
         m_unit = m_squad.FirstUnit as GenericUnit;

        ClearOutObject();
        AddOutObject(m_unit.GameObject.transform);
        // Mathf.Sign never returns 0, so the sign is always exactly 1 or −1.
        float sign = Mathf.Sign(UnityEngine.Random.value - 0.5f);
        AddOutObject(sign);

        if (!EnableWarning)
        {
            DeleteWarning();
            return NodeState.Success;
        }

        // A sign of 1 lights the left side; the same sign is what later nodes receive at output
        // index 1.
        bool isLeft = sign > 0;
        Transform backClignoTransform = null;
        Transform frontClignoTransform = null;
        if (isLeft)
        {
            // Requires all four indicator keys in ReferencePositions; a missing key throws from
            // the dictionary indexer.
            backClignoTransform = m_unit.ReferencePositions["cligno_leftback"];
            frontClignoTransform = m_unit.ReferencePositions["cligno_leftfront"];
        }
        else
        {
            backClignoTransform = m_unit.ReferencePositions["cligno_rightback"];
            frontClignoTransform = m_unit.ReferencePositions["cligno_rightfront"];
        }

        // Each enabled update adds two new objects without removing earlier ones; only a disabled
        // run clears them.
        GameObject cligno = GameObjectExtension.Instantiate("clignotant", Vector3.zero, Quaternion.identity);
        GameObject cligno2 = GameObjectExtension.Instantiate("clignotant", Vector3.zero, Quaternion.identity);
        cligno.transform.parent = frontClignoTransform;
        cligno2.transform.parent = backClignoTransform;
        // Zeroing the local pose after parenting places each indicator exactly on its reference
        // point.
        cligno.transform.localRotation = Quaternion.identity;
        cligno.transform.localPosition = Vector3.zero;
        cligno2.transform.localRotation = Quaternion.identity;
        cligno2.transform.localPosition = Vector3.zero;

        return NodeState.Success;
    }

    void DeleteWarning()
    {
        Transform backClignoLeftTransform = m_unit.ReferencePositions["cligno_leftback"];
        Transform frontClignoLeftTransform = m_unit.ReferencePositions["cligno_leftfront"];
        Transform backClignoRightTransform = m_unit.ReferencePositions["cligno_rightback"];
        Transform frontClignoRightTransform = m_unit.ReferencePositions["cligno_rightfront"];

        var list = new System.Collections.Generic.List<Transform>();
        list.Add(backClignoLeftTransform);
        list.Add(frontClignoLeftTransform);
        list.Add(backClignoRightTransform);
        list.Add(frontClignoRightTransform);

        for (int i = 0; i < list.Count; i++)
        {
            // Walks children from the last index down, so destroying a child never shifts the
            // index of one still to visit.
            for (int y = list[i].childCount - 1; y >= 0; y--)
            {
                GameObject.Destroy(list[i].GetChild(y).gameObject);
            }
        }
    }

    public override void Reset()
    {
        
    }

    string m_nodeDestinationGuid;
    /// <summary>
    /// Hidden from the property grid but kept in serialization and copied with the node.
    /// </summary>
    [Browsable(false)]
    public string NodeDestinationGuid
    {
        get
        {
            return this.m_nodeDestinationGuid;
        }
        set
        {
            this.m_nodeDestinationGuid = value;
        }
    }

    protected override BehaviorNode CopyInternal()
    {
        var action = new SquadTruckWarn
        {
            EnableWarning = this.EnableWarning,
            NodeDestinationGuid = this.NodeDestinationGuid
        };

        return action;
    }
}
