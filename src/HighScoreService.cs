using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// High scores from the game server in pages of 20, mode "general" (all) or "daily" (today's, UTC), and this
/// device's own scores.
/// </summary>
public class HighScoreService {
	public static readonly HighScoreService Instance = new HighScoreService();

	public void GetHighScore(string mode, int page, Action<bool, List<ScoreData>> callback){
		Load("scores?mode=" + mode + "&page=" + page, callback);
	}

	// Only the user's and the friends' scores.
	public void GetFriendsHighScore(string userName, UserInfo.LoginMode? loginMode, IUserProfile[] friends, string mode, int page, Action<bool, List<ScoreData>> callback){
		string friendIDs = string.Join(",", Array.ConvertAll(friends, f => Uri.EscapeDataString(f.id)));
		Load("scores?mode=" + mode + "&page=" + page + "&userName=" + Uri.EscapeDataString(userName ?? "") + "&loginMode=" + loginMode + "&friends=" + friendIDs, callback);
	}

	private void Load(string path, Action<bool, List<ScoreData>> callback){
		BackendService.ErrorType error;
		JToken scores = BackendService.Request(path, null, out error);
		callback(scores != null, scores == null ? null : scores.ToObject<List<ScoreData>>());
	}

	/// <summary>
	/// The game scene keeps this device's scores in PlayerPrefs "LocalHighScores", comma separated.
	/// </summary>
	public List<int> GetLocalHighScores(){
		List<int> scores = new List<int>();
		foreach(string score in PlayerPrefs.GetString("LocalHighScores", "").Split(',', StringSplitOptions.RemoveEmptyEntries)){
			scores.Add(int.Parse(score));
		}
		return scores;
	}
}
