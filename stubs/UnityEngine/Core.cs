// Engine stand-in (not Unity): objects, components, behaviours and coroutines as the game code uses them,
// driven by EngineLoop, a small frame driver of its own. Nothing draws.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		public static void Destroy(Object obj){
			EngineLoop.destroyQueue.Add(obj);
		}

		// Copies the whole hierarchy; references inside it point at the copies.
		public static T Instantiate<T>(T original) where T : Object {
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			Dictionary<Object, Object> copies = new Dictionary<Object, Object>();
			GameObject copy = source.Copy(copies);
			copy.name = source.name + "(Clone)";
			foreach(Object clone in copies.Values){
				// Every field is copied by MemberwiseClone, so a list or array stays shared with
				// the original, and only fields that hold an Object directly are pointed at the
				// copies; Unity copies just the serialized fields and gives the copy its own
				// lists.
				for(Type t = clone.GetType(); t != typeof(Object); t = t.BaseType){
					foreach(FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)){
						Object value = f.GetValue(clone) as Object;
						if(value != null && copies.ContainsKey(value)){
							f.SetValue(clone, copies[value]);
						}
					}
				}
			}
			copy.AwakeAll();
			return (T)copies[original];
		}

		internal Object Clone(){
			return (Object)MemberwiseClone();
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		private bool active = true;

		public GameObject(string name){
			this.name = name;
			// Every object gets a RectTransform, UI or not; Unity gives objects created this way a
			// plain Transform.
			Attach(new RectTransform());
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		/// <summary>
		/// Only Awake runs here, for behaviours not yet awoken; OnEnable and OnDisable, which Unity
		/// calls when activation changes, are never called.
		/// </summary>
		public void SetActive(bool value){
			active = value;
			AwakeAll();
		}

		internal void AwakeAll(){
			if(!activeInHierarchy){
				return;
			}
			foreach(Component c in components.ToArray()){
				MonoBehaviour b = c as MonoBehaviour;
				if(b != null && !b.awoken){
					b.awoken = true;
					b.Call("Awake");
				}
			}
			foreach(Transform child in transform.children.ToArray()){
				child.gameObject.AwakeAll();
			}
		}

		private Component Attach(Component c){
			c.gameObject = this;
			components.Add(c);
			if(c is MonoBehaviour){
				EngineLoop.behaviours.Add((MonoBehaviour)c);
			}
			return c;
		}

		public T AddComponent<T>() where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type type){
			Component c = Attach((Component)Activator.CreateInstance(type));
			AwakeAll();
			return c;
		}

		public T GetComponent<T>(){
			return (T)(object)components.Find(c => c is T);
		}

		public T[] GetComponents<T>(){
			return components.FindAll(c => c is T).ConvertAll(c => (T)(object)c).ToArray();
		}

		internal GameObject Copy(Dictionary<Object, Object> copies){
			GameObject go = new GameObject(name);
			go.active = active;
			copies[this] = go;
			copies[transform] = go.transform;
			foreach(Component c in components){
				if(c != transform){
					Component k = (Component)c.Clone();
					if(k is MonoBehaviour){
						((MonoBehaviour)k).awoken = ((MonoBehaviour)k).started = false;
					}
					copies[c] = go.Attach(k);
				}
			}
			foreach(Transform child in transform.children){
				child.gameObject.Copy(copies).transform.SetParent(go.transform);
			}
			return go;
		}

		// Calls the method of that name, public or not, on each behaviour of this object.
		public void SendMessage(string methodName, object value = null){
			bool received = false;
			// Inactive objects get the message too, while Unity sends no messages to inactive
			// objects.
			foreach(Component c in components.ToArray()){
				MethodInfo m = c is MonoBehaviour ? c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				if(m != null){
					received = true;
					((MonoBehaviour)c).Call(m, m.GetParameters().Length == 0 ? null : new object[]{ value });
				}
			}
			if(!received){
				Debug.Log("SendMessage " + methodName + " has no receiver!");
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>(){
			return gameObject.GetComponent<T>();
		}
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		public Transform parent { get; private set; }
		/// <summary>
		/// position and localPosition are separate fields that nothing keeps in step, unlike Unity,
		/// where each follows from the other and the parent.
		/// </summary>
		public Vector3 position;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index){
			return children[index];
		}

		public void SetParent(Transform newParent){
			if(parent != null){
				parent.children.Remove(this);
			}
			parent = newParent;
			if(parent != null){
				parent.children.Add(this);
			}
		}
	}

	// The pivot is centred, so rect.x is minus half the width.
	public class RectTransform : Transform {
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
		public Vector2 offsetMax;
		public Rect rect { get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); } }
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started;
		private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public Coroutine StartCoroutine(IEnumerator routine){
			Coroutine co = new Coroutine(routine, this);
			EngineLoop.coroutines.Add(co);
			co.Step();
			return co;
		}

		internal bool Alive { get { return awoken && enabled && !destroyed && gameObject.activeInHierarchy; } }

		internal void Call(string method){
			(Type, string) key = (GetType(), method);
			if(!methods.ContainsKey(key)){
				methods[key] = GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			}
			if(methods[key] != null){
				Call(methods[key], null);
			}
		}

		// As in Unity, an exception in a message is logged and the frame goes on.
		internal void Call(MethodInfo method, object[] args){
			try{
				method.Invoke(this, args);
			}
			catch(TargetInvocationException e){
				Debug.Log("Exception: " + e.InnerException);
			}
		}
	}

	public class YieldInstruction {
	}

	public class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds(float seconds){
			this.seconds = seconds;
		}
	}

	public class WaitForEndOfFrame : YieldInstruction {
	}

	public class Coroutine : YieldInstruction {
		private IEnumerator routine;
		private MonoBehaviour owner;
		private float resumeAt;
		private int steppedInFrame;
		internal bool done;

		internal Coroutine(IEnumerator routine, MonoBehaviour owner){
			this.routine = routine;
			this.owner = owner;
		}

		internal void Step(){
			steppedInFrame = EngineLoop.frame;
			try{
				done = !routine.MoveNext();
			}
			catch(Exception e){
				Debug.Log("Exception: " + e);
				done = true;
			}
			if(!done && routine.Current is WaitForSeconds){
				resumeAt = Time.time + ((WaitForSeconds)routine.Current).seconds;
			}
		}

		// A coroutine resumes on null the next frame, after WaitForSeconds once the scaled time has
		// passed, after WaitForEndOfFrame at the end of the frame and after a Coroutine once it is done.
		internal void Resume(bool endOfFrame){
			object wait = routine.Current;
			// Only a destroyed owner stops its coroutines; Unity also stops them when the owner's
			// object is deactivated.
			if(done || owner.destroyed || endOfFrame != (wait is WaitForEndOfFrame) || (!endOfFrame && steppedInFrame == EngineLoop.frame)){
				return;
			}
			if((wait is WaitForSeconds && Time.time < resumeAt) || (wait is Coroutine && !((Coroutine)wait).done)){
				return;
			}
			Step();
		}
	}

	// The frame driver: one call a frame at a fixed step of 1/45 s.
	public static class EngineLoop {
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Object> destroyQueue = new List<Object>();
		internal static int frame;

		public static void Frame(){
			frame++;
			Time.Advance();
			foreach(MonoBehaviour b in behaviours.ToArray()){
				if(b.Alive && !b.started){
					b.started = true;
					b.Call("Start");
				}
			}
			foreach(MonoBehaviour b in behaviours.ToArray()){
				if(b.Alive && b.started){
					b.Call("Update");
				}
			}
			foreach(Coroutine co in coroutines.ToArray()){
				co.Resume(false);
			}
			foreach(Coroutine co in coroutines.ToArray()){
				co.Resume(true);
			}
			coroutines.RemoveAll(co => co.done);
			foreach(Object obj in destroyQueue.ToArray()){
				Destroy(obj);
			}
			destroyQueue.Clear();
			behaviours.RemoveAll(b => b.destroyed);
			Input.down.Clear();
		}

		public static void Run(float seconds){
			for(int i = 0; i < seconds * 45f; i++){
				Frame();
			}
		}

		// The key counts as pressed during the next frame.
		public static void Press(KeyCode key){
			Input.down.Add(key);
		}

		// Forgets every object, coroutine and key, and starts the clock again.
		public static void Reset(){
			behaviours.Clear();
			coroutines.Clear();
			destroyQueue.Clear();
			Input.down.Clear();
			Time.time = Time.unscaledTime = 0f;
			Time.timeScale = 1f;
		}

		private static void Destroy(Object obj){
			GameObject go = obj as GameObject;
			if(go != null){
				go.transform.SetParent(null);
				MarkDestroyed(go);
			}
			else{
				obj.destroyed = true;
				((Component)obj).gameObject.components.Remove((Component)obj);
			}
		}

		private static void MarkDestroyed(GameObject go){
			go.destroyed = true;
			go.components.ForEach(c => c.destroyed = true);
			go.transform.children.ForEach(child => MarkDestroyed(child.gameObject));
		}
	}
}
