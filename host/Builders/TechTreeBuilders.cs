/*
 * Registers builders for the tech tree, the level-up feedback, the boss module catalogue, the boss
 * workshop, the "not enough prisms" popup, and the generic boss with its body, legs, cannons,
 * planes, bombs, loot and decorations. The engine runs each builder when its resource path is
 * loaded. Tree and Workshop load prefabs registered here by their paths without the "Resources/"
 * prefix, so Register must run before either is called. BuildTechTree puts each branch under its
 * side's root and each node under its branch, through Branch and Node. Each cannon builder puts
 * one component per upgrade type on one object, then points all of them at the same child parts.
 */
using System;
using System.Collections.Generic;
using TechTreeSpace;
using UnityEngine;

namespace TactileWarsHost.Builders
{
	// Tech tree and boss workshop: the tree's nodes (by branch, in unlock order) and the workshop's UI.
	public static class TechTreeBuilders
	{
		public static void Register()
		{
			Engine.RegisterPrefab("Resources/TechTree/TechTree", BuildTechTree);
			Engine.RegisterPrefab("Resources/Feedbacks/LevelUpFeedback", BuildLevelUpFeedback);
			Engine.RegisterPrefab("Resources/BossInfo/BossModuleInfo", BuildModuleInfo);
			Engine.RegisterPrefab("Resources/Workshop/BossWorkshop", BuildWorkshop);
			Engine.RegisterPrefab("Resources/Shop/OpenShopCurrencyPack", BuildCurrencyPack);
			Engine.RegisterPrefab("Resources/BossGeneric/BossGeneric", BuildBoss);
			Engine.RegisterPrefab("Resources/BossGeneric/Body2", BuildBody);
			Engine.RegisterPrefab("Resources/BossGeneric/BossLoot", BuildBossLoot);
			// Caterpillar tracks add only their rendered Tracks child to what Legs already builds.
			Engine.RegisterPrefab("Resources/BossGeneric/Legs/CaterpillarTracks", () => Legs<LegsCaterpillarTrack>("CaterpillarTracks", l => l.Tracks = Rendered(l.gameObject, "Tracks")));
			Engine.RegisterPrefab("Resources/BossGeneric/Legs/Wheels", () => Legs<LegsWheels>("Wheels", l =>
			{
				l.Tracks = Rendered(l.gameObject, "Tracks");
				// Each blinker side gets a one-element array holding one child object.
				l.ClignoLeft = new[] { AroundBuilders.Child(l.gameObject, "ClignoLeft") };
				l.ClignoRight = new[] { AroundBuilders.Child(l.gameObject, "ClignoRight") };
				l.LeftPipeFX = AroundBuilders.Child<ParticleSystem>(l.gameObject, "LeftPipeFX");
				l.RightPipeFX = AroundBuilders.Child<ParticleSystem>(l.gameObject, "RightPipeFX");
				// Both fields hold the same curve instance, so editing one edits the other. It
				// rises from 0 to 1 at time 0.5 and falls back to 0 at time 1.
				l.RushCurve = l.BreakCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
			}));
			// The arguments are the range and the base rocket count. Bombard multiplies the rocket
			// count per upgrade type.
			Engine.RegisterPrefab("Resources/BossGeneric/Cannon/LightCannon", () => Bombard("LightCannon", 30f, 4));
			Engine.RegisterPrefab("Resources/BossGeneric/Cannon/HeavyCannon", () => Bombard("HeavyCannon", 40f, 8));
			Engine.RegisterPrefab("Resources/BossGeneric/Cannon/PaintBrush", PaintBrush);
			// Upgrade C's brush leaves the field's geysers on its trail.
			Engine.RegisterPrefab("Resources/Field/geyser", () => (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Geyser")));
			Engine.RegisterPrefab("Resources/BossGeneric/LongCannon/MissileLauncher", () =>
			{
				// Cannon adds one CannonAirstrip per upgrade type. The loop below gives every one
				// of them the same antenna, spawn point and launch point.
				GameObject go = Cannon<CannonAirstrip>("MissileLauncher");
				GameObject antenna = AroundBuilders.Child(go, "Antenna");
				Transform spawn = AroundBuilders.Child(go, "SpawnPosition").transform, launch = AroundBuilders.Child(go, "LaunchPosition").transform;
				// The spawn point stays at the launcher's origin, while the launch point sits 8
				// units ahead of it along local z.
				launch.localPosition = new Vector3(0f, 0f, 8f);
				foreach (CannonAirstrip cannon in go.GetComponents<CannonAirstrip>())
				{
					cannon.Antenna = antenna;
					cannon.Range = 80f;
					// This path is the BossPlane prefab registered just below. It is loaded when
					// this launcher is built, not when Register runs, so the order of registration
					// does not matter.
					cannon.PlanePrefab = (GameObject)Resources.Load("BossGeneric/LongCannon/BossPlane");
					cannon.PlaneCount = 3;
					cannon.SpawnPosition = spawn;
					cannon.LaunchPosition = launch;
				}
				return go;
			});
			// The airstrip's plane: it takes off, flies over the player's squad and drops its bombs there.
			Engine.RegisterPrefab("Resources/BossGeneric/LongCannon/BossPlane", () =>
			{
				BossPlane plane = new GameObject("BossPlane").AddComponent<BossPlane>();
				plane.Visual = Rendered(plane.gameObject, "Visual");
				plane.Renderer = plane.Visual.GetComponent<MeshRenderer>();
				plane.Propoller = AroundBuilders.Child(plane.Visual, "Propeller");
				// The fall curve is linear, from 0 at time 0 to 1 at time 1.
				plane.FallCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
				plane.FlySpeed = 40f;
				plane.TurnLimite = 3f;
				plane.LaunchDistance = 10f;
				return plane.gameObject;
			});
			// Upgrade C's bombs that do not burst on the squad become bombs that run at it.
			Engine.RegisterPrefab("Resources/BossGeneric/LongCannon/Adds/WalkingBomb", () =>
			{
				WalkingBombMonobehavior bomb = new GameObject("WalkingBomb").AddComponent<WalkingBombMonobehavior>();
				bomb.TextureName = "WalkingBomb_";
				bomb.VisualSprite = AroundBuilders.Child<exSprite>(bomb.gameObject, "Visual");
				// The atlas names are the texture prefix joined to each number: "WalkingBomb_1",
				// "WalkingBomb_2", "WalkingBomb_5", "WalkingBomb_6" and "WalkingBomb_8".
				bomb.VisualSprite.atlas = new exAtlas(Array.ConvertAll(new[] { 1, 2, 5, 6, 8 }, d => bomb.TextureName + d));
				// There is one "Spawn" animation of 0.5 seconds, and Loop is left at its default.
				bomb.gameObject.AddComponent<SpriteAnimable>().Animations.Add(new SpriteAnimableAnimation { Name = "Spawn", AnimDuration = 0.5f });
				return bomb.gameObject;
			});
			// Upgrade B's plane drops one big bomb that bursts into eight.
			Engine.RegisterPrefab("Resources/Soldiers/HeliShell_Maxi", () =>
			{
				// Each call makes a fresh copy of the HeliShell prefab, and only that copy gets
				// the maxi flag.
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Soldiers/HeliShell"));
				go.GetComponent<ShellFieldBehavior>().MaxiShellField = true;
				return go;
			});
			// Each decoration is only an empty root with a rendered Visual child.
			Engine.RegisterPrefab("Resources/BossGeneric/Deco_front/FrontDeco_01", () => Visual(new GameObject("FrontDeco_01")));
			Engine.RegisterPrefab("Resources/BossGeneric/Deco_back/BackDeco_01", () => Visual(new GameObject("BackDeco_01")));
		}

		// The tech tree, made once and kept from scene to scene (for the headquarters' and the fights' scenes).
		public static TechTree Tree()
		{
			// GameObject.Find searches by name among active objects, so an existing tree is reused
			// and not rebuilt.
			GameObject go = GameObject.Find("TechTree");
			if (go == null)
			{
				go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("TechTree/TechTree"));
				// Instantiate adds "(Clone)" to the name, and renaming it back is what lets the
				// Find above match on later calls.
				go.name = "TechTree";
			}
			return go.GetComponent<TechTree>();
		}

		// The workshop menu of the headquarters, inactive until opened.
		public static GameObject Workshop(GameObject parent)
		{
			GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Workshop/BossWorkshop"));
			// The same rename strips the "(Clone)" suffix, so the workshop carries its plain name
			// under its parent.
			go.name = "BossWorkshop";
			go.transform.parent = parent.transform;
			go.SetActive(false);
			return go;
		}

		static GameObject BuildTechTree()
		{
			GameObject go = new GameObject("TechTree");
			TechTree tree = go.AddComponent<TechTree>();
			// The tree has two side roots, and Branch hangs every branch under one of them by its
			// defensive flag.
			tree.DefensiveRoot = new GameObject("DefensiveRoot").AddComponent<TechTreeRoot>();
			tree.OffensiveRoot = new GameObject("OffensiveRoot").AddComponent<TechTreeRoot>();
			tree.DefensiveRoot.transform.parent = go.transform;
			tree.OffensiveRoot.transform.parent = go.transform;

			// Defensive branches: the attacked player's traps
			var b = Branch(tree, "id0", true);
			// Each Node call gives the node's LevelRequired and, optionally, a setter that runs
			// after the node's defaults. In the branches with literal levels, the levels rise in
			// call order: here 2, then 4, then 7.
			Node<BurstMineDelay>(b, 2, n => n.DelayMultiplicateur = 0.75f);
			Node<MineBurstAreaNode>(b, 4, n => n.AreaMultiplicator = 1.5f);
			Node<MineDetectionAreaNode>(b, 7, n => n.AreaMultiplicateur = 1.5f);
			b = Branch(tree, "DalleTrapRoot", true);
			Node<DalleTrapSize>(b, 3);
			Node<DalleTrapActivationSpeed>(b, 5);
			Node<DalleTrapReactivationSpeed>(b, 9);
			b = Branch(tree, "Tesla", true);
			Node<TeslaSize>(b, 6);
			Node<TeslaSpeed>(b, 10);
			b = Branch(tree, "Geyser", true);
			Node<GeyserIncreaseBurstRate>(b, 4);
			Node<AsyncBurstGeyserNode>(b, 8);
			b = Branch(tree, "Bunker", true);
			Node<BunkerSpawnRateUp>(b, 5, n => n.SpawnRate = 25);
			Node<BunkerSpawnDistanceUp>(b, 9, n => n.SpawnDistance = 25);
			b = Branch(tree, "Canon", true);
			Node<IncreaseCanonShootRateNode>(b, 6);
			b = Branch(tree, "Ruche", true);
			Node<RucheIncreaseArea>(b, 8);
			Node<RucheIncreaseDuration>(b, 11);
			Node<RucheIncreaseSpeed>(b, 14);
			b = Branch(tree, "Units", true);
			// The same node type recurs in this branch, told apart only by ItemTarget and level.
			// Every one of these objects is named "IncreaseDefenseNode", because Node names each
			// object after its type.
			Node<IncreaseDefenseNode>(b, 3, n => n.ItemTarget = CommonLoader.SpecialItem.Soldiers);
			Node<IncreaseTrackersShootRangeNode>(b, 5);
			Node<SpeedUpNode>(b, 7, n => n.SpeedUpPrecent = 20);
			Node<IncreaseDefenseNode>(b, 9, n => n.ItemTarget = CommonLoader.SpecialItem.Tank);
			Node<IncreaseDefenseNode>(b, 11, n => n.ItemTarget = CommonLoader.SpecialItem.Turret);
			Node<IncreaseDefenseNode>(b, 13, n => n.ItemTarget = CommonLoader.SpecialItem.RotoTank);
			Node<IncreaseDefenseNode>(b, 15, n => n.ItemTarget = CommonLoader.SpecialItem.Van);
			Node<SniperRangeTreeNode>(b, 17);
			Node<BlackSquadronNode>(b, 19);
			b = Branch(tree, "Boss", true);
			Node<BossResistanceNode>(b, 12, n => n.Resistance = 20);

			// Offensive branches: the attacker's troops, support and power-ups, and the HQ
			b = Branch(tree, "Support", false);
			Node<SupportSoldierCountBoostNode>(b, 2, n => n.SoldierBoost = 5);
			// The emergency node sets two fields in one setter, a soldier threshold of 10 and a
			// support boost of 5.
			Node<EmergencySupportBoostNode>(b, 4, n => { n.SoldierErmergencyTreshold = 10; n.SupportBoostOnEmergency = 5; });
			Node<DefencePositionSupportBoost>(b, 6, n => n.SupportBoostOnDefense = 3);
			Node<MedalGiveSupportNode>(b, 8, n => n.SupportValue = 2);
			Node<UBGiveSupportNode>(b, 10, n => n.SupportCount = 2);
			Node<CallSupportShootRateBoost>(b, 12, n => n.ShootRateDuration = 5);
			b = Branch(tree, "PowerUps", false);
			Node<ShootRateUp>(b, 3);
			Node<PUpSpawnRate>(b, 5);
			Node<Invincibility>(b, 7, n => n.InvicibilityLevel = 1);
			Node<SpawnTankLog>(b, 9);
			Node<AirStrike>(b, 12);
			Node<UnlockGaugePowerUp>(b, 15);
			Node<ResistanceDurability>(b, 17, n => n.ResistanceDurabilityValue = 5);
			Node<GrenadePowerUp>(b, 19);
			Node<ShootThoughEnemies>(b, 21);
			b = Branch(tree, "Sweep", false);
			Node<SweepedMineNode>(b, 4);
			Node<SweepedDalleTrap>(b, 6);
			Node<SweepedGeyserNode>(b, 8);
			Node<SweepedTesla>(b, 10);
			Node<SweepedBunkerNode>(b, 12);
			Node<SweepedCanonNode>(b, 14);
			Node<SweepedRucheNode>(b, 16);
			Node<SweepedSniperNode>(b, 18);
			Node<TrackersSweepNode>(b, 20);
			Node<SweepedTankNode>(b, 22);
			Node<SweepedRotoTankNode>(b, 24);
			// The last sweep node is the generic SweepedItemNode, pointed at turrets through its
			// ItemTarget.
			Node<SweepedItemNode>(b, 26, n => n.ItemTarget = CommonLoader.SpecialItem.Turret);
			b = Branch(tree, "Squads", false);
			Node<DivideNode>(b, 6);
			Node<Stealth>(b, 9);
			Node<LeureNode>(b, 12);
			Node<MercenaryNode>(b, 14);
			Node<MerceReviveNode>(b, 16);
			Node<IncreaseMercsHP>(b, 18, n => n.PercentHPBoost = 20);
			b = Branch(tree, "HQ", false);
			Node<UnlockFirstTiles>(b, 2);
			Node<DailyQuestEnableNode>(b, 3);
			Node<MapCostNode>(b, 5);
			Node<DailyBossEnableNode>(b, 8);
			// The level comes from InvestmentNode's own constant rather than a literal, so it
			// follows that class. Where it falls among this branch's levels depends on that
			// constant's value.
			Node<InvestmentNode>(b, InvestmentNode.LevelPillaging);
			Node<BossEnableNode>(b, 10);
			Node<EnableDifficultyNode>(b, 11);
			Node<TerritoryExtend>(b, 13);
			// The three SalesNode entries differ only in their sales group and level, each with an
			// amount of 10.
			Node<SalesNode>(b, 15, n => { n.Sales = SalesGroups.TRAPS; n.SalesAmount = 10; });
			Node<SalesNode>(b, 17, n => { n.Sales = SalesGroups.TROOPS; n.SalesAmount = 10; });
			Node<SalesNode>(b, 19, n => { n.Sales = SalesGroups.UB; n.SalesAmount = 10; });
			// The last HQ node sets both a target item (Tesla) and a TargetUpgrade of 1.
			Node<EnableNode>(b, 21, n => { n.ItemTarget = CommonLoader.SpecialItem.Tesla; n.TargetUpgrade = 1; });
			return go;
		}

		// A branch is a child of its side's root, named by its id; its children are its nodes in unlock order
		static Transform Branch(TechTree tree, string id, bool defensive)
		{
			var go = new GameObject(id);
			// The branch object is named by its id and parented under the root chosen by the flag.
			go.transform.parent = (defensive ? tree.DefensiveRoot : tree.OffensiveRoot).transform;
			return go.transform;
		}

		static void Node<T>(Transform branch, int level, Action<T> set = null) where T : TechTreeNode
		{
			// The node object is named after its component type, for example "TeslaSize".
			T node = new GameObject(typeof(T).Name).AddComponent<T>();
			node.transform.parent = branch;
			node.LevelRequired = level;
			// The icon sprite name is "TT_" plus the type name, for example "TT_TeslaSize", at a
			// size of 80 by 70.
			node.IconSprites.Add(new SpriteIconPart { SpriteName = "TT_" + typeof(T).Name, Size = new Vector2(80, 70) });
			// The setter runs last, so it can override LevelRequired or the icon. A null setter
			// leaves the defaults.
			set?.Invoke(node);
		}

		// Level-up feedback: two rows of hexagon slots, each with the child the new node's icon goes under.
		static GameObject BuildLevelUpFeedback()
		{
			GameObject go = new GameObject("LevelUpFeedback");
			LevelUpFeedbackManager feedback = go.AddComponent<LevelUpFeedbackManager>();
			SpriteAnimable animable = go.AddComponent<SpriteAnimable>();
			// The six animations carry only their names and keep every other value at its default.
			foreach (string name in new[] { "Arriving", "Turn", "Show", "Wait", "Nodes", "Leaving" })
				animable.Animations.Add(new SpriteAnimableAnimation { Name = name });
			feedback.NewNodesParentSprite = AroundBuilders.Child<UISprite>(go, "Hexa");
			// Child<UIAtlas> creates a child object that carries the atlas, and the Hexa sprite
			// draws from it.
			feedback.NewNodesParentSprite.atlas = AroundBuilders.Child<UIAtlas>(go, "Atlas");
			feedback.NewNodesParent = Slots(go, "NewNodes");
			feedback.NewNodesParent2 = Slots(go, "NewNodes2");
			// The level label and its shadow go in one array.
			feedback.LevelLabelsArray = new[] { AroundBuilders.Child<UILabel>(go, "Level"), AroundBuilders.Child<UILabel>(go, "LevelShadow") };
			return go;
		}

		static Transform Slots(GameObject parent, string name)
		{
			GameObject row = AroundBuilders.Child(parent, name);
			// Each row has four hexagon slots, Slot0 to Slot3, so the two rows give eight places
			// for new node icons.
			for (int i = 0; i < 4; i++)
				AroundBuilders.Child(AroundBuilders.Child<UISprite>(row, "Slot" + i).gameObject, "Icon");
			return row.transform;
		}

		// The boss modules: their ids are their collection items', their names the prefabs under BossGeneric/.
		static GameObject BuildModuleInfo()
		{
			GameObject go = new GameObject("BossModuleInfo") { tag = "BossInfo" };
			BossModuleInfo infos = go.AddComponent<BossModuleInfo>();
			// Module IDs are grouped by type: 800s for moves, 850s for short-range cannons, 900
			// for the long-range cannon, and 950 and 960 for the decorations.
			infos.MoveInfos = new List<ModuleInfo> { Module(800, "CaterpillarTracks", ModuleType.MOVE), Module(801, "Wheels", ModuleType.MOVE),
				Module(802, "Jumpers", ModuleType.MOVE), Module(803, "BossBall", ModuleType.MOVE) };
			infos.ShortRangeInfos = new List<ModuleInfo> { Module(850, "LightCannon", ModuleType.SHORT), Module(851, "HeavyCannon", ModuleType.SHORT), Module(852, "PaintBrush", ModuleType.SHORT) };
			infos.LongRangeInfos = new List<ModuleInfo> { Module(900, "MissileLauncher", ModuleType.LONG) };
			// Decorations pass false for hasUpgrade, while every cannon and move module keeps the
			// default of true.
			infos.FrontDecoInfos = new List<ModuleInfo> { Module(950, "FrontDeco_01", ModuleType.FRONT_DECO, false) };
			infos.BackDecoInfos = new List<ModuleInfo> { Module(960, "BackDeco_01", ModuleType.BACK_DECO, false) };
			return go;
		}

		static ModuleInfo Module(int id, string name, ModuleType type, bool hasUpgrade = true)
		{
			// Names derive from the module name. For "Wheels" this gives the sprite
			// "Module_Wheels" and the preview texture "BossPreview/Wheels", with an empty
			// preview-info list.
			return new ModuleInfo
			{
				ID = id, Name = name, SpriteName = "Module_" + name, ModuleType = type, HasUpgrade = hasUpgrade, UpgradeField = -1,
				PreviewTextureName = "BossPreview/" + name, PreviewTextureInfo = new List<PreviewTextureInfo>(),
			};
		}

		static GameObject Visual(GameObject go)
		{
			// Visual only adds the rendered "Visual" child and returns the same object, so calls
			// can be nested.
			Rendered(go, "Visual");
			return go;
		}

		static GameObject Rendered(GameObject parent, string name)
		{
			GameObject go = AroundBuilders.Child(parent, name);
			// Each call creates its own Material from the "Boss" shader, so no two renderers share
			// a material instance.
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Boss"));
			return go;
		}

		internal static GameObject Legs<T>(string name, Action<T> parts) where T : BossLegsMonoBehavior
		{
			GameObject go = new GameObject(name);
			T legs = go.AddComponent<T>();
			// Every legs prefab gets a rendered Visual and a PositionBody anchor before its
			// type-specific parts are filled.
			legs.Visual = Rendered(go, "Visual");
			legs.PositionBody = AroundBuilders.Child(go, "PositionBody").transform;
			// The callback is invoked without a null check, so every caller must pass one.
			parts(legs);
			return go;
		}

		static GameObject Cannon<T>(string name) where T : BossCannonMonoBehavior
		{
			// The cannon's rendered Visual comes first. All upgrade components are then added to
			// this one object, where the callers collect them with GetComponents.
			GameObject go = Visual(new GameObject(name));
			// One cannon per upgrade: phase 2 brings the upgrade that the player chose.
			foreach (BossMonoBehavior.BossPartCannonType type in Enum.GetValues<BossMonoBehavior.BossPartCannonType>())
				go.AddComponent<T>().CannonType = type;
			return go;
		}

		// A rocket launcher on the boss's side: it raises its launcher and fires its rockets at the target.
		static GameObject Bombard(string name, float range, int rockets)
		{
			GameObject go = Cannon<CannonBombard>(name);
			GameObject launcher = AroundBuilders.Child(go, "Launcher");
			// The array order is fixed as left wing, right wing and fin, and the loop reads the
			// parts back by those indexes.
			GameObject[] wings = { AroundBuilders.Child(go, "LeftWing"), AroundBuilders.Child(go, "RightWing"), AroundBuilders.Child(go, "Fin") };
			Transform missileOut = AroundBuilders.Child(launcher, "MissileOut").transform;
			foreach (CannonBombard cannon in go.GetComponents<CannonBombard>())
			{
				cannon.Range = range;
				// The rocket count grows with the upgrade's enum value. For the light cannon's 4
				// rockets, a value of 0 gives 4 × 1 = 4 and a value of 2 gives 4 × 3 = 12.
				cannon.BulletCount = rockets * (1 + (int)cannon.CannonType);
				cannon.LeftWing = wings[0];
				cannon.RightWing = wings[1];
				cannon.Fin = wings[2];
				cannon.Launcher = launcher;
				cannon.MissileOut = missileOut;
				// The smoke prefab is loaded anew for each component, but every one gets the same
				// resource.
				cannon.PrefabSmoke = (GameObject)Resources.Load("Feedbacks/Smoke");
			}
			return go;
		}

		// A side cannon (its aim turns the body, each side its own way): its arms unfold, the brush flips down to the
		// ground 12 away and the body makes a full turn, the spinning roller painting a poison trail.
		static GameObject PaintBrush()
		{
			GameObject go = Cannon<CannonPaintBrush>("PaintBrush");
			// The parent chain is brush > arm0 > arm1 > arm2 > arm4 > arm3 > arm3Bis > rollers.
			// Note that arm4 is the parent of arm3.
			GameObject brush = AroundBuilders.Child(go, "Brush"), arm0 = AroundBuilders.Child(brush, "BrushArm0");
			GameObject arm1 = AroundBuilders.Child(arm0, "BrushArm1"), arm2 = AroundBuilders.Child(arm1, "BrushArm2");
			GameObject arm4 = AroundBuilders.Child(arm2, "BrushArm4"), arm3 = AroundBuilders.Child(arm4, "BrushArm3");
			GameObject arm3Bis = AroundBuilders.Child(arm3, "BrushArm3Bis");
			GameObject[] rollers = { AroundBuilders.Child(arm3Bis, "BrushChild"), AroundBuilders.Child(arm3Bis, "BrushChildEvolved") };
			// Up at rest: arm 2 turns arm 4's x axis down, so arms 3 (x -2.45, -1.7) stand above it until arm 4 flips.
			brush.transform.localPosition = new Vector3(0f, 4.15f, 0f);
			// Both arm1 and arm2 sit 1 unit along their parent's local z, so in an unrotated frame
			// arm2 is 2 units ahead of arm0.
			arm1.transform.localPosition = arm2.transform.localPosition = new Vector3(0f, 0f, 1f);
			// A -90° turn about z turns the axis that arm 4 and the arms below it inherit, which
			// gives the resting pose the comment above describes.
			arm2.transform.localRotation = Quaternion.Euler(0f, 0f, -90f);
			arm3.transform.localPosition = new Vector3(-2.45f, 0f, 0f);
			arm3Bis.transform.localPosition = new Vector3(-1.7f, 0f, 0f);
			foreach (GameObject roller in rollers)
			{
				CapsuleCollider capsule = roller.AddComponent<CapsuleCollider>();
				// Direction 2 is the collider's local z axis, so each roller is a capsule 6 long
				// and 3 wide along z.
				capsule.direction = 2;
				capsule.radius = 1.5f;
				capsule.height = 6f;
			}
			foreach (CannonPaintBrush cannon in go.GetComponents<CannonPaintBrush>())
			{
				cannon.Range = 15f;
				cannon.OffsetAngle = -90f; // arm 0 turns -90° from the cannon: the arms then point at the target
				cannon.RotationSpeed = 90f;
				// Every upgrade component shares the same brush, arms and both rollers. Only its
				// CannonType differs.
				cannon.Brush = brush;
				cannon.BrushArm0 = arm0;
				cannon.BrushArm1 = arm1;
				cannon.BrushArm2 = arm2;
				cannon.BrushArm3 = arm3;
				cannon.BrushArm3Bis = arm3Bis;
				cannon.BrushArm4 = arm4;
				cannon.BrushChild = rollers[0];
				cannon.BrushChildEvolved = rollers[1];
			}
			return go;
		}

		// The boss (BossGeneric.BuildBossModel puts the modules on its body), in the fight and in the workshop.
		static GameObject BuildBoss()
		{
			// Tagged as the boss that the fight looks up (Unit.Hit, ClassicGameplay.GameOver).
			GameObject go = new GameObject("BossGeneric") { tag = "BossRender" };
			BossGenericMonoBehavior boss = go.AddComponent<BossGenericMonoBehavior>();
			// The boss starts with 3000 life.
			boss.InitialLife = 3000;
			// Both paths are the body and loot prefabs registered in Register, loaded when the
			// boss itself is built.
			boss.PrefabBody = (GameObject)Resources.Load("BossGeneric/Body2");
			boss.PrefabBossLoot = (GameObject)Resources.Load("BossGeneric/BossLoot");
			return go;
		}

		// The crate the boss drops in its fight: soldiers for the player, sometimes a power-up. Its explosion, a child
		// after the crate's visual (which goes as it opens), plays when it opens.
		static GameObject BuildBossLoot()
		{
			GameObject go = Visual(new GameObject("BossLoot"));
			BossLootMonobehavior loot = go.AddComponent<BossLootMonobehavior>();
			loot.ItemInfos = new List<BossLootMonobehavior.BossLootItemInformation>
			{
				new BossLootMonobehavior.BossLootItemInformation { Item = CommonLoader.SpecialItem.Soldiers, RequiredSolider = 5 },
				// Fewer, whatever the player's soldiers left: GetRandomItem always has one to give.
				new BossLootMonobehavior.BossLootItemInformation { Item = CommonLoader.SpecialItem.Soldiers, Upgrade = 0 },
			};
			// The explosion is a particle-system child of the crate root, added after its Visual.
			loot.PrefabExplosion = AroundBuilders.Child<ParticleSystem>(go, "Explosion").gameObject;
			return go;
		}

		static GameObject BuildBody()
		{
			GameObject body = new GameObject("Body2");
			BossBodyMonoBehavior parts = body.AddComponent<BossBodyMonoBehavior>();
			// The body's Visual and Shadow each get their own renderer and material through
			// Rendered, and only the shadow gets ShadowBehavior.
			parts.Visual = Rendered(body, "Visual");
			parts.Shadow = Rendered(body, "Shadow");
			parts.Shadow.AddComponent<ShadowBehavior>();
			parts.Particles = new[] { AroundBuilders.Child<ParticleSystem>(body, "Smoke0"), AroundBuilders.Child<ParticleSystem>(body, "Smoke1") };
			// The anchors match the module types: one main cannon position, two side cannon
			// positions, and front and back decoration positions.
			parts.PositionMainCanon = AroundBuilders.Child(body, "PositionMainCanon").transform;
			// The two side cannon anchors go in one array, PositionCanon0 and then PositionCanon1.
			parts.PositionCanons = new[] { AroundBuilders.Child(body, "PositionCanon0").transform, AroundBuilders.Child(body, "PositionCanon1").transform };
			parts.PositionFrontDeco = AroundBuilders.Child(body, "PositionFrontDeco").transform;
			parts.PositionBackDeco = AroundBuilders.Child(body, "PositionBackDeco").transform;
			return body;
		}

		static ShopValidationWindow ValidationWindow(GameObject parent, string name)
		{
			ShopValidationWindow window = AroundBuilders.Child<ShopValidationWindow>(parent, name);
			window.TitleLabel = AroundBuilders.Child<UILabel>(window.gameObject, "Title");
			window.TextLabel = AroundBuilders.Child<UILabel>(window.gameObject, "Text");
			window.MoneyLabel = AroundBuilders.Child<UILabel>(window.gameObject, "MoneyLabel");
			window.MoneySprite = AroundBuilders.Child(window.gameObject, "MoneySprite");
			window.MoneyButton = AroundBuilders.Child(window.gameObject, "MoneyButton");
			// Accept and refuse buttons send OnValidate and OnRefuse to the window's own object.
			FlowBuilders.Message(AroundBuilders.Child(window.gameObject, "AcceptButton"), window.gameObject, "OnValidate");
			FlowBuilders.Message(AroundBuilders.Child(window.gameObject, "RefuseButton"), window.gameObject, "OnRefuse");
			// The window is built inactive, so it stays hidden until the code using it turns it
			// on.
			window.gameObject.SetActive(false);
			return window;
		}

		// "Not enough prisms" popup (the window is named Popup, as EquipeModuleButton finds it).
		static GameObject BuildCurrencyPack()
		{
			GameObject go = new GameObject("OpenShopCurrencyPack");
			// The popup is a child named "Popup" of the pack's root, built through
			// ValidationWindow.
			go.AddComponent<OpenShopCurencyPage>().Popup = ValidationWindow(go, "Popup");
			return go;
		}

		// Boss workshop (the headquarters' workshop menu): the module slots, the inventory of modules of the
		// edited slot's type, the upgrades, the buy button and the boss preview.
		static GameObject BuildWorkshop()
		{
			GameObject go = new GameObject("BossWorkshop");
			BossWorkShopRoot workshop = go.AddComponent<BossWorkShopRoot>();
			// The preview prefab is the BossGeneric prefab registered in Register, loaded when the
			// workshop is built.
			workshop.BossPreviewPrefab = (GameObject)Resources.Load("BossGeneric/BossGeneric");
			workshop.BossPreviewRoot = AroundBuilders.Child(go, "BossPreviewRoot").transform;

			EquipeModuleButton equip = AroundBuilders.Child<EquipeModuleButton>(go, "EquipButton");
			equip.gameObject.AddComponent<UIButton>();
			equip.Workshop = workshop;
			equip.Preview = AroundBuilders.Child<SpriteSwapper>(go, "Preview");
			// The preview starts with an empty sprite list and a single UITexture to show them on.
			equip.Preview.Sprites = new List<Texture>();
			equip.Preview.UITextures = new List<UITexture> { AroundBuilders.Child<UITexture>(equip.Preview.gameObject, "Texture") };
			equip.SelectionWindow = AroundBuilders.Child<UISprite>(go, "SelectionWindow");
			// Despite the field's name, it gets an inactive instance already placed inside the
			// workshop, not a separate prefab.
			equip.ValidationWindowPrefab = ValidationWindow(go, "ValidationWindow");
			equip.EquipText = AroundBuilders.Child(equip.gameObject, "EquipText");
			equip.PriceRoot = AroundBuilders.Child(equip.gameObject, "PriceRoot");
			equip.PriceLabel = AroundBuilders.Child<UILabel>(equip.PriceRoot, "Price");

			ModuleUpgradeRoot upgrades = AroundBuilders.Child<ModuleUpgradeRoot>(go, "Upgrades");
			upgrades.Filter = AroundBuilders.Child(upgrades.gameObject, "Filter");
			upgrades.SelectionWindow = AroundBuilders.Child<UISprite>(upgrades.gameObject, "SelectionWindow");
			// Each selector is a child named after its enum value (UpgradeA, UpgradeB, UpgradeC)
			// and remembers that value as its index.
			upgrades.Upgrade01 = Upgrade(upgrades, equip, BossMonoBehavior.BossPartCannonType.UpgradeA);
			upgrades.Upgrade02 = Upgrade(upgrades, equip, BossMonoBehavior.BossPartCannonType.UpgradeB);
			upgrades.Upgrade03 = Upgrade(upgrades, equip, BossMonoBehavior.BossPartCannonType.UpgradeC);

			BossInventory inventory = AroundBuilders.Child<BossInventory>(go, "Inventory");
			inventory.Panel = inventory.gameObject.AddComponent<UIPanel>();
			inventory.DragPanel = AroundBuilders.Child<UIDraggablePanel>(inventory.gameObject, "DragPanel");
			inventory.DragPanel.gameObject.AddComponent<UIPanel>();
			inventory.InventoryGrid = AroundBuilders.Child<UIGrid>(inventory.DragPanel.gameObject, "Grid");
			// The selector is a template built under the workshop and deactivated, then handed to
			// the inventory as the prefab for its entries.
			ModuleSelector selector = AroundBuilders.Child<ModuleSelector>(go, "ModuleSelector");
			selector.Sprite = AroundBuilders.Child<UISprite>(selector.gameObject, "Sprite");
			selector.UpgradeRoot = upgrades;
			selector.EquipeButton = equip;
			selector.EquipedSign = AroundBuilders.Child(selector.gameObject, "EquipedSign");
			selector.Outline = AroundBuilders.Child(selector.gameObject, "Outline");
			AroundBuilders.Child<TweenScale>(selector.gameObject, "SpriteNew");
			selector.gameObject.SetActive(false);
			inventory.ModuleSelectorPrefab = selector.gameObject;

			BossModuleRoot modules = AroundBuilders.Child<BossModuleRoot>(go, "Modules");
			workshop.Inventory = inventory;
			workshop.ModuleRoot = modules;
			// This assignment must come before the Slot calls, because Slot reads
			// modules.UpgradeRoot. Without it, those calls would dereference a null field.
			modules.UpgradeRoot = upgrades;
			modules.MoveModule = Slot(modules, "Legs", ModuleType.MOVE, inventory, equip);
			modules.ShortModuleLeft = Slot(modules, "CannonLeft", ModuleType.SHORT, inventory, equip);
			modules.ShortModuleRight = Slot(modules, "CannonRight", ModuleType.SHORT, inventory, equip);
			// The left and right short slots point at each other, replacing the self-reference
			// that Slot sets by default.
			modules.ShortModuleLeft.SameTypeSlot = modules.ShortModuleRight;
			modules.ShortModuleRight.SameTypeSlot = modules.ShortModuleLeft;
			modules.LongModule = Slot(modules, "LongCannon", ModuleType.LONG, inventory, equip);
			modules.FrontModule = Slot(modules, "FrontDeco", ModuleType.FRONT_DECO, inventory, equip);
			modules.BackModule = Slot(modules, "BackDeco", ModuleType.BACK_DECO, inventory, equip);
			// The fully wired workshop object and its root component go on to WorkshopBuilders for
			// the rest of the UI.
			WorkshopBuilders.Workshop(go, workshop);
			return go;
		}

		static ModuleUpgradeSelector Upgrade(ModuleUpgradeRoot root, EquipeModuleButton equip, BossMonoBehavior.BossPartCannonType type)
		{
			// The selector object's name is the enum value's text, for example "UpgradeB".
			ModuleUpgradeSelector upgrade = AroundBuilders.Child<ModuleUpgradeSelector>(root.gameObject, type.ToString());
			upgrade.gameObject.AddComponent<UIButton>();
			upgrade.EquipButton = equip;
			upgrade.UpgradeIndex = type;
			upgrade.Root = root;
			upgrade.OnButton = AroundBuilders.Child(upgrade.gameObject, "On");
			upgrade.OffButton = AroundBuilders.Child(upgrade.gameObject, "Off");
			upgrade.LockInfoOn = AroundBuilders.Child(upgrade.gameObject, "LockOn");
			upgrade.LockInfoOff = AroundBuilders.Child(upgrade.gameObject, "LockOff");
			return upgrade;
		}

		static ModuleSlot Slot(BossModuleRoot modules, string name, ModuleType type, BossInventory inventory, EquipeModuleButton equip)
		{
			ModuleSlot slot = AroundBuilders.Child<ModuleSlot>(modules.gameObject, name);
			slot.gameObject.AddComponent<UIButton>();
			slot.ModuleType = type;
			slot.Inventory = inventory;
			// The slot takes the upgrade root's GameObject, not its component.
			slot.UpgradeRoot = modules.UpgradeRoot.gameObject;
			slot.Visual = AroundBuilders.Child<UISprite>(slot.gameObject, "Visual");
			slot.UpgradeSprite = AroundBuilders.Child<UISprite>(slot.gameObject, "Upgrade");
			slot.Outline = AroundBuilders.Child(slot.gameObject, "Outline");
			slot.EquipeButton = equip;
			// By default each slot is its own same-type slot. Only the two short cannon slots are
			// relinked afterwards.
			slot.SameTypeSlot = slot;
			// The default module name joins "Slot_" to the slot's name, for example "Slot_Legs" or
			// "Slot_CannonLeft".
			slot.DefaultModuleName = "Slot_" + name;
			return slot;
		}
	}
}
