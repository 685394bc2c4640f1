// Stand-in for the Unity engine's UI components (Text, Image, InputField). Nothing is drawn;
// each keeps the state the scripts set and read. Not Unity's code.
namespace UnityEngine.UI
{
	public class CanvasRenderer
	{
		public float alpha = 1;
		public void SetAlpha(float alpha) { this.alpha = alpha; }
	}

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer();

		/// <summary>The fade is not animated: the alpha is the target at once.</summary>
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
	}

	public class Text : Graphic
	{
		public string text = "";
		public Font font;
		public int fontSize;
	}

	public class Image : Graphic
	{
		public Sprite sprite;
	}

	public class InputField : Behaviour
	{
		string value = "";

		/// <summary>Setting the text also shows it in the child "Text".</summary>
		public string text
		{
			get { return value; }
			set
			{
				this.value = value;
				Transform shown = transform.Find("Text");
				if (shown != null) shown.GetComponent<Text>().text = value;
			}
		}
	}
}
