/*
 * Holds the inspector tuning for a boss tank, and CreateUnit pairs it with a new Boss. Boss copies
 * Speed and the shoot values into its team information and uses RotationSpeed in degrees per
 * second for both hull and turret. SpeedSlow is the lowest approach speed on the final waypoint,
 * and TankLevel selects the engine sound names.
 */
using Assets.Code.Gameplay.AI;
using Assets.Code.Managers;
using Assets.Scripts.Gameplay.Skill;
using UnityEngine;

public class BossMonoBehavior : UnitMonoBehaviour
{
    public float Speed = 100;
    public float SpeedSlow = 50;
    public int TankLevel = 1;
    public float RotationSpeed = 300;
    public float HeightShoot = 1.1f;
    public float TankMoveRotation = 30;
    public float TankLoadScale = 1;
    public float CylinderSize = 4;
    public GameObject Turret;
    public GameObject Turret_Tube;
    public GameObject TankModel;
    public GameObject Tracks;
    public Transform Smoke1Offset;
    public Transform Smoke2Offset;
    public Transform CanonPosition;
    public string TextureDamage1;
    public string TextureDamage2;
    public string TextureDamage3;
    public Texture TextureDamageMask1;
    public Texture TextureDamageMask2;
    public Texture TextureDamageMask3;
    public Vector3 TankLoadOffset;
    public int ShootAreaDamage;
    public int ShootDamage;
    public float ShootRange;
    public float ShootRate;

    public enum BossPartLegsType
    {
        Basic
    }

    public enum BossPartCannonType
    {
        Basic,
        UpgradeA,
        UpgradeB,
        UpgradeC
    }

    protected override Unit CreateUnit()
    {
        return new Boss();
    }
}
