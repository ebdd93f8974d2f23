/*
 * Moves a projectile along a cubic Bezier path and, after a set delay, blows it up and damages
 * nearby units. Initialize starts the delayed explosion coroutine with LifeTime as the delay. Over
 * that same LifeTime, FixedUpdate advances a normalized timer from 0 to 1, so the burst comes as
 * the path ends. The explosion sequence is static and exposed through ShellExplosion so any
 * MonoBehaviour can reuse it: it plays a sound, drops the object to the ground, damages units in
 * range, notifies OnExplode, spawns a feedback prefab and can destroy the object. PathInfos is
 * read every FixedUpdate, so it must be set before the shell starts moving.
 */
using UnityEngine;
using System.Collections;
using Vectrosity;
using System;

public class Shell : Projectile
{
    public struct ShellPathInfos
    {
        public Vector3 PositionStart;
        public Vector3 PositionEnd;
        public Vector3 AnchorStart;
        public Vector3 AnchorEnd;
    }

    public float DamagingAreaRadius = 7.0f;
    public int Damage = 1;
    public float LifeTime = 1.0f;

    public Action<Vector3> OnExplode;

    public int AreaDamage;

    public Vector3 Target;

    public ShellPathInfos PathInfos;

    public bool NoExplosion = false;

    private Vector3 m_startPosition;
    private float m_timer;
    private GameObject m_shadow;
    private GameObject m_visual;

    /// <summary>
    /// Runs the shared explosion as a coroutine of the given behaviour, so the sequence stops if
    /// that GameObject is destroyed or deactivated before burstDelay has elapsed.
    /// </summary>
    public static void ShellExplosion(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst, string explosionType = "TankExplosion", bool ground = true, bool enemy = false, int macroInfoIndex = -1, bool noExplosion = false)
    {
        behavior.StartCoroutine(Explode(behavior, damage, area, burstDelay, destroyAfterBurst, noExplosion, explosionType, ground, enemy, macroInfoIndex));
    }
    
    void Awake()
    {
        // Requires children named Shadow and Visual; if either is missing, FindChild yields null
        // and reading gameObject throws.
        m_shadow = this.transform.FindChild("Shadow").gameObject;
        m_visual = this.transform.FindChild("Visual").gameObject;
    }

    public void Initialize()
    {
        m_startPosition = this.transform.position;
        this.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        // The burst comes LifeTime seconds later, the same span FixedUpdate takes to move m_timer
        // from 0 to 1, so the shell explodes at the end of its path.
        StartCoroutine(Explode(this, Damage, DamagingAreaRadius, LifeTime, true, NoExplosion));
    }

    private static IEnumerator Explode(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst, bool noExplosion = false, string explosionType = "TankExplosion", bool ground = true, bool enemy = false, int macroInfoIndex = -1)
    {
        yield return new WaitForSeconds(burstDelay);

        if (BossGeneric.IsBossFighting)
        {
            AudioController.Play("Fight_Boss_Gen_Target_Rnd");
        }
        else
        {
            AudioController.Play("Fight_Veh_Gen_Target_Rnd");
        }

        // Drops the object to y = 0 before damage, so the range check in DoDamage measures from
        // the ground point below the shell.
        behavior.transform.position += new Vector3(0, -behavior.transform.position.y, 0);
        DoDamage(behavior, damage, area, burstDelay, destroyAfterBurst, macroInfoIndex);

        Vector3 centeringOffset = new Vector3(-0.34f, -0.21f, -0.9f);
        Vector3 explosionPosition = behavior.transform.position;

        if (ground)
        {
            explosionPosition.y = 0;
        }

        // Only Shell instances raise OnExplode; other behaviours that go through ShellExplosion
        // get no callback.
        Shell shell = behavior as Shell;
        if (shell != null && shell.OnExplode != null)
        {
            shell.OnExplode(explosionPosition);
        }

        if (!noExplosion)
        {
            Quaternion explosionRotation = Quaternion.identity;

            // The Explosion prefab gets its own centering offset, a tilted rotation and a quarter
            // scale; every other type uses the default offset and no rotation.
            if (explosionType == "Explosion")
            {
                centeringOffset = new Vector3(1.3f, 0.8f, 1.45f);
                explosionRotation = Quaternion.Euler(30.0f, 45.0f, 0);
            }

            explosionPosition += centeringOffset;

            GameObject explosion = GameObjectExtension.Instantiate("Feedbacks/" + explosionType, explosionPosition, explosionRotation);
            if (enemy)
            {
                // The spawned prefab must carry a SpriteColorSwitcher, or GetComponent returns
                // null and this line throws.
                explosion.GetComponent<SpriteColorSwitcher>().enabled = true;
            }

            if (explosionType == "Explosion")
            {
                explosion.transform.localScale = Vector3.one * 0.25f;
            }
        }

        if (destroyAfterBurst)
        {
            UnityEngine.Object.Destroy(behavior.gameObject);
        }
    }

    private static void DoDamage(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst, int emitterIndex)
    {
        int soldierType = -1;

        // While the Invincibility power-up is active, nothing is damaged and no losses are
        // recorded.
        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            return;
        }

        MacroItemInformation macroInformation = behavior.GetComponent<MacroItemInformation>();

        if (macroInformation != null)
        {
            soldierType = macroInformation.MacroTileIndex;
        }

        // A hit caused by an item, through a macro tile or an emitter index, suppresses the normal
        // lose-soldier bookkeeping while damage lands; the matching branch below reports the
        // deaths as item losses and lifts the suppression.
        if (soldierType != -1 || emitterIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = true;	    
        }

        int deaths = 0;

        System.Collections.Generic.List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                // Compares squared distances to skip the square root: with area 7, a unit 6 away
                // gives 36 < 49 and is hit, while one exactly 7 away gives 49 and is not.
                if ((unit.Position - behavior.transform.position).sqrMagnitude < area * area)
                {
                    unit.Hit(damage);
                    
                    // Counts only team 0 units whose life is at or below zero after the hit.
                    if (unit.Team == 0 && unit.Life <= 0)
                    {
                        deaths++;
                    }
                }
            }
        }

        // An emitter index takes precedence over the macro tile information when both are present.
        if (emitterIndex != -1)
        {
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(deaths, emitterIndex);
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }
        else if (soldierType != -1)
        {
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(deaths, macroInformation);
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }
    }

    void LateUpdate()
    {
        // Keeps the shadow on the ground directly under the shell, at a fixed height of 0.1.
        m_shadow.transform.position = new Vector3(transform.position.x, 0.1f, transform.position.z);
    }

    void FixedUpdate()
    {
        // Inside FixedUpdate, Time.deltaTime is the fixed step, so with LifeTime 1 and a 0.02 s
        // step the progress reaches 1 after 50 steps.
        m_timer += Time.deltaTime / LifeTime;
        transform.position = VectorLine.GetBezierPoint3D(ref PathInfos.PositionStart, ref PathInfos.AnchorStart, ref PathInfos.PositionEnd, ref PathInfos.AnchorEnd, m_timer);
        // Spins the visual about z by 1000 degrees per unit of progress, 500 degrees at the
        // midpoint, on top of a fixed tilt.
        m_visual.transform.rotation = Quaternion.Euler(30f, 45f, m_timer * 1000);
    }
}
