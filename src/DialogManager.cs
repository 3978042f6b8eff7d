/*
 * Holds one OK dialog and becomes the static Instance on Awake, so the manager that woke last
 * wins. Showing fills the texts; OK hides the dialog and calls back true.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DialogManager : MonoBehaviour {
	public static DialogManager Instance { get; private set; }
	public GameObject dialog;
	public Text titleTxt;
	public Text messageTxt;
	private Action<bool> callback;

	private void Awake(){
		Instance = this;
	}

	public void ShowSubmitDialog(string title, string message, Action<bool> callback){
		titleTxt.text = title;
		messageTxt.text = message;
		this.callback = callback;
		dialog.SetActive(true);
	}

	public void OnOkClicked(){
		dialog.SetActive(false);
		if(callback != null){
			callback(true);
		}
	}
}
