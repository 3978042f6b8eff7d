/*
 * Init sets a scene's static localized texts, and each subclass defines how.
 */
using UnityEngine;

public abstract class SceneController : MonoBehaviour {
	public void Init(){
		InitStaticI18N();
	}

	public abstract void InitStaticI18N();
}
