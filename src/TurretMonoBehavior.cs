/*
 * Exposes a turret's parts and tuning to the Unity inspector and builds the Turret unit. Turret
 * reads range, damage, rate, warning speed and rotation speed from this component.
 */
using UnityEngine;

internal class TurretMonoBehavior : UnitMonoBehaviour
{
    public Transform Cog;

    public Transform Cog2;

    public GameObject Base;

    public GameObject Turret;
    
    public GameObject Canon;
    
    public GameObject Cork;

    public int LevelTurret;

    public float Range = 30f;

    public int ShootAreaDamage = 49;

    public int ShootDamage = 380;

    public float ShootRate = 5f;

    public float RotationSpeed = 300f;

    public float WarningSpeed = 15f;

    public float MaxRotationSpeed = 2f;

    public float MinRotationSpeed = 0.1f;

    protected override Unit CreateUnit()
    {
        return new Turret();
    }
}
