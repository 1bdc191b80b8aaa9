// The host's commands: typed input for the coming frames, and the screen printed as text.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Commands
{
	readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	// Runs one command line; false on quit.
	public bool Run(string line)
	{
		string[] parts = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length == 0)
			return true;
		string arg = parts.Length > 1 ? parts[1].Trim() : "";
		int opened = EngineHost.OpenedURLs.Count;
		switch (parts[0].ToLowerInvariant())
		{
			case "click":
				string[] xy = arg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				float x, y;
				if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					|| !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
				{
					output.WriteLine("usage: click X Y");
					break;
				}
				Click(x, y);
				break;
			case "key":
				KeyCode key;
				if (!TryParseKey(arg, out key))
				{
					output.WriteLine("unknown key: " + arg);
					break;
				}
				Input.PressKey(key);
				EngineHost.Step();
				break;
			case "press":
				int nth, cut = arg.LastIndexOf(' ');
				if (cut > 0 && int.TryParse(arg.Substring(cut + 1), out nth) ? !Press(arg.Substring(0, cut), nth) : !Press(arg))
					output.WriteLine("nothing to press at: " + arg);
				break;
			case "slide":
				float value;
				cut = arg.LastIndexOf(' ');
				if (cut < 0 || !float.TryParse(arg.Substring(cut + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
				{
					output.WriteLine("usage: slide PATH VALUE");
					break;
				}
				GameObject sliding = Find(arg.Substring(0, cut));
				Slider slider = sliding == null ? null : sliding.GetComponent<Slider>();
				if (slider == null)
				{
					output.WriteLine("no slider at: " + arg.Substring(0, cut));
					break;
				}
				// As a drag would: the value set, its onValueChanged run, then one frame.
				slider.value = value;
				EngineHost.Step();
				break;
			case "wait":
				float seconds;
				if (!float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
				{
					output.WriteLine("usage: wait SECONDS");
					break;
				}
				EngineHost.Step(seconds);
				break;
			case "show":
				Show(arg);
				break;
			case "clipboard":
				output.WriteLine(EngineHost.Clipboard);
				break;
			case "paste":
				EngineHost.Clipboard = arg;
				break;
			case "quit":
				return false;
			default:
				output.WriteLine("unknown command: " + parts[0] + " (click X Y, key K, press PATH [N], slide PATH VALUE, wait SECONDS, show [WORD], clipboard, paste TEXT, quit)");
				break;
		}
		foreach (string url in EngineHost.OpenedURLs.Skip(opened))
			output.WriteLine("opened URL: " + url);
		return true;
	}

	public static void Click(float x, float y)
	{
		Input.SetMouse(new Vector3(x, y, 0), true);
		EngineHost.Step();
	}

	static bool TryParseKey(string name, out KeyCode key)
	{
		if (name.Length == 1 && char.IsDigit(name[0]))
			name = "Alpha" + name;
		return Enum.TryParse(name, true, out key) && name.Length > 0;
	}

	public static string PathOf(Transform t)
	{
		return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
	}

	// The active objects whose path is PATH or ends with "/PATH".
	static System.Collections.Generic.IEnumerable<GameObject> FindAll(string path)
	{
		return EngineHost.AllGameObjects.Where(go => go.activeInHierarchy
			&& (PathOf(go.transform) == path || PathOf(go.transform).EndsWith("/" + path)));
	}

	public static GameObject Find(string path)
	{
		return FindAll(path).FirstOrDefault();
	}

	// The enabled components of GO that take a pointer click or down.
	static Component[] Handlers(GameObject go)
	{
		return go.GetComponents<Component>().Where(c => (c is IPointerClickHandler || c is IPointerDownHandler)
			&& !(c is Behaviour && !((Behaviour)c).enabled)).ToArray();
	}

	// A pointer click on the UI object at PATH, then one frame. Of several clones at one path, the Nth (1-based) that
	// takes clicks, in the order `show` lists them; with no N, the one whose control takes clicks, as the player
	// would pick it on screen (the wave previews).
	public static bool Press(string path, int nth = 0)
	{
		var found = FindAll(path);
		GameObject go = nth > 0 ? found.Where(g => Handlers(g).Length > 0).ElementAtOrDefault(nth - 1)
			: found.OrderBy(g => g.GetComponent<Selectable>() != null && !g.GetComponent<Selectable>().IsInteractable()).FirstOrDefault();
		if (go == null)
			return false;
		var data = new PointerEventData(EventSystem.current);
		bool handled = false;
		foreach (var handler in go.GetComponents<Component>().OfType<IPointerDownHandler>().ToList())
		{
			handler.OnPointerDown(data);
			handled = true;
		}
		foreach (var handler in go.GetComponents<Component>().OfType<IPointerClickHandler>().ToList())
		{
			handler.OnPointerClick(data);
			handled = true;
		}
		EngineHost.Step();
		return handled;
	}

	void Show(string word)
	{
		Action<string> print = shown =>
		{
			if (word.Length == 0 || shown.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
				output.WriteLine(shown);
		};
		var active = EngineHost.AllGameObjects.Where(go => go.activeInHierarchy).ToList();
		foreach (Text text in active.SelectMany(go => go.GetComponents<Text>()))
		{
			if (text.enabled && !string.IsNullOrEmpty(text.text))
				print(PathOf(text.transform) + ": " + text.text.Replace("\n", " | "));
		}
		// Every control that takes a click, once each.
		foreach (GameObject go in active.Where(go => Handlers(go).Length > 0))
		{
			Selectable selectable = go.GetComponent<Selectable>();
			print(PathOf(go.transform) + (selectable == null || selectable.interactable ? " [button]" : " [button, disabled]"));
		}
		// The tutorials' hints that show: out, and not faded out by their Disappear animation.
		Tutorials tutorials = UnityEngine.Object.FindObjectOfType<Tutorials>();
		if (tutorials != null)
			foreach (FieldInfo field in typeof(Tutorials).GetFields().Where(f => f.FieldType == typeof(GameObject)))
			{
				var hint = (GameObject)field.GetValue(tutorials);
				if (hint != null && hint.activeInHierarchy && hint.GetComponent<Animator>().lastTrigger != "Disappear")
					print(PathOf(hint.transform) + " [hint]");
			}
		foreach (var block in Blocks())
			print(string.Format(CultureInfo.InvariantCulture, "block {0} at {1:0} {2:0} HP {3}",
				block.name, block.screen.x, block.screen.y, ClickerUtils.FormatValue(block.hp)));
	}

	public struct Block
	{
		public string name;
		public Vector3 screen;
		public double hp;
		public BoxEnemy enemy;
	}

	static readonly FieldInfo healthField = typeof(BoxEnemy).GetField("health", BindingFlags.NonPublic | BindingFlags.Instance);

	// Every live block (and the rainbow ball while it is out) with the screen point a click must hit.
	public static System.Collections.Generic.List<Block> Blocks()
	{
		var blocks = EngineHost.AllGameObjects.Where(go => go.activeInHierarchy)
			.Select(go => go.GetComponent<BoxEnemy>()).Where(e => e != null && e.IsAlive())
			.Select(e => new Block { name = e.enemyType.ToString(), screen = Camera.main.WorldToScreenPoint(e.transform.position), hp = (double)healthField.GetValue(e), enemy = e })
			.ToList();
		RainbowBall ball = UnityEngine.Object.FindObjectOfType<RainbowBall>();
		if (ball != null && ball.rainbowBall.activeInHierarchy)
			blocks.Add(new Block { name = "RainbowBall", screen = Camera.main.WorldToScreenPoint(ball.rainbowBall.transform.position) });
		return blocks;
	}
}
