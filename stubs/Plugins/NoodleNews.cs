// Cross-promotion stand-in (not the plug-in): logs that the more-games page opens.
using UnityEngine;

public static class NoodleNews {
	public static void OpenMoreGames(){
		Debug.Log("NoodleNews: more games page opened");
	}
}
