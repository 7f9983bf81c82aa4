// Replacements for the assets CnControls (CnInputManager) and CUIColorPicker, which aren't in the repository:
// only the members the scripts call. With no on-screen controls here, CnInputManager answers what Input answers.
using UnityEngine;

namespace CnControls
{
	public static class CnInputManager
	{
		public static bool GetButtonDown(string buttonName) => Input.GetButtonDown(buttonName);
		public static bool GetButtonUp(string buttonName) => Input.GetButtonUp(buttonName);
		public static float GetAxis(string axisName) => Input.GetAxis(axisName);
	}
}

// The colour picker: the scene gives the starting colour.
public class CUIColorPicker : MonoBehaviour
{
	public Color Color = Color.red;
}
