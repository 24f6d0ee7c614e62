// Stand-in for Unity's UI (UnityEngine.UI, on RectTransform objects) and UnityEvent (UnityEngine.Events): state and events, no layout or drawing.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	/// <summary>
	/// Keeps UI state and events only. UnityEvent here has just AddListener and Invoke, which calls
	/// a snapshot of the listeners in the order they were added. It has no RemoveListener or
	/// RemoveAllListeners, unlike Unity's.
	/// </summary>
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_listeners.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public sealed class Image : Graphic
	{
		float m_fillAmount = 1f;
		public Sprite sprite { get; set; }
		public float fillAmount { get { return m_fillAmount; } set { m_fillAmount = Mathf.Clamp01(value); } }
	}

	public sealed class Text : Graphic
	{
		public string text { get; set; } = string.Empty;
	}

	public sealed class Slider : Behaviour
	{
		float m_value;
		public UnityEvent<float> onValueChanged { get; set; } = new UnityEvent<float>();

		// Clamped to 0..1 (the default range, which the game keeps); a change fires onValueChanged.
		public float value
		{
			get { return m_value; }
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == m_value) return;
				m_value = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public sealed class InputField : Behaviour
	{
		public string text { get; set; } = string.Empty;
		public UnityEvent<string> onEndEdit { get; set; } = new UnityEvent<string>();
	}

	public sealed class ScrollRect : Behaviour
	{
		public float verticalNormalizedPosition { get; set; }
		public RectTransform viewport { get; set; }
	}
}
