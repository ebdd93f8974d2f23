/*
 * Defines a walking bomb. The component holds inspector tuning and creates a WalkingBombUnit,
 * which reads that tuning back through it. Create spawns a one-unit squad aimed at squad 0. Each
 * update, the unit waits on the ground for a staggered spawn delay, then runs straight at the
 * target squad's center of mass, turning its direction sprite and flashing faster with age. It
 * explodes when its lifetime ends, when a squad-0 unit comes close, or when killed, hitting
 * squad-0 units within AreaDamage.
 */
using System;
using System.Collections.Generic;
using Assets.Code.Gameplay.AI;
using UnityEngine;

public class WalkingBombMonobehavior : UnitMonoBehaviour
{
    [HeaderAttribute("Visual")]
    public exSprite VisualSprite;
    public string TextureName;

    public int LifePoints = 20;
    /// <summary>
    /// Seconds on the ground before running; each bomb adds SpawnDelayPerBomb times its SpawnIndex.
    /// </summary>
    public float SpawnDelay = 5f;
    public float SpawnDelayPerBomb = 0.2f;
    /// <summary>
    /// Running time after spawn before the bomb explodes on its own.
    /// </summary>
    public float TotalLifeTime = 12f;
    /// <summary>
    /// Ground speed in units per second.
    /// </summary>
    public float Speed = 8f;

    protected override Unit CreateUnit()
    {
        return new WalkingBombUnit();
    }
}


public class WalkingBombUnit : Unit
{
    private enum RunningBombState
    {
        GROUND,
        RUNNING,
    }

    /// <summary>
    /// -π/4 radians, added to the travel angle before a direction sprite is picked.
    /// </summary>
    public const float CameraRotationOffset = -.7853982f;
    public int SpawnIndex = 0;

    private TweenColor m_colorTweener;
    private int m_currentWaypoint;
    private NavMeshPathWrapper m_path;
    private Vector3[] m_waypoints;
    private RunningBombState m_state;
    private float m_lifeTime;
    private WalkingBombMonobehavior m_monobehavior;
    private float m_lastAngle;
    private exSprite m_visualSprite;
    private bool m_firstTexture;
    private float m_nextFlashTimer = 1;

    /// <summary>
    /// Five direction sprites; the other directions reuse them mirrored.
    /// </summary>
    private static int[] s_textureDirections = {1, 2, 5, 6, 8};
    /// <summary>
    /// Filled once by the first bomb initialized and shared by all later bombs; it maps each
    /// direction number to the atlas index of TextureName plus that number.
    /// </summary>
    private static Dictionary<int, int > s_textureIndexes;

    public float AreaDamage = 7;

    public override void Initialize()
    {
        base.Initialize();
        m_monobehavior = GameObject.GetComponent<WalkingBombMonobehavior>();
        m_visualSprite = m_monobehavior.VisualSprite;
        if (s_textureIndexes == null)
        {
            // TextureOverride is set only here, on that first bomb.
            TextureOverride = m_monobehavior.TextureName;
            s_textureIndexes = new Dictionary<int, int>();
            foreach (var dir in s_textureDirections)
            {
                s_textureIndexes[dir] = m_visualSprite.atlas.GetIndexByName(TextureOverride + dir);
            }
                            
        }

 
       Animations.Add(new UnitAnimationWave("walk", float.MaxValue, 0.1f, 0.3f, 10, 1));
      // The path wrapper is kept if one already exists.
      if (m_path == null)
            m_path = new NavMeshPathWrapper();
    }

    /// <summary>
    /// Spawns a one-unit squad from the resource, gives the unit 500 life, makes it unfocusable and
    /// aims it at squad 0.
    /// </summary>
    public static Squad Create(Vector3 position)
    {
        var squad = SoldiersManager.Instance.CreateASquadOf(Resources.Load("BossGeneric/LongCannon/Adds/WalkingBomb"), 100, position, null,0,false,"",false,true,false,true);
        squad.DisableShoot = true;
        squad.FirstUnit.InitializePosition(position);
        squad.FirstUnit.Life = 500;
        squad.FirstUnit.Focusable = false;
        squad.ComputeCenterOfMass();
        squad.TargetSquad = SoldiersManager.Instance.GetSquad(0);
        return squad;
    }



    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();
 
