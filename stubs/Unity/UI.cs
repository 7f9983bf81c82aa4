// Stand-in of the Unity engine (UnityEngine.UI): text, input fields and images, with no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct UILineInfo { public int startCharIdx; }
	public struct TextGenerationSettings { public Vector2 generationExtents; }

	// One line a '\n'; nothing is wrapped.
	public class TextGenerator
	{
		public IList<UILineInfo> lines { get; } = new List<UILineInfo>();
		public bool Populate(string str, TextGenerationSettings settings)
		{
			lines.Clear();
			lines.Add(new UILineInfo());
			for (int i = 0; i < str.Length; i++) if (str[i] == '\n') lines.Add(new UILineInfo { startCharIdx = i + 1 });
			return true;
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value; }
		[field: System.NonSerialized] public TextGenerator cachedTextGenerator { get; } = new TextGenerator();
		public RectTransform rectTransform => transform as RectTransform;
		/// <summary>
		/// Keeps only the extents; Unity's settings also carry the Text's font, size and alignment.
		/// </summary>
		public TextGenerationSettings GetGenerationSettings(Vector2 extents) => new TextGenerationSettings { generationExtents = extents };
	}

	public class InputField : MonoBehaviour
	{
		public string text = "";
		public bool isFocused;
	}

	public class Image : MonoBehaviour { }
}
