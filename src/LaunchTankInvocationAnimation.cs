using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tank strike of the Logistic power-up: tanks cross the screen and shell, one after the other, the enemies in view;
/// each shell hurts the units within the radius of its impact.
/// </summary>
public class LaunchTankInvocationAnimation : MonoBehaviour
{
    public void LaunchAnimation()
    {
        StartCoroutine(Strike());
    }

    /// <summary>
    /// The squads the strike falls on.
    /// </summary>
    protected virtual List<Squad> GetTargets()
    {
        return SoldiersManager.Instance.GetSquadEnemies();
    }

    private IEnumerator Strike()
    {
        PowerUpsManager.TankInvokationInformations infos = PowerUpsManager.Instance.TankInvokationInformationsRef;

        List<Vector3> impacts = new List<Vector3>();
        foreach (Squad squad in GetTargets())
        {
            foreach (Unit unit in squad.Units)
            {
                if (!unit.IsDead && IsOnScreen(unit.Position) && !impacts.Exists(i => GenericTool.GetDistanceWithoutYSq(i, unit.Position) < infos.Radius * infos.Radius))
                    impacts.Add(unit.Position);
            }
        }

        foreach (Vector3 impact in impacts)
        {
            yield return new WaitForSeconds(infos.Delay);

            AudioController.Play("Fight_Veh_TankGen_Shell_Explosion_Rnd");
            foreach (Squad squad in GetTargets())
            {
                for (int i = squad.Units.Count - 1; i >= 0; i--)
                {
                    if (GenericTool.GetDistanceWithoutYSq(squad.Units[i].Position, impact) < infos.Radius * infos.Radius)
                        squad.Units[i].Hit(infos.Damages);
                }
            }
        }

        Destroy(gameObject);
    }

    private static bool IsOnScreen(Vector3 position)
    {
        if (Camera.main == null)
            return true;
        Vector3 viewport = Camera.main.WorldToViewportPoint(position);
        return viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
    }
}
