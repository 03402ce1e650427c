// Stand-in for the Unity player: loads the first scene (Splash), runs frames, and takes the commands a user's taps
// and typing would give. After each command it runs frames until nothing is pending, then prints the scene and any popup.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public class Player
{
	const int MaxFrames = 3000, QuietFrames = 30;
	readonly TextWriter output;

	public Player(TextWriter output)
	{
		this.output = output;
		Engine.SceneLoader = Scenes.Build;
		Engine.HasScene = Scenes.Has;
		Engine.Log = s => output.WriteLine(s);
	}

	public void Start(string scene = "Splash")
	{
		Engine.Reset();
		Engine.LoadScene(scene);
		Engine.Frame();
		RunUntilIdle();
	}

	/// <summary>Frames until nothing has been pending for a while (requests, waits, shutter), or the player quits.</summary>
	public void RunUntilIdle()
	{
		int quiet = 0;
		for (int i = 0; i < MaxFrames && quiet < QuietFrames && !Engine.QuitRequested; i++)
		{
			Engine.Frame();
			quiet = Engine.Busy ? 0 : quiet + 1;
		}
	}

	/// <summary>Runs one command line; false when the player should stop.</summary>
	public bool Run(string line)
	{
		string[] w = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		string rest = w.Length > 1 ? w[1] : "";
		string[] a = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (w[0])
		{
			case "quit": return false;
			case "send":
				{
					string[] s = rest.Split(' ', 3);
					GameObject g = Pick(s[0]);
					if (g == null) { output.WriteLine("(no " + s[0] + ")"); return true; }
					g.SendMessage(s[1], s.Length > 2 ? s[2] : null);
					break;
				}
			case "click":
				{
					GameObject g = Pick(rest);
					if (g == null) { output.WriteLine("(no " + rest + ")"); return true; }
					Button b = g.GetComponent<Button>();
					if (b.interactable) b.onClick.Invoke(); else output.WriteLine("(" + rest + " is disabled)");  // a disabled button ignores taps
					break;
				}
			case "type":
				if (!TouchScreenKeyboard.Type(rest)) output.WriteLine("(no keyboard is open)");
				for (int i = 0; i < 3; i++) Engine.Frame();
				TouchScreenKeyboard.Done();
				break;
			case "set":
				{
					string[] s = rest.Split(' ', 2);
					GameObject.Find(s[0]).GetComponent<InputField>().text = s.Length > 1 ? s[1] : "";
					break;
				}
			case "scroll":
				{
					// scroll LIST Y: the scroll view's content LIST moved to offset Y, as a swipe over the list leaves it
					string[] s = rest.Split(' ');
					Transform t = GameObject.Find(s[0]).transform;
					t.localPosition = new Vector3(t.localPosition.x, F(s[1]), t.localPosition.z);
					break;
				}
			case "show": Show(); return true;
			case "load": Engine.LoadScene(rest); break;
			case "popup":
				GameObject.Find("Popup").SendMessage(rest == "ok" ? "ClickOKButton" : rest == "yes" ? "ClickYesButton" : "ClickCancelButton");
				break;
			case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true)); break;
			case "tap":
				Input.Pointer(F(a[0]), F(a[1]), true, false); Engine.Frame();
				Input.Pointer(F(a[0]), F(a[1]), false, true);
				break;
			case "drag":
				Input.Pointer(F(a[0]), F(a[1]), true, false); Engine.Frame();
				for (int i = 1; i <= 5; i++) { Input.Pointer(F(a[0]) + (F(a[2]) - F(a[0])) * i / 5, F(a[1]) + (F(a[3]) - F(a[1])) * i / 5, false, false); Engine.Frame(); }
				Input.Pointer(F(a[2]), F(a[3]), false, true);
				break;
			case "gps": Input.SetLocation(F(a[0]), F(a[1]), a.Length > 2 ? F(a[2]) : 0f); break;
			case "frames": for (int i = 0; i < int.Parse(rest) && !Engine.QuitRequested; i++) Engine.Frame(); Report(); return !Engine.QuitRequested;
			default: output.WriteLine("unknown command: " + w[0]); return true;
		}
		RunUntilIdle();
		Report();
		return !Engine.QuitRequested;
	}

	/// <summary>OBJECT, or OBJECT#N: the Nth active object of that name (list rows share their prefab's names).</summary>
	static GameObject Pick(string name)
	{
		string[] o = name.Split('#');
		return o.Length > 1 ? Engine.AllObjects().Where(x => x.activeInHierarchy && x.name == o[0]).ElementAtOrDefault(int.Parse(o[1]) - 1) : GameObject.Find(name);
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	/// <summary>The scene's name and the open popup's message, if any.</summary>
	public void Report()
	{
		output.WriteLine("[scene] " + Application.loadedLevelName);
		string popup = PopupText();
		if (popup != null) output.WriteLine("[popup] " + popup.Replace("\n", " / ").Replace("\r", ""));
	}

	public static string PopupText()
	{
		GameObject popup = Engine.AllObjects().FirstOrDefault(g => g.name == "Popup" && g.activeInHierarchy);
		if (popup == null || !popup.GetComponent<Canvas>().enabled || !GameObject.Find("MessageBox").GetComponent<Canvas>().enabled) return null;
		string buttons = GameObject.Find("YesCancelCanvas").GetComponent<Canvas>().enabled ? " [yes/cancel]" : " [ok]";
		return GameObject.Find("MessageText").GetComponent<Text>().text + buttons;
	}

	void Show()
	{
		foreach (GameObject root in Engine.AllObjects().Where(g => g.transform.parent == null)) Show(root, 0);
	}

	void Show(GameObject g, int depth)
	{
		if (!g.activeInHierarchy) return;
		List<string> parts = new List<string>();
		foreach (Component c in g.GetComponents(typeof(Component)).Skip(1))
		{
			switch (c)
			{
				case Text t: parts.Add("Text \"" + t.text.Replace("\n", "\\n") + "\""); break;
				case InputField f: parts.Add("InputField \"" + f.text + "\""); break;
				case Button b: parts.Add(b.interactable && b.enabled ? "Button" : "Button (disabled)"); break;
				case Canvas cv: parts.Add(cv.enabled ? "Canvas" : "Canvas (hidden)"); break;
				case Image im: if (!im.enabled) parts.Add("Image (hidden)"); break;
				default: if (c is MonoBehaviour && !Engine.IsEngineType(c.GetType())) parts.Add(c.GetType().Name); break;
			}
		}
		output.WriteLine(new string(' ', depth * 2) + g.name + (parts.Count > 0 ? "  " + string.Join(", ", parts) : ""));
		foreach (Transform child in g.transform) Show(child.gameObject, depth + 1);
	}
}
