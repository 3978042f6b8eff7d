// Engine stand-in (not Unity): the UI components that the game code uses, holding their values; nothing draws.
namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color = new Color(1f, 1f, 1f, 1f);
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class Selectable : MonoBehaviour {
		public bool interactable = true;
	}

	/// <summary>
	/// Has no onClick event, unlike Unity's Button.
	/// </summary>
	public class Button : Selectable {
	}

	public class InputField : Selectable {
		public string text = "";
	}

	public class Toggle : Selectable {
		public bool isOn;
	}

	public class Slider : Selectable {
		public float value;
	}

	public class Scrollbar : Selectable {
		public float value = 1f;
	}

	public class ScrollRect : MonoBehaviour {
		public Scrollbar verticalScrollbar;
	}

	public class ContentSizeFitter : MonoBehaviour {
		public enum FitMode { Unconstrained, PreferredSize }
		public FitMode horizontalFit;
	}

	public class GridLayoutGroup : MonoBehaviour {
		public Vector2 cellSize;
	}
}
