/*
 * Static state shared across scenes: the user, seed and game mode the menu sets, developer
 * options, the settings and the rate prompt's counters. Settings reads and writes PlayerPrefs and
 * uses a default for every missing key, and RateApp keeps its counters in PlayerPrefs too.
 */
using UnityEngine;

/// <summary>
/// What the menu hands on to the game scene, and the settings and rate prompt state kept in PlayerPrefs.
/// </summary>
public static class ApplicationModel {
	public static UserInfo UserInfo;
	public static string Seed;
	public static GameMode CurrentGameMode;

	public static class DevInput {
		public static string Room;
		public static string Difficulty;
		public static bool GenerateRandomLoot;
		public static bool GenerateMoreRandomLoot;
		public static bool IsTestBoss;
	}

	public static class Settings {
		public enum ControlType { Direct, Relative }

		public static float MusicVolume;
		public static float SfxVolume;
		public static ControlType Controls;
		public static string Language;
		public static int Vibrate;
		public static bool GooglePlay;

		public static void Load(){
			MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0f);
			SfxVolume = PlayerPrefs.GetFloat("SfxVolume", 0f);
			Controls = (ControlType)PlayerPrefs.GetInt("Controls", (int)ControlType.Direct);
			Language = PlayerPrefs.GetString("Language", "en");
			Vibrate = PlayerPrefs.GetInt("Vibrate", 1);
			// Stored as 1 or 0, and a missing key counts as on.
			GooglePlay = PlayerPrefs.GetInt("GooglePlay", 1) == 1;
		}

		public static void Save(float musicVolume, float sfxVolume, ControlType controls, string language, int vibrate, bool googlePlay){
			PlayerPrefs.SetFloat("MusicVolume", musicVolume);
			PlayerPrefs.SetFloat("SfxVolume", sfxVolume);
			PlayerPrefs.SetInt("Controls", (int)controls);
			PlayerPrefs.SetString("Language", language);
			PlayerPrefs.SetInt("Vibrate", vibrate);
			PlayerPrefs.SetInt("GooglePlay", googlePlay ? 1 : 0);
			// Reading back keeps the static fields equal to what was just stored.
			Load();
		}
	}

	/// <summary>
	/// The prompt is due after GeneralConfig.RateAppAfterOpenings openings, until the user answers Yes or
	/// NeverAgain; AskLater starts the count again.
	/// </summary>
	public static class RateApp {
		public enum RateAppReaction { Yes, AskLater, NeverAgain }

		public static bool AppOpened(){
			// Once the prompt is answered, openings are no longer counted and the prompt never
			// comes again.
			if(PlayerPrefs.GetInt("RateAppAnswered", 0) == 1){
				return false;
			}
			int openings = PlayerPrefs.GetInt("RateAppOpenings", 0) + 1;
			PlayerPrefs.SetInt("RateAppOpenings", openings);
			// With RateAppAfterOpenings 3, the third opening is the first to return true, and each
			// later opening does too until an answer.
			return openings >= GeneralConfig.RateAppAfterOpenings;
		}

		public static void PopUpReaction(RateAppReaction reaction){
			// Yes opens the store page and also marks the prompt answered, as NeverAgain does.
			if(reaction == RateAppReaction.Yes){
				Application.OpenURL(GeneralConfig.StoreUrl);
			}
			if(reaction == RateAppReaction.AskLater){
				PlayerPrefs.SetInt("RateAppOpenings", 0);
			}
			else{
				PlayerPrefs.SetInt("RateAppAnswered", 1);
			}
		}

		public static void Reset(){
			PlayerPrefs.DeleteKey("RateAppOpenings");
			PlayerPrefs.DeleteKey("RateAppAnswered");
		}
	}
}
