using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The texts of one language from Resources/Languages: a line a key, "key|en|de|...", the first line naming
/// the languages.
/// </summary>
public class I18N {
	public static readonly I18N Instance = new I18N();
	private Dictionary<string, string> texts = new Dictionary<string, string>();

	public void SetLanguage(string id){
		string[] lines = Resources.Load<TextAsset>("Languages").text.Split('\n');
		int column = Array.IndexOf(lines[0].Trim().Split('|'), id);
		texts.Clear();
		foreach(string line in lines){
			string[] cells = line.Trim().Split('|');
			if(column > 0 && cells.Length > column){
				texts[cells[0]] = cells[column];
			}
		}
		Debug.Log("I18N: language " + id);
	}

	/// <summary>
	/// The text, or the key itself when the language has none.
	/// </summary>
	public string Get(string key){
		string text;
		return texts.TryGetValue(key, out text) ? text : key;
	}
}
