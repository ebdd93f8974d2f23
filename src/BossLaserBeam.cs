/*
 * Drives one boss laser: each frame it moves an impact point (this object's transform) over the
 * ground in a pattern chosen by UpgradeType, damages player units beside that point, and draws a
 * scrolling dashed beam from above TowerPosition down to it. Update advances m_curentTimer and
 * runs one pattern method. Each pattern picks a target when m_targetPosition is Vector3.zero,
 * moves the transform, calls ShootAt, and at the end of a sweep sets COOLDOWN, clears the target
 * and resets the timer. While in ATTACK, Update feeds the impact point to a BossLaserGroundLines
 * trail. LateUpdate redraws the beam and runs the fade-out that Kill starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using GameTypes;

public class BossLaserBeam : MonoBehaviour
{
    /// <summary>
    /// Seconds the sprites take to fade in after Start and to fade out after Kill; LateUpdate
    /// divides m_fadeTimer by it to get alpha.
    /// </summary>
    private const float m_fadeDuration = 1f;

    /// <summary>
    /// IsInRange squares this and compares it with the player squad's squared distance, so the
    /// squad counts as in range only at or beyond this distance.
    /// </summary>
    public float LaserMinRange;
    /// <summary>
    /// Length of the drawn beam. Divided by squareSize it gives the dash point count, e.g. 100 / 10
    /// = 10 points. Zero disables the line in CreateLine.
    /// </summary>
    public float LaserMaxRange;
    /// <summary>
    /// Per-frame step of the impact point. Each pattern overwrites it with its own speed when a
    /// sweep starts and sets it to 0.1 when a sweep ends.
    /// </summary>
    public float LaserToTargetSpeed = 2f;
    /// <summary>
    /// Origin of the beam and the reference point for every aim direction, target search and range
    /// test.
    /// </summary>
    public Vector3 TowerPosition;

    public Material aim_Mat;
    public Material aim_Mat_Shadow;

    public int DirectDamage = 1000;

    /// <summary>
    /// Tells paired beams apart: it raises the beam's start by 2.5 units per index and picks each
    /// beam's side in the UpgradeA and UpgradeB patterns.
    /// </summary>
    public int LazerIndex;
    public float squareSize = 10f;

    public exSprite Center;
    public exSprite Frame;

    [HeaderAttribute("Common")]
    public float StartDelayTimer = 0.75f;
    public float DrawTime = 0.5f;
    public float EndDrawTime = 0.5f;
    /// <summary>
    /// Basic pattern: how far short of the target, on the tower side, the impact point is placed
    /// when a sweep starts.
    /// </summary>
    public float StartDistanceToTarget = 15f;
    public float LazerMoveSpeed = 2f;
    public bool InitTowardsPlayer;

    public GameObject GroundLinePrefab;
    public ParticleSystem GroundDamageFX;
    public Material FXMaterial;

    /// <summary>
    /// Trail of the current sweep. It is set to null in COOLDOWN, so the next sweep spawns a new
    /// trail while the old one fades and destroys itself.
    /// </summary>
    private BossLaserGroundLines m_groundLine;
    /// <summary>
    /// Lets PlayFX start and stop the loop sound and particles only when the requested state
    /// differs.
    /// </summary>
    private bool m_isFXPlaying;

    [HeaderAttribute("UpgradeA")]
    public float DrawTimeA = 0.75f;
    /// <summary>
    /// UpgradeA lateral spread: LazerIndex 0 and 1 sit at -0.5 and +0.5 times this from the
    /// centerline.
    /// </summary>
    public float SinusWidthA = 3f;
    public float LazerMoveSpeedA = 1.5f;

    [HeaderAttribute("UpgradeB")]
    public float DrawTimeB = 0.75f;
    public float LazerMoveSpeedB = 2f;
    /// <summary>
    /// UpgradeB: distance to either side of the target at which each beam of the pair starts.
    /// </summary>
    public float StartDistanceToTargetB = 20f;

    [HeaderAttribute("UpgradeC")]
    public float LazerMoveSpeedC = 0.3f;

    public BossMonoBehavior.BossPartCannonType UpgradeType;
    public OnShotAction OnShoot;
 

    private AudioObject m_audio;

    private enum LaserState { ATTACK, COOLDOWN }
    /// <summary>
    /// ATTACK while a sweep is live. COOLDOWN makes the dashes transparent and stops the burn
    /// effects; for UpgradeC it also stops the pattern.
    /// </summary>
    private LaserState m_state;

    private Vector3 m_lastAim = Vector3.zero;
    private Vector3 m_lastDirection = Vector3.zero;

    /// <summary>
    /// Unit drawn by StartAttack; ShootAt leaves it out of the dead-soldier count.
    /// </summary>
    private Unit m_target = null;
    /// <summary>
    /// Seconds since the current sweep started. The patterns compare it with their delay and draw
    /// times, and UpdateLine uses it to scroll the dashes.
    /// </summary>
    private float m_curentTimer;

    private GameObject AimCursor;

    /// <summary>
    /// Kill sets m_killing, which stops Update while the fade runs. InternalKill sets m_killed, so
    /// LateUpdate no longer touches the destroyed lines.
    /// </summary>
    private bool m_killing;
    private bool m_killed;

    private VectorLine m_line, m_lineShadow;
    private float[] heights;

    /// <summary>
    /// Runs between 0 and m_fadeDuration, rising each frame normally and falling while killing.
    /// </summary>
    private float m_fadeTimer;


    /// <summary>
    /// UpgradeC only: distance from the tower, along the aim direction, of the zigzag's center; it
    /// shrinks over time.
    /// </summary>
    private float m_initialDistance;
    /// <summary>
    /// Point the current sweep aims at. Vector3.zero means no target, and the active pattern then
    /// searches for a new one on its next call.
    /// </summary>
    private Vector3 m_targetPosition;

    [HideInInspector]
    public delegate void OnShotAction();

    private float m_refreshLineTimer;

    /// <summary>
    /// Takes the first child as the aim cursor and applies the enemy color to the center sprite and
    /// to the FX material's _EmisColor.
    /// </summary>
    void Start()
    {
        m_curentTimer = 0f;
        AimCursor = transform.GetChild(0).gameObject;
        Center.color = GameTools.EnemyColor;
        FXMaterial.SetColor("_EmisColor", GameTools.EnemyColor);

        m_fadeTimer = 0f;
    }


    /// <summary>
    /// Returns the color of the player being attacked, or palette index 0 when there is none.
    /// </summary>
    static Color GetOtherColor()
    {
        if (LevelAttack.PlayerToAttack != null)
            return LevelAttack.PlayerToAttack.Color;
        else
            return ColorTool.GetColorFromIndex(0);
    }

    /// <summary>
    /// Builds the beam from 5 units above the tower to the impact point. CreateLine allocates only
    /// on the first call and afterwards just updates.
    /// </summary>
    private void CreateLines()
    {
        Vector3[] linePoints = new Vector3[] { TowerPosition + new Vector3(0f, 5f, 0f), transform.position };
        CreateLine(TowerPosition + new Vector3(0f, 5f, 0f), transform.position, linePoints);
    }

    void LateUpdate()
    {
        if (m_line == null || m_killed)
            return;

        // The fade moves toward 1 s while alive and toward 0 while killing. For example, 0.3 s
        // into a kill the timer is 0.7 and both sprites are at 70% alpha.
        m_fadeTimer = Mathf.Clamp(m_fadeTimer + Time.deltaTime * (m_killing ? -1 : 1), 0f, m_fadeDuration);
        Center.color = new Color(Center.color.r, Center.color.g, Center.color.b, m_fadeTimer / m_fadeDuration);
        Frame.color = new Color(Frame.color.r, Frame.color.g, Frame.color.b, m_fadeTimer / m_fadeDuration);
        AimCursor.SetActive(true);
        m_line.active = true;
        m_lineShadow.active = true;

        // The beam start rises 2.5 units per LazerIndex, so index 1 starts 7.5 units above the
        // tower.
        Vector3[] linePoints = new Vector3[] { TowerPosition + new Vector3(0f, 5f+2.5f*LazerIndex, 0f), transform.position };
        CreateLine(linePoints[0], linePoints[1], linePoints);
        
         m_line.Draw3DFlat(heights);
         m_lineShadow.Draw3DFlat(0.3f);

        // Destruction waits until the fade reaches zero, after this frame's draw.
        if (m_killing && m_fadeTimer <= 0f)
            InternalKill();
    }

    /// <summary>
    /// On the first call, allocates both Vectrosity lines with LaserMaxRange / squareSize points
    /// and one color per segment, then positions them via UpdateLine. Later calls go straight to
    /// UpdateLine.
    /// </summary>
    private void CreateLine(Vector3 start, Vector3 end,Vector3[]linePoints)
    {
        if (LaserMaxRange == 0)
            return;
        if (m_line == null)
        {
            int nbElements = (int)(LaserMaxRange / squareSize);
            Vector3[] positions = new Vector3[nbElements];

            heights = new float[nbElements];

            Color[] colors = new Color[nbElements-1];

            Vector3 direction = (end-start).normalized;
            for (int id = 0; id < nbElements; id++)
            {
                if (id < 1f && id > 0f)
                {
                    heights[id] = (0.3f);
                    positions[id] = (start + (direction *id)* squareSize);
                }
            }


            // Both lines start from the same points and colors; the beam is 2 wide and the shadow
            // 0.5.
            m_line = new VectorLine("DashedWhiteLine", positions, colors, aim_Mat, 2f, LineType.Continuous);
            m_lineShadow = new VectorLine("DashedWhiteLine", positions, colors, aim_Mat_Shadow, 0.5f, LineType.Continuous);
            UpdateLine(start,end);
        }
        else
        {
            UpdateLine(start, end);
        }

    }

    /// <summary>
    /// Lays the fixed set of points along the beam as a pattern that scrolls with m_curentTimer and
    /// colors each segment, so dashes travel from the tower toward the impact point.
    /// </summary>
    void UpdateLine(Vector3 start,Vector3 end)
    {
        m_refreshLineTimer -= Time.deltaTime;
        // heights is rebuilt on each call. Inside the loop it briefly holds each point's previous
        // y, which is used to detect a point that was below ground.
        heights = new float[m_line.points3.Length];

        Vector3 realPos = start;
        Vector3 direction = (end - start).normalized;
        // realEnd lies LaserMaxRange past start, so the wrap length below is LaserMaxRange / 2 -
        // squareSize in point steps.
        Vector3 realEnd = direction * LaserMaxRange + start;
        
        Color[] colors = new Color[m_line.points3.Length - 1];
        Color[] lineShadowColors = new Color[m_line.points3.Length - 1];

        // Scroll rate in points per second: with squareSize 10 the pattern advances 20 points each
        // second.
        float speed = 200f / squareSize;

        for (int id = 0; id < m_line.points3.Length; id++)
        {       

            // next is the point's offset in squareSize steps. For example, with 10 points,
            // squareSize 10 and timer 0.5 s, point 0 gets 0 + 10 - 10 = 0. The C# remainder keeps
            // the dividend's sign, so negative offsets stay negative until time lifts them.
            // Positive offsets wrap at 40 for a range of 100.
            float next = id + m_curentTimer*speed-m_line.points3.Length ;
            next = next % ((realPos - realEnd).magnitude / 2f- squareSize);
 
            heights[id] = (m_line.points3[id].y);
            m_line.points3[id] = start+(realEnd - start).normalized *next * squareSize  ;

            float total = (start - end).magnitude;
            // Distance left from this point to the impact point; points past the impact point get
            // a negative value.
            float distanceToEnd = total - (start - m_line.points3[id]).magnitude;
           
            // Every segment starts transparent, and only the segments that pass the tests below
            // are made visible.
            if (id < colors.Length)
            {
                colors[id] = new Color(0, 0, 0, 0);
                lineShadowColors[id] = new Color(0, 0, 0, 0);
            }

            // A point whose previous y was below ground during an attack starts the burn effects.
            if (heights[id] < 0 && m_state != LaserState.COOLDOWN)
                PlayFX(true);
            heights[id] = (m_line.points3[id].y);
            // Segments within one squareSize of the impact point stay transparent, as do those at
            // negative offsets and those at the very start of a sweep.
            if (distanceToEnd < squareSize || next<0 || m_curentTimer==0)
                continue;
            
            // Dashes are opaque white only during an attack that has a target and no kill in
            // progress; the shadow gets a quarter of that alpha.
            float alpha = m_state == LaserState.COOLDOWN || m_targetPosition == Vector3.zero || m_killing || m_killed ? 0 : 1;
            if (id < colors.Length)
            {
               colors[id] = Color.white;
               colors[id].a = alpha;
                lineShadowColors[id] = new Color(0, 0, 0, alpha/4);
            }
        }
        m_line.SetColors(colors);
        m_lineShadow.SetColors( lineShadowColors);
        m_refreshLineTimer = 0.05f;
        // The shadow takes the beam's points, so both lines draw the same path.
        m_lineShadow.points3 = m_line.points3;
    }



	void Update()
    {
        // Kill freezes movement and damage; only LateUpdate keeps running, to fade out.
        if (m_killing)
            return;

        m_curentTimer += Time.deltaTime;

        if (UpgradeType == BossMonoBehavior.BossPartCannonType.Basic)
        {
            UpdateLineRay();
        }
        if (UpgradeType == BossMonoBehavior.BossPartCannonType.UpgradeA)
            UpdateSinusLineRay();
        if (UpgradeType == BossMonoBehavior.BossPartCannonType.UpgradeB)
            UpdateLineDuo();
        if (UpgradeType == BossMonoBehavior.BossPartCannonType.UpgradeC)
            UpdateFollowSinus();

        // While attacking, the first frame spawns a trail and later frames add the impact point to
        // it. A COOLDOWN frame drops the reference, so the following sweep gets its own trail.
        if (m_state == LaserState.ATTACK)
        {
            if (m_groundLine == null)
            {
                var groundLineObject = Instantiate(GroundLinePrefab) as GameObject;
                m_groundLine = groundLineObject.GetComponent<BossLaserGroundLines>();
            }
            else
                m_groundLine.AddPoint(transform.position);
        }
        else
            m_groundLine = null;
        
    }

    /// <summary>
    /// Starts or stops the looped burn sound and the ground particles; a call with the current
    /// state does nothing.
    /// </summary>
    public void PlayFX(bool play)
    {
        if (play == m_isFXPlaying)
            return;

        if (play)
        {
            m_audio = AudioController.Play("Fight_Boss_Laser_Burn_Lp");

            GroundDamageFX.Play();
        }
        else
        {
            // The sound is stopped by name, and only if a play call returned an object.
            if (m_audio != null)
                AudioController.Stop("Fight_Boss_Laser_Burn_Lp");
            
            GroundDamageFX.Stop();
        }

        m_isFXPlaying = play;
    }

    /// <summary>
    /// Basic pattern: aims at the nearest player squad, starts StartDistanceToTarget short of it,
    /// pushes straight through it away from the tower, then ends the sweep.
    /// </summary>
    private void UpdateLineRay()
    {
        if (m_line == null)
        {
            CreateLines();
        }

        // New sweep: the squad nearest the tower by horizontal distance becomes the target. With
        // no squads, m_targetPosition stays zero, so the search repeats every frame and UpdateLine
        // keeps the dashes transparent.
        if (m_targetPosition == Vector3.zero)
        {
            m_state = LaserState.ATTACK;

            Vector3 position = TowerPosition;
            List<Squad> squad = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
            float distMin = float.MaxValue;
            Squad closestSquad = null;
            foreach (Squad squadIt in squad)
            {
                float dist = GenericTool.GetDistanceWithoutYSq(position, squadIt.CenterOfMass);

                if (dist < distMin)
                {
                    distMin = dist;
                    closestSquad = squadIt;
                }
            }

            if (closestSquad != null)
                m_targetPosition = closestSquad.CenterOfMass;

            LaserToTargetSpeed = LazerMoveSpeed;

            // For example, a target 40 units from the tower with StartDistanceToTarget 15 puts the
            // impact point 25 units out, at ground height.
            Vector3 destination = m_targetPosition - (m_targetPosition - TowerPosition).normalized * StartDistanceToTarget;
            destination.y = 0f;
            transform.position = destination;
        }

        Vector3 aim = m_targetPosition - TowerPosition;
        aim.y = 0f;
        aim.Normalize();
        
        // Inside the draw window the point moves LaserToTargetSpeed units per frame.
        if (this.m_curentTimer > StartDelayTimer && this.m_curentTimer < StartDelayTimer + DrawTime)
            transform.position += aim * LaserToTargetSpeed;

        // Sweep over: effects off, COOLDOWN set, target cleared and timer reset. The next call
        // picks a new target and sets ATTACK again, so COOLDOWN lasts for the rest of this frame.
        if (this.m_curentTimer > StartDelayTimer + DrawTime + EndDrawTime)
        {
            PlayFX(false);
            m_state = LaserState.COOLDOWN;
            LaserToTargetSpeed = 0.1f;
            m_targetPosition = Vector3.zero;
            m_curentTimer = 0f;
        }

        ShootAt(transform.position);
    }

    /// <summary>
    /// UpgradeB: each beam of a pair starts StartDistanceToTargetB to one side of the target,
    /// across the tower-target line, and slides sideways through the target.
    /// </summary>
    void UpdateLineDuo()
    {
        if (m_line == null)
        {
            CreateLines();
        }

        if (m_targetPosition == Vector3.zero)
        {
            m_state = LaserState.ATTACK;
            m_curentTimer = 0f;
            Vector3 position = TowerPosition;
            
            List<Squad> squad = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
            float distMin = float.MaxValue;
            Squad closestSquad = null;
            foreach (Squad squadIt in squad)
            {
                float dist = GenericTool.GetDistanceWithoutYSq(position, squadIt.CenterOfMass);

                if (dist < distMin)
                {
                    distMin = dist;
                    closestSquad = squadIt;
                }
            }

            if (closestSquad != null)
                m_targetPosition = closestSquad.CenterOfMass;

            LaserToTargetSpeed = LazerMoveSpeedB;

            if (LazerIndex == 0)
            {
                // (-z, 0, x) is the tower-to-target vector turned 90 degrees in the ground plane.
                // Index 0 starts on its negative side and index 1 on its positive side.
                Vector3 pos = new Vector3(-(m_targetPosition - TowerPosition).z, 0f, (m_targetPosition - TowerPosition).x);
                Vector3 destination = m_targetPosition - pos.normalized * StartDistanceToTargetB;
                destination.y = 0f;
                transform.position = destination;
            }
            else
            {
                Vector3 pos = new Vector3(-(m_targetPosition - TowerPosition).z, 0f, (m_targetPosition - TowerPosition).x);
                Vector3 destination = m_targetPosition + pos.normalized * StartDistanceToTargetB;
                destination.y = 0f;
                transform.position = destination;
            }
        }

        Vector3 aim = m_targetPosition - TowerPosition;
        aim.y = 0f;
        aim.Normalize();
        // dir is the opposite of that perpendicular, so subtracting it moves index 0 toward the
        // target and adding it moves index 1 toward the target; the two beams cross.
        Vector3 dir = new Vector3(aim.z, 0f, -aim.x);


        if (this.m_curentTimer > StartDelayTimer && this.m_curentTimer < StartDelayTimer + DrawTimeB)
        {
            if (LazerIndex == 0)
            {
                transform.position -= dir * LaserToTargetSpeed;
            }
            else
            {
                transform.position += dir * LaserToTargetSpeed;
            }
        }

        if (this.m_curentTimer > StartDelayTimer + DrawTimeB + EndDrawTime)
        {
            PlayFX(false);
            m_state = LaserState.COOLDOWN;
            LaserToTargetSpeed = 0.1f;
            m_targetPosition = Vector3.zero;
            m_curentTimer = 0f;
        }

        ShootAt(transform.position);
    }

    /// <summary>
    /// UpgradeA: starts 20 units short of the target and advances toward it while swinging sideways
    /// on a cosine, with the two indices mirrored.
    /// </summary>
    void UpdateSinusLineRay()
    {
        if (m_line == null)
        {
            CreateLines();
        }

        if (m_targetPosition == Vector3.zero)
        {
            m_state = LaserState.ATTACK;
            m_curentTimer = 0f;
            Vector3 position = TowerPosition;

            List<Squad> squad = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
            float distMin = float.MaxValue;
            Squad closestSquad = null;
            foreach (Squad squadIt in squad)
            {
                float dist = GenericTool.GetDistanceWithoutYSq(position, squadIt.CenterOfMass);

                if (dist < distMin)
                {
                    distMin = dist;
                    closestSquad = squadIt;
                }
            }

            if (closestSquad != null)
                m_targetPosition = closestSquad.CenterOfMass;

            LaserToTargetSpeed = LazerMoveSpeedA;

            Vector3 aim0 = (m_targetPosition - TowerPosition).normalized;
            Vector3 dir0 = new Vector3(aim0.z, 0f, -aim0.x);

            Vector3 destination = m_targetPosition - aim0 * 20f;
            destination.y = 0f;
            // LazerIndex 0 starts half of SinusWidthA to one side, and index 1 the same amount to
            // the other.
            destination += dir0 * SinusWidthA * (LazerIndex - 0.5f);
            transform.position = destination;
        }

        Vector3 aim = m_targetPosition - TowerPosition;
        aim.y = 0f;
        aim.Normalize();
        Vector3 dir = new Vector3(aim.z, 0f, -aim.x);


        if (this.m_curentTimer > StartDelayTimer && this.m_curentTimer < StartDelayTimer + DrawTimeA)
        {
            int nbOsc = 2;

            // With t as the time since the delay, the distance along the aim is -20 + t *
            // LaserToTargetSpeed. The lateral offset follows cos(6.28 * 2 * t), two swings per
            // second. With defaults at t = 0.75, the cosine is about -1, so the beams have swapped
            // sides and advanced 1.125 units.
            Vector3 destination = m_targetPosition + aim * (-20f + (m_curentTimer - StartDelayTimer) * LaserToTargetSpeed);
            destination += dir * SinusWidthA * (LazerIndex - 0.5f) * Mathf.Cos((m_curentTimer - StartDelayTimer) * 6.28f * nbOsc);
            transform.position = destination;
        }

        if (this.m_curentTimer > StartDelayTimer + DrawTimeA + EndDrawTime)
        {
            PlayFX(false);
            m_state = LaserState.COOLDOWN;
            LaserToTargetSpeed = 0.1f;
            m_targetPosition = Vector3.zero;
            m_curentTimer = 0f;
        }

        ShootAt(transform.position);
    }






    /// <summary>
    /// UpgradeC: zigzags across the line toward the nearest squad's first unit, moving in from
    /// beyond it toward the tower. Once COOLDOWN is set, this early return keeps the pattern
    /// stopped, since nothing else sets ATTACK for UpgradeC.
    /// </summary>
    void UpdateFollowSinus()
    {
        if (m_state == LaserState.COOLDOWN)
            return;

        // FindTarget stays empty until the game's first move is done; after that it holds every
        // player unit. With no candidates, StopAttack resets the timer each frame.
        List<Unit> findTarget = FindTarget();
        LaserToTargetSpeed = LazerMoveSpeedC;

        if (m_line == null)
        {
            CreateLines();
        }

        if (findTarget.Count == 0)
        {
            StopAttack();
        }

        // A zero target starts an attack, which draws m_target at random and resets the timer;
        // MoveSinusToPosition then sets the target on its first call.
        if (m_targetPosition == Vector3.zero)
        {
            StartAttack(findTarget);
        }


        Vector3 position = TowerPosition;
        position.y = 0f;
        List<Squad> squad = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
        float distMin = float.MaxValue;
        Squad closestSquad = null;
        foreach (Squad squadIt in squad)
        {
            float dist = GenericTool.GetDistanceWithoutYSq(position, squadIt.CenterOfMass);

            if (dist < distMin)
            {
                distMin = dist;
                closestSquad = squadIt;
            }
        }

        if (closestSquad != null)
        {
            Vector3 dest = closestSquad.FirstUnit.Position;

         
            MoveSinusToPosition(dest);
        }

        ShootAt(transform.position);

        Vector3 resideDir = TowerPosition - transform.position;
        resideDir.y = 0f;

        // Coming within 30 units of the tower, measured horizontally, ends the attack.
        if (resideDir.magnitude < 30f && m_targetPosition != Vector3.zero)
        {
            PlayFX(false);
            m_state = LaserState.COOLDOWN;
        }
        else
            m_state = LaserState.ATTACK;
    }


    private void MoveSinusToPosition(Vector3 aim)
    {
        aim += new Vector3(0.22f, 0f, 0.25f);
        Vector3 dir = aim - transform.position;
        Vector3 aimDirection = aim - TowerPosition;
        aimDirection.y = 0f;
        aimDirection.Normalize();

        float dist = dir.magnitude;
        if (dist != 0f)
            dir.Normalize();

        if (m_targetPosition == Vector3.zero)
        {
            // First call: the zigzag's center is set 30 units beyond the aim point along the
            // tower's line, at ground height, and the beam drops 30 units to its side.
            m_initialDistance = (aim - TowerPosition).magnitude + 30f;
            m_targetPosition = TowerPosition + m_initialDistance * aimDirection;
            m_targetPosition -= 0f * new Vector3(aimDirection.z, 0f, -aimDirection.x);



            m_targetPosition.y = 0f;

            transform.position = (m_targetPosition + 30f * new Vector3(aimDirection.z, 0f, -aimDirection.x));


            m_curentTimer = 0f;
        }

        // 2 * sin(3t) picks the phase, with one cycle about every 2.09 s. While its magnitude is
        // at most 1, the beam eases 20% per frame toward the current reference. Otherwise the
        // reference jumps 15 units to the side given by its sign, and the center distance shrinks
        // by LaserToTargetSpeed per second.
        float sinus = Mathf.Sin(m_curentTimer * 3f) * 2f;

        if (Math.Abs(sinus) <= 1f)
            transform.position = Vector3.Lerp(transform.position, m_targetPosition, .2f);
        else
        {
            Vector3 destination = TowerPosition + m_initialDistance * aimDirection;
            destination.y = 0f;
            destination += 15f * Mathf.Sign(sinus) * new Vector3(aimDirection.z, 0f, -aimDirection.x);
            m_targetPosition = destination;

            m_initialDistance -= LaserToTargetSpeed * Time.deltaTime;
        }
    }

    /// <summary>
    /// Creates the lines once, during Playing, when the impact point is inside the viewport plus a
    /// 10% margin on each side.
    /// </summary>
    private void CheckOnScreen()
    {
        if (ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing)
            return;
        if (m_line != null)
            return;

        Vector3 viewportPoint = Camera.main.WorldToViewportPoint(transform.position);


        if (viewportPoint.x > -0.1f && viewportPoint.x < 1.1f && viewportPoint.y < 1.1f && viewportPoint.y > -0.1f)
            CreateLines();

    }

    /// <summary>
    /// Replaces the unit's push with a new one along direction, scaled by its team's base push
    /// force, lasting time and marked as a superior hit.
    /// </summary>
    private void PushMercenary(Unit target, Vector3 direction, float time)
    {
        target.PushForce = new PushUnit();
        float pushForce = target.TeamInformation.PushBaseForce;
        target.PushForce.InitialPosition = target.Position;
        target.PushForce.Direction = (direction * pushForce);
        target.PushForce.Timer = time;
        target.PushForce.SuperiorHit = true;
    }

    /// <summary>
    /// Damages player units around a probe point 1.1 units from the impact point toward the tower.
    /// It runs on every call whatever m_state is, so a unit in reach takes DirectDamage each frame.
    /// </summary>
    private void ShootAt(Vector3 position)
    {
        Vector3 aim = TowerPosition - position;
        aim.y = 0f;
        aim.Normalize();


        float first = 1.1f;

        Vector3 pos = position + first * aim;

        bool hasUnits = false;
        bool toFar = false;

        int deadSoldierCount = 0;
        List<Squad> squad = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
        foreach (Squad squadIt in squad)
        {
            // Walking from the end keeps the earlier indices valid if a hit removes the unit from
            // Units.
            for (int id = squadIt.Units.Count - 1; id >= 0; id--)
            {
                if (hasUnits)
                    break;
                // A squared horizontal distance under 4 means the unit is within 2 units of the
                // probe.
                if (GenericTool.GetDistanceWithoutYSq(squadIt.Units[id].Position, pos) < 4f)
                {


                    squadIt.Units[id].Hit(DirectDamage);

                    // Counts player units that this call left at zero life, except m_target.
                    if (m_target != squadIt.Units[id] && squadIt.Units[id].Team == TeamInformations.TeamPlayer && squadIt.Units[id].Life <= 0)
                        deadSoldierCount++;

                }
            }
        }

        // When a MacroItemInformation component is present, DisableLoseSoldier is raised, soldiers
        // killed in this call are reported as losses tied to that item, and the flag is lowered
        // again.
        int idItem = -1;
        if (GetComponent<MacroItemInformation>() != null)
            idItem = GetComponent<MacroItemInformation>().MacroTileIndex;

        if (idItem != -1)
            GameHistoriesManager.Instance.DisableLoseSoldier = true;

        if (hasUnits == false)
        {
            if (toFar == false)
                pos -= first * aim;

            pos += new Vector3(-1.16f, 0f, -1.01f);


            if (idItem != -1)
            {
                if (deadSoldierCount > 0)
                    GameHistoriesManager.Instance.AddLoseSoldierFromItemAction(deadSoldierCount, GetComponent<MacroItemInformation>());
                GameHistoriesManager.Instance.DisableLoseSoldier = false;
            }
        }
    }

    /// <summary>
    /// Always true during an attack. Otherwise the squad's squared horizontal distance to the tower
    /// must be at least LaserMinRange squared, e.g. 100 for a minimum of 10. Only the lower bound
    /// is checked, and a too-close distance is logged.
    /// </summary>
    public bool IsInRange()
    {
        if (m_state == LaserState.ATTACK)
            return true;

        Squad squad = SoldiersManager.Instance.GetSquad(TeamInformations.TeamPlayer);
        float distance = GenericTool.GetDistanceWithoutYSq(squad.CenterOfMass, TowerPosition);

        bool isInRange = distance >= LaserMinRange * LaserMinRange;

        if (isInRange == false)
            Debug.Log(distance);

        return isInRange;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so any index can be drawn. An
    /// empty list leaves m_target unchanged, and the timer resets either way.
    /// </summary>
    public void StartAttack(List<Unit> soldiersInRange)
    {
        if (soldiersInRange.Count > 0)
        {
            m_target = soldiersInRange[UnityEngine.Random.Range(0, soldiersInRange.Count)];
        }

        m_curentTimer = 0f;
    }

    private List<Unit> FindTarget()
    {
        List<Squad> squad = SoldiersManager.Instance.GetSquads(TeamInformations.TeamPlayer);
        List<Unit> soldiersInRange = new List<Unit>();
        foreach (Squad squadIt in squad)
        {
            foreach (Unit unit in squadIt.Units)
            {
                if (ClassicGameplay.Instance.FirstMoveDone)
                    soldiersInRange.Add(unit);

            }
        }

        return soldiersInRange;
    }

    /// <summary>
    /// Only restarts the sweep timer; the state and the target are unchanged.
    /// </summary>
    public void StopAttack()
    {
        m_curentTimer = 0f;
    }

    /// <summary>
    /// Starts the fade-out: the timer starts full and LateUpdate counts it down, calling
    /// InternalKill when it reaches zero one second later.
    /// </summary>
    public void Kill()
    {
        PlayFX(false);
        m_fadeTimer = m_fadeDuration;
        m_killing = true;
    }

    /// <summary>
    /// Deactivates and destroys both Vectrosity lines, marks the beam killed so LateUpdate returns
    /// early, then destroys the game object.
    /// </summary>
    private void InternalKill()
    {
        if (m_line != null)
        {
            m_line.active = false;
            VectorLine.Destroy(ref m_line);
        }

        if (m_lineShadow != null)
        {
            m_lineShadow.active = false;
            VectorLine.Destroy(ref m_lineShadow);
        }

        m_killed = true;
        Destroy(this.gameObject);
    }
}
