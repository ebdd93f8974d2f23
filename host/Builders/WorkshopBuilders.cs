using UnityEngine;

namespace TactileWarsHost.Builders
{
	// The headquarters' boss workshop as the Unity scene holds it beyond its data (TechTreeBuilders): the button that
	// opens it, the buttons of its slots, upgrades, inventory and confirmation, the boss preview (BossRender's camera
	// filming the boss that BossRealView turns); the legs it offers beyond tracks and wheels; and the map's mercenary bar.
	public static class WorkshopBuilders
	{
		// Unity's UI layer: the menu's camera takes the presses on the colliders of its layer.
		const int UILayer = 5;

		public static void Register()
		{
			Engine.RegisterPrefab("Resources/BossGeneric/Legs/Jumpers", () => TechTreeBuilders.Legs<LegsJumpers>("Jumpers", l =>
			{
				l.LegsFront = AroundBuilders.Child(l.Visual, "LegsFront");
				l.LegsBack = AroundBuilders.Child(l.Visual, "LegsBack");
			}));
			Engine.RegisterPrefab("Resources/BossGeneric/Legs/BossBall", () => TechTreeBuilders.Legs<LegsBossBall>("BossBall", l => l.Spikes = AroundBuilders.Child(l.Visual, "Spikes")));
		}

		// On the headquarters map: the workshop's button in the front menu (the workshop takes the shop page's place, as
		// when the shop closes over it), the logout, and the mercenary bar beside the front menu.
		public static void Map(GameObject map, LevelCreation creation)
		{
			GameObject open = AroundBuilders.Child(creation.FrontMenu, "WorkshopButton");
			open.AddComponent<UIButton>();
			FlowBuilders.Message(open, map, "ShopToWorkshop");
			MercenaryBar(map, map.GetComponent<MercenariesManager>());
		}

		// "Mercs": a bordered bar whose grid holds an entry for each mercenary between two unselectable ends, with the
		// arrows at its sides that blink while entries are hidden. An entry shows while the player owns its mercenary;
		// a press picks him for the next attack.
		static void MercenaryBar(GameObject map, MercenariesManager mercenaries)
		{
			GameObject bar = AroundBuilders.Child<UISprite>(map, "Mercs").gameObject;
			UIGrid grid = AroundBuilders.Child<UIGrid>(bar, "Grid");
			grid.cellWidth = 80f;
			AroundBuilders.Child(grid.gameObject, "0_Begin");
			foreach (MercenariesManager.MercenaryInfos infos in mercenaries.Mercenaries)
			{
				MercenarySelector entry = AroundBuilders.Child<MercenarySelector>(grid.gameObject, "1_Mercenary" + infos.Index.ToString("00"));
				entry.MercenaryIndex = infos.Index;
				entry.gameObject.AddComponent<UIButton>();
				AroundBuilders.Child<UISprite>(entry.gameObject, "Visual").spriteName = infos.UITextureName;
			}
			AroundBuilders.Child(grid.gameObject, "2_End");
			foreach (ArrowBarBehavior.SideType side in new[] { ArrowBarBehavior.SideType.Left, ArrowBarBehavior.SideType.Right })
			{
				ArrowBarBehavior arrow = AroundBuilders.Child<ArrowBarBehavior>(bar, "Arrow" + side);
				arrow.gameObject.AddComponent<UISprite>();
				arrow.Side = side;
				arrow.Type = ArrowBarBehavior.DraggableType.MercenarySelector;
				arrow.Grid = grid.transform;
			}
		}

		// The workshop's presses and its preview.
		public static void Workshop(GameObject go, BossWorkShopRoot workshop)
		{
			BossModuleRoot modules = workshop.ModuleRoot;
			foreach (ModuleSlot slot in new[] { modules.MoveModule, modules.ShortModuleLeft, modules.ShortModuleRight, modules.LongModule, modules.FrontModule, modules.BackModule })
				FlowBuilders.Message(slot.gameObject, slot.gameObject, "OnClic");
			foreach (ModuleUpgradeSelector upgrade in new[] { modules.UpgradeRoot.Upgrade01, modules.UpgradeRoot.Upgrade02, modules.UpgradeRoot.Upgrade03 })
				FlowBuilders.Message(upgrade.gameObject, upgrade.gameObject, "OnClic");
			EquipeModuleButton equip = modules.MoveModule.EquipeButton;
			FlowBuilders.Message(equip.gameObject, equip.gameObject, "OnClic");
			// The inventory's entries: a press picks the module for the edited slot.
			GameObject selector = workshop.Inventory.ModuleSelectorPrefab;
			FlowBuilders.Message(selector, selector, "OnSingleClick");

			// The preview: BossRender's camera films, away from the menu, the boss built on BossPreviewRoot, which its
			// AutoRotate turns; the real view shows the film in the menu, seen by the menu's camera, whose presses it takes.
			BossRender render = AroundBuilders.Child<BossRender>(go, "BossRender");
			render.transform.localPosition = new Vector3(0f, -1000f, 0f);
			render.RenderCamera = AroundBuilders.Child<Camera>(render.gameObject, "RenderCamera");
			render.RenderCamera.transform.localPosition = new Vector3(0f, 10f, -30f);
			workshop.BossPreviewRoot.parent = render.transform;
			workshop.BossPreviewRoot.localPosition = Vector3.zero;
			workshop.BossPreviewRoot.gameObject.AddComponent<AutoRotate>();
			Camera camera = AroundBuilders.Child<Camera>(go, "UICamera");
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			camera.transform.localPosition = new Vector3(0f, 0f, -10f);
			camera.gameObject.AddComponent<UICamera>();
			camera.gameObject.layer = UILayer;
			BossRealView view = AroundBuilders.Child<BossRealView>(go, "BossRealView");
			view.BossRenderer = render;
			view.gameObject.AddComponent<UITexture>();
			view.gameObject.AddComponent<BoxCollider>().size = new Vector3(1f, 1f, 0.1f);
			view.gameObject.layer = UILayer;
		}
	}
}