        // Life time counts from creation, so it includes the spawn delay.
        m_lifeTime += Time.deltaTime;
        switch (m_state)
        {
            case RunningBombState.GROUND:
                // Example: SpawnDelay 5, SpawnDelayPerBomb 0.2 and SpawnIndex 3 give 5.6 s.
                if (m_lifeTime > m_monobehavior.SpawnDelay + SpawnIndex* m_monobehavior.SpawnDelayPerBomb)
                {
                    // Forces UpdateTexture to pick a sprite on the first running frame.
                    m_firstTexture = true;
                    GameObject.GetComponent<SpriteAnimable>().PlayAnimation("Spawn");
                    m_state = RunningBombState.RUNNING;
                }
                break;
            case RunningBombState.RUNNING:
                // With no target, the update returns false and skips the trigger check.
                if (Squad.TargetSquad == null)
                    return false;
                // Example: 12 + 5.6 = 17.6 s.
                var totalLifeTime = (m_monobehavior.TotalLifeTime + m_monobehavior.SpawnDelay + SpawnIndex*m_monobehavior.SpawnDelayPerBomb);

                if ( m_lifeTime > totalLifeTime)
                {
                    Explode();
                }
                m_nextFlashTimer -= Time.deltaTime;
                if (m_nextFlashTimer < 0)
                {
                    // The flash interval shrinks with age: 3 s until a quarter of the total, 1.5 s
                    // at half, and the 0.2 s floor from about 72% on.
                    m_nextFlashTimer += 3 - Mathf.Clamp( 6 * (m_lifeTime- totalLifeTime/4)/totalLifeTime, 0, 3 - 0.2f);
                    WhiteFlash();
                }



                // Set to the target so that UpdateTexture faces it.
                Destination = Squad.TargetSquad.CenterOfMass;
                var pos = Squad.TargetSquad.CenterOfMass - Position;
                // Normalized in 3D, so any height difference shortens the horizontal step.
                pos.Normalize();
          
                var moveDelta = Time.deltaTime * m_monobehavior.Speed;

                Squad.ComputeCenterOfMass();
                // Height is pinned to 0.
                Position = new Vector3(Position.x +  moveDelta* pos.x, 0, Position.z + moveDelta * pos.z);
                UpdateTexture();
                break;
        }


