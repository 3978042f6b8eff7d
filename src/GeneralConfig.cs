using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The general config from Resources: the game server's address, the rate prompt's openings and store page.
/// </summary>
public static class GeneralConfig {
	public static string ServerUrl;
	public static int RateAppAfterOpenings;
	public static string StoreUrl;

	public static void Init(){
		JObject config = JObject.Parse(Resources.Load<TextAsset>("GeneralConfig").text);
		ServerUrl = (string)config["ServerUrl"];
		RateAppAfterOpenings = (int)config["RateAppAfterOpenings"];
		StoreUrl = (string)config["StoreUrl"];
	}
}
