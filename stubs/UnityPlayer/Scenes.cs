// Stand-in for the app's Unity scenes: scenes.txt lists, per scene name, the GameObjects that carry the app's scripts
// and the few inspector links the scenes made. Lines (a section "[*]" applies to every scene):
//   [SceneName]
//   Object/Child: Script Script ...            objects and their components (app scripts or engine components)
//   inactive Object                             the object starts inactive
//   absent Object                               the scene has no such object: GameObject.Find gives null (unless the scene lists it)
//   event Object.Script.field Object.Method [ARG]  a UnityEvent field wired to a method (SendMessage on that object,
//                                               with the static argument the inspector gave, if any; <previous>: the
//                                               scene loaded before this one, for a page that several scenes open)
//   children Object Name Name ...               the object (a prefab) has only these children: Transform.Find gives null for others
//   textof InputObject TextObject               the InputField's text component is that Text
//   set Object.Script.field VALUE               an inspector value (string, number, bool)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
	static Dictionary<string, List<string>> sections;
	static string built;

	public static bool Has(string scene) { Load(); return scene != "*" && sections.ContainsKey(scene); }

	static void Load()
	{
		if (sections != null) return;
		sections = new Dictionary<string, List<string>>();
		List<string> current = null;
		string file = Path.Combine(AppContext.BaseDirectory, "scenes.txt");
		foreach (string raw in File.ReadAllLines(file))
		{
			string line = raw.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			if (line.StartsWith("[")) sections[line.Trim('[', ']')] = current = new List<string>();
			else current.Add(line);
		}
	}

	/// <summary>Builds a scene's objects; the engine then wakes them (Engine.SceneLoader).</summary>
	public static void Build(string scene)
	{
		Load();
		if (!sections.ContainsKey(scene)) throw new ArgumentException("No scene named " + scene + " in scenes.txt");
		List<string> lines = sections["*"].Concat(sections[scene]).ToList();
		string previous = built;
		built = scene;
		List<Component> made = new List<Component>();
		foreach (string line in lines.Where(l => l.Split(' ')[0].EndsWith(":")))
		{
			string[] parts = line.Split(':', 2);
			GameObject go = GameObject.Find(parts[0].Trim()) ?? new GameObject(parts[0].Trim());
			foreach (string type in parts[1].Split(' ', StringSplitOptions.RemoveEmptyEntries))
				made.Add(go.AddComponent(FindType(type)));
		}
		foreach (Component c in made) Engine.Fill(c);
		foreach (string line in lines)
		{
			string[] w = line.Split(' ', 3);
			switch (w[0])
			{
				case "inactive": GameObject.Find(w[1]).SetActive(false); break;
				case "absent": if (!lines.Any(l => l.StartsWith(w[1] + ":"))) Engine.Absent.Add(w[1]); break;
				case "children": Engine.HoldsOnly(GameObject.Find(w[1]), w.Length > 2 ? w[2].Split(' ') : new string[0]); break;
				case "textof": GameObject.Find(w[1]).GetComponent<InputField>().textComponent = GameObject.Find(w[2]).GetComponent<Text>(); break;
				case "event":
					{
						string[] call = w[2].Split(' ', 2), target = call[0].Split('.');
						GameObject receiver = GameObject.Find(target[0]);
						string arg = call.Length > 1 ? (call[1] == "<previous>" ? previous : call[1]) : null;
						UnityAction send = () => receiver.SendMessage(target[1], arg);
						object ev = Field(w[1], out Component owner).GetValue(owner);
						if (ev is UnityEvent<string> changed) changed.AddListener(_ => send()); else ((UnityEvent)ev).AddListener(send);  // e.g. InputField.onValueChanged
						break;
					}
				case "set":
					{
						FieldInfo f = Field(w[1], out Component owner);
						f.SetValue(owner, Convert.ChangeType(w[2], f.FieldType, System.Globalization.CultureInfo.InvariantCulture));
						break;
					}
			}
		}
	}

	static FieldInfo Field(string path, out Component owner)
	{
		string[] p = path.Split('.');
		owner = GameObject.Find(p[0]).GetComponent(FindType(p[1]));
		return owner.GetType().GetField(p[2], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
	}

	static Type FindType(string name)
	{
		return typeof(Splash).Assembly.GetType(name) ?? typeof(GameObject).Assembly.GetTypes().FirstOrDefault(t => t.Name == name)
			?? throw new ArgumentException("No script " + name);
	}
}
