using System;
using System.Linq;
using Epic.OnlineServices;
using UnityEngine;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class EpicPresenceTests : GameTest
{
	// Boots signed in to Epic (the splash waits for it), then gives the network manager the parts it drives,
	// as OnlineTests does.
	static NetworkManager Boot()
	{
		PlayerPrefs.SetInt("epicEnabled", 1);
		// A fresh process: presence registers its handlers with this run's (reset) Epic service.
		typeof(EOSPresenceManager).GetField("initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		BootScene.Setup();
		Engine.Step(150);
		Assert.True(EpicStandIn.Connected);
		GameManager.instance.fonts = new Font[0];
		GameManager.instance.colourPalettes = new ColourSet[0];
		GameManager.instance.GetComponent<CostumesManager>().enabled = false;
		NetworkManager.instance = null;
		Engine.SceneLoading = (index, name) =>
		{
			if (index == 3)
			{
				foreach (string item in new[] { "ReadyOffline", "NotEnoughPlayers", "ReadyOnlineKeep", "ReadyOnlineSwitch" })
				{
					Make(item, null, typeof(MenuObject));
				}
				Make("ReadyOnlineBackground", null, typeof(SpriteRenderer));
			}
		};
		GameObject transition = new GameObject("Transition");
		transition.SetActive(false);
		GameObject t = Part(transition, "LevelTransition", typeof(MeshRenderer), typeof(LevelTransition));
		t.GetComponent<LevelTransition>().transitionLocalization = Part(t, "Text", typeof(TextMesh), typeof(LocalizedText)).GetComponent<LocalizedText>();
		t.GetComponent<LevelTransition>().hueObject = Part(t, "Hue", typeof(MeshRenderer), typeof(SkeletonAnimation));
		t.GetComponent<LevelTransition>().valObject = Part(t, "Val", typeof(MeshRenderer), typeof(SkeletonAnimation));
		Engine.Register(null, transition);
		transition.SetActive(true);
		GameManager.instance.transition = transition;
		GameObject go = GameObject.Find("_NetworkManager");
		NetworkManager nm = go.GetComponent<NetworkManager>();
		nm.passwordLength = 4;
		nm.errorMessageSeconds = 5;
		nm.pressBackToDisconnectSeconds = 1;
		nm.errorMessageText = Part(go, "ErrorText", typeof(TextMesh), typeof(LocalizedText)).GetComponent<LocalizedText>();
		nm.errorMessageSprite = Part(go, "ErrorSprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		nm.errorMessageBackground = Part(go, "ErrorBackground", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
		nm.goBackToOnlineMenu = Part(go, "BackToOnline", typeof(MenuObjectRunbow)).GetComponent<MenuObjectRunbow>();
		nm.goBackToOnlineMenu.playList = new[] { 5 };
		nm.goToANewRoom = Part(go, "NewRoom", typeof(MenuObjectNetwork)).GetComponent<MenuObjectNetwork>();
		nm.goToANewRoom.connect = true;
		nm.goToANewRoom.transition = transition;
		Engine.Step(2);
		return nm;
	}

	static GameObject Part(GameObject parent, string name, params Type[] components)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		go.transform.parent = parent.transform;
		foreach (Type type in components)
		{
			go.AddComponent(type);
		}
		go.SetActive(true);
		return go;
	}

	[Fact]
	public void HostingSetsPresenceAndInviteLeavingClearsThemAndAnAcceptedInviteJoins()
	{
		NetworkManager nm = Boot();
		Engine.LoadNow(5);
		Make("Online", go =>
		{
			MenuObjectNetwork item = go.GetComponent<MenuObjectNetwork>();
			item.selected = item.activateWithMenuNext = item.connect = item.setPrivate = item.setHost = true;
			item.transition = GameManager.instance.transition;
			item.setGameMode = 2;
			item.setNumberOfPlayers = 1;
		}, typeof(MenuObjectNetwork));
		Engine.Step(10);
		Engine.Press(KeyCode.Return);
		Engine.Step(200);
		string code = PhotonNetwork.room.name;
		Assert.Equal(code + " 0", EpicStandIn.PresenceJoinInfo);
		Assert.Equal(code + " 0", EpicStandIn.InvitePayload);

		Make("Prompt", null, typeof(DisconnectPrompt));
		Engine.Press(KeyCode.Return);
		Engine.Step(200);
		Assert.Null(EpicStandIn.PresenceJoinInfo);
		Assert.Equal("", EpicStandIn.InvitePayload);

		PhotonServer.AddRoom("4321", new Hashtable { { "mode", "private" }, { "maxp", 4 }, { "players", 1 } }, lobby: "runbow");
		Assert.Equal(1, EpicStandIn.FireCustomInviteAccepted("4321 0"));
		Engine.Step(200);
		Assert.Equal("4321", PhotonNetwork.room.name);
		Assert.Same(nm, NetworkManager.instance);
		Assert.Equal("4321 0", EpicStandIn.PresenceJoinInfo);
		Assert.Equal(Result.Success, EpicStandIn.FinalizedInvites.Single().result);
		Assert.Empty(Engine.Exceptions);
	}
}
