using System;
using System.IO;
using GooglePlayGames;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test is a new device (its own saved data, no Google Play player) and the menu as the example builds it.
/// </summary>
public abstract class MenuTest : IDisposable {
	protected const string Users = "'users': [{'UserID': 1, 'UserName': 'anna', 'Mode': 'Manual', 'Alias': 'anna'}, "
		+ "{'UserID': 2, 'UserName': 'g1', 'Mode': 'Social', 'Alias': 'Alice'}, {'UserID': 3, 'UserName': 'g2', 'Mode': 'Social', 'Alias': 'Bob'}]";
	protected MenuScreenController menu;
	protected GameServer server;
	protected StringWriter log = new StringWriter();

	protected MenuTest(){
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "menu-tests", Guid.NewGuid().ToString());
		Directory.CreateDirectory(Application.persistentDataPath);
		Application.loadedLevel = 0;
		PlayGamesPlatform.StandInPlayer = null;
		ItemFactory.ItemIDs = null;
		Console.SetOut(log);
	}

	// The game server stand-in on the port of the general config.
	protected void StartServer(string data){
		string file = Path.Combine(Application.persistentDataPath, "server.json");
		File.WriteAllText(file, "{" + data + "}");
		GeneralConfig.Init();
		server = GameServer.Start(new Uri(GeneralConfig.ServerUrl).Port, file);
	}

	protected void SaveUser(int id, string userName, string mode){
		PlayerPrefs.SetInt("UserIDV1", id);
		PlayerPrefs.SetString("UserNameV1", userName);
		PlayerPrefs.SetString("LoginMode", mode);
		PlayerPrefs.SetString("Alias", userName);
	}

	// A first start of the app.
	protected void Start(){
		EngineLoop.Reset();
		MenuScreenController.isInitialized = false;
		menu = MenuScene.Build();
		EngineLoop.Run(1f);
	}

	protected void Do(string command){
		menu = MenuScene.Execute(menu, command);
		EngineLoop.Run(1f);
	}

	protected string Screen(){
		return MenuScene.Screen(menu.gameObject);
	}

	public void Dispose(){
		if(server != null){
			server.Stop();
		}
	}
}