      ExecuteTrigger();
        return true;
    }

    /// <summary>
    /// Tweens the sprite to white over 0.1 s. The second curve key is removed and keys (0.5, 1) and
    /// (1, 0) are added, so the tween peaks halfway and ends at zero.
    /// </summary>
    void WhiteFlash()
    {
        // flash effect
        m_colorTweener = TweenColor.Begin(m_visualSprite.gameObject, 0.1f, Color.white);
        m_colorTweener.animationCurve.RemoveKey(1);
        m_colorTweener.animationCurve.AddKey(0.5f, 1f);
        m_colorTweener.animationCurve.AddKey(1f, 0f);
    }

    public override void Stop()
    {
       
    }

    public override float Spacing
    {
        get { return 1f; }
    }

    public override float Radius
    {
        get { return 1f; }
    }

    public override bool HasDestination
    {
        get { return false; }
    }

    /// <summary>
    /// Outside boss mode the path comes from the nav mesh; in boss mode it is a straight two-point
    /// path. The first corner, the start, is dropped. Example: corners P, A, B give waypoints A, B
    /// and destination B. Fewer than two corners fails and leaves no waypoints.
    /// </summary>
    public override bool SetDestination(ref Vector3 destination)
    {
  

        m_currentWaypoint = 0;
        m_path.ClearCorners();
        bool result;
        if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.None)
        {
            result = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
        }
        else
        {
            result = true;
            m_path = new NavMeshPathWrapper(new[] {Position, destination}, NavMeshPathStatus.PathComplete);
        }

        if (result)
        {
            if (m_path.corners.Length >= 2)
            {
                m_waypoints = new Vector3[m_path.corners.Length - 1];
                Array.Copy(m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1);
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else
            {
                m_waypoints = null;
                result = false;
            }
        }
        else
            m_waypoints = null;
        Destination = destination;
        Squad.ComputeCenterOfMass();
        return result;
    }

    void UpdateTexture()
    {
        var diff = Destination - Position;
        // Example: heading along +x gives π/2 - π/4 = π/4, which falls in the unmirrored sprite 5
        // sector.
        float angle = Mathf.Atan2(diff.x, diff.z) + CameraRotationOffset;

        // The sprite changes only once the angle has moved π/8 from the last chosen one, except on
        // the first frame.
        if (!m_firstTexture && Mathf.Abs(m_lastAngle - angle) < Mathf.PI / 8)
        {
            return;
        }
        m_firstTexture = false;
        m_lastAngle = angle;
        int textureIndex = 1;
        bool mirror = false;
        // Atan2 plus the offset lies in (-5π/4, 3π/4]; this wraps the lower end back above -π.
        if (angle < -Mathf.PI)
        {
            angle += 2*Mathf.PI;
        }

        // Sectors π/4 wide, centred on multiples of π/4; each maps to one of five sprites, some
        // mirrored.
        if (angle >= 0)
        {
            if (angle < Mathf.PI/8)
            {
                 textureIndex = 6;
            }
            else if (angle < 3*Mathf.PI/8)
            {
                textureIndex = 5;
            }
            else if (angle < 5 * Mathf.PI / 8)
            {
                textureIndex = 8;
                mirror = true;
            }
            else if (angle < 7 * Mathf.PI / 8)
            {
                textureIndex = 1;
                mirror = true;
            }
            else
            {
                textureIndex = 2;
            }
        }
        else
        {
            if (angle > -Mathf.PI / 8)
            {
                textureIndex = 6;
            }
            else if (angle > -3 * Mathf.PI / 8)
            {
                textureIndex = 5;
                mirror = true;
            }
            else if (angle > -5 * Mathf.PI / 8)
            {
                textureIndex = 8;
            }
            else if (angle > -7 * Mathf.PI / 8)
            {
                textureIndex = 1;
            }
            else
            {
                textureIndex = 2;
            }
        }
      



        if (m_visualSprite != null)
        {
            m_visualSprite.SetSprite(m_visualSprite.atlas, s_textureIndexes[textureIndex]);
            // Flips only when the needed orientation differs from the current one.
            if (mirror != m_visualSprite.isHFlipped)
            {
                m_visualSprite.HFlip();
            }
        }

    }

    /// <summary>
    /// A killed bomb still explodes.
    /// </summary>
    protected override void InternalKill()
    {
        Explode();
    }

    /// <summary>
    /// Explodes as soon as any unit of squad 0 is close enough.
    /// </summary>
    public void ExecuteTrigger()
    {
        var squads = SoldiersManager.Instance.GetSquads(0);

        foreach (var squad in squads)
        {
            foreach (var unit in squad.Units)
            {
                // Compares squared distance with AreaDamage itself; with 7, that is about 2.65
                // units.
                if ((unit.Position-Position).sqrMagnitude < AreaDamage)
                {
                    Explode();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Removes the bomb from its squad and destroys its object before spawning the explosion and
    /// sound; Position is still read afterwards for placement and damage.
    /// </summary>
    public void Explode(bool ground = true)
    {
        Squad.Remove(this);
        GameObject.Destroy(GameObject);
        var destroyedGroup = GameObjectExtension.Instantiate("Feedbacks/Explosion", Position + new Vector3(0, 1, 0), Quaternion.Euler(30, 45, 0));


        destroyedGroup.GetComponent<SpriteColorSwitcher>().enabled = true;
        destroyedGroup.transform.localScale = 0.7f * Vector3.one;
        AudioController.Play("Fight_Veh_Hive_Bomb_Explosion_Rnd");
        var squads = SoldiersManager.Instance.GetSquads(0);
        foreach (var squad in squads)
        {
            foreach (var unit in squad.Units)
            {
                // Here squared distance is compared with AreaDamage squared, a 7-unit radius; each
                // unit within it takes 1000.
                if ((unit.Position - Position).sqrMagnitude < AreaDamage*AreaDamage)
                {
                    unit.Hit(1000);
                }
            }
        }
    }
}
