// Stand-in for the engine's UI (UnityEngine.UI): the two components whose state the scripts set. Nothing is drawn.
namespace UnityEngine.UI {

	public class RawImage : Component {
		public Texture texture;
	}

	public class Text : Component {
		public string text = "";
	}
}
