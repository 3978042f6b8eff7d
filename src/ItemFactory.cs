using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The item definitions from Resources/Items, a line an item ID; names and descriptions come from I18N
/// ("item.ID.name", "item.ID.desc").
/// </summary>
public static class ItemFactory {
	public static List<string> ItemIDs;
	public static Dictionary<string, string> Names = new Dictionary<string, string>();
	public static Dictionary<string, string> Descriptions = new Dictionary<string, string>();

	public static void Init(bool reload = false){
		if(ItemIDs != null && !reload){
			return;
		}
		ItemIDs = new List<string>(Resources.Load<TextAsset>("Items").text.Split(new char[]{ '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
		foreach(string id in ItemIDs){
			Names[id] = I18N.Instance.Get("item." + id + ".name");
			Descriptions[id] = I18N.Instance.Get("item." + id + ".desc");
		}
	}
}
