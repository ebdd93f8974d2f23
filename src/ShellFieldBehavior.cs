/*
 * Controls a ground bomb that blinks between two atlas sprites and then detonates through
 * Shell.ShellExplosion. EnableFall drops it from a helicopter along a trajectory curve and then
 * starts blinking. EnableAnimation starts the blinking countdown directly, and Explode runs when
 * that countdown ends. ExecuteTrigger runs on enable and after a fragment spread, and explodes the
 * bomb at once if a unit is already within DamagingArea. A maxi field also spawns eight fragments
 * that arc outward and become short-lived bombs of their own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShellFieldBehavior : MonoBehaviour
{
    public int Damage;
    public float DamagingArea;
    public float Duration = 2.0f;
    public float BlinkingFrequency = 10.0f;

    public exSprite Visual;
    public exAtlas GroundAtlas;
    public string TexturesOn;
    public string TexturesOff;

    public GameObject HitGround;

    public GameObject Shadow;

    public bool MaxiShellField = false;

    public int EmitterMacroIndex;

    private int m_onTextureIndex;
    private int m_offTextureIndex;
    private float m_period;
    /// <summary>
    /// Remaining blink time in seconds; EnableAnimation overwrites it before the countdown starts.
    /// </summary>
    private float m_timer = 0.9f;
    private float _previousY;

    private bool m_exploded;

    void OnEnable()
    {
        m_onTextureIndex = GroundAtlas.GetIndexByName(TexturesOn);
        m_offTextureIndex = GroundAtlas.GetIndexByName(TexturesOff);
        SetTextureOn();
        // One on or off phase lasts m_period: a frequency of 10 gives 0.1 s per phase and 0.2 s
        // per full blink.
        m_period = 1.0f / BlinkingFrequency;
        // Enabling runs the proximity check at once, so a bomb enabled next to a unit explodes
        // immediately.
        ExecuteTrigger();
    }

    void Update()
    {
        if (HitGround != null)
        {
            if (this.transform.position.y < 2.0f)
            {
                // Fires the impact effect once, on the first frame the bomb is below height 2 and
                // still moving down; _previousY from the last frame gives the direction of motion.
                if (_previousY > this.transform.position.y && HitGround.activeSelf == false)
                {
                    HitGround.SetActive(true);
                    AudioController.Play("Fight_Veh_Hive_Bomb_Impact_Rnd");
                }
            }
        }
        
        _previousY = this.transform.position.y;
    }

    IEnumerator Animation()
    {
        while (m_timer > 0)
        {
            SetTextureOn();
            yield return new WaitForSeconds(m_period);
            SetTextureOff();
            yield return new WaitForSeconds(m_period);
            // Each loop spends two periods, so with m_timer 2 and a period of 0.1 the bomb blinks
            // ten times, about 2 s, before exploding.
            m_timer -= m_period * 2;
        }

        Explode();
    }

    void SetTextureOn()
    {
        Visual.SetSprite(GroundAtlas, m_onTextureIndex);
    }

    void SetTextureOff()
    {
        Visual.SetSprite(GroundAtlas, m_offTextureIndex);
    }

    public void ExecuteTrigger()
    {
        List<Squad> squads = SoldiersManager.Instance.GetSquads(0);
        foreach (Squad squad in squads)
        {
            foreach (Unit unit in squad.Units)
            {
                // Explodes on the first unit found within DamagingArea and returns, so a single
                // call starts at most one explosion.
                if ((unit.Position - transform.position).sqrMagnitude < DamagingArea * DamagingArea)
                {
                    Explode();
                    return;
                }
            }
        }
    }

    IEnumerator Fall(Vector3 to, float totalTime, HeliPigmentMonoBehavior helico)
    {
        Vector3 initialBulletPosition = transform.position;
        Vector3 distance = to - initialBulletPosition;

        // Caps the horizontal reach at the helicopter's ShootDistanceMax: the vector is rescaled
        // to that length and its original height difference is restored.
        if (GenericTool.GetDistanceWithoutYSq(initialBulletPosition, to) > helico.ShootDistanceMax * helico.ShootDistanceMax)
        {
            float height = distance.y;        
            distance = distance.normalized * helico.ShootDistanceMax;
            distance.y = height;
        }

        // to center the destination in the middle of the bomb
        distance += new Vector3(0.3f, 0.55f, 0.3f);

        AnimationCurve bombTrajectory = helico.BombTrajectoryY;
        float damagingArea = helico.DamagingAreaRadius;

        UnitEventsManager.Instance.CallEvent("CommonAmortisseur", gameObject, "Visual", null);

        // Advances in steps of 0.01 s; percent grows by 0.01 / totalTime per step, so with
        // totalTime 1 it reaches 1 after 100 steps.
        float increment = 0.01f;
        float percentIncrement = increment / totalTime;
        float percent = 0.0f;

        exSprite shadowSprite = Shadow.GetComponent<exSprite>();

        float timer = 0.0f;
        while (timer < totalTime)
        {
            timer += increment;
            percent += percentIncrement;
            // x and z move linearly with percent, while height follows the helicopter's trajectory
            // curve scaled by the vertical distance; the shadow fades in as the bomb falls.
            transform.position = initialBulletPosition + new Vector3(distance.x * percent, bombTrajectory.Evaluate(percent) * distance.y, distance.z * percent);
            shadowSprite.color = new Color(1, 1, 1, percent);
            yield return new WaitForSeconds(increment);
        }

        // Enabling triggers OnEnable, so the landing proximity check uses the DamagingArea held at
        // this moment; the helicopter's radius is copied in only one second later.
        enabled = true;
        EnableAnimation();

        yield return new WaitForSeconds(1);

        DamagingArea = damagingArea;
    }

    public void EnableFall(Vector3 to, float totalTime, HeliPigmentMonoBehavior helico)
    {
        StartCoroutine(Fall(to, totalTime, helico));
    }

    public void EnableAnimation(bool withTechTreeBonus = true)
    {
        // Duration is scaled by the tech-tree bomb duration unless withTechTreeBonus is false.
        m_timer = Duration * (withTechTreeBonus ? GlobalsVariables.HelicopterBombDuration : 1.0f);
        StartCoroutine(Animation());
    }

    public bool Exploded()
    {
        return m_exploded;
    }

    public void Explode(bool ground = true)
    {
        AudioController.Play("Fight_Veh_Hive_Bomb_Explosion_Rnd");
        // Detaches the shadow so it outlives the bomb's destruction, then fades it and removes it
        // after 0.25 s.
        Shadow.transform.parent = null;
        Shadow.AddComponent<RemoveTimer>().Timer = 0.25f;
        TweenAlpha tweenAlpha = TweenAlpha.Begin(Shadow, 0.25f, 0.1f);
        tweenAlpha.animationCurve.AddKey(0.65f, 0.0f);
        // Uses no burst delay, destroys this object afterwards, uses the Explosion prefab with
        // enemy colouring, and attributes losses to EmitterMacroIndex.
        Shell.ShellExplosion(this, Damage, DamagingArea, 0, true, "Explosion", ground, true, EmitterMacroIndex);
        m_exploded = true;

        if (MaxiShellField)
        {
            SpawnFrag();
        }
    }

    private void SpawnFrag()
    {
        // Runs on NetworkWrapper's instance rather than on this object, because the explosion
        // destroys this GameObject and Unity stops coroutines owned by destroyed objects.
        NetworkWrapper.Instance.StartCoroutine(SpawnFragCoroutine());
    }

    private IEnumerator SpawnFragCoroutine()
    {
        float spawnDuration = 0.5f;
        float totalSpawnDuration = spawnDuration;
        float MaxDistance = 3.0f;

        // Read before the first yield, while this object still exists; after that the coroutine
        // never touches this transform.
        Vector3 basePosition = transform.position;

        List<GameObject> newShells = new List<GameObject>();
        for (int i = 0; i < 8; ++i)
        {
            newShells.Add(GameObjectExtension.Instantiate("Soldiers/HeliShell", transform.position, Quaternion.identity));
            ShellFieldBehavior shell = newShells[i].GetComponent<ShellFieldBehavior>();
            shell.enabled = true;
            shell.Duration = 5.0f;
            shell.EmitterMacroIndex = EmitterMacroIndex;
            shell.Damage = 300;
            shell.DamagingArea = 4.0f;
            // Each fragment gets fixed stats, inherits the emitter index and blinks for 5 s scaled
            // by the tech-tree bonus; enabling it runs OnEnable's proximity check at the spawn
            // point.
            shell.EnableAnimation();
        }

        float Range = 7.0f;
        while (spawnDuration > 0.0f)
        {
            // i takes the values 1 and 2, and the indices i-1, i+1, i+3 and i+5 cover all eight
            // fragments, two on each diagonal at one and two times localRange.
            for (int i = 1; i < 3; ++i)
            {
                // The spread eases from 0 to 7 over the half second while height arcs up to 5 and
                // back to 0; a quarter second in, localRange is about 4.95 and the outer +x,+z
                // fragment sits near (9.9, 5, 9.9).
                float localRange = Mathf.Sin((totalSpawnDuration - spawnDuration) / (totalSpawnDuration * 2) * Mathf.PI) * Range;
                float height = 5.0f * Mathf.Sin((totalSpawnDuration - spawnDuration) / (totalSpawnDuration) * Mathf.PI);
                // A fragment can explode and be destroyed during the spread, after which it
                // compares equal to null.
                if (newShells[i - 1] != null)
                {
                    newShells[i - 1].transform.position = basePosition + new Vector3(i * localRange, height, i * localRange);
                }

                if (newShells[i + 1] != null)
                {
                    newShells[i + 1].transform.position = basePosition + new Vector3(-i * localRange, height, i * localRange);
                }

                if (newShells[i + 3] != null)
                {
                    newShells[i + 3].transform.position = basePosition + new Vector3(-i * localRange, height, -i * localRange);
                }

                if (newShells[i + 5] != null)
                {
                    newShells[i + 5].transform.position = basePosition + new Vector3(i * localRange, height, -i * localRange);
                }
            }

            spawnDuration -= Time.deltaTime;

            yield return new WaitForEndOfFrame();
        }

        for (int i = 0; i < 8; ++i)
        {
            if (newShells[i] == null)
            {
                continue;
            }

            ShellFieldBehavior shell = newShells[i].GetComponent<ShellFieldBehavior>();
            Vector3 position = newShells[i].transform.position;
            // After the spread, each surviving fragment is put on the ground and explodes at once
            // if a unit is within its radius of 4.
            position.y = 0;
            newShells[i].transform.position = position;
            shell.ExecuteTrigger();
        }
    }
}
