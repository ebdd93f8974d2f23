using UnityEngine;

namespace TactileWarsHost.Builders
{
	// Scenes of the game's chain that no area builds: "BossRetry", loaded additively over a lost boss challenge
	// (ClassicGameplay.OnFinishAttack), which the first commit gives no script, so it holds only its UI root; and
	// "Login", loaded additively at the micro tutorial's end (TutoLoginAction), where the new player picks his colour
	// and his name.
	public static class FlowBuilders
	{
		public static void Register()
		{
			Engine.RegisterScene("BossRetry", () => new GameObject("BossRetryRoot").AddComponent<UIPanel>());
			Engine.RegisterScene("Login", BuildLogin);
		}

		static void BuildLogin()
		{
			LoginSceneController login = new GameObject("LoginRoot").AddComponent<LoginSceneController>();
			// The panel and the join button are hidden in the scene: Start hides them, StartDelay and Update show them.
			login.LoginPanel = AroundBuilders.Child(login.gameObject, "LoginPanel", false);
			login.SelectorGrid = AroundBuilders.Child<UIGrid>(login.LoginPanel, "SelectorGrid");
			for (int i = 0; i < 6; i++)
				AroundBuilders.Child<ColorSelector>(login.SelectorGrid.gameObject, "Color" + i).ColorIndex = i;
			login.Pointer = AroundBuilders.Child<UITexture>(login.LoginPanel, "Pointer").gameObject;
			login.LabelError = AroundBuilders.Child<UILabel>(login.LoginPanel, "LabelError");
			login.NameTextField = AroundBuilders.Child(login.LoginPanel, "NameTextField");
			login.LoginInput = login.NameTextField.AddComponent<UIInput>();
			// The name field tells the controller of each change of its text.
			login.LoginInput.eventReceiver = login.gameObject;
			login.LoginInput.changeFunctionName = "OnTextChanged";
			login.NewProfilButton = AroundBuilders.Child<CreateNewProfilButton>(login.LoginPanel, "JoinButton");
			login.NewProfilButton.LoginInput = login.LoginInput;
			login.JoinButton = login.NewProfilButton.gameObject;
			login.JoinButton.SetActive(false);
		}

		// Ties a button to its handler, as the scenes do in the inspector: a click sends 'function' to 'target'.
		internal static void Message(GameObject button, GameObject target, string function)
		{
			UIButtonMessage message = button.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
		}
	}
}
