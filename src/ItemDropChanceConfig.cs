/*
 * Init rebuilds the table from scratch on each call, and a repeated enemy and item pair keeps the
 * chance from its last line.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The enemies' drop chances from Resources/DropChances, a line "enemy|item|chance"; DropChances[item][enemy].
/// </summary>
public static class ItemDropChanceConfig {
	public static Dictionary<string, Dictionary<string, float>> DropChances;

	public static void Init(){
		DropChances = new Dictionary<string, Dictionary<string, float>>();
		// Splitting on both \r and \n drops blank lines. Every other line needs three cells and a
		// parseable chance, or Init throws.
		foreach(string line in Resources.Load<TextAsset>("DropChances").text.Split(new char[]{ '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)){
			string[] cells = line.Split('|');
			if(!DropChances.ContainsKey(cells[1])){
				DropChances[cells[1]] = new Dictionary<string, float>();
			}
			DropChances[cells[1]][cells[0]] = float.Parse(cells[2]);
		}
	}
}
