/*
 * Reports one tutorial step to Analytics, chosen by EventType, and always succeeds in the same
 * update. Most values map to the Analytics call of the same name. The KillsEnemyUnit values also
 * report the matching leader kill, and the two wave values pass combo counts read from
 * ScoringLevel. The static s_lastComboCount links the two wave nodes, so the second wave count is
 * a difference only after a wave-1 node has run.
 */
using UnityEngine;
using System;
using System.Xml.Serialization;
using Micro;
using AssemblyCSharp;
using Soldiers;

[Serializable]
[CategorizeClass("Tuto")]
public class TutoEvent : BehaviorNode
{
    /// <summary>
    /// KillsEnemyLeader1, KillsEnemyLeader2, KillsEnemyLeader3, PickUpMedals and PickUpMedals1 have
    /// no case and send nothing. The leader events are sent by the matching KillsEnemyUnit cases
    /// instead.
    /// </summary>
    public enum TutoEventType
    {
        FirstMoveSoldier,
        LeadSoldiers,
        ReachesCheckPoint1,
        KillsEnemyLeader1,
        KillsEnemyUnit1,
        ReachesCheckPoint2,
        DrawsToChangeTroopPosition,
        PerformsFirstQuickCombo,
        PickUpMedals,
        GoesThroughPass,
        ReachesCheckPoint3,
        KillsEnemyLeader2,
        KillsEnemyUnit2,
        GoesInsideEnemyBase,
        CapturesEnemyBase,
        KillsEnemyLeader3,
        KillsEnemyUnit3,
        CallsBackupUnits,
        DrawLineToAdaptToEnemy1,
        KillsEnemyWave1,
        DrawLineToAdaptToEnemy2,
        KillsEnemyWave2,
        PickUpMedals1,
        CaptureAndDefendStrategicLocations,
    }
    public TutoEventType EventType;

    /// <summary>
    /// Static, so it is shared by every TutoEvent node. It holds LocalComboCount as of the last
    /// wave-1 report and starts at 0.
    /// </summary>
    static int s_lastComboCount = 0;

    protected override NodeState UpdateInternal()
    {
        switch (EventType)
        {
            case TutoEventType.FirstMoveSoldier:
                Analytics.Instance.FirstMoveSoldier();
                break;
            case TutoEventType.LeadSoldiers:
                Analytics.Instance.LeadSoldiers();
                break;
            case TutoEventType.ReachesCheckPoint1:
                Analytics.Instance.ReachesCheckPoint1();
                break;
            // The leader event is sent before the unit event.
            case TutoEventType.KillsEnemyUnit1:
                Analytics.Instance.KillsEnemyLeader1();
                Analytics.Instance.KillsEnemyUnit1();
                break;
            case TutoEventType.ReachesCheckPoint2:
                Analytics.Instance.ReachesCheckPoint2();
                break;
            case TutoEventType.DrawsToChangeTroopPosition:
                Analytics.Instance.DrawsToChangeTroopPosition();
                break;
            case TutoEventType.PerformsFirstQuickCombo:
                Analytics.Instance.PerformsFirstQuickCombo();
                break;
            case TutoEventType.GoesThroughPass:
                Analytics.Instance.GoesThroughPass();
                break;
            case TutoEventType.ReachesCheckPoint3:
                Analytics.Instance.ReachesCheckPoint3();
                break;
            case TutoEventType.KillsEnemyUnit2:
                Analytics.Instance.KillsEnemyLeader2();
                Analytics.Instance.KillsEnemyUnit2();
                break;
            case TutoEventType.GoesInsideEnemyBase:
                Analytics.Instance.GoesInsideEnemyBase();
                break;
            case TutoEventType.CapturesEnemyBase:
                Analytics.Instance.CapturesEnemyBase();
                break;
            case TutoEventType.KillsEnemyUnit3:
                Analytics.Instance.KillsEnemyLeader3();
                Analytics.Instance.KillsEnemyUnit3();
                break;
            case TutoEventType.CallsBackupUnits:
                Analytics.Instance.CallsBackupUnits();
                break;
            case TutoEventType.DrawLineToAdaptToEnemy1:
                Analytics.Instance.DrawLineToAdaptToEnemy1();
                break;
            case TutoEventType.KillsEnemyWave1:
                // Example: a combo count of 7 at wave 1 is sent as 7 and stored. If the count
                // reads 12 at wave 2, 12 - 7 = 5 is sent. Without a prior wave-1 report, the
                // stored 0 makes wave 2 send the full count.
                Analytics.Instance.KillsEnemyWave1(ScoringLevel.LocalComboCount);
                s_lastComboCount = ScoringLevel.LocalComboCount;
                break;
            case TutoEventType.DrawLineToAdaptToEnemy2:
                Analytics.Instance.DrawLineToAdaptToEnemy2();
                break;
            case TutoEventType.KillsEnemyWave2:
                Analytics.Instance.KillsEnemyWave2(ScoringLevel.LocalComboCount - s_lastComboCount);
                break;
            case TutoEventType.CaptureAndDefendStrategicLocations:
                Analytics.Instance.CaptureAndDefendStrategicLocations();
                break;
            // Values without a case end here with no report.
            default:
                break;
        }
        return NodeState.Success;
    }

    public override void Reset()
    {
    }

    protected override BehaviorNode CopyInternal()
    {
        return new TutoEvent() { EventType = EventType };
    }
}
