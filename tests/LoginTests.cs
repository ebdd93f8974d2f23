using static TestEngine;
using System;
using SimpleJSON;
using UnityEngine;
using Xunit;

// The login screen, as the micro tutorial's end loads it, over the account that Splash made on the server stand-in:
// names typed into its input, its colour buttons and its join pressed.
[Collection("Engine")]
public class LoginTests : IClassFixture<GameServerFixture>, IDisposable
{
	readonly GameServerFixture m_server;
	readonly LoginSceneController m_login;

	public LoginTests(GameServerFixture server)
	{
		m_server = server;
		FreshOnline(server.Url);
		Application.LoadLevel("Splash");
		// Login is only loaded once Splash is connected, so the account Splash makes exists on the
		// server.
		RunUntilAnswered(() => NetworkWrapper.Instance.Connected);
		Application.LoadLevelAdditive("Login");
		// The controller may not exist yet, so a missing one simply keeps waiting.
		RunUntil(() => UnityEngine.Object.FindObjectOfType<LoginSceneController>()?.LoginPanel.activeInHierarchy == true);
		m_login = UnityEngine.Object.FindObjectOfType<LoginSceneController>();
	}

	public void Dispose()
	{
		Environment.SetEnvironmentVariable("TACTILEWARS_SERVER", null);
		GameTools.Player = null;
	}

	// The player's record on the server, asked after the presses: any call they sent is answered before it.
	JSONNode Saved()
	{
		JSONNode saved = null;
		NetworkWrapper.Instance.GetPlayer(GameTools.GetPlayerID().ToString(), (state, node) => saved = node);
		RunUntilAnswered(() => saved != null);
		return saved;
	}

	// A colour button pressed; the name field and the join button show.
	void PickColour(int index)
	{
		Assert.True(UICamera.Click(GameObject.Find("Color" + index)));
		// The join button only shows once a colour has been picked.
		RunUntil(() => m_login.JoinButton.activeInHierarchy);
	}

	[Fact]
	public void EachMistakeInTheName_ShowsItsLabel_AndJoinSendsNothing()
	{
		PickColour(1);
		// Each name is paired with the label it must show. The last one, an empty name, fails as
		// too short.
		foreach (var (name, label) in new[] { ("Q", "Your name is too short"), ("Bad Name", "Letters, digits, - and _ only"), ("Abcdefghijklmn", "Your name is too long"), ("", "Your name is too short") })
		{
			m_login.LoginInput.text = name;
			Assert.Equal(label, m_login.LabelError.text);
			Assert.True(UICamera.Click(m_login.JoinButton));
		}
		// The server's record keeps no name, because no join was sent.
		Assert.Equal("null", Saved()["name"].Value);
		Assert.Equal("", PlayerPrefs.GetString("Pseudo"));
	}

	[Fact]
	public void ATakenName_ShowsTheServersReason_AsASentence()
	{
		string taken = "Taken" + Guid.NewGuid().ToString("N").Substring(0, 6);
		m_server.Post("Player/Create", "{\"name\":\"" + taken + "\"}");
		PickColour(1);
		m_login.LoginInput.text = taken;
		Assert.True(UICamera.Click(m_login.JoinButton));
		// The label stays empty until the server's refusal arrives.
		RunUntilAnswered(() => m_login.LabelError.text != "");
		Assert.Equal("This name is already taken", m_login.LabelError.text);
	}

	[Fact]
	public void AColourPressedAsSoonAsThePanelShows_IsTheOneSavedOnTheServer()
	{
		PickColour(4);
		string name = "Recruit" + Guid.NewGuid().ToString("N").Substring(0, 6);
		m_login.LoginInput.text = name;
		Assert.True(UICamera.Click(m_login.JoinButton));
		RunUntilAnswered(() => Application.loadedLevelName == "CreationMap");
		JSONNode saved = Saved();
		Assert.Equal(name, saved["name"].Value);
		Assert.Equal(4, saved["color"].AsInt);
	}
}
