/*
 * The parts of one high score row: rank, alias, points and highlight.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScoreRow : MonoBehaviour {
	public Text rankTxt;
	public Text aliasTxt;
	public Text pointsTxt;
	public GameObject highlight;
}
