// iTween replacement (not the plug-in): a working tween of its own for the called members. ValueTo eases a
// float or Vector2 and sends "onupdate" with it each frame; MoveTo eases the transform's position; at the
// end of "time" it sends "oncomplete" (none when empty) and removes itself.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { easeOutCirc }

	private Hashtable args;
	private bool move;
	private float elapsed;

	public static Hashtable Hash(params object[] args){
		Hashtable hash = new Hashtable();
		for(int i = 0; i < args.Length; i += 2){
			hash[args[i]] = args[i + 1];
		}
		return hash;
	}

	public static void ValueTo(GameObject target, Hashtable args){
		target.AddComponent<iTween>().args = args;
	}

	public static void MoveTo(GameObject target, Hashtable args){
		args["from"] = target.transform.position;
		args["to"] = args["position"];
		iTween tween = target.AddComponent<iTween>();
		tween.args = args;
		tween.move = true;
	}

	private void Update(){
		elapsed += Time.deltaTime;
		float time = Convert.ToSingle(args["time"]);
		float p = Math.Min(1f, elapsed / time);
		if(EaseType.easeOutCirc.Equals(args["easetype"])){
			p = (float)Math.Sqrt(1f - (p - 1f) * (p - 1f));
		}
		object value = Ease(args["from"], args["to"], p);
		if(move){
			transform.position = (Vector3)value;
		}
		else if(args["onupdate"] != null){
			gameObject.SendMessage((string)args["onupdate"], value);
		}
		if(elapsed >= time){
			Destroy(this);
			string complete = args["oncomplete"] as string;
			if(!string.IsNullOrEmpty(complete)){
				gameObject.SendMessage(complete);
			}
		}
	}

	private static object Ease(object from, object to, float p){
		if(from is Vector3){
			Vector3 a = (Vector3)from, b = (Vector3)to;
			return new Vector3(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p, a.z + (b.z - a.z) * p);
		}
		if(from is Vector2){
			Vector2 a = (Vector2)from, b = (Vector2)to;
			return new Vector2(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p);
		}
		float f = Convert.ToSingle(from);
		return f + (Convert.ToSingle(to) - f) * p;
	}
}
