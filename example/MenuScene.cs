// The example host (the engine's part, not game code): builds the menu scene, runs frames, takes clicks as
// typed commands on stdin and prints the screen after each.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class MenuScene {
	// The container that holds the objects of each [Header] group; the others go under the scene's root.
	private static readonly Dictionary<string, string> containerOf = new Dictionary<string, string> {
		{ "Home", "homeContainer" }, { "Start Game", "startGameContainer" }, { "DevInput", "startGameContainer" },
		{ "Highscore Game", "highscoreContainer" }, { "HighScore", "highscoreContainer" }, { "Settings", "settingsContainer" },
		{ "Credits", "creditsContainer" }, { "Name Change", "nameChangeContainer" }, { "Cards", "cardsContainer" },
		{ "LoadingOverlay", "levelLoadingContainer" }
	};
	/// <summary>
	/// Object names that Child creates inactive, wherever they are made. Screen skips an inactive
	/// object with all its children, so these stay off the printout until game code activates them.
	/// </summary>
	private static readonly string[] hidden = { "highscoreContainer", "startGameContainer", "cardsContainer", "settingsContainer",
		"creditsContainer", "nameChangeContainer", "levelLoadingContainer", "generalActivityIndicator", "rateAppOverlay",
		"unicornSpeechBubble", "highScoreActivity", "cardsActivityIndicator", "nameChangeActivity", "friendsOptions",
		"cardDetailsPanel", "highlight", "dialog", "prefabs" };
	/// <summary>
	/// Extra components for the objects of these names. They are added and wired before the field's
	/// own type, whichever field or Wire call makes the object.
	/// </summary>
	private static readonly Dictionary<string, Type[]> components = new Dictionary<string, Type[]> {
		{ "unicornSpeechBubble", new[]{ typeof(ContentSizeFitter), typeof(Animator) } }, { "cardsTable", new[]{ typeof(GridLayoutGroup) } },
		{ "cardDetailsPanel", new[]{ typeof(Button), typeof(CardDetailsController) } }, { "cardPrefab", new[]{ typeof(CardUIController) } },
		{ "highScoreRowPrefab", new[]{ typeof(HighScoreRow) } }
	};
	// The handlers that the scene wires to a slider or scrollbar.
	private static readonly Dictionary<string, string> onValueChanged = new Dictionary<string, string> {
		{ "musicVolumeSlider", "MusicVolumeChanged" }, { "sfxVolumeSlider", "SfxVolumeChanged" }, { "highScoreScrollRect", "HighScoreScrollbarValueChanged" }
	};

	public static void Main(){
		bool quit = false;
		// Set by any quit, from the quit command or from game code, so the loop stops before
		// reading another line.
		Application.quitting += () => quit = true;
		MenuScreenController menu = Build();
		Frames(menu);
		string line;
		while(!quit && (line = Console.ReadLine()) != null){
			Console.WriteLine("> " + line);
			// Execute hands back a freshly built menu after "menu", so the reference must be
			// replaced.
			menu = Execute(menu, line);
			Frames(menu);
		}
		// Reached with quit false only when stdin ran out, so a quit already raised is not raised
		// twice.
		if(!quit){
			Application.Quit();
		}
	}

	private static void Frames(MenuScreenController menu){
		EngineLoop.Run(1f);
		Console.Write(Screen(menu.gameObject));
	}

	/// <summary>
	/// The menu scene, a phone screen of 320x480, activated; every public field wired to a new object of its type.
	/// </summary>
	public static MenuScreenController Build(){
		GameObject root = new GameObject("MenuScene");
		// Built inactive so that, as in Unity, the new components don't wake until every field is
		// wired.
		root.SetActive(false);
		MenuScreenController menu = root.AddComponent<MenuScreenController>();
		root.AddComponent<AudioSource>();
		GameObject prefabs = Child(new GameObject("prefabs"), root.transform);
		DialogManager dialogs = Child(new GameObject("dialogManager"), root.transform).AddComponent<DialogManager>();
		// The manager's dialog and text fields become new child objects. "dialog" is in hidden, so
		// it starts inactive, and moving the texts under it hides them with it.
		Wire(dialogs);
		dialogs.titleTxt.transform.SetParent(dialogs.dialog.transform);
		dialogs.messageTxt.transform.SetParent(dialogs.dialog.transform);
		string header = null;
		// MetadataToken gives declaration order, which matters twice: a [Header] carries on to the
		// fields after it, and a label's target field must be declared, and so made, before the
		// label.
		foreach(FieldInfo f in typeof(MenuScreenController).GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken)){
			header = f.GetCustomAttribute<HeaderAttribute>() != null ? f.GetCustomAttribute<HeaderAttribute>().header : header;
			// Fields already set are left as they are, such as a container that Container made
			// early for a panel.
			if(f.GetValue(menu) == null){
				// For example, a RectTransform field homePanel goes to Container(menu,
				// "homeContainer"), which makes that container under the root if needed. A new
				// homePanel object under it then gives the field its transform.
				f.SetValue(menu, Make(f.FieldType, f.Name, Parent(menu, f, header, prefabs)));
			}
		}
		// Phone-sized, so these print with " at" and a position, since Describe shows a position
		// only for a positive width.
		foreach(RectTransform r in new[]{ menu.homePanel, menu.highscorePanel, menu.startGamePanel, menu.cardsPanel, menu.settingsPanel, menu.creditsPanel, menu.cardsRelativeDimensions }){
			r.sizeDelta = new Vector2(320f, 480f);
		}
		// Each localized label's key is its own field name. The excluded one keeps a null key,
		// which TextI18N takes as leaving its text as the code sets it.
		foreach(FieldInfo f in typeof(MenuScreenController).GetFields().Where(f => f.FieldType == typeof(TextI18N) && f.Name != "settingsGooglePlaySignInOutTxt")){
			((TextI18N)f.GetValue(menu)).key = f.Name;
		}
		// Disabled, so Describe leaves this image out of the printout until it is enabled.
		menu.cardDetailsPanelImage.enabled = false;
		root.SetActive(true);
		return menu;
	}

	// Prefabs under the inactive holder, a panel in its container, a label under what it labels, the rest in
	// the container of its [Header] group or under the root.
	private static Transform Parent(MenuScreenController menu, FieldInfo f, string header, GameObject prefabs){
		// A label "xTxt" labels field "x" when such a field exists. Replace removes every "Txt" in
		// the name, not only the last one.
		FieldInfo labelled = f.Name.EndsWith("Txt") ? typeof(MenuScreenController).GetField(f.Name.Replace("Txt", "")) : null;
		// Checked first, so a prefab's label also goes under the prefab holder.
		if(f.Name.Contains("Prefab")){
			return prefabs.transform;
		}
		if(labelled != null){
			object owner = labelled.GetValue(menu);
			return owner is GameObject ? ((GameObject)owner).transform : ((Component)owner).transform;
		}
		if(f.Name.EndsWith("Panel") && f.FieldType == typeof(RectTransform)){
			return Container(menu, f.Name.Replace("Panel", "Container"));
		}
		// A [Header] group not listed in containerOf ends up directly under the root.
		return containerOf.ContainsKey(header) ? Container(menu, containerOf[header]) : menu.transform;
	}

	/// <summary>
	/// Creates the container field lazily, under the root, the first time a panel or group needs
	/// it. The name must be a public field of MenuScreenController.
	/// </summary>
	private static Transform Container(MenuScreenController menu, string name){
		FieldInfo f = typeof(MenuScreenController).GetField(name);
		if(f.GetValue(menu) == null){
			f.SetValue(menu, Make(typeof(GameObject), name, menu.transform));
		}
		return ((GameObject)f.GetValue(menu)).transform;
	}

	private static GameObject Child(GameObject go, Transform parent){
		go.transform.SetParent(parent);
		// Every object this host makes passes here, so hidden applies to a name wherever it
		// appears, even deep inside a wired component.
		go.SetActive(!hidden.Contains(go.name));
		return go;
	}

	private static object Make(Type type, string name, Transform parent){
		// Types outside UnityEngine.Object, such as strings or lists, get null.
		if(!typeof(UnityEngine.Object).IsAssignableFrom(type)){
			return null;
		}
		// Other engine objects, neither components nor GameObjects, are made by their
		// parameterless constructor and placed nowhere.
		if(!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject)){
			return Activator.CreateInstance(type);
		}
		GameObject go = Child(new GameObject(name), parent);
		foreach(Type t in components.ContainsKey(name) ? components[name] : new Type[0]){
			Wire(go.AddComponent(t));
		}
		if(type == typeof(GameObject)){
			return go;
		}
		// A Transform field takes the new object's own transform. Any other component is added and
		// then wired.
		return typeof(Transform).IsAssignableFrom(type) ? go.transform : Wire(go.AddComponent(type));
	}

	// The engine's own fields (a ScrollRect's scrollbar, a row's texts) get new objects under the component's.
	private static Component Wire(Component c){
		foreach(FieldInfo f in c.GetType().GetFields()){
			// Only public fields that are still null and whose type comes from the engine's
			// assembly are filled. Fields of game script types stay null, and each new object is
			// named after its field.
			if(f.GetValue(c) == null && f.FieldType.Assembly == typeof(GameObject).Assembly){
				f.SetValue(c, Make(f.FieldType, f.Name, c.transform));
			}
		}
		return c;
	}

	/// <summary>
	/// One command of the host; returns the menu, a new one after "menu".
	/// </summary>
	public static MenuScreenController Execute(MenuScreenController menu, string line){
		// The line splits into at most three parts, so a value with spaces stays whole: "set x a
		// b" gives "set", "x" and "a b".
		string[] words = line.Trim().Split(' ', 3);
		// Any failure is printed below and the same menu is returned. This covers an unknown field
		// or method, a number that doesn't parse, or an exception inside invoked code.
		try{
			switch(words[0]){
				case "set":
					object target = typeof(MenuScreenController).GetField(words[1]).GetValue(menu);
					// Only an input field may be set to nothing; the other kinds need a value.
					if(target is InputField) ((InputField)target).text = words.Length > 2 ? words[2] : "";
					if(target is Toggle) ((Toggle)target).isOn = bool.Parse(words[2]);
					if(target is Slider) ((Slider)target).value = float.Parse(words[2]);
					if(target is ScrollRect) ((ScrollRect)target).verticalScrollbar.value = float.Parse(words[2]);
					// The handler the scene wires to this control is called directly after the
					// value is set, with no arguments.
					if(onValueChanged.ContainsKey(words[1])) typeof(MenuScreenController).GetMethod(onValueChanged[words[1]]).Invoke(menu, null);
					break;
				case "escape":
					EngineLoop.Press(KeyCode.Escape);
					break;
				case "card":
					// Cards count from 1 in the table's child order, so "card 1" opens child 0. A
					// number past the end throws and is reported.
					CardUIController card = menu.cardsTable.transform.GetChild(int.Parse(words[1]) - 1).GetComponent<CardUIController>();
					if(card == null) Console.WriteLine("(an unknown card does not open)");
					else card.OnCardClicked();
					break;
				case "ok":
					// The OK goes to the DialogManager that woke last, through its static
					// Instance.
					DialogManager.Instance.OnOkClicked();
					break;
				case "wait":
					EngineLoop.Run(float.Parse(words[1]));
					break;
				case "menu":
					UnityEngine.Object.Destroy(menu.gameObject);
					// One frame lets the destroy take effect, since Unity destroys at the end of a
					// frame, before a fresh scene is built.
					EngineLoop.Frame();
					return Build();
				case "quit":
					Application.Quit();
					break;
				default:
					// Any other word names a public controller method. One more word is passed as
					// an int, so "X 2" calls X(2); without it, the method is called with no
					// arguments.
					MethodInfo m = typeof(MenuScreenController).GetMethod(words[0]);
					if(m == null) throw new Exception("no such command");
					m.Invoke(menu, words.Length > 1 ? new object[]{ int.Parse(words[1]) } : null);
					break;
			}
		}
		catch(Exception e){
			// A failure inside an invoked method arrives wrapped by reflection, so the inner
			// exception's message is shown.
			Console.WriteLine("(cannot do \"" + line + "\": " + (e.InnerException ?? e).Message + ")");
		}
		return menu;
	}

	/// <summary>
	/// The active objects, indented by depth, with what each shows; a copy of a prefab on one line.
	/// </summary>
	public static string Screen(GameObject go, string indent = ""){
		// Checks activeSelf, so an inactive object hides its whole subtree.
		if(!go.activeSelf){
			return "";
		}
		string screen = indent + go.name + Describe(go);
		// Copies made by Instantiate are named "...(Clone)", and their active descendants are
		// folded onto the same line.
		if(go.name.EndsWith("(Clone)")){
			return screen + Folded(go) + "\n";
		}
		screen += "\n";
		for(int i = 0; i < go.transform.childCount; i++){
			screen += Screen(go.transform.GetChild(i).gameObject, indent + "  ");
		}
		return screen;
	}

	private static string Folded(GameObject go){
		string line = "";
		for(int i = 0; i < go.transform.childCount; i++){
			GameObject child = go.transform.GetChild(i).gameObject;
			if(child.activeSelf){
				// The walk goes depth first through active children only, and a child with nothing
				// to show adds its name instead. For example, a row copy whose texts are "1", "A"
				// and "300" prints them after its own name.
				line += (Describe(child) == "" ? " " + child.name : Describe(child)) + Folded(child);
			}
		}
		return line;
	}

	private static string Describe(GameObject go){
		string shown = "";
		foreach(Behaviour b in go.GetComponents<Behaviour>()){
			shown += b.enabled ? Show(b) : "";
		}
		RectTransform r = (RectTransform)go.transform;
		// A position is printed only for objects with a positive width, and the cast expects every
		// object to have a RectTransform.
		return shown + (r.sizeDelta.x > 0 ? " at " + r.anchoredPosition : "");
	}

	private static string Show(Component c){
		if(c is Text) return " \"" + ((Text)c).text + "\"";
		if(c is Image) return " image alpha " + ((Image)c).color.a;
		if(c is InputField) return " input \"" + ((InputField)c).text + "\"";
		if(c is Toggle) return " toggle " + (((Toggle)c).isOn ? "on" : "off");
		if(c is Slider) return " slider " + ((Slider)c).value;
		if(c is Scrollbar) return " scrollbar " + ((Scrollbar)c).value;
		if(c is Button) return ((Button)c).interactable ? " [button]" : " [button, not interactable]";
		return "";
	}
}
