/*
 * Fills the first unit's two index lists with zero-padded strings: a run of RandomCount
 * consecutive indexes starting at a random position and wrapping modulo CountModulo, and the rest
 * of that cycle as the not-selected list. Both lists are replaced with new ones on every tick, and
 * PlayEventRepetitive appends these strings to ChildNameCut to build child names.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pick random repetitive indexes for the unit.
/// </summary>
[System.Serializable]
[CategorizeClass("Micro/Generic")]
public class RepetitiveIndexesRandom : BehaviorNode
{
    public int CountModulo;
    public int RandomCount;
    public int Offset = 1;
    public int IndexFormatLength = 2;
    #region OnInspector variables

    /// <summary>
    /// Getter for the size of the node.
    /// </summary>
    public override Vector2 EditorSize
    {
        get { return new Vector2(220.0f, 90.0f); }
    }


    public override Color Color { get { return Color.Lerp(Color.white, Color.green, 0.25f); } }


    #endregion

    /// <summary>
    /// Called evety node's ticks.
    /// </summary>
    protected override NodeState UpdateInternal()
    {
        Squad squad = CurrentOwner as Squad;
        GenericUnit unit = squad.FirstUnit as GenericUnit;

        unit.RepetitiveIndexes = new List<string>();
        unit.RepetitiveIndexesNotSelected = new List<string>();

        // The start position lies in [0, CountModulo).
        int randMin = Random.Range(0, CountModulo);

        // Example: CountModulo 5, RandomCount 2, Offset 1, randMin 3 gives i = 3, 4, values 4 and
        // 5, stored as "04" and "05".
        for (int i = randMin; i < randMin + RandomCount; i++)
        {
            int newValue = (i % CountModulo) + Offset;

            string format = string.Empty;
            // Builds a numeric format of IndexFormatLength zeros, so a length of 2 turns 7 into
            // "07".
            for (int p = 0; p < IndexFormatLength; ++p )
            {
                format += "0";
            }

            unit.RepetitiveIndexes.Add(newValue.ToString(format));
        }

        // Continues the cycle after the selected run; in the example above, i = 5..7 wraps to
        // values 1, 2, 3. When RandomCount is at least CountModulo this loop does not run.
        for (int i = randMin + RandomCount; i < CountModulo + randMin; i++)
        {
            int newValue = (i % CountModulo) + Offset;

            string format = string.Empty;
            for (int p = 0; p < IndexFormatLength; ++p)
            {
                format += "0";
            }

            unit.RepetitiveIndexesNotSelected.Add(newValue.ToString(format));
        }
        
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    /// <summary>
    /// Create a copy of the current node from scratch.
    /// </summary>
    protected override BehaviorNode CopyInternal()
    {
        var clone = new RepetitiveIndexesRandom()
        {
            CountModulo = this.CountModulo,
            RandomCount = this.RandomCount,
            Offset = this.Offset,
            IndexFormatLength = this.IndexFormatLength,
        };

        return clone;
    }
}
