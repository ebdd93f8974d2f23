/*
 * Holds the inspector-tuned stats and part references for one tank prefab; CreateUnit gives it a
 * Tank, which writes these values into its team settings and reads the parts every frame.
 */
using UnityEngine;

public class TankMonoBehavior : UnitMonoBehaviour
{
    public float Speed = 100;
    public int ShootAreaDamage;
    public int ShootDamage;
    public float ShootRange;
    public float ShootRate;
    public float SpeedSlow = 50;

    public int TankLevel = 1;

    /// <summary>
    /// Degrees per second used by the tank's RotateTowards calls, for hull and turret alike.
    /// </summary>
    public float RotationSpeed = 300;
    public float BulletSpeedMin = 50;
    public float BulletSpeedMax = 65;
    public float HeightShoot = 1.1f;
    public float TankMoveRotation = 30;
    public float TankLoadScale = 1f;
    public float CylinderSize = 4;

    public GameObject Turret;
    public GameObject Turret_Tube;
    public GameObject TankModel;
    public GameObject Tracks;
    public Transform Smoke1Offset;
    public Transform Smoke2Offset;
    public Transform CanonPosition;

    protected override Unit CreateUnit()
    {
        return new Tank();
    }
}
