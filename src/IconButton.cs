/*
 * A Button whose interactable flag can be set by a method call.
 */
using UnityEngine.UI;

public class IconButton : Button {
	public void SetInteractable(bool value){
		interactable = value;
	}
}
