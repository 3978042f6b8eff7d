// Google Play Games sign-in stand-in (not the plug-in): Authenticate signs in only when a stand-in player is
// set, from the setting PLAY_GAMES_PLAYER or a test's own call, as "id:name;friendId:friendName;..." (the
// player first, then the friends); otherwise it answers false.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
	public class PlayGamesClientConfiguration {
		public static readonly PlayGamesClientConfiguration DefaultConfiguration = new PlayGamesClientConfiguration();
	}
}

namespace GooglePlayGames {
	public class PlayGamesPlatform : ISocialPlatform {
		public static string StandInPlayer = Environment.GetEnvironmentVariable("PLAY_GAMES_PLAYER");
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; private set; }
		private PlayGamesLocalUser user = new PlayGamesLocalUser();

		public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration){
			Instance = new PlayGamesPlatform();
		}

		public static PlayGamesPlatform Activate(){
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return user; } }

		public void SignOut(){
			user.authenticated = false;
			Debug.Log("PlayGames: signed out");
		}

		/// <summary>
		/// Only logs; the plug-in opens the achievements screen.
		/// </summary>
		public void ShowAchievementsUI(){
			Debug.Log("PlayGames: achievements shown");
		}

		internal static PlayGamesUserProfile[] Players(){
			string[] entries = (StandInPlayer ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries);
			return Array.ConvertAll(entries, e => new PlayGamesUserProfile { id = e.Split(':')[0], userName = e.Split(':')[1] });
		}
	}

	public class PlayGamesUserProfile : IUserProfile {
		public string id { get; internal set; }
		public string userName { get; internal set; }
	}

	public class PlayGamesLocalUser : PlayGamesUserProfile, ILocalUser {
		public bool authenticated { get; internal set; }
		public IUserProfile[] friends { get; private set; } = new IUserProfile[0];

		public void Authenticate(Action<bool> callback){
			PlayGamesUserProfile[] players = PlayGamesPlatform.Players();
			authenticated = players.Length > 0;
			if(authenticated){
				id = players[0].id;
				userName = players[0].userName;
			}
			Debug.Log("PlayGames: sign-in " + (authenticated ? "as " + userName : "refused"));
			// The callback runs before Authenticate returns and no sign-in screen shows; the
			// plug-in's answer comes from the Play Games service.
			callback(authenticated);
		}

		public void LoadFriends(Action<bool> callback){
			PlayGamesUserProfile[] players = PlayGamesPlatform.Players();
			friends = players.Length > 0 ? players[1..] : new IUserProfile[0];
			callback(true);
		}
	}
}
