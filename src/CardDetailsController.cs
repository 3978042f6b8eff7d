/*
 * Fills the details panel's three texts from a card, showing the count as "x3", and shows or hides
 * the panel itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardDetailsController : MonoBehaviour {
	public Text nameTxt;
	public Text descriptionTxt;
	public Text countTxt;

	public void Show(CardView card){
		nameTxt.text = card.Name;
		descriptionTxt.text = card.Description;
		countTxt.text = "x" + card.FoundCount;
		gameObject.SetActive(true);
	}

	public void HideMe(){
		gameObject.SetActive(false);
	}
}
