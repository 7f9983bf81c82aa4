/*
 * Drives the running scene from text: Start loads a scene by build index or name and runs one
 * frame, and Run applies one command line to the scene or the input state, then advances
 * Engine.Frame. Describe gives the one-line summary that show prints for each live object.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's part: each typed command, then one frame (wait: frames for that long).
/// </summary>
public static class Commands
{
	public static void Start(string scene)
	{
		// A numeric argument is a build index, so "1" loads the second registered scene, never a
		// scene named "1".
		Engine.Load(int.TryParse(scene, out var index) ? index : scene);
		Engine.Frame();
	}

	public static void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A blank line does nothing and runs no frame; an unknown command below also returns
		// before the frame loop.
		if (words.Length == 0) return;
		var rest = words.Skip(1).ToArray();
		int frames = 1;
		switch (words[0])
		{
			case "text":
				var target = GameObject.Find(rest[0]);
				var value = string.Join(" ", rest.Skip(1));
				if (target.GetComponent<InputField>() is InputField field) field.text = value;
				else target.GetComponent<Text>().text = value;
				break;
			case "focus":
				foreach (var f in UnityEngine.Object.FindObjectsOfType<InputField>()) f.isFocused = rest.Length > 0 && f.name == rest[0];
				break;
			case "click":
				var name = rest[0].Split('.');
				// The second word goes as an int when it parses as one, else as a string; when
				// absent it is null.
				object arg = rest.Length < 2 ? null : int.TryParse(rest[1], out var n) ? n : rest[1];
				// Every live script whose class name is the part before the dot gets the call;
				// ToList fixes that set before any call creates or destroys objects.
				foreach (var b in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.GetType().Name == name[0]).ToList())
					Engine.Call(b, name[1], arg);
				break;
			case "press":
			case "hold":
				foreach (var b in rest) Input.Set(b, true);
				break;
			case "release":
				foreach (var b in rest) Input.Set(b, false);
				break;
			case "axis":
				Input.SetAxis(string.Join(" ", rest.SkipLast(1)), Number(rest[^1]));
				break;
			case "mouse":
				Input.mousePosition = new Vector3(Number(rest[0]), Number(rest[1]), 0);
				if (rest.Length > 2) Input.Set("mouse0", rest[2] == "down");
				break;
			case "wait":
				// Seconds become frames at the fixed frame length: "wait 1" with deltaTime 0.02
				// gives 50 frames, and "wait 0" runs none.
				frames = (int)Math.Round(Number(rest[0]) / Time.deltaTime);
				break;
			case "show":
				foreach (var g in Shown(rest.Length > 0 ? string.Join(" ", rest) : null)) Console.WriteLine(Describe(g));
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				return;
		}
		for (int i = 0; i < frames; i++) Engine.Frame();
		// press releases its buttons after the frames have run, while hold leaves them down until
		// release.
		if (words[0] == "press") foreach (var b in rest) Input.Set(b, false);
	}

	static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

	static GameObject[] Shown(string name)
	{
		var all = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject);
		return all.Where(g => name == null || g.name == name).ToArray();
	}

	static string Path(Transform t) => t.parent ? Path(t.parent) + "/" + t.name : t.name;

	public static string Describe(GameObject g)
	{
		var s = Path(g.transform) + " " + g.transform.position + " " + g.tag;
		var text = g.GetComponent<InputField>()?.text ?? g.GetComponent<Text>()?.text ?? g.GetComponent<TextMesh>()?.text;
		if (text != null) s += " text=\"" + text + "\"";
		if (g.GetComponent<LineRenderer>() is LineRenderer line)
			s += " color=" + line.material.color + " points=" + string.Join(" ", line.points);
		if (g.GetComponent<Renderer>()?.material?.mainTexture is Texture tex) s += " texture=" + tex.width + "x" + tex.height;
		// Components switched off, e.g. off=Light; a Transform is none of these kinds, so it never
		// appears.
		var off = g.GetComponents<Component>().Where(c => c is Behaviour b && !b.enabled || c is Renderer r && !r.enabled || c is Collider k && !k.enabled);
		if (off.Any()) s += " off=" + string.Join(",", off.Select(c => c.GetType().Name));
		return s;
	}
}
