/*
 * Fires one explosive shot through ShootManager from a named reference transform of the owner
 * squad's first unit, then succeeds. It serves as a tree node and is also built with the full
 * constructor and run directly by other shooting nodes.
 */
using System;
using System.Xml.Serialization;
using UnityEngine;

[Serializable]
[CategorizeClass("Micro/Generic")]
public class ThrowBullet : BehaviorNode
{
    public float BulletSpeedMin = 50;
    public int Damage = 5;
    public float DamageRadius = 2;
    public float Distance;
    public Vector3 Offset;
    public string SpawnPositionReferenceName;
    public Vector3 MovingDirection;
    /// <summary>
    /// Defaults to true for tree use; the shooting nodes that build it directly pass false and play
    /// their own sound.
    /// </summary>
    public bool PlaySound = true;

    private bool m_initialized;

    public ThrowBullet()
    {
    }

    public ThrowBullet(float bulletSpeedMin, int damage, float damageRadius,
                       float distance, Vector3 offset, string spawnPositionReferenceName, Vector3 movingDirection,
                       bool playSound)
    {
        BulletSpeedMin = bulletSpeedMin;
        Damage = damage;
        DamageRadius = damageRadius;
        Distance = distance;
        Offset = offset;
        SpawnPositionReferenceName = spawnPositionReferenceName;
        MovingDirection = movingDirection;
        PlaySound = playSound;
    }

    public override Vector2 EditorSize
    {
        get
        {
            return new Vector2(410, 275);
        }
    }

    protected override NodeState UpdateInternal()
    {
        Squad squad = BehaviorNode.CurrentOwner as Squad;

        GenericUnit unit = squad.FirstUnit as GenericUnit;

        Vector3 spawnPos = unit.ReferencePositions[SpawnPositionReferenceName].position;

        // Aims outward from the unit through the reference point, biased by MovingDirection and
        // flattened; the sum is not renormalised, e.g. a reference one unit along x with
        // MovingDirection (0, 0, 1) gives (1, 0, 1).
        Vector3 movingDir = (spawnPos - unit.Position).normalized + MovingDirection;
        movingDir.y = 0;

        // Offset moves the spawn point only after the direction is taken, so it never changes the
        // aim.
        spawnPos += Offset;

        // Stays -1 when the squad has no MacroItemInformations.
        int pathIndex = -1;
        if (squad.MacroItemInformations != null)
        {
            pathIndex = squad.MacroItemInformations.MacroTileIndex;
        }

        if (PlaySound)
        {
            AudioController.Play("Fight_Ply_Shoot_Rnd");
        }

        ShootManager.Instance.AddExplosiveShoot(
            spawnPos,
            unit.Team,
            DamageRadius,
            Damage,
            unit.TeamInformation.ShootAreaDamage,
            Distance,
            movingDir,
            BulletSpeedMin,
            pathIndex,
            1.0f,
            string.Empty,
            true);
        return NodeState.Success;
    }

    public override void Reset()
    {
        m_initialized = false;
    }

    protected override BehaviorNode CopyInternal()
    {
        ThrowBullet throwBullet = new ThrowBullet(BulletSpeedMin, Damage, DamageRadius,
                                                  Distance, Offset, SpawnPositionReferenceName, MovingDirection,
                                                  PlaySound);

        return throwBullet;
    }
}
