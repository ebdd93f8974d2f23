/*
 * Lets the tutorial be skipped through a static flag. A Set node raises it. A Check node, finding
 * it raised, moves the player squad to SpawnRetry, stops the current tree and restores normal play
 * with inputs enabled. Check returns Fail after skipping and Success when there is nothing to
 * skip.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class TutoSkip : BehaviorNode
{
    /// <summary>
    /// Static, so once raised by any Set node it stays raised for every Check node; nothing in this
    /// class sets it back to false.
    /// </summary>
    [HideInInspector]
    public static bool SkipEnabled = false;

    public enum TutoSkipMode
    {
        Set,
        Check
    };

    public TutoSkipMode SkipMode;

    protected override NodeState UpdateInternal()
    {
        if (SkipMode == TutoSkipMode.Set) /// SET
        {
            SkipEnabled = true;
            return NodeState.Success;
        }
        else  /// CHECK
        {
            if (SkipEnabled)
            {
                GameObject spawnRetry = GameObject.Find("SpawnRetry");
                var squad = SoldiersManager.Instance.GetSquad(0, 0);
                var centerOfMass = squad.CenterOfMass;

                foreach (Unit s in squad.Units)
                {
                    // Each unit keeps its offset from the centre of mass, so the formation is
                    // rebuilt around SpawnRetry. For example, a unit 3 units left of the centre
                    // lands 3 units left of the spawn point.
                    Vector3 offset = s.Position - centerOfMass;
                    s.InitializePosition(spawnRetry.transform.position + offset);
                }
                BehaviorTree.CurrentTree.Stop();
                ClassicGameplay.Instance.State = ClassicGameplay.GameState.Playing;

                UI.Instance.SetCameraPosition(centerOfMass);
                UI.Instance.InputsGameplay.CanMove = true;
                UI.Instance.InputsGameplay.CanDrawLines = true;

                // Three camera colliders are switched off by calling Update directly on
                // CameraColliderEnableAction nodes, outside any tree.
                CameraColliderEnableAction action2 = new CameraColliderEnableAction("CameraPhase1_7", false);
                action2.Update();
                CameraColliderEnableAction action3 = new CameraColliderEnableAction("CameraPhase1_6", false);
                action3.Update();
                CameraColliderEnableAction action4 = new CameraColliderEnableAction("CameraPhase1_5", false);
                action4.Update();

                ClassicGameplay.Instance.AddGauge(25, false);

                SoldiersManager.Instance.CurrentSquad.InvulnerableTuto = true;

                return NodeState.Fail;
            }
            else
            {
                return NodeState.Success;
            }
        }

    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new TutoSkip() { SkipMode = SkipMode };
    }
}
