using UnityEngine.UI;

/// <summary>
/// A label whose text is the current language's text for its key; without a key the text is left as set.
/// </summary>
public class TextI18N : Text {
	public string key;

	private void Start(){
		Refresh();
	}

	public void Refresh(){
		if(key != null){
			text = I18N.Instance.Get(key);
		}
	}
}
