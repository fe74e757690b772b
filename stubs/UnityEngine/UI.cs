// Stand-in for UnityEngine.UI and UnityEngine.Events (Unity's built-in UI): Text and InputField keep their values; events keep listeners.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> m_listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => m_listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (var l in m_listeners.ToArray()) l(arg0); }
	}
}

namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text { get; set; } = "";
	}

	public class InputField : MonoBehaviour
	{
		public class SubmitEvent : UnityEvent<string> { }

		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public string text { get; set; } = "";
	}
}
