using System;
using System.Collections;
using System.Collections.Generic;
#if UNITY_EDITOR
using System.Linq;
#endif
using UnityEngine;
using Object = UnityEngine.Object;


public class Missile : MonoBehaviour
{
    
    public GameObject TargetGameObject;
    public Vector3 InitialDirection;
    public float Acceleration = 180.0f;
    public float MaxSpeed = 60.0f;
    public float RotationSpeed = 360.0f;
    public int Damage;
    public float DamagingAreaRadius;
    public int LifeTime;
    public float TimeBeforeTargeting;
    public bool SmokeActivated;
    [NonSerialized, HideInInspector]
    public bool MineMode = false;
    [NonSerialized, HideInInspector]
    public bool BossMode = false;

    private enum State
    {
        Targeting,
        Explosing,
        Waiting
    }

    private State m_currentState = State.Targeting;

    private float m_speed;
    private Vector3 m_position;
    private GameObject m_visual;
    private float m_timerSmoke;
    private float m_timerExplode;


    private void Start()
    {
        transform.rotation = Quaternion.LookRotation(InitialDirection);
        m_speed = 0.0f;
        m_position = transform.position;
        m_visual = transform.FindChild("Visual").gameObject;
        m_currentState = State.Targeting;
    }

    private void Update ()
	{
	    if (m_currentState == State.Waiting)
	    {
	        m_timerExplode += Time.deltaTime;

		    if(m_timerExplode > 9.0f || EnemyAround())
		    {
		        Explode();
		    }
	    }

	    if (m_currentState != State.Targeting)
            return;

        if (SmokeActivated)
        {
            m_timerSmoke -= Time.deltaTime;

            if (m_timerSmoke < 0.0f)
            {
                m_timerSmoke = UnityEngine.Random.Range(0.01f, 0.03f);
                var go = GameObjectExtension.Instantiate("Mercenaries/AntiTankSmoke", m_visual.transform.position,
                    Quaternion.Euler(0.0f, 0.0f, 0.0f));
                go.transform.localScale = Vector3.one * UnityEngine.Random.Range(0.8f, 1.3f);
            }
        }

        TimeBeforeTargeting -= Time.deltaTime;

        m_speed += Time.deltaTime * Acceleration;
        if (m_speed > MaxSpeed)
            m_speed = MaxSpeed;

        if (TimeBeforeTargeting > 0.0f)
        {
            m_position += Time.deltaTime * m_speed*(transform.rotation * Vector3.forward);
            transform.position = m_position;
		    return;
        }

	   if (TargetGameObject == null)
	    {
	        Explode();
	        return;
	    }

        Vector3 targetVector = TargetGameObject.transform.position - transform.position;
        Quaternion targetOrientation = Quaternion.LookRotation(targetVector);

        float angle = Quaternion.Angle(transform.rotation, targetOrientation);

        float ratio = Math.Min(Time.deltaTime * RotationSpeed / angle, 1.0f);

        transform.rotation = Quaternion.Slerp(transform.rotation, targetOrientation, ratio);

        m_position += Time.deltaTime * m_speed * (transform.rotation * Vector3.forward);
        transform.position = m_position;

        if (targetVector.magnitude < 2.0f)
        {
            if (MineMode)
            {
                Vector3 positionShell = new Vector3(m_position.x, 0.0f, m_position.z);

                var go = GameObjectExtension.Instantiate("Soldiers/HeliShell", positionShell, Quaternion.identity);
                
                var shellFieldBehavior = go.GetComponent<ShellFieldBehavior>();
                shellFieldBehavior.enabled = true;
                shellFieldBehavior.Duration = 10.0f;
                shellFieldBehavior.EmitterMacroIndex = -1;
                shellFieldBehavior.transform.position = positionShell;
                shellFieldBehavior.Damage = 300;
                shellFieldBehavior.DamagingArea = 7.0f;
                shellFieldBehavior.EnableAnimation(false);
            }
            Explode();
        }
    }

    private void Explode()
    {
	    if (!BossMode)
            AudioController.Play("Fight_Merc_Antitank_Impact_Rnd");
        StartCoroutine(Explode(this, Damage, DamagingAreaRadius, LifeTime));
        m_currentState = State.Explosing;
		Destroy(TargetGameObject);
    }

    private static IEnumerator Explode(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst = true)
    {
        yield return new WaitForSeconds(burstDelay);

	    behavior.transform.position += new Vector3(0.0f, -behavior.transform.position.y, 0.0f);

        if (BossGeneric.IsBossFighting)
        {
            AudioController.Play("Fight_Boss_Gen_RocketLauncher_Impact_Rnd");
        }
        else
        {
            AudioController.Play("Fight_Veh_Gen_Target_Rnd");
        }

        DoDamage(behavior, damage, area, burstDelay, destroyAfterBurst);

        var centeringOffset = new Vector3(-0.34f, -0.21f, -0.9f);
        var go = GameObjectExtension.Instantiate("Feedbacks/TankExplosion", new Vector3(behavior.transform.position.x, 0.0f, behavior.transform.position.z) + centeringOffset, Quaternion.identity);
        if (destroyAfterBurst)
            Destroy(behavior.gameObject);
    }

    private static void DoDamage(MonoBehaviour behavior, int damage, float area, float burstDelay, bool destroyAfterBurst)
    {
        int macroIndex = -1;

        if (PowerUpsManager.Instance.PowerUpActual == PowerUpsManager.PowerUpsType.Invincibility)
        {
            return;
        }

        if (behavior.GetComponent<MacroItemInformation>() != null)
        {
            macroIndex = behavior.GetComponent<MacroItemInformation>().MacroTileIndex;
        }

        if (macroIndex != -1)
        {
            GameHistoriesManager.Instance.DisableLoseSoldier = true;
        }

        int numSoldierBlow = 0;

        var squads = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);

        foreach (var squad in squads)
        {
            foreach (var unit in squad.Units)
            {
                if ((unit.Position - behavior.transform.position).sqrMagnitude < area * area)
                {
                    unit.Hit(damage);

                    if (unit.Team == TeamInformations.TeamPlayer && unit.Life <= 0)
                    {
                        numSoldierBlow++;
                    }
                }
            }
        }

        if (macroIndex != -1)
        {
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(numSoldierBlow, behavior.GetComponent<MacroItemInformation>());
            GameHistoriesManager.Instance.DisableLoseSoldier = false;
        }

    }

    private bool EnemyAround()
    {
        var squads = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);

        foreach (var squad in squads)
        {
            foreach (var unit in squad.Units)
            {
                Vector3 distVector = unit.Position - transform.position;
                if (distVector.sqrMagnitude < DamagingAreaRadius*DamagingAreaRadius)
                {
                    unit.Hit(Damage);

                    if (unit.Team == TeamInformations.TeamPlayer && unit.Life <= 0)
                    {
                        return true;
                    }
                }
            }
        }

        return false;
    }
 }
