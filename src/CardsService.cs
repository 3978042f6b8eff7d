using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// The user's card collection: found counts per item, kept in a local file and synced with the game server.
/// </summary>
public class CardsService {
	public static CardsService Instance { get; private set; }
	private UserInfo userInfo;
	private bool synced;
	private Dictionary<string, int> foundCounts = new Dictionary<string, int>();
	private List<CardView> droppableCards;

	private static string LocalFile { get { return Path.Combine(Application.persistentDataPath, "cards.json"); } }

	public static void DeleteLocalFile(){
		File.Delete(LocalFile);
	}

	// deleteLocalFile false keeps the stored collection.
	public static void Init(UserInfo userInfo, bool deleteLocalFile){
		if(deleteLocalFile){
			DeleteLocalFile();
		}
		Instance = new CardsService();
		Instance.userInfo = userInfo;
		if(File.Exists(LocalFile)){
			Instance.foundCounts = JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(LocalFile));
		}
		Instance.LoadDroppableCards();
	}

	public bool MustSync(){
		return !synced;
	}

	/// <summary>
	/// Exchanges the found counts with the server, where the greater count of a card wins on both sides. The
	/// anonymous -1 user and an unreachable server keep the local counts and call back with false.
	/// </summary>
	public void Sync(Action<bool> callback){
		bool success = false;
		if(userInfo.UserID != -1){
			BackendService.ErrorType error;
			JToken cards = BackendService.Request("cards", new { UserID = userInfo.UserID, Cards = foundCounts }, out error);
			if(cards != null){
				foundCounts = cards.ToObject<Dictionary<string, int>>();
				synced = success = true;
			}
		}
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(LocalFile, JsonConvert.SerializeObject(foundCounts));
		Debug.Log("Cards synced: " + success);
		callback(success);
	}

	public List<CardView> GetMyCards(){
		foreach(CardView card in droppableCards){
			int count;
			foundCounts.TryGetValue(card.ID, out count);
			card.FoundCount = count;
		}
		return droppableCards;
	}

	/// <summary>
	/// The droppable cards are the items that some enemy drops, named in the current language.
	/// </summary>
	public void LoadDroppableCards(){
		droppableCards = new List<CardView>();
		foreach(string id in ItemFactory.ItemIDs){
			if(ItemDropChanceConfig.DropChances.ContainsKey(id)){
				droppableCards.Add(new CardView(id, ItemFactory.Names[id], ItemFactory.Descriptions[id]));
			}
		}
	}
}
