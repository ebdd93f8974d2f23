/*
 * Gathers target squads from the output objects, then the owner when ApplyOnOwner is set, then
 * GetSquads(0). It kills soldiers marked GoOutOfScreen and reinforces the player squad when the
 * team is under the boss minimum. It then clears each living unit's saved position under SaveName
 * and moves every gathered squad to the current capture point, or to the Start object when there
 * is none. The destination is also stored as the UI's last line, and the node succeeds in one
 * update.
 */
using System.Collections.Generic;
using UnityEngine;
using Micro;

[System.Serializable]
[CategorizeClass("Micro")]
public class SquadUnitMoveToSavedPosition : BehaviorNode
{
    public string SaveName;
    public bool ApplyOnOwner = false;

    protected override NodeState UpdateInternal()
    {
        List<Squad> squads = new List<Squad>();
        // ApplyOnOwner applies only when this list is null; a list with no Squad in it falls
        // through to GetSquads(0).
        List<object> objects = BehaviorTree.CurrentTree.GetOutObject(Guid);
        if (objects != null)
        {
            foreach (object o in objects)
            {
                if (o is Squad)
                {
                    squads.Add((Squad)o);
                }
            }
        }
        else if (ApplyOnOwner)
        {
            Squad squad = CurrentOwner as Squad;
            if (squad != null)
            {
                squads.Add(squad);
            }

        }

        if (squads.Count == 0)
        {
            squads = SoldiersManager.Instance.GetSquads(0);
        }
        foreach (Squad squad in squads)
        {
            foreach (Unit s in squad.Units)
            {
                Soldier soldier = s as Soldier;
                // Only Soldier units flagged GoOutOfScreen are killed; other Unit types never are.
                if (soldier != null && soldier.GoOutOfScreen)
                {
                    s.Kill(true, 0.0f);
                }
            }
        }
        //Ajout unité en cas de boss
        var numberAllySoldier = SoldiersManager.Instance.GetTeamSoldierCount(0);
        if (numberAllySoldier < ClassicGameplay.Instance.BossMinimumSoldier)
        {
            // Example: a minimum of 30 with 20 soldiers gives a difference of 10 and a count of 10
            // / 4 = 2 by integer division, so four squads are each built from QuadFormation(2,
            // 2.0f). A difference under 4 gives a count of 0 and no reinforcements.
            var difference = ClassicGameplay.Instance.BossMinimumSoldier - numberAllySoldier;
            var playerSquad = SoldiersManager.Instance.GetSquad(0, 0);

            var count = difference / 4;
            if(count > 0)
            {
                // The four squads are placed at x and z offsets of plus or minus 20 around the
                // player squad's centre of mass, one on each diagonal. Each is merged into the
                // player squad right after it is created.
                var newSquad = SoldiersManager.Instance.CreateASquadOf(null, 0, playerSquad.CenterOfMass + new Vector3(20, 0, 20), FormationsManager.QuadFormation(count, 2.0f), playerSquad.TeamInformation.AlternativeIndex, false, string.Empty, false, false, true, true);
                SoldiersManager.Instance.MergeSquads(newSquad, playerSquad, true);
                var newSquad2 = SoldiersManager.Instance.CreateASquadOf(null, 0, playerSquad.CenterOfMass + new Vector3(-20, 0, 20), FormationsManager.QuadFormation(count, 2.0f), playerSquad.TeamInformation.AlternativeIndex, false, string.Empty, false, false, true, true);
                SoldiersManager.Instance.MergeSquads(newSquad2, playerSquad, true);
                var newSquad3 = SoldiersManager.Instance.CreateASquadOf(null, 0, playerSquad.CenterOfMass + new Vector3(-20, 0, -20), FormationsManager.QuadFormation(count, 2.0f), playerSquad.TeamInformation.AlternativeIndex, false, string.Empty, false, false, true, true);
                SoldiersManager.Instance.MergeSquads(newSquad3, playerSquad, true);
                var newSquad4 = SoldiersManager.Instance.CreateASquadOf(null, 0, playerSquad.CenterOfMass + new Vector3(20, 0, -20), FormationsManager.QuadFormation(count, 2.0f), playerSquad.TeamInformation.AlternativeIndex, false, string.Empty, false, false, true, true);
                SoldiersManager.Instance.MergeSquads(newSquad4, playerSquad, true);
            }
        }
        if (squads != null)
        {
            GameObject capturePoint = null;
            // With no current capture point, the squads head for the object named Start.
            if (CapturePoint.CurrentPoint == null)
            {
                capturePoint = GameObject.Find("Start");
            }
            else
            {
                capturePoint = CapturePoint.CurrentPoint.gameObject;
            }
            foreach (Squad squad in squads)
            {
                foreach (Unit unit in squad.Units)
                {
                    if (!unit.IsDead)
                    {
                        // Dead units keep their saved entry; only living units have it removed.
                        unit.RemoveSavedPosition(SaveName);
                    }
                }
                Vector3 position = capturePoint.transform.position;
                SoldiersManager.Instance.MoveSquad(squad, position);
                // The straight LineNormal at the destination becomes UI.Instance.LastLine, the
                // value the right-line tutorial wait node reads.
                UI.Instance.LastLine = new LineNormal(position);
            }
        }
        return NodeState.Success;

       
    }

    protected override BehaviorNode CopyInternal()
    {
        return new SquadUnitMoveToSavedPosition() { ApplyOnOwner = ApplyOnOwner, SaveName = SaveName };
    }
}
