using System.Collections.Generic;
using UnityEngine;
using static TactileWarsHost.Builders.AroundBuilders;

namespace TactileWarsHost.Builders
{
	// The colour-war map of the headquarters (CreationMap, from AroundBuilders.BuildCreationMap): its window, opened from
	// the front menu, holds ColorWarContainer with one FindOpponentButton per colour around its middle (a press zooms
	// there and asks the server for an opponent of that colour), and the colour war's tutorial popup, shown the first
	// time the window opens.
	public static class ColorWarBuilders
	{
		internal static void Build(GameObject map, GameObject front)
		{
			GameObject window = Child(map, "ColorWar", false);
			Button(front, "ColorWarButton").AddComponent<UIButtonActivate>().target = window;
			GameObject container = Child(window, "ColorWarContainer");
			for (int color = 0; color < 6; color++)
			{
				UISprite sprite = Button<UISprite>(container, "FindOpponent" + color);
				sprite.color = ColorTool.GetColorFromIndex(color);
				sprite.transform.localPosition = Quaternion.Euler(0f, 0f, 60f * color) * new Vector3(0f, 150f, 0f);
				FindOpponentButton button = sprite.gameObject.AddComponent<FindOpponentButton>();
				button.ColorIndex = color;
				button.UseColorIndex = true;
				button.ZoomDestination = Child(sprite.gameObject, "ZoomDestination");
			}
			UIButtonActivate closing = Button(window, "CloseButton").AddComponent<UIButtonActivate>();
			closing.target = window;
			closing.state = false;
			TutoPopup(window);
		}

		// Four pages, each with its indicator (a press shows it); a press on the popup turns to the next, the last shows
		// the close button.
		static void TutoPopup(GameObject window)
		{
			GameObject go = Button(window, "ColorWarTutoPopup");
			ColorWarTutoPopup popup = go.AddComponent<ColorWarTutoPopup>();
			popup.Grey = Child<UISprite>(go, "Grey").gameObject;
			popup.RootPanel = Child<UIPanel>(go, "RootPanel").gameObject;
			popup.TimerLabels = Child<UILabel>(popup.RootPanel, "TimerLabels").gameObject;
			popup.StepsList = new List<GameObject>();
			popup.StepIndicatorsList = new List<UISprite>();
			for (int page = 1; page <= 4; page++)
			{
				popup.StepsList.Add(Child(popup.RootPanel, "Step" + page, false));
				UISprite indicator = Button<UISprite>(popup.RootPanel, "Indicator" + page);
				FlowBuilders.Message(indicator.gameObject, go, "SetPage" + page);
				popup.StepIndicatorsList.Add(indicator);
			}
			popup.CloseButton = Child(popup.RootPanel, "CloseButton", false);
			popup.CloseButton.AddComponent<BoxCollider>();
			FlowBuilders.Message(popup.CloseButton, go, "Close");
		}
	}
}
