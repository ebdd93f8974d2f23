/*
 * Registers the battle scene ("Level_Easy_0", built from the "Level_1" level script) and the
 * battle's prefabs with Engine. The prefabs are soldiers' marks, effects, projectiles, traps,
 * defence items at upgrade levels 1 to 3, vehicles and mercenary parts. Each builder composes a
 * GameObject from the game's components and sets their fields directly, or by reflection through
 * Add for component types looked up by name. Unit stats grow linearly with the upgrade level.
 * BuildLevel builds the managers, the cameras, the NGUI root and the ground's reference points,
 * using AroundBuilders for the item table, the mercenaries, the scoring thresholds and the
 * achievements manager.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TactileWarsHost.Builders
{
	// The battle: the level scenes (VersusScene.SceneToLoad, "Level_Easy_0" by default) with their managers, UI and
	// spawn points, and the prefabs the battle loads by Resources path (soldiers' marks, defence items, feedbacks).
	public static class BattleBuilders
	{
		/// <summary>
		/// The number of spawn tiles laid out by BuildLevel: 3 columns by 4 rows.
		/// </summary>
		public const int TileCount = 12;

		public static void Register()
		{
			// The scene name and the level script name differ: the scene "Level_Easy_0" runs the
			// "Level_1" script.
			Engine.RegisterScene("Level_Easy_0", () => BuildLevel("Level_1"));

			Engine.RegisterPrefab("Resources/Soldiers/flag", () => Renderered("flag").AddComponent<TweenScale>().gameObject);
			Engine.RegisterPrefab("Resources/Soldiers/SquadCollider", SquadCollider);
			Engine.RegisterPrefab("Resources/Cross", () => Mark("Cross"));
			Engine.RegisterPrefab("Resources/CrossRed", () => Mark("CrossRed"));
			Engine.RegisterPrefab("Resources/Dead", () => Mark("Dead").AddComponent<DeadSplash>().gameObject);
			Engine.RegisterPrefab("Resources/Prisonner", () => new GameObject("Prisonner"));
			Engine.RegisterPrefab("Resources/Feedbacks/Prisonner", () => Tappable(Ui("Prisonner", typeof(PrisonnerSoldier)), 100f));
			Engine.RegisterPrefab("Resources/Feedbacks/PlayerSquadUI", () => Ui("PlayerSquadUI", typeof(PlayerSquadUI), typeof(UILabel)));
			Engine.RegisterPrefab("Resources/Feedbacks/WarningUI", WarningUI);
			Engine.RegisterPrefab("Resources/Feedbacks/Warning", () => new GameObject("Warning"));
			Engine.RegisterPrefab("Resources/Feedbacks/KillFeedback", () => Ui("KillFeedback", typeof(UISprite)));
			Engine.RegisterPrefab("Resources/Feedbacks/LeadCombo", LeadCombo);
			Engine.RegisterPrefab("Resources/NewMedal", () => Tappable(Ui("NewMedal", typeof(UISprite), typeof(Medal), typeof(MedalFakeArea)), 60f));
			Engine.RegisterPrefab("Resources/Collection/CollectionCard", () => Ui("CollectionCard", typeof(InGameCollectionCard)));
			Engine.RegisterPrefab("Resources/TargetMove", TargetMove);
			// These effects are removed after 2 seconds. The object's name is the whole relative
			// path, so "Feedbacks/Smoke" keeps its slash.
			foreach (string effect in new[] { "Feedbacks/Smoke", "Feedbacks/Track", "Feedbacks/ShootLine", "Feedbacks/ShadowLine", "Feedbacks/Explosion",
				"Feedbacks/TurretHitGround", "Feedbacks/ShadowTurret", "Feedbacks/TankTurret", "Feedbacks/TankDestroyed", "Feedbacks/PasteArrow", "TankLoad",
				"AvoidCylinder", "clignotant" })
			{
				// The copy gives each lambda its own string.
				string name = effect;
				Engine.RegisterPrefab("Resources/" + name, () => Effect(name, 2f));
			}
			// With a life of 0, Effect adds no RemoveTimer, so the target marks stay until
			// something else removes them.
			foreach (string target in new[] { "TargetTank", "TargetTurret" })
			{
				string name = target;
				Engine.RegisterPrefab("Resources/" + name, () => Effect(name, 0f));
			}
			Engine.RegisterPrefab("Resources/Feedbacks/TankExplosion", () =>
			{
				GameObject go = Effect("TankExplosion", 2f, typeof(TankExplosion));
				// The field holds whatever Resources returns for "Feedbacks/LittleExplosion", the
				// 0.5-second effect registered just below.
				go.GetComponent<TankExplosion>().LittleExplosion = Resources.Load("Feedbacks/LittleExplosion") as GameObject;
				return go;
			});
			Engine.RegisterPrefab("Resources/Feedbacks/LittleExplosion", () => Effect("LittleExplosion", 0.5f, typeof(LittleExplosion)));
			Engine.RegisterPrefab("Resources/ShadowCircle", () => Effect("ShadowCircle", 0f, typeof(TweenAlpha), typeof(TweenScale)));
			Engine.RegisterPrefab("Resources/Soldiers/Shell1", () => Projectile("Shell1", typeof(Shell)));
			Engine.RegisterPrefab("Resources/Soldiers/CanonBullet", CanonBullet);
			Engine.RegisterPrefab("Resources/Soldiers/Missile", () => Projectile("Missile", typeof(Missile)));
			Engine.RegisterPrefab("Resources/Bomb", Mine);
			Engine.RegisterPrefab("Resources/DalleTrap", DalleTrap);
			Engine.RegisterPrefab("Resources/Tesla", Tesla);
			Engine.RegisterPrefab("Resources/PowerUp/NewPowerUp", () => Tappable(Ui("NewPowerUp", typeof(PowerUp), typeof(UISprite)), 80f));
			Engine.RegisterPrefab("Resources/PowerUp/PowerUpConsumption", () => Ui("PowerUpConsumption", typeof(PowerUpConsumption)));
			Engine.RegisterPrefab("Resources/Mercenaries/Mercenary", () =>
			{
				MercenaryMonoBehavior mercenary = new GameObject("Mercenary").AddComponent<MercenaryMonoBehavior>();
				mercenary.InitialLife = 100;
				return mercenary.gameObject;
			});
			Engine.RegisterPrefab("Resources/Ruche1", () => new GameObject("Ruche1").AddComponent<HeliTower>().gameObject);
			Engine.RegisterPrefab("Resources/HeliPigment", Helicopter);
			Engine.RegisterPrefab("Resources/Soldiers/HeliShell", HeliShell);
			// Upgrade levels 1 to 3 for each defence and vehicle prefab, from "Tank1" to
			// "Turtle3".
			for (int level = 1; level <= 3; level++)
			{
				// A for-loop variable is one variable shared by every iteration. Without this
				// copy, every lambda would read level after the loop, which is 4.
				int upgrade = level;
				Engine.RegisterPrefab("Resources/Tank" + upgrade, () => Tank(upgrade));
				Engine.RegisterPrefab("Resources/Turret" + upgrade, () => Turret(upgrade));
				Engine.RegisterPrefab("Resources/Canon" + upgrade, () => Canon(upgrade));
				Engine.RegisterPrefab("Resources/Bunker" + upgrade, () => Bunker(upgrade));
				// Van guns: (upgrade + 1)² gives 4, 9 and 16 per side. RotoTank guns: 2 + 2 ×
				// upgrade gives 4, 6 and 8 in a ring. A sniper has one pair. Life is the base
				// value times the level, for example a level-3 van has 1200.
				Engine.RegisterPrefab("Resources/Van" + upgrade, () => Vehicle("Van", upgrade, 400, 10f, "ShooterLeft_00", "ShooterRight_00", (upgrade + 1) * (upgrade + 1)));
				Engine.RegisterPrefab("Resources/RotoTank" + upgrade, () => Vehicle("RotoTank", upgrade, 500, 8f, "Cannon", null, 2 + 2 * upgrade));
				Engine.RegisterPrefab("Resources/Sniper" + upgrade, () => Vehicle("Sniper", upgrade, 200, 0f, "GunLeft_00", "GunRight_00", 1));
				Engine.RegisterPrefab("Resources/Turtle" + upgrade, () => Turtle(upgrade));
			}
			Engine.RegisterPrefab("Resources/FakeTurtle", () => new GameObject("FakeTurtle"));
			Engine.RegisterPrefab("Resources/GenericUnit/RafaleShooter", () => Ui("RafaleShooter", typeof(ShooterRafale)));
			Engine.RegisterPrefab("Resources/Geyser", Geyser);
			Engine.RegisterPrefab("Resources/Mercenaries/PsychoShield", PsychoShield);
			Engine.RegisterPrefab("Resources/Mercenaries/PsychoHead", PsychoHead);
			Engine.RegisterPrefab("Resources/Mercenaries/BulletAntiGeyser", BulletAntiGeyser);
			Engine.RegisterPrefab("Resources/Mercenaries/DeathBeam", DeathBeam);
		}

		static GameObject Child(GameObject parent, string name, bool active = true)
		{
			return AroundBuilders.Child(parent, name, active);
		}

		/// <summary>
		/// A bare MeshRenderer with its own material and no mesh, used as the parts of the units
		/// and projectiles.
		/// </summary>
		static GameObject Renderered(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
			return go;
		}

		// A sprite on the ground, animated (the crosses where squads appear, the paint splashes).
		static GameObject Mark(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<exSprite>();
			go.AddComponent<exSpriteAnimation>();
			return go;
		}

		/// <summary>
		/// Adds the given component types in order; with no types it returns an empty object.
		/// </summary>
		static GameObject Ui(string name, params System.Type[] components)
		{
			GameObject go = new GameObject(name);
			foreach (System.Type type in components)
				go.AddComponent(type);
			return go;
		}

		// A widget of the battle's UI that a tap takes (InputsGameplay.CheckMedals casts the UI camera's ray on its box): its
		// box, in the UI's pixels.
		internal static GameObject Tappable(GameObject go, float pixels)
		{
			go.AddComponent<BoxCollider>().size = new Vector3(pixels, pixels, 1f);
			return go;
		}

		static GameObject SquadCollider()
		{
			GameObject go = new GameObject("SquadCollider");
			go.AddComponent<BoxCollider>();
			go.AddComponent<SquadCollider>();
			return go;
		}

		static GameObject WarningUI()
		{
			GameObject go = Ui("WarningUI", typeof(TweenScale), typeof(RemoveTimer));
			// float.MaxValue keeps the warning from being removed by its own timer.
			go.GetComponent<RemoveTimer>().Timer = float.MaxValue;
			Warning warning = go.AddComponent<Warning>();
			warning.FrontSprite = AroundBuilders.Child<UISprite>(go, "Front");
			return go;
		}

		static GameObject LeadCombo()
		{
			// The RemoveTimer keeps its default timer.
			GameObject go = Ui("LeadCombo", typeof(UISprite), typeof(RemoveTimer));
			AroundBuilders.Child<UISprite>(go, "LeadComboNumber");
			return go;
		}

		static GameObject TargetMove()
		{
			GameObject go = Ui("TargetMove", typeof(TargetScript));
			for (int i = 0; i < 2; i++)
				AroundBuilders.Child<SpriteAnimable>(go, "Target" + i);
			return go;
		}

		// A short-lived mark or explosion: a sprite with its animations (and the given components), gone after 'life'
		// seconds unless 0.
		static GameObject Effect(string name, float life, params System.Type[] components)
		{
			// The extra components go on before the sprite parts. SpriteColorSwitcher gets empty
			// lists, and the child "Sprite" carries seven animations of 0.5 seconds each.
			GameObject go = Ui(name, components);
			go.AddComponent<exSprite>();
			SpriteColorSwitcher colours = go.AddComponent<SpriteColorSwitcher>();
			colours.listExSprite = new List<exSprite>();
			colours.listUISprite = new List<UISprite>();
			colours.previousSpriteNames = new List<string>();
			colours.newSpriteNames = new List<string>();
			GameObject sprite = Child(go, "Sprite");
			sprite.AddComponent<exSprite>();
			SpriteAnimable animable = sprite.AddComponent<SpriteAnimable>();
			foreach (string animation in new[] { "Appear", "Idle", "TankShoot", "Shoot", "Spawn", "Disappear", "Hide" })
				animable.Animations.Add(new SpriteAnimableAnimation { Name = animation, AnimDuration = 0.5f });
			if (life > 0f)
				go.AddComponent<RemoveTimer>().Timer = life;
			return go;
		}

		static GameObject Projectile(string name, System.Type type)
		{
			GameObject go = Ui(name, type);
			// Visual is always the first child and Shadow the second.
			Part(go, "Visual");
			Part(go, "Shadow");
			return go;
		}

		static GameObject CanonBullet()
		{
			GameObject go = Projectile("CanonBullet", typeof(CanonBullet));
			// GetChild(0) is the "Visual" part that Projectile made first. TW_CannonBallA is added
			// after it, as the third child.
			go.GetComponent<CanonBullet>().Visual = go.transform.GetChild(0).gameObject;
			Part(go, "TW_CannonBallA");
			return go;
		}

		static GameObject Part(GameObject parent, string name)
		{
			// A renderer part set under its parent, keeping its world pose at the origin.
			GameObject part = Renderered(name);
			part.transform.parent = parent.transform;
			return part;
		}

		static GameObject Tank(int level)
		{
			GameObject go = new GameObject("Tank" + level);
			TankMonoBehavior tank = go.AddComponent<TankMonoBehavior>();
			// Stats scale with the level: a level-2 tank has 600 life, 12 shot damage and 6 area
			// damage. Speed, range and rate are the same at every level.
			tank.InitialLife = 300 * level;
			tank.TankLevel = level;
			tank.Speed = 8f;
			tank.SpeedSlow = 3f;
			tank.ShootDamage = 6 * level;
			tank.ShootAreaDamage = 3 * level;
			tank.ShootRange = 20f;
			tank.ShootRate = 3f;
			tank.TankModel = Part(go, "TankModel");
			tank.Tracks = Part(go, "Tracks");
			tank.Turret = Part(go, "Turret");
			// Hierarchy: Turret > Turret_Tube > CanonPosition, so the shot point follows the
			// tube's rotation.
			tank.Turret_Tube = Part(tank.Turret, "Turret_Tube");
			tank.CanonPosition = Child(tank.Turret_Tube, "CanonPosition").transform;
			tank.Smoke1Offset = Child(go, "Smoke1").transform;
			tank.Smoke2Offset = Child(go, "Smoke2").transform;
			return go;
		}

		// The game's internal components (their prefabs' inspector values) are set through reflection.
		static Component Add(GameObject go, string type, params (string Field, object Value)[] values)
		{
			// The type is looked up by its full name in the assembly that holds UI. GetField finds
			// only public fields, and each value must fit its field's type, for example an int for
			// InitialLife.
			Component component = go.AddComponent(typeof(UI).Assembly.GetType(type));
			foreach ((string field, object value) in values)
				component.GetType().GetField(field).SetValue(component, value);
			return component;
		}

		static GameObject Turret(int level)
		{
			GameObject go = new GameObject("Turret" + level);
			GameObject turret = Part(go, "Tourelle_");
			GameObject canon = Part(turret, "Canon");
			// Its death: the TurretDie animation, and the canon thrown off, crushing the soldiers where it falls.
			go.AddComponent<Animation>();
			canon.AddComponent<TurretDead>();
			// Level-scaled stats: a level-3 turret has 900 life, 24 damage and 12 area damage. Cog
			// and Cog2 are passed as transforms, and the parts as objects.
			Add(go, "TurretMonoBehavior", ("InitialLife", 300 * level), ("LevelTurret", level), ("ShootDamage", 8 * level), ("ShootAreaDamage", 4 * level),
				("Base", Part(go, "Base_")), ("Turret", turret), ("Canon", canon), ("Cork", Part(canon, "Cork")),
				("Cog", Child(turret, "Cog").transform), ("Cog2", Child(turret, "Cog2").transform));
			return go;
		}

		static GameObject Canon(int level)
		{
			GameObject go = new GameObject("Canon" + level);
			GameObject visual = Part(go, "Visual");
			visual.AddComponent<Animation>();
			GameObject top = Part(visual, "Top");
			// Hierarchy: Visual (animated) > Top > Canon, Canon2 and Canon3. Life is 300 per level
			// and damage 10 per level.
			Add(go, "CanonMonoBehavior", ("InitialLife", 300 * level), ("UpgradeLevel", level), ("ShootDamage", 10 * level),
				("Visual", visual), ("Top", top), ("Canon", Part(top, "Canon")), ("Canon2", Part(top, "Canon2")), ("Canon3", Part(top, "Canon3")),
				("CanonVectorLineMaterial", new Material((Shader)null)));
			return go;
		}

		static GameObject Bunker(int level)
		{
			GameObject go = new GameObject("Bunker" + level);
			// A bunker has 200 life per level.
			Add(go, "BunkerMonoBehavior", ("InitialLife", 200 * level), ("Visual", AroundBuilders.Child<exSprite>(go, "Visual")));
			// Its death: it sinks into the ground (the tween it enables), then smokes.
			TweenScale sink = go.AddComponent<TweenScale>();
			// Over 1.35 seconds the scale goes down to a fifth of its height.
			sink.to = new Vector3(1f, 0.2f, 1f);
			sink.duration = 1.35f;
			sink.enabled = false;
			foreach (string smoke in new[] { "Smoke1", "Smoke2", "Smoke3", "Smoke4" })
				Child(go, smoke);
			return go;
		}

		// A mine: stepping on its circle (a trigger of the Triggerable layer) sets off its script, a burst around it.
		static GameObject Mine()
		{
			GameObject go = new GameObject("Bomb");
			go.layer = LayerMask.NameToLayer("Triggerable");
			SphereCollider circle = go.AddComponent<SphereCollider>();
			circle.isTrigger = true;
			circle.radius = 2f;
			go.AddComponent<TriggerBehavior>();
			ScriptAsset burst = new ScriptAsset();
			// The burst waits 0.5 seconds after the trigger.
			burst.Actions.Add(new BurstAction(1000, 6f, true, true) { BurstDelay = 0.5f });
			go.AddComponent<ScriptBehavior>().Initialize(burst);
			exSprite sprite = AroundBuilders.Child<exSprite>(go, "Visual");
			// Eight frames: indices 0 to 3 are the "on" textures and 4 to 7 the "off" ones, the
			// same names listed in TexturesOn and TexturesOff.
			sprite.atlas = new exAtlas("Mine_On_0", "Mine_On_1", "Mine_On_2", "Mine_On_3", "Mine_Off_0", "Mine_Off_1", "Mine_Off_2", "Mine_Off_3");
			MineFieldBehavior mine = go.AddComponent<MineFieldBehavior>();
			mine.TexturesOn = new List<string> { "Mine_On_0", "Mine_On_1", "Mine_On_2", "Mine_On_3" };
			mine.TexturesOff = new List<string> { "Mine_Off_0", "Mine_Off_1", "Mine_Off_2", "Mine_Off_3" };
			return go;
		}

		// A slab trap: the soldiers inside its hexagon (ReferencePositions1) are thrown in the air, and crushed when it
		// comes down.
		static GameObject DalleTrap()
		{
			GameObject go = new GameObject("DalleTrap");
			go.layer = LayerMask.NameToLayer("Triggerable");
			SphereCollider circle = go.AddComponent<SphereCollider>();
			circle.isTrigger = true;
			// The trigger radius, the effect size and the hexagon's corners all use 4 units.
			circle.radius = 4f;
			DalleTrapFieldBehavior dalle = go.AddComponent<DalleTrapFieldBehavior>();
			dalle.AreaEffectSize = 4f;
			dalle.UnderTextureName = "Dalle_Under";
			dalle.OnGroundTextureName = "Dalle_OnGround";
			dalle.OnTextureName = "Dalle_On";
			// Atlas indices: 0 is Dalle_Under, 1 is Dalle_OnGround and 2 is Dalle_On.
			exAtlas atlas = new exAtlas(dalle.UnderTextureName, dalle.OnGroundTextureName, dalle.OnTextureName);
			dalle.UnderSprite = AroundBuilders.Child<exSprite>(go, "Under");
			dalle.UnderSprite.atlas = atlas;
			dalle.OnSprite = AroundBuilders.Child<exSprite>(go, "On");
			// At rest: the slab on the ground, its raised sprite hidden.
			dalle.UnderSprite.SetSprite(atlas, 1);
			dalle.OnSprite.SetSprite(atlas, 2);
			dalle.OnSprite.enabled = false;
			dalle.SpriteAnimableScript = AroundBuilders.Child<SpriteAnimable>(go, "Animation");
			foreach (string animation in new[] { "Jump", "GoingDown", "Shake", "Transition" })
				dalle.SpriteAnimableScript.Animations.Add(new SpriteAnimableAnimation { Name = animation, AnimDuration = 0.5f });
			dalle.SkullUnder = Part(go, "SkullUnder");
			dalle.SkullOn = Part(go, "SkullOn");
			dalle.RivetAnimation = AroundBuilders.Child<SpriteAnimable>(go, "Rivet");
			dalle.BurstSprite = Child(go, "Burst", false).transform;
			dalle.BurstHole = Child(go, "BurstHole", false);
			dalle.ReferencePositions1 = new Transform[6];
			for (int i = 0; i < 6; i++)
			{
				// Clockwise from the top corner, as IsUnitInTrap reads them.
				float angle = Mathf.PI / 2f - Mathf.PI / 3f * i;
				dalle.ReferencePositions1[i] = Child(go, "Corner" + i).transform;
				dalle.ReferencePositions1[i].localPosition = new Vector3(Mathf.Cos(angle) * 4f, 0f, Mathf.Sin(angle) * 4f);
			}
			return go;
		}

		// A tesla pylon: lightning runs from its top to the next pylon's and strikes the soldiers under it.
		static GameObject Tesla()
		{
			GameObject go = new GameObject("Tesla");
			go.AddComponent<SpriteAnimable>().Animations.AddRange(new[] { new SpriteAnimableAnimation { Name = "Hit" }, new SpriteAnimableAnimation { Name = "Burst" } });
			TeslaFieldBehavior tesla = go.AddComponent<TeslaFieldBehavior>();
			tesla.HighPoint = Child(go, "HighPoint").transform;
			// The top of the pylon, 4 units above its base.
			tesla.HighPoint.localPosition = new Vector3(0f, 4f, 0f);
			tesla.BurstRoot = Child(go, "BurstRoot").transform;
			// A straight ramp: 0 at 0 m and 10 at 30 m, so it gives 5 at 15 m.
			tesla.ThunderPerMeter = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(30f, 10f));
			Part(go, "Visual");
			return go;
		}

		// A helicopter of a hive: its body and propeller sprites (one texture per direction), its shadow, and where its
		// bomb hangs.
		static GameObject Helicopter()
		{
			GameObject go = new GameObject("HeliPigment");
			HeliPigmentMonoBehavior heli = go.AddComponent<HeliPigmentMonoBehavior>();
			heli.InitialLife = 60;
			heli.TextureName = "Heli_";
			heli.PropellerTextureNames = new[] { "Propeller_0", "Propeller_1" };
			heli.BombTrajectoryY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			GameObject flying = Child(go, "Flying");
			heli.FlyingObjectsParent = flying.transform;
			heli.VisualSprite = AroundBuilders.Child<exSprite>(flying, "Visual");
			heli.VisualSprite.atlas = new exAtlas();
			for (int direction = 0; direction < 8; direction++)
				heli.VisualSprite.atlas.elementNames.Add(heli.TextureName + direction);
			heli.PropellerSprite = AroundBuilders.Child<exSprite>(flying, "Propeller");
			heli.PropellerSprite.atlas = new exAtlas(heli.PropellerTextureNames);
			heli.ShellParent = Child(flying, "Shell").transform;
			// The shadow sits on the root, outside Flying, so moving FlyingObjectsParent does not
			// carry it.
			heli.Shadow = AroundBuilders.Child<exSprite>(go, "Shadow").gameObject;
			return go;
		}

		// The paint bomb a helicopter drops: it blinks on the ground, then bursts.
		static GameObject HeliShell()
		{
			GameObject go = new GameObject("HeliShell");
			ShellFieldBehavior shell = go.AddComponent<ShellFieldBehavior>();
			// Off until it lands (its callers enable it there).
			shell.enabled = false;
			shell.Damage = 20;
			shell.DamagingArea = 4f;
			// The ground atlas holds exactly the two textures named by TexturesOn and TexturesOff.
			shell.GroundAtlas = new exAtlas("Shell_On", "Shell_Off");
			shell.TexturesOn = "Shell_On";
			shell.TexturesOff = "Shell_Off";
			shell.Visual = AroundBuilders.Child<exSprite>(go, "Visual");
			shell.Shadow = AroundBuilders.Child<exSprite>(go, "Shadow").gameObject;
			shell.HitGround = Child(go, "HitGround", false);
			return go;
		}

		// A vehicle of a behaviour tree (its <name>AI script): its hull, and its guns (refs, e.g. "Cannon01" or "ShooterLeft_001"),
		// those of 'left' on its left (or all around it without 'right'), those of 'right' on its right.
		static GameObject Vehicle(string name, int level, int life, float speed, string left, string right, int guns)
		{
			GameObject go = new GameObject(name + level);
			GenericUnitMonoBehavior vehicle = go.AddComponent<GenericUnitMonoBehavior>();
			// Life is the base value times the level; speed does not scale.
			vehicle.InitialLife = life * level;
			vehicle.Level = level;
			vehicle.Speed = speed;
			Part(go, "Visual");
			for (int i = 1; i <= guns; i++)
			{
				float angle = Mathf.PI * 2f * i / guns;
				if (right == null)
					Child(go, left + i.ToString("00")).transform.localPosition = new Vector3(Mathf.Cos(angle), 0.5f, Mathf.Sin(angle)) * 2f;
				else
				{
					// Paired layout: left and right guns at x = ∓1.5, spread along z from (1 -
					// guns/2) × 3/guns to 1.5, with no digit padding. For a level-1 van,
					// ShooterLeft_001 is at z = -0.75 and ShooterLeft_004 at z = 1.5.
					Child(go, left + i).transform.localPosition = new Vector3(-1.5f, 1f, (i - guns / 2f) * 3f / guns);
					Child(go, right + i).transform.localPosition = new Vector3(1.5f, 1f, (i - guns / 2f) * 3f / guns);
				}
			}
			return go;
		}

		// A block of a turtle squad: its shell (Visual) and the door it opens to shoot.
		static GameObject Turtle(int level)
		{
			GameObject go = new GameObject("Turtle" + level);
			TurtleMonoBehavior turtle = go.AddComponent<TurtleMonoBehavior>();
			turtle.InitialLife = 100 * level;
			turtle.CanBackToDefense = false;
			turtle.TimeToCloseDoor = 3f;
			turtle.Visual = Part(go, "Visual").transform;
			// The door is a part of the shell's Visual, so it moves with the shell.
			turtle.Door = Part(turtle.Visual.gameObject, "Door").transform;
			turtle.TurtleDoorAnimationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			return go;
		}

		// A geyser: its script bursts around it every few seconds (GeyserBurst), until an anti-geyser mercenary stops it.
		static GameObject Geyser()
		{
			GameObject go = new GameObject("Geyser");
			// Initialized with the precached "GeyserBurst" script; StartScriptBehavior sits beside
			// it.
			go.AddComponent<ScriptBehavior>().Initialize(ScriptAssetsManager.Precache("GeyserBurst"));
			go.AddComponent<StartScriptBehavior>();
			AroundBuilders.Child<exSprite>(go, "Visual").gameObject.AddComponent<exSpriteAnimation>();
			return go;
		}

		static SpriteAnimable Animated(GameObject go, params string[] animations)
		{
			SpriteAnimable animable = go.AddComponent<SpriteAnimable>();
			foreach (string animation in animations)
				animable.Animations.Add(new SpriteAnimableAnimation { Name = animation, AnimDuration = 0.5f });
			return animable;
		}

		// The anti-canon mercenary's shield (it stops the canon balls on its line) and head.
		static GameObject PsychoShield()
		{
			GameObject go = new GameObject("PsychoShield");
			Animated(go, "Idle", "Bump");
			PsychoShield shield = go.AddComponent<PsychoShield>();
			shield.Shadow = Part(go, "Shadow");
			shield.Visual = AroundBuilders.Child<exSprite>(go, "Visual").gameObject;
			return go;
		}

		// The light ray where a mercenary falls and comes back to life.
		static GameObject DeathBeam()
		{
			GameObject go = new GameObject("DeathBeam");
			Animated(go, "BeamOut", "BeamIn");
			MercenaryDeathBeam beam = go.AddComponent<MercenaryDeathBeam>();
			beam.LightRay = Part(go, "LightRay");
			beam.Shadow = Part(go, "Shadow");
			// Fades in over 0.2 seconds and out over 2; the RemoveTimer removes the beam after 3
			// seconds.
			beam.fadeIn = 0.2f;
			beam.fadeOut = 2f;
			go.AddComponent<RemoveTimer>().Timer = 3f;
			return go;
		}

		static GameObject PsychoHead()
		{
			GameObject go = new GameObject("PsychoHead");
			Animated(go, "Idle", "Walk");
			PsychoHead head = go.AddComponent<PsychoHead>();
			head.Visual = Child(go, "Visual");
			exSprite eye = AroundBuilders.Child<exSprite>(head.Visual, "Eye");
			eye.atlas = new exAtlas();
			for (int direction = 0; direction < 8; direction++)
				eye.atlas.elementNames.Add("Mercenari_0013_Eye_000" + direction);
			head.Eye = eye.gameObject;
			// The head floats 1.5 units above its position.
			head.Offset = new Vector3(0f, 1.5f, 0f);
			return go;
		}

		// The anti-geyser mercenary's bullet: it flies from him onto the geyser and stops it.
		static GameObject BulletAntiGeyser()
		{
			GameObject go = new GameObject("BulletAntiGeyser");
			BulletAntiGeyser bullet = go.AddComponent<BulletAntiGeyser>();
			exSprite visual = AroundBuilders.Child<exSprite>(go, "Visual");
			// A two-frame atlas for the bullet's main visual; VisualTop has no atlas set here.
			visual.atlas = new exAtlas("Shoot_0009_0001", "Shoot_0009_0002");
			bullet.Visual = visual.gameObject;
			bullet.VisualTop = AroundBuilders.Child<exSprite>(go, "VisualTop").gameObject;
			return go;
		}

		// A battle level: the loader and the managers, the cameras, the UI, and the ground with its start, tiles and
		// spawn points.
		internal static void BuildLevel(string levelScript)
		{
			// The tech tree and the achievements manager come first, ahead of the managers that
			// follow.
			TechTreeBuilders.Tree();
			AroundBuilders.Achievements();
			GameObject managers = new GameObject("Managers");
			// A single sprite batch, "Soldiers", over the 144-name atlas from SoldierAtlas.
			managers.AddComponent<SpriteManager>().Batches.Add(new SpriteBatchInfos { Name = "Soldiers", Atlas = SoldierAtlas() });
			managers.AddComponent<PoolManager>();
			managers.AddComponent<AIManager>();
			// The shakes the vehicles play on their Visual: a bounce on landing, the van's roll, pitch and run.
			AnimationCurve bump = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
			managers.AddComponent<UnitEventsManager>().Events.AddRange(new[]
			{
				new UnitEvent { Name = "CommonAmortisseur", Duration = 0.3f, Curve = bump, Scale = new Vector3(0.1f, -0.2f, 0.1f) },
				new UnitEvent { Name = "VanRoulisLeft", Duration = 0.6f, Loop = true, Curve = bump, Rotation = new Vector3(0f, 0f, 6f) },
				new UnitEvent { Name = "VanRoulisRight", Duration = 0.6f, Loop = true, Curve = bump, Rotation = new Vector3(0f, 0f, -6f) },
				new UnitEvent { Name = "VanTangage", Duration = 0.4f, Curve = bump, Rotation = new Vector3(5f, 0f, 0f) },
				new UnitEvent { Name = "VanRunLow", Duration = 0.2f, Loop = true, Curve = bump, Position = new Vector3(0f, 0.05f, 0f), SoundName = "Fol_Veh_Van01_Run_Lp" },
			});
			managers.AddComponent<MercenariesManager>().Mercenaries = AroundBuilders.Mercenaries();
			TeamInformations teams = managers.AddComponent<TeamInformations>();
			// Three identical player teams and two enemy teams. Leader life is three times the
			// life: 30 for the player, 18 for "Soldiers".
			teams.PlayerTeam = new[] { Team("Player", 10, 5, 0.6f, 20f), Team("Player", 10, 5, 0.6f, 20f), Team("Player", 10, 5, 0.6f, 20f) };
			teams.TeamEnemies = new[] { Team("Soldiers", 6, 2, 1.5f, 12f), Team("BlackSquad", 10, 3, 1.5f, 12f) };
			teams.DifficultyModifiers = new TeamInfosDifficultyModifier[0];
			PowerUpsManager powerUps = managers.AddComponent<PowerUpsManager>();
			powerUps.PowerUps = new List<PowerUpsManager.PowerUpsInfos>
			{
				new PowerUpsManager.PowerUpsInfos { Name = "ShootFrequency", PowerUpType = PowerUpsManager.PowerUpsType.ShootFrequency, Value = 2f, Durability = 8f },
				new PowerUpsManager.PowerUpsInfos { Name = "Invincibility", PowerUpType = PowerUpsManager.PowerUpsType.Invincibility, Durability = 6f },
				new PowerUpsManager.PowerUpsInfos { Name = "Logistic", PowerUpType = PowerUpsManager.PowerUpsType.Logistic, Durability = 1f },
			};
			powerUps.ConsumptionReference = Resources.Load("PowerUp/PowerUpConsumption") as GameObject;
			// The tank strike (Logistic): copied under the UI's AnchorCenter when the power-up is taken.
			powerUps.TankInvokationReference = new GameObject("TankInvokation");
			powerUps.TankInvokationReference.AddComponent<LaunchTankInvocationAnimation>();
			powerUps.TankInvokationReference.SetActive(false);
			powerUps.TankInvokationInformationsRef = new PowerUpsManager.TankInvokationInformations();
			SoldiersManager soldiers = managers.AddComponent<SoldiersManager>();
			// Direction 0 is Top, and the names go counter-clockwise through the left side back to
			// TopRight: soldat_static0001 is Top and soldat_static0003 is Left.
			string[] directions = SoldierDirections();
			soldiers.TextureTopName = directions[0];
			soldiers.TextureTopLeftName = directions[1];
			soldiers.TextureLeftName = directions[2];
			soldiers.TextureBottomLeftName = directions[3];
			soldiers.TextureBottomName = directions[4];
			soldiers.TextureBottomRightName = directions[5];
			soldiers.TextureRightName = directions[6];
			soldiers.TextureTopRightName = directions[7];

			GameObject camera = new GameObject("Main Camera");
			camera.tag = "MainCamera";
			Camera main = camera.AddComponent<Camera>();
			main.orthographic = true;
			main.orthographicSize = 15;
			// Aimed at the world's origin: UI.Initialize keeps its position then as the camera's offset from what it follows.
			camera.transform.rotation = Quaternion.Euler(30f, 45f, 0f);
			// The rotation applied to (0, 0, -100) puts the camera 100 units behind the origin
			// along its own view axis.
			camera.transform.position = camera.transform.rotation * new Vector3(0f, 0f, -100f);
			// An empty object named TargetCamera.
			new GameObject("TargetCamera");

			GameObject uiRoot = new GameObject("UIRoot");
			AroundBuilders.Child<Camera>(uiRoot, "CameraUI");
			// The game's UI component sits on the main camera object, not under UIRoot.
			UI gameUi = camera.AddComponent<UI>();
			gameUi.MoveCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
			gameUi.TargetMove = Resources.Load("TargetMove") as GameObject;
			gameUi.Victory = Child(uiRoot, "Victory", false);
			gameUi.GameOver = Child(uiRoot, "GameOver", false);
			gameUi.Warning = Child(uiRoot, "Warning");
			gameUi.Warning.AddComponent<BossWarning>();
			gameUi.AnchorTopLeft = Child(uiRoot, "AnchorTopLeft");
			gameUi.AnchorTopRight = Child(uiRoot, "AnchorTopRight");
			Child(uiRoot, "AnchorCenter");
			Child(uiRoot, "WarningsParent");
			Child(uiRoot, "PrisonnersParent");
			GameObject reserve = Child(uiRoot, "reserveManager");
			reserve.AddComponent<ReserveManager>();
			reserve.AddComponent<UIPanel>();
			// The reserve gauge, in the screen's bottom right corner: a press on it (UseGauge) calls the reserve.
			reserve.transform.localPosition = new Vector3(580f, -300f, 0f);
			GameObject gauge = Tappable(Child(reserve, "Reserve2"), 100f);
			gauge.AddComponent<UISprite>().spriteName = "Reserve";
			gauge.AddComponent<TweenScale>();
			gauge.AddComponent<UseGauge>();
			Child(gauge, "filled", false);

			GameObject gameplay = Child(uiRoot, "Gameplay");
			ClassicGameplay classic = gameplay.AddComponent<ClassicGameplay>();
			classic.MedalsParent = Child(uiRoot, "MedalsParent");
			classic.ScoringData = gameplay.AddComponent<ScoringDatas>();
			classic.ScoringData.Steps = AroundBuilders.ScoringStepsData();
			classic.TimeToCombo = 3f;
			// The rank of the fight, written at its end (ScoringLevel.SetRank) before the scoring shows.
			AroundBuilders.Child<UILabel>(uiRoot, "TotalRank");
			// Must run after CameraUI exists, because UiRoot finds that child by name.
			UiRoot(uiRoot);
			new GameObject("DropConfig").AddComponent<DropConfig>();
			TeamColourBuilders.TeamColours(new GameObject("TexturesModifier").AddComponent<TexturesModifier>());

			CommonLoader loader = new GameObject("CommonLoader").AddComponent<CommonLoader>();
			loader.LevelScript = levelScript;
			// Precaches the level's own script and "SquadFollowPlayer".
			loader.ScriptsToPrecache = new List<string> { levelScript, "SquadFollowPlayer" };
			loader.Items = AroundBuilders.MacroItems();

			GameObject ground = new GameObject("terrainsParent");
			GameObject start = Child(ground, "Start");
			// The start point is at z = -40, on the same line as the TargetCanon points made at
			// the end.
			start.transform.position = new Vector3(0f, 0f, -40f);
			GameObject spawnPoints = Child(ground, "SpawnPoints");
			for (int i = 0; i < TileCount; i++)
				Child(spawnPoints, "Tile" + i).transform.position = new Vector3((i % 3 - 1) * 20f, 0f, i / 3 * 15f - 10f);
			Child(spawnPoints, "Spawn1").transform.position = new Vector3(-20f, 0f, 20f);
			Child(spawnPoints, "Spawn2").transform.position = new Vector3(20f, 0f, 20f);
			Child(spawnPoints, "CaptureSpawn").transform.position = new Vector3(0f, 0f, 75f);
			// Where a beaten boss's loot crates fall.
			for (int i = 1; i < 12; i++)
				Child(ground, "Crate" + i).transform.position = new Vector3((i % 4 - 1.5f) * 8f, 0f, -30f + i / 4 * 8f);

			// The point to take: the player's squads in its circle capture it, then its defenders come (CaptureDefense).
			GameObject point = Child(ground, "CapturePoint");
			point.transform.position = new Vector3(0f, 0f, 55f);
			point.layer = LayerMask.NameToLayer("Triggerable");
			SphereCollider circle = point.AddComponent<SphereCollider>();
			circle.isTrigger = true;
			// The circle spans z from 40 to 70 around its centre at 55, so CaptureSpawn at z = 75
			// lies just outside it.
			circle.radius = 15f;
			point.AddComponent<CapturePoint>().Material = new Material((Shader)null);
			point.AddComponent<ScriptBehavior>().Initialize(ScriptAssetsManager.Precache("CaptureDefense"));
			Part(point, "Logo");
			// Two blank 1×1 textures serve as the teams' logos.
			teams.Logos = new Texture[] { new Texture2D(1, 1), new Texture2D(1, 1) };

			for (int column = 0; column < 3; column++)
				Child(ground, "TargetCanon_" + column).transform.position = new Vector3((column - 1) * 20f, 0f, -40f);
		}

		// NGUI's UI root, as its scene sets it: scaled to 2 / manualHeight, so that its widgets' units are the screen's pixels,
		// and its camera orthographic, one unit each side of its centre, from 10 units before it to 10 after. It stands above
		// the ground, so that its camera's rays (InputsGameplay.CheckMedals) meet the UI's widgets alone.
		static void UiRoot(GameObject uiRoot)
		{
			UIRoot root = uiRoot.AddComponent<UIRoot>();
			Camera camera = uiRoot.transform.Find("CameraUI").GetComponent<Camera>();
			camera.gameObject.AddComponent<UICamera>();
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			camera.nearClipPlane = -10f;
			camera.farClipPlane = 10f;
			uiRoot.transform.position = new Vector3(0f, 1000f, 0f);
			// For a manualHeight of 720 the scale is 2/720, so 720 pixels span 2 units, which is
			// the camera's full height at an orthographicSize of 1.
			uiRoot.transform.localScale = Vector3.one * (2f / root.manualHeight);
		}

		static string[] SoldierDirections()
		{
			string[] names = new string[8];
			for (int i = 0; i < 8; i++)
				names[i] = "soldat_static000" + (i + 1);
			return names;
		}

		// The soldiers' sprites: each direction, damage (_a, _d, _b), selection (_s) and team (none, _r, _black).
		static exAtlas SoldierAtlas()
		{
			exAtlas atlas = new exAtlas();
			// 8 directions × 3 damage states × 2 selection states × 3 teams give 144 names, such
			// as "soldat_static0001_a_s_r".
			foreach (string direction in SoldierDirections())
				foreach (string damage in new[] { "_a", "_d", "_b" })
					foreach (string selected in new[] { "", "_s" })
						foreach (string team in new[] { "", "_r", "_black" })
							atlas.elementNames.Add(direction + damage + selected + team);
			return atlas;
		}

		static TeamInformation Team(string name, int life, int damage, float rate, float range)
		{
			// Leader life is always three times the soldiers' life.
			return new TeamInformation { Name = name, Life = life, LeaderLife = 3 * life, ShootDamage = damage, ShootRate = rate, ShootRange = range };
		}
	}
}
