/*
 * A card in the table: Start labels it with the card's name. A click fills the details panel,
 * records it on the menu controller and fades it in.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardUIController : MonoBehaviour {
	public Text nameTxt;
	public MenuScreenController menuController;
	public CardView CardView { get; set; }
	public Transform CardDetailsPanel { get; set; }

	private void Start(){
		nameTxt.text = CardView.Name;
	}

	public void OnCardClicked(){
		CardDetailsController details = CardDetailsPanel.GetComponent<CardDetailsController>();
		details.Show(CardView);
		menuController.CurrentCardDetails = details;
		menuController.FadeInCardDetails();
	}
}
