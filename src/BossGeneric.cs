/*
 * Builds and runs a modular boss vehicle as a Unit. BuildBossModel assembles legs, a body, two
 * side cannons, a long cannon and two decorations onto a BossGenericMonoBehavior from the prefab
 * paths in a BossSaveData, and Create wraps the result in a squad. UpdateInternal advances a small
 * state machine held in m_animationState: Shoot hands the target to the cannon chosen with
 * SetCurrentShootHandler, and SetDestination picks a leashed point that ChangeDestination turns
 * into waypoints for the legs to follow. InternalHit scales incoming damage by the team-0 soldier
 * count, and the life tint blinks faster as life drops. SetPhase2 plays a cinematic that rebinds
 * the cannons to their upgrade types, InternalKill switches to Death for the collapse sequence,
 * and a coroutine started in Initialize spawns loot crates one at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;

public class BossGeneric : Unit
{
    /// <summary>
    /// Loadout used by the one-argument Create; a null value is replaced by BossSaveData.EmptyData
    /// inside BuildBossModel.
    /// </summary>
    public static BossSaveData BossData;
    public static BossSaveData BossChallengeData;

    public static Vector3 DeathPosition;
    /// <summary>
    /// When true, ChangeDestination skips navmesh path calculation and builds a straight two-point
    /// path from Position to the destination.
    /// </summary>
    public static bool IsBossFighting = false;

    /// <summary>
    /// Names of the scene objects used as crate spawn points. UpdateLoot keeps this list
    /// index-aligned with its local list of positions and removes both entries together, so each
    /// point is used once.
    /// </summary>
    private List<string> m_arrayLootPositions = new List<string>();
    /// <summary>
    /// Returned by Radius, which Initialize also copies into CylinderSize.
    /// </summary>
    public float RealRadius = 7;
    /// <summary>
    /// Count of crates spawned so far; every PowerUpFrequency-th crate is flagged as a power-up.
    /// </summary>
    private int TotalLootSpawned = 0;

    /// <summary>
    /// Squad that UpdateLoot waits on before spawning the next crate. It starts as the crate's own
    /// squad, and OnUnitSpawned replaces it with the squad the crate produces.
    /// </summary>
    private Squad m_squadToCheck;
    /// <summary>
    /// Set by BossVictoryHandler after a non-error reward response has been parsed; SpawnCards
    /// polls it before unlocking the card.
    /// </summary>
    private bool m_canSpawn = false;

    public BossGenericMonoBehavior BossMonoBehavior { get { return m_bossMonoBehavior; } }

    /// <summary>
    /// Fractional life total, so that scaled hits worth less than one point still add up; Life
    /// holds the truncated copy.
    /// </summary>
    private float m_realLifeFloat;
    /// <summary>
    /// Time accumulated since the last blink ended; a new blink starts once it reaches the interval
    /// chosen from the life percentage.
    /// </summary>
    private float m_timeBetweenLifeColor;
    /// <summary>
    /// Time into the current blink, reset to zero once it exceeds the blink duration.
    /// </summary>
    private float m_lifeColorTimer;
    /// <summary>
    /// Set to Time.time whenever FindTarget acquires a target.
    /// </summary>
    public float DontMoveTimer;
    Color m_lifeColor;

    //
    // Static interface
    //

    public static Squad Create(GameObject spawnPoint)
    {
        // Uses the static BossData loadout.
        return Create(spawnPoint, BossData);
    }

    public static Squad Create(GameObject spawnPoint, BossSaveData data)
    {
        // Loads the root boss prefab at the spawn point. Its parts are attached by BuildBossModel
        // before the squad is created, so the squad receives the finished model.
        GameObject bossGo = Object.Instantiate(Resources.Load("BossGeneric/BossGeneric"), spawnPoint.transform.position, Quaternion.identity) as GameObject;

        BuildBossModel(bossGo, data, false);

        Squad squad = SoldiersManager.Instance.CreateASquadOf(bossGo, 100, spawnPoint.transform.position, null, 0, true, isPrefab: false);
        // Squad-level shooting is disabled; in this class firing goes through the boss cannons via
        // Shoot and UpdateInternal.
        squad.DisableShoot = true;
        // The spawn point's name is stored as the area the boss defends.
        squad.FirstUnit.AreaToDefend = spawnPoint.name;
        return squad;
    }

    //
    // Static methods
    //

    public static void BuildBossModel(GameObject bossGo, BossSaveData data, bool reversColors)
    {
        // The root prefab must carry a BossGenericMonoBehavior, because every part reference and
        // upgrade type is written onto it.
        BossGenericMonoBehavior bossMgr = bossGo.GetComponent<BossGenericMonoBehavior>();

        // A null loadout is replaced by the empty loadout, so the part lookups below never
        // dereference null.
        if (data == null)
            data = BossSaveData.EmptyData;

        string prefabLegs = "BossGeneric/Legs/CaterpillarTracks";
        string prefabBody = "BossGeneric/Body2";
        string prefabLongCannon = "BossGeneric/LongCannon/MissileLauncher";
        string prefabCannon0 = "BossGeneric/Cannon/LightCannon";
        string prefabCannon1 = "BossGeneric/Cannon/HeavyCannon";
        string prefabDeco0 = "BossGeneric/Deco_front/FrontDeco_01";
        string prefabDeco1 = "BossGeneric/Deco_back/BackDeco_01";

        // The loadout's paths replace the defaults above. The body does not come from the loadout:
        // it is cloned from the manager's PrefabBody further down.
        prefabLegs = data.Legs.PrefabPath;
        prefabLongCannon = data.LongCannon.PrefabPath;
        prefabCannon0 = data.Cannon0.PrefabPath;
        prefabCannon1 = data.Cannon1.PrefabPath;
        prefabDeco0 = data.FrontDeco.PrefabPath;
        prefabDeco1 = data.BackDeco.PrefabPath;

        Object legs = null;
        Object body = null;
        Object longCannon = null;
        Object canon0 = null;
        Object canon1 = null;
        Object deco0 = null;
        Object deco1 = null;

        // Resources.Load returns null for a path with no asset. A null result leaves that part
        // out, and each later step checks for it.
        if (legs == null)
            legs = Resources.Load(prefabLegs);

        if (longCannon == null)
            longCannon = Resources.Load(prefabLongCannon);

        if (canon0 == null)
            canon0 = Resources.Load(prefabCannon0);

        if (canon1 == null)
            canon1 = Resources.Load(prefabCannon1);

        if (deco0 == null)
            deco0 = Resources.Load(prefabDeco0);

        if (deco1 == null)
            deco1 = Resources.Load(prefabDeco1);

        GameObject legsGo = null;
        GameObject bodyGo = null;
        GameObject longCannonGo = null;
        GameObject canon0Go = null;
        GameObject canon1Go = null;
        GameObject deco0Go = null;
        GameObject deco1Go = null;

        // Each loaded asset is cloned into its own scene object; nothing is parented yet.
        if (legs != null)
            legsGo = Object.Instantiate(legs) as GameObject;

        if (bossMgr.PrefabBody.gameObject != null)
            bodyGo = Object.Instantiate(bossMgr.PrefabBody.gameObject) as GameObject;

        if (longCannon != null)
            longCannonGo = Object.Instantiate(longCannon) as GameObject;

        if (canon0 != null)
            canon0Go = Object.Instantiate(canon0) as GameObject;

        if (canon1 != null)
            canon1Go = Object.Instantiate(canon1) as GameObject;

        if (deco0 != null)
            deco0Go = Object.Instantiate(deco0) as GameObject;

        if (deco1 != null)
            deco1Go = Object.Instantiate(deco1) as GameObject;

        if (legsGo != null)
            bossMgr.Legs = legsGo.GetComponent<BossLegsMonoBehavior>();

        if (bodyGo != null)
            bossMgr.Body = bodyGo.GetComponent<BossBodyMonoBehavior>();

        // The long and side cannons are first bound to their Basic cannon component;
        // AnimationPresentationPhase2 later swaps in the upgrade components.
        if (longCannonGo != null)
            bossMgr.LongCannon = GetCannonType(longCannonGo, global::BossMonoBehavior.BossPartCannonType.Basic);

        // A fresh two-slot array. Slot 0 holds the first side cannon and slot 1 the second,
        // matching BossPartType.Cannon0 and Cannon1.
        bossMgr.Cannons = new BossCannonMonoBehavior[2];

        if (canon0Go != null)
            bossMgr.Cannons[0] = GetCannonType(canon0Go, global::BossMonoBehavior.BossPartCannonType.Basic);

        if (canon1Go != null)
            bossMgr.Cannons[1] = GetCannonType(canon1Go, global::BossMonoBehavior.BossPartCannonType.Basic);

        if (deco0Go != null)
            bossMgr.FrontDeco = deco0Go;

        if (deco1Go != null)
            bossMgr.BackDeco = deco1Go;

        // With reversColors false, _MyColor gets the player colour and _TheirColor the enemy
        // colour; true swaps them.
        Color myColor = reversColors ? GameTools.EnemyColor : GameTools.PlayerColor;
        Color theirColor = reversColors ? GameTools.PlayerColor : GameTools.EnemyColor;

        // The body is coloured without a null check, so the body clone needs a
        // BossBodyMonoBehavior. Writing to sharedMaterial changes the material asset itself, so
        // every renderer that uses it takes the colour.
        bossMgr.Body.Visual.renderer.sharedMaterial.SetColor("_TheirColor", theirColor);
        if (bossMgr.Legs != null)
            bossMgr.Legs.Visual.renderer.sharedMaterial.SetColor("_TheirColor", theirColor);

        if (bossMgr.LongCannon != null)
            bossMgr.LongCannon.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", theirColor);

        if (bossMgr.Cannons[0] != null)
            bossMgr.Cannons[0].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", theirColor);

        if (bossMgr.Cannons[1] != null)
            bossMgr.Cannons[1].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", theirColor);

        if (bossMgr.FrontDeco != null)
            bossMgr.FrontDeco.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", theirColor);

        if (bossMgr.BackDeco != null)
            bossMgr.BackDeco.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", theirColor);

        bossMgr.Body.Visual.renderer.sharedMaterial.SetColor("_MyColor", myColor);
        if (bossMgr.Legs != null)
            bossMgr.Legs.Visual.renderer.sharedMaterial.SetColor("_MyColor", myColor);

        if (bossMgr.LongCannon != null)
            bossMgr.LongCannon.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", myColor);

        if (bossMgr.Cannons[0] != null)
            bossMgr.Cannons[0].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", myColor);

        if (bossMgr.Cannons[1] != null)
            bossMgr.Cannons[1].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", myColor);

        if (bossMgr.FrontDeco != null)
            bossMgr.FrontDeco.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", myColor);

        if (bossMgr.BackDeco != null)
            bossMgr.BackDeco.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_MyColor", myColor);

        bool viseur = false;

        if (!viseur) {
            // Upgrade types are only recorded here; they take effect when phase 2 rebinds the
            // cannons.
            bossMgr.UpgradeCannon0 = data.Cannon0.Upgrade;
            bossMgr.UpgradeCannon1 = data.Cannon1.Upgrade;
            bossMgr.UpgradeLongCannon = data.LongCannon.Upgrade;
        }

        // Parenting order: the body goes under the root so it can be placed, the legs sit at the
        // root's origin, the body moves to the legs' PositionBody socket, parts hang on body
        // sockets, and finally the body is reparented to the legs so it moves with them.
        bodyGo.transform.parent = bossGo.transform;

        if (legsGo != null) {
            legsGo.transform.parent = bossGo.transform;
            legsGo.transform.localPosition = Vector3.zero;

            bodyGo.transform.position = bossMgr.Legs.PositionBody.position;
        } else {
            // Without legs, the body sits at the root's origin instead.
            bodyGo.transform.localPosition = Vector3.zero;
        }

        if (longCannonGo != null) {
            longCannonGo.transform.parent = bodyGo.transform;
            longCannonGo.transform.position = bossMgr.Body.PositionMainCanon.position;
        }

        if (canon0Go != null) {
            canon0Go.transform.parent = bodyGo.transform;
            canon0Go.transform.position = bossMgr.Body.PositionCanons[0].position;
            // The first side cannon is turned 180 degrees about Y; the second keeps an identity
            // rotation.
            canon0Go.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        }

        if (canon1Go != null) {
            canon1Go.transform.parent = bodyGo.transform;
            canon1Go.transform.position = bossMgr.Body.PositionCanons[1].position;
            canon1Go.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }

		if( canon1Go != null ) {
			// Every cannon component on the second side cannon gets the inverted angle sign and
			// the 180 degree offset, not only the Basic one. The values therefore still hold after
			// phase 2 rebinds this cannon to an upgrade component.
			BossCannonMonoBehavior[] bs = canon1Go.GetComponents<BossCannonMonoBehavior>();
			foreach (BossCannonMonoBehavior b in bs) {
				b.AngleSign = -1f;
				b.RotationOffsetAngle = 180;
			}
		}

        if (deco0Go != null) {
            deco0Go.transform.parent = bodyGo.transform;
            deco0Go.transform.position = bossMgr.Body.PositionFrontDeco.position;
            deco0Go.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }

        if (deco1Go != null) {
            deco1Go.transform.parent = bodyGo.transform;
            deco1Go.transform.position = bossMgr.Body.PositionBackDeco.position;
            deco1Go.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }

        // The body is reparented under the legs last, after every part has been placed on its
        // sockets.
        if (legsGo != null)
            bodyGo.transform.parent = legsGo.transform;

        // Sets alpha 0 on the body shadow's material. When the boss dies, this shadow object is
        // cloned as the template for per-part shadows.
        bossMgr.Body.Shadow.renderer.sharedMaterial.SetColor("_Color", new Color(1f, 1f, 1f, 0f));
    }

    /// <summary>
    /// Returns the first BossCannonMonoBehavior on the object whose CannonType matches. Otherwise
    /// it logs an error and falls back to the first Basic component, or null if there is none.
    /// Example: asking for an upgrade type on an object that only has a Basic component returns
    /// that Basic component after the log.
    /// </summary>
    private static BossCannonMonoBehavior GetCannonType(GameObject go, BossMonoBehavior.BossPartCannonType type)
    {
        if (go == null)
            return null;

        BossCannonMonoBehavior[] cannons = go.GetComponents<BossCannonMonoBehavior>();
        foreach (BossCannonMonoBehavior cannon in cannons)
        {
            if (cannon.CannonType == type)
                return cannon;
        }

        Debug.LogError("can't find a " + type + " cannon in the gameobject " + go.name);

        cannons = go.GetComponents<BossCannonMonoBehavior>();
        foreach (BossCannonMonoBehavior cannon in cannons)
        {
            if (cannon.CannonType == global::BossMonoBehavior.BossPartCannonType.Basic)
                return cannon;
        }
        return null;
    }

    //
    // Properties
    //

    public BossGeneric.AnimationState GetAnimationState() { return m_animationState; }

    public override float Spacing
    {
        // A fixed spacing of 2, independent of the radius.
        get { return 2; }
    }

    public override float Radius
    {
        get { return RealRadius; }
    }

    public override bool HasDestination
    {
        // Always false, whatever Destination holds.
        get { return false; }
    }


    //
    // Methods
    //

    public BossCannonMonoBehavior GetBossCanon(BossPartType type)
    {
        // Only the three cannon slots resolve; Body and Legs log an error and return null.
        if (type == BossPartType.Cannon0)                                                   return m_bossMonoBehavior.Cannons[0];
        else if (type == BossPartType.Cannon1)                                    return m_bossMonoBehavior.Cannons[1];
        else if (type == BossPartType.LongCannon)                                    return m_bossMonoBehavior.LongCannon;
        Debug.LogError(type + " is not valid");
        return null;
    }

    public void SetCurrentShootHandler(BossPartType cannonType)
    {
        // m_currentCannon sets both the range FindTarget uses and the cannon Shoot hands the
        // target to. A part type with no cannon makes it null.
        BossCannonMonoBehavior bossPart = GetBossCanon(cannonType);

        m_currentCannon = bossPart;
    }

    public override void Initialize()
    {
        // Base setup runs first. The boss then creates its own path wrapper if none exists and
        // replaces the animation list with a single vibration entry.
        base.Initialize();

        if (m_path == null)
            m_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper();

        Animations = new List<UnitAnimation>();

        // Also looked up in InitializePosition, so either call order leaves the reference set.
        m_bossMonoBehavior = GameObject.GetComponent<BossGenericMonoBehavior>();

        Animations.Add(new TankVibration(0.1f, 1f));

        CylinderSize = Radius;

        Object.Destroy(Squad.SquadCollider.gameObject);

        // Both side-cannon slots and the long cannon are initialized with this unit; null slots
        // from a loadout without that part are skipped.
        for (int i = 0; i < m_bossMonoBehavior.Cannons.Length; ++i)
        {
            BossCannonMonoBehavior cannon = m_bossMonoBehavior.Cannons[i];
            if (cannon != null)
                cannon.Initialize(this, m_bossMonoBehavior);
        }

        if (m_bossMonoBehavior.LongCannon != null)
            m_bossMonoBehavior.LongCannon.Initialize(this, m_bossMonoBehavior);

        // Coroutines need a MonoBehaviour host, so the loot loop runs on the boss component and
        // ends when that object is destroyed or deactivated.
        m_bossMonoBehavior.StartCoroutine(UpdateLoot());
    }

    public override void InitializePosition(Vector3 position)
    {
        // Position and Destination both start at the spawn point. m_initialPosition keeps that
        // point flattened to y = 0 as the centre of the leash applied in SetDestination.
        GameObject.transform.position = position;
        Position = position;
        Destination = position;
        m_bossMonoBehavior = GameObject.GetComponent<BossGenericMonoBehavior>();
        m_initialPosition = position;
        m_initialPosition.y = 0;
    }

    IEnumerator UpdateLoot()
    {
        m_arrayLootPositions = new List<string>();
        // Builds the names Crate1 through Crate11, since the loop stops before 12. Each name is
        // resolved with GameObject.Find, so every one must exist in the scene or reading its
        // transform throws.
        for (int i = 1; i < 12; i++)
        {
            m_arrayLootPositions.Add("Crate" + i);
        }

        List<Vector3> locations = new List<Vector3>();
        foreach (string position in m_arrayLootPositions)
        {
            locations.Add(GameObject.Find(position).transform.position);
        }

        BossLootMonobehavior loot = m_bossMonoBehavior.PrefabBossLoot.GetComponent<BossLootMonobehavior>();
        // The first crate waits FirstSpawnTimer, read from the loot prefab's component.
        yield return new WaitForSeconds(loot.FirstSpawnTimer);
        while (true)
        {
            loot = m_bossMonoBehavior.PrefabBossLoot.GetComponent<BossLootMonobehavior>();
            // Random.Range with int arguments excludes the maximum, so index is always a valid
            // position in the remaining list.
            int index = Random.Range(0, locations.Count);
            Squad squad = BossLootUnit.Create(m_bossMonoBehavior.PrefabBossLoot, locations[index]);
            // The crate is told which named point it occupies.
            squad.FirstUnit.GameObject.GetComponent<BossLootMonobehavior>().WorldTagName = m_arrayLootPositions[index];
            squad.ShowWarningUI = true;
            squad.PersistantWarningUI = true;
            squad.ShowWarningUITexture = "Warning_0011";

            BossLootUnit lootUnit = squad.FirstUnit as BossLootUnit;
            m_squadToCheck = squad;
            lootUnit.OnUnitSpawned += OnUnitSpawned;
            TotalLootSpawned++;
            // Every PowerUpFrequency-th crate becomes a power-up: with a frequency of 3, the 3rd,
            // 6th and 9th crates are power-ups.
            lootUnit.IsPowerUp = TotalLootSpawned % m_bossMonoBehavior.PrefabBossLoot.GetComponent<BossLootMonobehavior>().PowerUpFrequency == 0;
            // Both parallel lists drop the used entry so the point is not reused. After the
            // eleventh crate the list is empty and the coroutine ends without waiting.
            m_arrayLootPositions.RemoveAt(index);
            locations.RemoveAt(index);
            if (m_arrayLootPositions.Count == 0)
                yield break;
            // Waits in 0.1 s steps until the tracked squad has no units, then waits SpawnTimer
            // before the next crate. OnUnitSpawned may have swapped m_squadToCheck by then, so the
            // wait follows whatever squad the crate produced.
            while (m_squadToCheck == null || m_squadToCheck.Count > 0)
            {
                yield return new WaitForSeconds(0.1f);
            }
            yield return new WaitForSeconds(m_bossMonoBehavior.PrefabBossLoot.GetComponent<BossLootMonobehavior>().SpawnTimer);

        }
    }

    void OnUnitSpawned(BossLootUnit unit, Squad squad)
    {
        // Clearing the delegate removes every handler, so this runs at most once per crate.
        unit.OnUnitSpawned = null;
        m_squadToCheck = squad;
    }

    public override void Stop()
    {
        // Without waypoints, UpdatePrepareMoving returns early and the final return of
        // UpdateInternal becomes false.
        m_waypoints = null;
    }

    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        // The team info is copied, then life is raised by the global resistance bonus in percent.
        // Example: InitialLife 1000 with a bonus of 25 becomes 1250, MinimumLife becomes 625, and
        // the three damage trackers start at 1250.
        m_teamInformation = new TeamInformation(teamInfos);

        InitialLife = (int)(InitialLife * (1f + (GlobalsVariables.BossResitanceBonus / 100f)));
        Life = InitialLife;
        // MinimumLife stays at half the boosted life until the phase-2 animation sets it to -1.
        MinimumLife = InitialLife / 2;
        m_lastLife = InitialLife;
        m_realLifeFloat = InitialLife;
    }

    public override string GetCurrentState()
    {
        return m_animationState.ToString();
    }

    // Step the current state.
    public override bool UpdateInternal(bool stopMove)                                                  // returns true if the squad is busy at the current frame
    {
        // The life tint updates before any other check, so blinking continues even during the
        // phase animation.
        UpdateLifeColor();
        // During the phase-2 cinematic nothing else runs, and the unit reports that it is not
        // busy.
        if (m_animationState == BossGeneric.AnimationState.PhaseAnimation)
        {
            return false;
        }

        UpdateAnimations();

        // Death is a one-update transition set by InternalKill. It adds the death animation, stops
        // the AI tree, gives every part a box collider, then a rigidbody pushed by an explosion,
        // then a following shadow. It then moves to Dead, so this block runs only once.
        if (m_animationState == BossGeneric.AnimationState.Death)
        {
            Animations.Add(new BossDeath(1.0f));


            if (Squad.AITree != null)
                Squad.AITree.Stop();

            if (m_bossMonoBehavior.Cannons[0] != null)
                SetBoxCollider(m_bossMonoBehavior.Cannons[0].gameObject);

            if (m_bossMonoBehavior.Cannons[1] != null)
                SetBoxCollider(m_bossMonoBehavior.Cannons[1].gameObject);

            if (m_bossMonoBehavior.LongCannon != null)
                SetBoxCollider(m_bossMonoBehavior.LongCannon.gameObject);

            if (m_bossMonoBehavior.Legs != null)
                SetBoxCollider(m_bossMonoBehavior.Legs.Visual.gameObject);

            if (m_bossMonoBehavior.FrontDeco != null)
                SetBoxCollider(m_bossMonoBehavior.FrontDeco.gameObject);

            if (m_bossMonoBehavior.BackDeco != null)
                SetBoxCollider(m_bossMonoBehavior.BackDeco.gameObject);

            // All colliders are set up before any rigidbody is added, because AddExplosionForce
            // attaches its rigidbody to the BoxCollider it finds under each part.
            SetBoxCollider(m_bossMonoBehavior.Body.Visual.gameObject);

            if (m_bossMonoBehavior.Cannons[0] != null)
                AddExplosionForce(m_bossMonoBehavior.Cannons[0].gameObject);

            if (m_bossMonoBehavior.Cannons[1] != null)
                AddExplosionForce(m_bossMonoBehavior.Cannons[1].gameObject);

            if (m_bossMonoBehavior.LongCannon != null)
                AddExplosionForce(m_bossMonoBehavior.LongCannon.gameObject);

            if (m_bossMonoBehavior.Legs != null)
                AddExplosionForce(m_bossMonoBehavior.Legs.gameObject);

            if (m_bossMonoBehavior.FrontDeco != null)
                AddExplosionForce(m_bossMonoBehavior.FrontDeco);

            if (m_bossMonoBehavior.BackDeco != null)
                AddExplosionForce(m_bossMonoBehavior.BackDeco);

            AddExplosionForce(m_bossMonoBehavior.Body.Visual);

            // The body's shadow object, faded in BuildBossModel, is the template cloned for each
            // part.
            GameObject go = m_bossMonoBehavior.Body.Shadow;
            if (m_bossMonoBehavior.Cannons[0] != null)
                CreateAttachShadow(go, m_bossMonoBehavior.Cannons[0].gameObject);

            if (m_bossMonoBehavior.Cannons[1] != null)
                CreateAttachShadow(go, m_bossMonoBehavior.Cannons[1].gameObject);

            if (m_bossMonoBehavior.Legs != null)
                CreateAttachShadow(go, m_bossMonoBehavior.Legs.gameObject);

            if (m_bossMonoBehavior.LongCannon != null)
                CreateAttachShadow(go, m_bossMonoBehavior.LongCannon.gameObject);

            m_animationState = BossGeneric.AnimationState.Dead;

            return true;
        }
        else if (m_animationState == BossGeneric.AnimationState.Shooting)
        {
            // The shooting state lasts until the current cannon's UpdateInternal reports true;
            // with no cannon, it ends at once.
            if (m_currentCannon != null)
            {
                if (m_currentCannon.UpdateInternal())
                {
                    m_animationState = BossGeneric.AnimationState.None;
                }
            }
            else
                m_animationState = BossGeneric.AnimationState.None;
        }
        else if (m_animationState == BossGeneric.AnimationState.PrepareMoving)
        {
            // PrepareMoving is set by SetDestination; the legs handle the turn toward the next
            // waypoint.
            UpdatePrepareMoving();
        }
        else if (IsDead || stopMove)
        {
            // IsDead and stopMove only block the movement branch; shooting and move preparation
            // above still run.
            return false;
        }
        else
        {
            if (m_bossMonoBehavior.Legs == null)
                return false;

            // The legs advance m_waypoints and m_currentWaypoint by reference. A false result ends
            // the update before the idle weapons run.
            if (!m_bossMonoBehavior.Legs.UpdateMoving(this, ref m_waypoints, ref m_currentWaypoint))
                return false;
        }

        // Reached after shooting, after preparing, or after a moving step that returned true. The
        // unit counts as busy while a path exists.
        UpdateIdleWeapons();

        return m_waypoints != null;
    }

    void SetBoxCollider(GameObject go)
    {
        if (go == null)
            return;

        // An existing box collider anywhere under the object is enabled. Otherwise one is added to
        // the object itself, so a later GetComponentInChildren finds it.
        BoxCollider col = go.GetComponentInChildren<BoxCollider>();
        if (col == null)
            go.gameObject.AddComponent<BoxCollider>();
        else
            col.enabled = true;
    }

    private void AddExplosionForce(GameObject go)
    {
        if (go == null)
            return;

        // The blast point is 5 units along world +X from the boss root, so parts are pushed away
        // from that side.
        Vector3 explosionPos = GameObject.transform.position + new Vector3(5f, 0f, 0f);
        float power = 12000f;
        float upwardmodifier = 0.0f;

        // Relies on SetBoxCollider having run for the same object; the rigidbody goes on the
        // collider's object with a mass of 10.
        BoxCollider col = go.GetComponentInChildren<BoxCollider>();
        Rigidbody rb = col.gameObject.AddComponent<Rigidbody>();
        rb.mass = 10;
        rb.AddExplosionForce(power, explosionPos, upwardmodifier);
    }
    private void UpdateIdleWeapons()
    {
        // Idle updates run for both side-cannon slots and for the long cannon, where present.
        foreach (BossCannonMonoBehavior bossCannon in m_bossMonoBehavior.Cannons)
        {
            if (bossCannon != null)
                bossCannon.UpdateIdle();
        }

        if (m_bossMonoBehavior.LongCannon != null)
            m_bossMonoBehavior.LongCannon.UpdateIdle();
    }

    private void UpdatePrepareMoving()
    {
        // Needs a path from ChangeDestination and a boss that is not dying or dead.
        if (m_waypoints == null)
            return;

        if (m_animationState == BossGeneric.AnimationState.Dead || m_animationState == BossGeneric.AnimationState.Death)
            return;

        Vector3 nextWaypoint = m_waypoints[m_currentWaypoint];

        // The direction is flattened to the horizontal plane before the legs use it.
        Vector3 currentVect = nextWaypoint - Position;
        currentVect.y = 0;

        m_bossMonoBehavior.Legs.UpdatePrepareMoving(this, nextWaypoint, currentVect);
    }

    public override bool SetDestination(ref Vector3 destination)
    {
        if (m_bossMonoBehavior.Legs == null)
            return false;

        // Leash: a destination farther than DistanceMaxFromCenter from the flattened spawn point
        // is replaced by a random point around the spawn point. Its radius lies between 5 and that
        // maximum. Example: with a maximum of 30, a target 40 units away becomes a point, say, 17
        // units from the spawn point.
        float distanceMax = m_bossMonoBehavior.Legs.DistanceMaxFromCenter;
        Vector3 rangeForce = destination - m_initialPosition;
        if (rangeForce.sqrMagnitude > distanceMax * distanceMax)
        {
            float angle = Random.Range(0, Mathf.PI * 2);
            float radius = Random.Range(5, distanceMax);
            destination = m_initialPosition + new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
        }

        // A destination within 12 units of the current position is pushed out in a random
        // direction to 12 to 24 units; the int Random.Range excludes 25. Every move is therefore
        // at least 12 units long.
        rangeForce = destination - Position;
        if (rangeForce.sqrMagnitude < 12 * 12)
        {
            float angle = Random.Range(0, Mathf.PI * 2);
            float radius = Random.Range(12, 25);
            destination = Position + new Vector3(Mathf.Cos(angle) * radius, 0, Mathf.Sin(angle) * radius);
        }

        // The state becomes PrepareMoving even when no path was found.
        bool result = ChangeDestination(ref destination);

        m_animationState = BossGeneric.AnimationState.PrepareMoving;

        return result;
    }

    // Change the destination.
    public bool ChangeDestination(ref Vector3 destination)
    {
        // Refused once the boss is dying or dead; the destination and the waypoints stay
        // untouched.
        if (m_animationState == BossGeneric.AnimationState.Dead || m_animationState == BossGeneric.AnimationState.Death)
            return false;

        // The waypoint index and the stored corners reset before each new path.
        m_currentWaypoint = 0;
        m_path.ClearCorners();

        bool validPath = false;

        if (!IsBossFighting)
            validPath = NavMesh.CalculatePath(Position, destination, SoldiersManager.NavmeshPassableMask, m_path.NavPath);
        else
        {
            validPath = true;
            // A new wrapper holds just the current position and the destination as a complete
            // path.
            m_path = new Assets.Code.Gameplay.AI.NavMeshPathWrapper(new Vector3[] { Position, destination }, NavMeshPathStatus.PathComplete);
        }
        if (validPath)
        {
            // corners[0] is the start point, so it is dropped: three corners give two waypoints.
            // Fewer than two corners means no movement, and the path counts as invalid.
            if (m_path.corners.Length >= 2)
            {
                m_waypoints = new Vector3[m_path.corners.Length - 1];
                System.Array.Copy(m_path.corners, 1, m_waypoints, 0, m_path.corners.Length - 1);
                // Warning: we're clobbering the destination here because it appears to be
                // sometimes off of the navmesh (y axis), which might make it remote from the building slot.
                // Should look for other cases of points that could be not on navmesh that don't clobber the destination.
                destination = m_waypoints[m_waypoints.Length - 1];
            }
            else
            {
                m_waypoints = null;
                validPath = false;
            }
        }
        else
            m_waypoints = null;

        // Destination is updated in every case, including failure.
        Destination = destination;
        return validPath;
    }

    //Find TARGET
    public override void FindTarget(List<Squad> squadsInRange)
    {
        // Retargeting is throttled: the next search waits 0.1 s after a search, or 0.3 s after a
        // blocked line of sight.
        if (m_timeNextTargetCheck > Time.time)
        {
            return;
        }

        // The current target is kept while it is a leader or alive and still within the current
        // cannon's range on the horizontal plane; otherwise a full search runs.
        if (Target != null)
        {
            if (Target.IsLeader || !Target.IsDead)
            {
                Vector3 rangeForce = Target.Position - Position;
                rangeForce.y = 0;
                if (rangeForce.sqrMagnitude < (m_currentCannon.Range * m_currentCannon.Range))
                {
                    return;
                }
            }
        }

        // Every unit of every squad passed in is a candidate, and the nearest one whose flat
        // squared distance is under Range squared wins. Example: with Range 20, candidates at 15
        // and 18 units give 225 and 324, both under 400, and the one at 15 is kept.
        m_unitsToShoot.Clear();
        for (int i = 0; i < squadsInRange.Count; ++i)
        {
            m_unitsToShoot.AddRange(squadsInRange[i].Units);
        }

        Target = null;
        Vector3 dist = Vector3.zero;
        Vector3 tmpDist = Vector3.zero;
        float tmpDistance = float.MaxValue;

        for (int i = 0; i < m_unitsToShoot.Count; ++i)
        {
            Unit tmpUnit = m_unitsToShoot[i];

            if (tmpUnit == null)
            {
                continue;
            }

            tmpDist = (tmpUnit.Position - Position);
            tmpDist.y = 0;
            float tmpSqrtDistance = tmpDist.sqrMagnitude;

            if (tmpSqrtDistance < (m_currentCannon.Range * m_currentCannon.Range) && tmpSqrtDistance < tmpDistance)
            {
                tmpDistance = tmpSqrtDistance;
                dist = tmpDist;
                Target = tmpUnit;
            }
        }

        m_timeNextTargetCheck = Time.time + 0.1f;

        if (Target != null)
        {
            // A ray on the Not Walkable layer, as long as the distance to the chosen target,
            // clears the target if anything blocks it.
            Ray ray = new Ray(Position, dist);
            if (Physics.Raycast(ray, Mathf.Sqrt(tmpDistance), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Target = null;
                m_timeNextTargetCheck = Time.time + 0.3f;
            }
        }

        if (Target != null)
        {
            DontMoveTimer = Time.time;
        }
    }

    public void SetAnimation(BossGeneric.AnimationState animation)
    {
        m_animationState = animation;
    }

    protected void SetMaterialColor()
    {
    }

    protected void SetPaintingPercent(float remainingLifePercent)
    {
        // The alpha of the enemy colour carries the remaining life fraction, for example 0.4 at 40
        // percent life. Only the body, legs and cannons are repainted; the decorations keep their
        // build-time colour.
        Color theirColor = GameTools.EnemyColor;
        theirColor.a = remainingLifePercent;

        m_bossMonoBehavior.Body.Visual.renderer.sharedMaterial.SetColor("_TheirColor", theirColor);

        if (m_bossMonoBehavior.Legs != null)
            m_bossMonoBehavior.Legs.Visual.renderer.sharedMaterial.SetColor("_TheirColor", theirColor);

        if (m_bossMonoBehavior.LongCannon != null)
            m_bossMonoBehavior.LongCannon.GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", theirColor);

        if (m_bossMonoBehavior.Cannons[0] != null)
            m_bossMonoBehavior.Cannons[0].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", theirColor);

        if (m_bossMonoBehavior.Cannons[1] != null)
            m_bossMonoBehavior.Cannons[1].GetComponentInChildren<MeshRenderer>().sharedMaterial.SetColor("_TheirColor", theirColor);
    }

    private void UpdateLifeColor()
    {
        if (IsDead)
            return;

        // No blink above 75 percent life. The bands set the blink length and the pause between
        // blinks: above 0.6, 0.25 s blinks every 1 s; above 0.4, 0.25 s every 0.5 s; above 0.1,
        // 0.15 s every 0.25 s; at 0.1 or below, 0.15 s with no pause.
        float lifePercent = (float)Life / (float)InitialLife;
        float blinkDuration = 0.15f;
        float blinkInterval = 0f;

        if (lifePercent > 0.75f)
            return;

        if (lifePercent > 0.6f)
        {
            blinkDuration = 0.25f;
            blinkInterval = 1f;
        }
        else if (lifePercent > 0.4f)
        {
            blinkDuration = 0.25f;
            blinkInterval = 0.5f;
        }
        else if (lifePercent > 0.1f)
        {
            blinkDuration = 0.15f;
            blinkInterval = 0.25f;
        }

        // The pause timer keeps counting during a blink and is only reset when the blink ends.
        m_timeBetweenLifeColor += Time.deltaTime;
        if (m_timeBetweenLifeColor < blinkInterval)
            return;

        m_lifeColorTimer += Time.deltaTime;
        // The sine term lies between -1.5 and 0.5. C# % keeps the sign of the left operand, so
        // after % 0.25 and +0.2 the grey level stays between -0.05 and 0.45. Example: at timer 0
        // the term is -0.5 and the remainder is 0, giving 0.2.
        float intensity = (Mathf.Sin(m_lifeColorTimer * Mathf.PI / blinkDuration) * 2f - 1f) * 0.5f;
        intensity = intensity % 0.25f + 0.2f;
        m_lifeColor = new Color(intensity, intensity, intensity, 1f);

        // Renderer.material gives each renderer its own material instance, so this tint does not
        // reach the shared materials coloured in BuildBossModel.
        MeshRenderer[] renderers = GameObject.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer meshRenderer in renderers)
        {
            meshRenderer.material.SetColor("_AddColor", m_lifeColor);
        }

        // After a full blink, both timers reset and _AddColor returns to black.
        if (m_lifeColorTimer > blinkDuration)
        {
            m_lifeColorTimer = 0f;
            m_timeBetweenLifeColor = 0f;
            renderers = GameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in renderers)
            {
                meshRenderer.material.SetColor("_AddColor", Color.black);
            }
        }
    }

    //
    // Battle!
    //

    // Launch a projectile.
    public override void Shoot()
    {
        // Ignored while the boss is dying or dead.
        if (m_animationState == BossGeneric.AnimationState.Dead || m_animationState == BossGeneric.AnimationState.Death)
            return;

        // Needs a target from FindTarget and a cannon from SetCurrentShootHandler. The target is
        // handed to the cannon and then cleared, so the next FindTarget runs a full search.
        if (Target != null && m_currentCannon != null)
        {
            // make the cannon shoot the target
            m_currentCannon.ShootTarget = Target;
            m_animationState = BossGeneric.AnimationState.Shooting;
            AudioController.Play("Fol_Boss_Gen_Body_Turn");
            Target = null;
        }
    }

    protected override void InternalKill()
    {
        if (m_bossMonoBehavior.Legs != null)
        {
            // The legs' Animator is disabled before the death sequence starts.
            Animator anim = m_bossMonoBehavior.Legs.GetComponent<Animator>();
            if (anim != null)
                anim.enabled = false;
        }

        AudioController.Play("Fol_Boss_Gen_Death");

        // Cards are requested in both Challenge and Fight modes. Fight also clears the attacked
        // player's saved boss data and adds 20 to the AA024 variable, while Challenge pushes one
        // M3028 daily quest step.
        if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge ||
            ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
        {
            // The card coroutine runs on the network wrapper, not on the boss object.
            NetworkWrapper.Instance.StartCoroutine(SpawnCards());
        }

        if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
        {
            LevelAttack.PlayerToAttack.SaveBossData = null;
            SuccesManager.Instance.AddVarData("AA024", 20);
        }
        if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge)
        {
            DailyQuestSingleton.Instance.PushDailyQuest("M3028", 1);

        }

        Squad.ComputeCenterOfMass();

        // The next UpdateInternal picks up the Death state. The cannons are told the boss is
        // destroyed, and the vehicle colour is reset right away.
        m_animationState = BossGeneric.AnimationState.Death;

        if (m_bossMonoBehavior.Cannons[0] != null)
            m_bossMonoBehavior.Cannons[0].BossDestroyed();

        if (m_bossMonoBehavior.Cannons[1] != null)
            m_bossMonoBehavior.Cannons[1].BossDestroyed();

        if (m_bossMonoBehavior.LongCannon != null)
            m_bossMonoBehavior.LongCannon.BossDestroyed();

        ResetColorVehicle();
    }

    private void CreateAttachShadow(GameObject prefab, GameObject parent)
    {
        // Clones the shadow template at the part's position. The template must carry a
        // ShadowBehavior, which is pointed at the part so the shadow follows it as physics moves
        // it.
        GameObject go = Object.Instantiate(prefab, parent.transform.position, Quaternion.identity) as GameObject;

        ShadowBehavior sb = go.GetComponent<ShadowBehavior>();
        sb.ParentToFollow = parent;
    }

    IEnumerator SpawnCards()
    {
        // The victory call depends on the mode, and BossVictoryHandler receives either response.
        // The coroutine waits at least 1.4 s, then polls every 0.01 s until the handler sets
        // m_canSpawn, and only then tries to unlock the card at the boss position.
        if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Fight)
        {
            NetworkWrapper.Instance.BossFightVictory(BossVictoryHandler, LevelAttack.PlayerToAttack.ID);
        }
        else if (ClassicGameplay.BossModeActive == ClassicGameplay.BossModeState.Challenge)
        {
            NetworkWrapper.Instance.BossVictory(BossVictoryHandler);
        }

        yield return new WaitForSeconds(1.4f);
        while (!m_canSpawn)
        {
            yield return new WaitForSeconds(0.01f);
        }

        AudioController.Instance.StartCoroutine(DropConfig.TryUnlockBossCard(Position));
    }

    void BossVictoryHandler(HttpServiceJSONCall.ConnectionState connectionState, JSONNode node)
    {
        // Only a non-error response reaches the flag at the end that releases SpawnCards.
        if (connectionState.Status == HttpServiceJSONCall.ConnectionStateStatus.Error)
            return;
        JSONArray drop = node["drop"].AsArray;
        if (drop != null)
        {
            // Each drop is stored under a negative key (-1, -2 and so on), with a rarity one lower
            // than the received value and a TileIndex of -1.
            int it = 1;
            foreach (JSONNode data in drop)
            {
                DropInformation info = new DropInformation();
                info.ItemId = data["item_id"].Value;
                info.CardID = data["card_id"].AsInt;
                info.Rarity = data["rarity"].AsInt;
                info.Rarity -= 1;
                info.TileIndex = -1; // card has no tile index
                DropConfig.DropInformations.Add(-it, info);
                it++;
            }
        }
        m_canSpawn = true;
    }

    protected override void InternalHit()
    {
        if (Life < 0)
            return;

        // Damage is taken as the drop in Life since the last hit, then scaled by the current
        // soldier count of team 0.
        int hitPt = m_lastLife - Life;
        int soldiersCount = SoldiersManager.Instance.GetTeamSoldierCount(0);

        float _min = m_bossMonoBehavior.MinSoldierPercentDamage;
        float _max = m_bossMonoBehavior.MaxSoldierPercentDamage;

        // InverseLerp clamps t to 0..1 between the two soldier references, and Lerp blends the
        // minimum and maximum factors. Example: references 5 and 25 with 10 soldiers give t 0.25;
        // a minimum of 1.0 and a maximum of 0.2 give 0.8; a 40-point hit then removes 32, taking
        // Life from 1000 to 968.
        float t = Mathf.InverseLerp(m_bossMonoBehavior.MinSoldierRef, m_bossMonoBehavior.MaxSoldierRef, soldiersCount);

        float a = Mathf.Lerp(_min, _max, t);
        // The clamp bounds are ordered either way, so the minimum factor may be larger than the
        // maximum.
        a = Mathf.Clamp(a, _min < _max ? _min : _max, _min < _max ? _max : _min);
        // Any hit of 100 points or more is applied in full.
        if (hitPt > 99)
            a = 1;

        float percent = (hitPt * a);
        m_realLifeFloat -= percent;

        Life = (int)m_realLifeFloat;

        // The paint fraction uses the manager's InitialLife, not this unit's boosted value.
        float remainingLifePercent = (float)(Life) / (float)(m_bossMonoBehavior.InitialLife);
        SetPaintingPercent(remainingLifePercent);
        // m_lastLife keeps the scaled life, so the next hit measures only new damage.
        m_lastLife = Life;
    }

    internal void SetPhase2()
    {
               
        // The cinematic coroutine is hosted on the boss component.
        m_bossMonoBehavior.StartCoroutine(AnimationPresentationPhase2());
    }

    AnimationCurve GetEaseCurve()
    {
        // A fast-start ease that covers 70 percent of the way in 40 percent of the time.
        AnimationCurve curve = new AnimationCurve();

        curve.AddKey(0.0f, 0.0f);
        curve.AddKey(0.4f, 0.7f);
        curve.AddKey(1.0f, 1.0f);
        return curve;
    }

    IEnumerator PlaySmokes()
    {
        // Each body particle system is activated and played in turn, 0.1 to 0.6 s apart.
        foreach (ParticleSystem system in BossMonoBehavior.Body.Particles)
        {
            system.gameObject.SetActive(true);
            system.Play();
            float time = UnityEngine.Random.Range(0.1f, 0.6f);
            yield return new WaitForSeconds(time);
        }
    }

    // Animation to the phase2.
    IEnumerator AnimationPresentationPhase2()
    {
        // Waits in 0.1 s steps until the boss is idle, so a shot or move preparation in progress
        // is not cut off.
        while (m_animationState != BossGeneric.AnimationState.None)
            yield return new WaitForSeconds(0.1f);

        AudioController.Play("Fol_Boss_Gen_Transformation_Animatic");


        // Player movement input is disabled and every team-0 and enemy squad is paused for the
        // cinematic; the end of this coroutine undoes all of it.
        UI.Instance.InputsGameplay.CanMove = false;

        foreach (Squad s in SoldiersManager.Instance.GetSquads(0))
            s.Paused = true;
        foreach (Squad s in SoldiersManager.Instance.GetSquadEnemies())
            s.Paused = true;

        {
            // A behaviour tree plays tween group 0 on the object named CinematicMode.
            BehaviorTree tree = new BehaviorTree(null, 0.016f);
            yield return new WaitForSeconds(0.05f);
            {
                PlayTween play = new PlayTween("CinematicMode", 0);
                tree.AddChild(play);

            }
            AIManager.Instance.AddBehaviorTree(tree);
        }

        UI.Instance.AnchorTopLeft.SetActive(false);
        UI.Instance.AnchorTopRight.SetActive(false);

        yield return new WaitForSeconds(0.1f);

        GameObject cameraUIGo = GameObject.Find("CameraUI");
        // The overlay is created under the UI camera and renamed CinematicMode, so the PlayTween
        // nodes and the Find near the end can locate it.
        GameObject cinematicGo = Object.Instantiate(Resources.Load("Micro/CinematicMode"), cameraUIGo.transform.position, Quaternion.identity) as GameObject;
        cinematicGo.name = "CinematicMode";

        GenericTool.SetParentNGUI(cinematicGo, cameraUIGo);

        GameObject cinematicModeGo = cinematicGo;

        UITweener[] tweens = null;
        if (cinematicModeGo != null)
        {
            tweens = cinematicModeGo.GetComponentsInChildren<UITweener>();
            foreach (UITweener tweener in tweens)
            {
                if (tweener.tweenGroup == 0)
                {
                    tweener.Reset();
                }
            }
        }

        // Phase 1 is ended on each cannon. The slots are then rebound to the components that match
        // their recorded upgrade types, and those components are initialized.
        if (m_bossMonoBehavior.Cannons[0] != null)
            m_bossMonoBehavior.Cannons[0].EndPhase1();

        if (m_bossMonoBehavior.Cannons[1] != null)
            m_bossMonoBehavior.Cannons[1].EndPhase1();

        if (m_bossMonoBehavior.LongCannon != null)
            m_bossMonoBehavior.LongCannon.EndPhase1();

        // If a part lacks its upgrade component, GetCannonType falls back to a Basic one.
        if (m_bossMonoBehavior.Cannons[0] != null)
            m_bossMonoBehavior.Cannons[0] = GetCannonType(m_bossMonoBehavior.Cannons[0].gameObject, m_bossMonoBehavior.UpgradeCannon0);

        if (m_bossMonoBehavior.Cannons[1] != null)
            m_bossMonoBehavior.Cannons[1] = GetCannonType(m_bossMonoBehavior.Cannons[1].gameObject, m_bossMonoBehavior.UpgradeCannon1);

        if (m_bossMonoBehavior.LongCannon != null)
            m_bossMonoBehavior.LongCannon = GetCannonType(m_bossMonoBehavior.LongCannon.gameObject, m_bossMonoBehavior.UpgradeLongCannon);

        if (m_bossMonoBehavior.Cannons[0] != null)
            m_bossMonoBehavior.Cannons[0].Initialize(this, m_bossMonoBehavior);

        if (m_bossMonoBehavior.Cannons[1] != null)
            m_bossMonoBehavior.Cannons[1].Initialize(this, m_bossMonoBehavior);

        if (m_bossMonoBehavior.LongCannon != null)
            m_bossMonoBehavior.LongCannon.Initialize(this, m_bossMonoBehavior);

        // The boss becomes unfocusable and its squad is paused; PhaseAnimation also makes
        // UpdateInternal return early.
        Focusable = false;
        Squad.Paused = true;

        m_animationState = BossGeneric.AnimationState.PhaseAnimation;

        if (BossMonoBehavior.Legs != null)
            BossMonoBehavior.Legs.SetPhase2();

        UI.Instance.DisableCamera = true;

        // The camera's orthographic size, local rotation and local position are saved so the
        // close-up can be undone later.
        float oldOrtho = Camera.main.orthographicSize;
        Quaternion cameraRotation = Camera.main.transform.localRotation;
        Vector3 cameraPosition = Camera.main.transform.localPosition;
        float timerCamera = .5f;
        // A half-second close-up, all on the ease curve: rotation to 20, 45, 0 degrees; position
        // at the boss plus the UI camera offset plus 25 on X and Z; orthographic size 25.
        UITweener tween = TweenRotation.Begin(Camera.main.gameObject, timerCamera, Quaternion.Euler(20f, 45f, 0f));
        tween.animationCurve = GetEaseCurve();
        tween = TweenPosition.Begin(Camera.main.gameObject, timerCamera, Position + UI.Instance.CameraOffset + new Vector3(25, 0f, 25f));
        tween.animationCurve = GetEaseCurve();
        tween = TweenOrthoSize.Begin(Camera.main.gameObject, timerCamera, 25);
        tween.animationCurve = GetEaseCurve();

        yield return new WaitForSeconds(0.6f);

        m_bossMonoBehavior.StartCoroutine(PlaySmokes());

        tween.animationCurve.AddKey(0.1f, 0.1f);
        tween.animationCurve.AddKey(0.2f, -0.1f);
        tween.animationCurve.AddKey(0.3f, 0.05f);
        tween.animationCurve.AddKey(0.4f, -0.12f);
        tween.animationCurve.AddKey(0.5f, 0.10f);
        tween.animationCurve.AddKey(0.6f, -0.6f);
        tween.animationCurve.AddKey(0.7f, 0.10f);

        yield return new WaitForSeconds(0.2f);

        // The scale tween targets half height, but its curve is replaced by one that swings
        // between -0.05 and 0.05 and ends at 0. The root therefore wobbles vertically and finishes
        // at its starting scale.
        TweenScale scale = TweenScale.Begin(GameObject, 1f, new Vector3(GameObject.transform.localScale.x, GameObject.transform.localScale.y / 2.0f, GameObject.transform.localScale.z));
        scale.animationCurve.RemoveKey(0);
        scale.animationCurve.RemoveKey(0);
        scale.animationCurve.AddKey(0.0f, 0.0f);
        scale.animationCurve.AddKey(0.1f, -0.05f);
        scale.animationCurve.AddKey(0.2f, 0.05f);
        scale.animationCurve.AddKey(0.3f, -0.05f);
        scale.animationCurve.AddKey(0.4f, 0.05f);
        scale.animationCurve.AddKey(0.5f, -0.05f);
        scale.animationCurve.AddKey(0.6f, 0.05f);
        scale.animationCurve.AddKey(0.7f, -0.05f);
        scale.animationCurve.AddKey(0.8f, 0.05f);
        scale.animationCurve.AddKey(0.9f, -0.05f);
        scale.animationCurve.AddKey(1f, 0f);

        yield return new WaitForSeconds(1.5f);




        Vector3 direction = new Vector3(-1, 0f, 0f);
        Vector3 oldPosition = Vector3.zero;

        // Each cannon's upgrade show runs only when its recorded upgrade type is not Basic. The
        // part slides out, runs UpgradeCannon to completion, slides back and shakes the camera.
        if (m_bossMonoBehavior.Cannons[0] != null && m_bossMonoBehavior.UpgradeCannon0 != global::BossMonoBehavior.BossPartCannonType.Basic)
        {
            AudioController.Play("Fol_Boss_Gen_Transformation_Turn");
            Quaternion aimRotation1 = Quaternion.Euler(m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.x, m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.y, 10);
            TweenRotation tr1 = TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.3f, aimRotation1);
            // Removing the end key and adding 1 at 0.3 and 0 at 1.0 makes the body tilt to 10
            // degrees on Z and come back.
            tr1.animationCurve.RemoveKey(1);
            tr1.animationCurve.AddKey(0.30f, 1.0f);
            tr1.animationCurve.AddKey(1.00f, 0f);

            yield return new WaitForSeconds(0.4f);

            m_bossMonoBehavior.Cannons[0].PlayUpgradeSound();

            oldPosition = m_bossMonoBehavior.Cannons[0].transform.localPosition;
            // The first side cannon slides 8 units along -X; oldPosition is used to slide it back.
            TweenPosition.Begin(m_bossMonoBehavior.Cannons[0].gameObject, 0.15f, oldPosition + (direction * 8));

            yield return new WaitForSeconds(0.2f);

            yield return m_bossMonoBehavior.StartCoroutine(m_bossMonoBehavior.Cannons[0].UpgradeCannon(true));

            yield return new WaitForSeconds(0.2f);

            TweenPosition.Begin(m_bossMonoBehavior.Cannons[0].gameObject, 0.15f, oldPosition);

            yield return new WaitForSeconds(0.12f);

            BehaviorTree tree = new BehaviorTree(null, 0.016f);
            CameraShake shake = new CameraShake(0.15f, 1.0f);
            tree.AddChild(shake);

            AIManager.Instance.AddBehaviorTree(tree);

            AudioController.Play("Fol_Boss_Gen_Transformation_Turn");

            Quaternion aimRotation = Quaternion.Euler(m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.x, m_bossMonoBehavior.Body.transform.localRotation.eulerAngles.y, 10);
            TweenRotation tr = TweenRotation.Begin(m_bossMonoBehavior.Body.gameObject, 0.3f, aimRotation);
            tr.animationCurve.RemoveKey(1);
            tr.animationCurve.AddKey(0.30f, 1.0f);
            tr.animationCurve.AddKey(1.00f, 0f);
        }

        yield return new WaitForSeconds(0.4f);

        // The body turns to a world yaw of 180 degrees before the second cannon's show.
        TweenRotationGlobal.Begin(m_bossMonoBehavior.Body.gameObject, 0.15f, Quaternion.Euler(0, 180, 0));

        yield return new WaitForSeconds(0.2f);

        direction = new Vector3(+1, 0f, 0f);

        //upgrade canon2
        if (m_bossMonoBehavior.Cannons[1] != null && m_bossMonoBehavior.UpgradeCannon1 != global::BossMonoBehavior.BossPartCannonType.Basic)
        {
            m_bossMonoBehavior.Cannons[1].PlayUpgradeSound();

            oldPosition = m_bossMonoBehavior.Cannons[1].transform.localPosition;
            // The second side cannon slides 8 units along +X, the opposite side from the first.
            TweenPosition.Begin(m_bossMonoBehavior.Cannons[1].gameObject, 0.3f, oldPosition + (direction * 8));

            yield return new WaitForSeconds(0.6f);

            yield return m_bossMonoBehavior.StartCoroutine(m_bossMonoBehavior.Cannons[1].UpgradeCannon(true));

            yield return new WaitForSeconds(0.2f);

            TweenPosition.Begin(m_bossMonoBehavior.Cannons[1].gameObject, 0.15f, oldPosition);

            yield return new WaitForSeconds(0.12f);

            BehaviorTree tree = new BehaviorTree(null, 0.016f);
            CameraShake shake = new CameraShake(0.15f, 1.0f);
            tree.AddChild(shake);

            AIManager.Instance.AddBehaviorTree(tree);
        }

        yield return new WaitForSeconds(0.4f);

        direction = new Vector3(0f, 1, 0f);

        //upgrade mainCanon
        if (m_bossMonoBehavior.LongCannon != null && m_bossMonoBehavior.UpgradeLongCannon != global::BossMonoBehavior.BossPartCannonType.Basic)
        {
            m_bossMonoBehavior.LongCannon.PlayUpgradeSound();

            oldPosition = m_bossMonoBehavior.LongCannon.transform.localPosition;
            // The long cannon rises 4 units along Y.
            TweenPosition.Begin(m_bossMonoBehavior.LongCannon.gameObject, 0.3f, oldPosition + (direction * 4));

            yield return new WaitForSeconds(0.6f);

            yield return m_bossMonoBehavior.StartCoroutine(m_bossMonoBehavior.LongCannon.UpgradeCannon(true));

            yield return new WaitForSeconds(0.2f);

            TweenPosition.Begin(m_bossMonoBehavior.LongCannon.gameObject, 0.15f, oldPosition);

            yield return new WaitForSeconds(0.12f);

            BehaviorTree tree = new BehaviorTree(null, 0.016f);
            CameraShake shake = new CameraShake(0.15f, 1.0f);
            tree.AddChild(shake);

            AIManager.Instance.AddBehaviorTree(tree);

            // The body's scale curve goes 0, 0.15, 0: a short pulse toward 1, 0, 1 that ends at
            // the starting scale.
            TweenScale ts = TweenScale.Begin(m_bossMonoBehavior.Body.gameObject, 0.3f, new Vector3(1f, 0f, 1f));
            ts.animationCurve.RemoveKey(0);
            ts.animationCurve.RemoveKey(0);
            ts.animationCurve.AddKey(0.0f, 0.0f);
            ts.animationCurve.AddKey(0.5f, 0.15f);
            ts.animationCurve.AddKey(1.0f, 0.00f);
        }

        yield return new WaitForSeconds(0.4f);

        // The camera tweens back to the saved values over 0.6 s.
        TweenRotation.Begin(Camera.main.gameObject, 0.6f, cameraRotation);
        TweenPosition.Begin(Camera.main.gameObject, 0.6f, cameraPosition);
        TweenOrthoSize.Begin(Camera.main.gameObject, 0.6f, oldOrtho);

        yield return new WaitForSeconds(0.8f);

        // Tween group 1 of the overlay is reset and played to close the cinematic.
        GameObject cinematicGameObject = GameObject.Find("CinematicMode");

        if (cinematicGameObject != null)
        {
            UITweener[] newTweens = cinematicGameObject.GetComponentsInChildren<UITweener>();
            foreach (UITweener tweener in newTweens)
            {
                if (tweener.tweenGroup == 1)
                {
                    tweener.Reset();
                }
            }
        }

        {
            BehaviorTree tree = new BehaviorTree(null, 0.016f);
            {
                PlayTween play = new PlayTween("CinematicMode", 1);
                tree.AddChild(play);

            }
            AIManager.Instance.AddBehaviorTree(tree);
        }

        // The UI anchors, input, squads and focus are restored from the setup at the start of the
        // coroutine.
        UI.Instance.AnchorTopLeft.SetActive(true);
        UI.Instance.AnchorTopRight.SetActive(true);

        UI.Instance.InputsGameplay.CanMove = true;

        foreach (Squad s in SoldiersManager.Instance.GetSquadEnemies())
            s.Paused = false;
        foreach (Squad s in SoldiersManager.Instance.GetSquads(0))
            s.Paused = false;

        Focusable = true;
        Squad.Paused = false;

        m_animationState = BossGeneric.AnimationState.None;
        UI.Instance.DisableCamera = false;

        // Once phase 2 is done, MinimumLife drops from half the boosted life to -1.
        MinimumLife = -1;
    }

    public enum BossPartType
    {
        /// <summary>
        /// Body and Legs carry no cannon, so GetBossCanon rejects them.
        /// </summary>
        Body,
        Legs,
        LongCannon,
        Cannon0,
        Cannon1
    }

    //
    // Data - animation
    //

    public enum AnimationState
    {
        /// <summary>
        /// None is the idle state: the phase-2 cinematic waits for it, and in it UpdateInternal
        /// runs movement. Death lasts one update after InternalKill before Dead.
        /// </summary>
        None,
        PrepareMoving,
        Moving,
        PhaseAnimation,
        Shooting,
        Death,
        Dead
    }

    //
    // Data - path-following
    //

    private BossGenericMonoBehavior m_bossMonoBehavior;

    // Path state machine
    private Assets.Code.Gameplay.AI.NavMeshPathWrapper m_path;
    private AnimationState m_animationState;
    private Vector3[] m_waypoints;                      // Destinations along the path, not including Position (current)
    /// <summary>
    /// Index into m_waypoints; ChangeDestination resets it to 0, and the legs advance it through
    /// the ref argument.
    /// </summary>
    private int m_currentWaypoint;
    private Shell.ShellPathInfos m_shellPathInfos;
    private int m_damageIndex;
    /// <summary>
    /// Reused buffer of candidate units for FindTarget, cleared before each search.
    /// </summary>
    private readonly List<Unit> m_unitsToShoot = new List<Unit>();
    /// <summary>
    /// FindTarget returns without searching until Time.time passes this value.
    /// </summary>
    private float m_timeNextTargetCheck;
    /// <summary>
    /// Cannon chosen by SetCurrentShootHandler; its range limits targeting.
    /// </summary>
    protected BossCannonMonoBehavior m_currentCannon;
    /// <summary>
    /// Spawn point with y set to 0, used as the centre of the movement leash.
    /// </summary>
    private Vector3 m_initialPosition;

    /// <summary>
    /// Life after the previous hit, used to measure the next one.
    /// </summary>
    private int m_lastLife;
}
