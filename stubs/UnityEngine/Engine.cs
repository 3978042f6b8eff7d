// Engine stand-in (not Unity): time, input, logging, saved preferences, resources, application, social
// platform, audio and value types, with only the members that the game code calls.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {
	public static class Time {
		public static float timeScale = 1f;
		public static float deltaTime;
		public static float time;
		public static float unscaledTime;

		internal static void Advance(){
			// Frames are a fixed 1/45 s before scaling; Unity measures each real frame.
			deltaTime = timeScale / 45f;
			time += deltaTime;
			unscaledTime += 1f / 45f;
		}
	}

	public enum KeyCode { Escape }

	public static class Input {
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>();

		public static bool GetKeyDown(KeyCode key){
			return down.Contains(key);
		}
	}

	public static class Random {
		private static System.Random random = new System.Random();

		public static int Range(int min, int max){
			return random.Next(min, max);
		}
	}

	public static class Debug {
		public static void Log(object message){
			Console.WriteLine(message);
		}
	}

	// Kept in a file under Application.persistentDataPath, written at every change.
	public static class PlayerPrefs {
		private static Dictionary<string, string> prefs;
		private static string loadedFrom;

		private static string File { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

		private static Dictionary<string, string> Prefs {
			get {
				if(loadedFrom != File){
					loadedFrom = File;
					prefs = new Dictionary<string, string>();
					if(System.IO.File.Exists(File)){
						foreach(string line in System.IO.File.ReadAllLines(File)){
							prefs[line.Split('\t')[0]] = line.Split('\t')[1];
						}
					}
				}
				return prefs;
			}
		}

		private static void Set(string key, string value){
			if(value == null){
				Prefs.Remove(key);
			}
			else{
				Prefs[key] = value;
			}
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> pref in prefs){
				lines.Add(pref.Key + "\t" + pref.Value);
			}
			System.IO.File.WriteAllLines(File, lines);
		}

		public static bool HasKey(string key){
			return Prefs.ContainsKey(key);
		}

		public static void DeleteKey(string key){
			Set(key, null);
		}

		public static void SetString(string key, string value){
			Set(key, value);
		}

		public static string GetString(string key, string defaultValue){
			return HasKey(key) ? Prefs[key] : defaultValue;
		}

		public static void SetInt(string key, int value){
			Set(key, value.ToString());
		}

		public static int GetInt(string key, int defaultValue){
			return HasKey(key) ? int.Parse(Prefs[key]) : defaultValue;
		}

		public static void SetFloat(string key, float value){
			Set(key, value.ToString());
		}

		public static float GetFloat(string key, float defaultValue){
			return HasKey(key) ? float.Parse(Prefs[key]) : defaultValue;
		}
	}

	public class TextAsset : Object {
		public string text;

		public TextAsset(string text){
			this.text = text;
		}
	}

	// Loads the files of the Resources folder beside the program, any extension.
	public static class Resources {
		public static T Load<T>(string path) where T : Object {
			// Whatever T is, a found file becomes a TextAsset, so another type fails the cast;
			// Unity gives null then.
			string[] files = Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources"), path + ".*");
			return files.Length == 0 ? null : (T)(Object)new TextAsset(System.IO.File.ReadAllText(files[0]));
		}
	}

	public static class Application {
		public static int targetFrameRate;
		// A setting (PERSISTENT_DATA_PATH) or a test's own call chooses the folder.
		public static string persistentDataPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? "PersistentData";
		// There is no game scene: LoadLevelAsync records the level asked for.
		public static int loadedLevel;
		public static event Action quitting;

		/// <summary>
		/// Runs OnApplicationQuit and the quitting event but leaves the program running, whereas
		/// Unity's Quit ends a built player.
		/// </summary>
		public static void Quit(){
			foreach(MonoBehaviour b in EngineLoop.behaviours.ToArray()){
				if(b.Alive){
					b.Call("OnApplicationQuit");
				}
			}
			Debug.Log("Application.Quit");
			if(quitting != null){
				quitting();
			}
		}

		public static void LoadLevelAsync(int index){
			Debug.Log("Application.LoadLevelAsync(" + index + ")");
			loadedLevel = index;
		}

		public static void OpenURL(string url){
			Debug.Log("Application.OpenURL(" + url + ")");
		}
	}

	public static class Screen {
		public static int sleepTimeout;
	}

	public static class SleepTimeout {
		public const int SystemSetting = -2;
	}

	public static class Social {
		public static ISocialPlatform Active { get; set; }
		/// <summary>
		/// Active stays null until set, so this throws until then; Unity starts with a default
		/// platform.
		/// </summary>
		public static ILocalUser localUser { get { return Active.localUser; } }

		public static void ShowAchievementsUI(){
			Active.ShowAchievementsUI();
		}
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute {
		public readonly string header;

		public HeaderAttribute(string header){
			this.header = header;
		}
	}

	public class Sprite : Object {
	}

	public class Animator : Behaviour {
		public void SetTrigger(string trigger){
			Debug.Log(gameObject.name + " animation: " + trigger);
		}
	}

	public class AudioSource : Behaviour {
		public bool isPlaying;

		public void Play(){
			// isPlaying then stays true, whereas in Unity it turns false when the clip ends.
			isPlaying = true;
		}
	}

	public class Canvas : Behaviour {
		// Nothing is laid out or drawn.
		public static void ForceUpdateCanvases(){
		}
	}

	public struct Vector2 {
		public float x, y;
		public static Vector2 one { get { return new Vector2(1f, 1f); } }

		public Vector2(float x, float y){
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v){
			return new Vector3(v.x, v.y);
		}

		public override string ToString(){
			return "(" + x + ", " + y + ")";
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z = 0f){
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height){
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a){
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
}

namespace UnityEngine.SocialPlatforms {
	public interface IUserProfile {
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile {
		bool authenticated { get; }
		IUserProfile[] friends { get; }
		void Authenticate(Action<bool> callback);
		void LoadFriends(Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ShowAchievementsUI();
	}
}

namespace UnityEngine.Audio {
	public class AudioMixer : Object {
		private Dictionary<string, float> values = new Dictionary<string, float>();

		/// <summary>
		/// Any name is stored; Unity's mixer accepts only exposed parameters and answers false for
		/// others.
		/// </summary>
		public bool SetFloat(string name, float value){
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value){
			return values.TryGetValue(name, out value);
		}
	}

	public class AudioMixerGroup : Object {
		public AudioMixer audioMixer = new AudioMixer();
	}
}

namespace UnityEngine.Analytics {
	public static class AnalyticsEvent {
	}
}
