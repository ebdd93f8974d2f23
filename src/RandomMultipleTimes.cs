/*
 * Runs a counter that succeeds a random number of times and then fails. The counter is kept in the
 * shared AIManager variable table under VariableName. When the counter reads 0, a new count is
 * drawn and published under VariableName + "Count". Each later update raises the counter by one
 * until it reaches that count.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Common")]
public class RandomMultipleTimes : BehaviorNode
{
        public string VariableName;

		/// <summary>
		/// Lower bound for the drawn count; Random.Range(int, int) can return it.
		/// </summary>
		public int MinCount;
		/// <summary>
		/// Upper bound for the drawn count; Random.Range(int, int) never returns it, so MinCount 2
		/// and MaxCount 5 draw 2, 3 or 4.
		/// </summary>
		public int MaxCount;
		private int m_randomTimes;

		[XmlIgnore]
		public override Vector2 EditorSize
		{
			get
			{
				return new Vector2(220, 90);
			}
		}

		public override Color Color
		{
			get
			{
				return new Color(1f, 0.41f, 0f);
			}
		}


		protected override NodeState UpdateInternal()
		{
			// Seeds a missing variable with 0 so the read below always finds a key and a first run
			// draws a count.
			if (!AIManager.Instance.Variables.ContainsKey(VariableName))
			{
				AIManager.Instance.Variables[VariableName] = 0f;
			}
		
			var index = (int) AIManager.Instance.Variables[VariableName];
		    if (index == 0)
		    {
		        // Drawn only while the counter is 0, so the count stays fixed for the rest of the
		        // cycle.
		        m_randomTimes = UnityEngine.Random.Range(MinCount, MaxCount);
                AIManager.Instance.Variables[VariableName +  "Count"] = m_randomTimes;
            }

		    // With a count of 3, the counter goes 0→1, 1→2 and 2→3, giving three Successes; at 3
		    // the node fails. The node never resets the counter, so it keeps failing until another
		    // node sets it back to 0.
		    if (index < m_randomTimes)
			{
				index++;
                AIManager.Instance.Variables[VariableName] = index;
                return NodeState.Success;
			}

            return NodeState.Fail;
		}
		
        protected override BehaviorNode CopyInternal()
        {
            var action = new RandomMultipleTimes
            {
                VariableName = this.VariableName,
                MinCount = this.MinCount,
                MaxCount = this.MaxCount,
            };
            return action;
        }
    }
