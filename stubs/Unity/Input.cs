// Stand-in of the Unity engine (input): the host feeds buttons, keys, axes and the mouse; no touches.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None, K = 107, X = 120, KeypadEnter = 271, RightShift = 303 }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public Vector2 position, deltaPosition; public TouchPhase phase; }

	public static class Input
	{
		static HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase), down = new HashSet<string>(StringComparer.OrdinalIgnoreCase), up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
		public static Vector3 mousePosition { get; set; }

		// Host side: a button or key, by name ("mouse0" is the left mouse button), goes down or up.
		public static void Set(string name, bool pressed)
		{
			if (pressed ? held.Add(name) : held.Remove(name)) (pressed ? down : up).Add(name);
		}
		public static void SetAxis(string name, float value) => axes[name] = value;
		internal static void EndFrame() { down.Clear(); up.Clear(); }
		internal static void Reset() { EndFrame(); held.Clear(); axes.Clear(); }

		public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
		public static bool GetKeyDown(KeyCode key) => down.Contains(key.ToString());
		public static bool GetKeyDown(string name) => down.Contains(name);
		public static bool GetButtonDown(string buttonName) => down.Contains(buttonName);
		public static bool GetButtonUp(string buttonName) => up.Contains(buttonName);
		/// <summary>
		/// An axis never set gives 0 here; Unity throws for an axis that is not set up.
		/// </summary>
		public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
		public static bool GetMouseButton(int button) => held.Contains("mouse" + button);
		public static bool GetMouseButtonDown(int button) => down.Contains("mouse" + button);
		/// <summary>
		/// Always 0 here and touches is always empty, so GetTouch throws for any index; Unity
		/// reports the device's current touches.
		/// </summary>
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];
		public static Touch GetTouch(int index) => touches[index];
	}
}
