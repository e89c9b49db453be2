// Stand-in for Unity's UI module (UnityEngine.UI): the components that the scripts use, holding their values and drawing nothing.
namespace UnityEngine.UI
{
	public class Text : Behaviour {
		public string text;
		public Color color;
	}

	public class Button : Behaviour {
	}

	public class Image : Behaviour {
	}

	public class ScrollRect : Behaviour {
	}

	public class Scrollbar : Behaviour {
		public float value;
	}

	public class LayoutElement : Behaviour {
		public float preferredHeight;
	}
}
