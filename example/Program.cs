// The start: registers the levels, loads "Intro" and plays the commands of standard input (or of
// the file named as the first argument) as the player's input, one a line, until the game quits.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	/// <summary>
	/// These button names are accepted by the key, hold and release commands in addition to KeyCode
	/// names.
	/// </summary>
	static readonly string[] Buttons = { "ToggleNitro", "ResetCamera" };
	static readonly string[] Axes = { "Horizontal", "Vertical", "Mouse X", "Mouse Y", "Mouse ScrollWheel" };

	public static void Main(string[] args)
	{
		// The working folder becomes persistentDataPath, and its Data subfolder becomes dataPath.
		var folder = Directory.GetCurrentDirectory();
		Start(folder);
		var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
		// QuitRequested is tested before each read, so no further line is read once the game calls
		// Application.Quit.
		for (string line; !Engine.QuitRequested && (line = input.ReadLine()) != null;) Run(line);
		if (Engine.QuitRequested) Console.WriteLine("The game has quit.");
	}

	/// <summary>A new run: a fixed seed, the folders, the levels, and the first level.</summary>
	public static void Start(string folder)
	{
		Engine.Reset();
		// The fixed seed makes the same command script give the same run every time.
		UnityEngine.Random.InitState(1);
		Engine.SetFolders(folder, Path.Combine(folder, "Data"));
		// The levels must be registered before LoadLevel, because loading looks up the builder by
		// name.
		Levels.Register();
		Engine.LoadLevel("Intro");
	}

	/// <summary>Runs one command line; '#' starts a comment.</summary>
	public static void Run(string line)
	{
		var text = line.Split('#')[0].Trim();
		if (text == "") return;
		var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// Taking the rest of the text keeps its inner spaces, so names such as "Mouse X" survive.
		var rest = text.Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "frames": Engine.Frames(int.Parse(rest)); break;
			// The key is pressed, one frame runs, and then it is released. GetKeyDown is therefore
			// true during that frame, and GetKeyUp is true during the next one, because EndFrame
			// cleared the down set before the release.
			case "key": if (Key(rest)) { Input.Press(rest); Engine.Frame(); Input.Release(rest); } break;
			case "hold": if (Key(rest)) Input.Press(rest); break;
			case "release": if (Key(rest)) Input.Release(rest); break;
			case "axis":
				// The axis name is everything before the last space. For example, "axis Mouse X
				// 0.5" gives the name "Mouse X" and the value 0.5.
				var axis = rest.Substring(0, rest.LastIndexOf(' '));
				if (Axes.Contains(axis)) Input.SetAxis(axis, Number(words[^1]));
				else Console.WriteLine("No such axis: " + axis);
				break;
			case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0); break;
			// OnMouseUp and then OnClick are sent. Neither message needs a receiver, and a
			// UICheckbox's OnClick checks it.
			case "click": Mouse(rest, "OnMouseUp", "OnClick"); break;
			case "hover": Mouse(rest, "OnMouseOver"); break;
			case "leave": Mouse(rest, "OnMouseExit"); break;
			case "send":
				if (!UICore.UICoreScript) { Console.WriteLine("No UI to send to."); break; }
				// The argument is the text after the message name. For example, "send SetVolume
				// 0.5" sends the float 0.5, and a bare message name sends no value.
				var value = words.Length < 3 ? null : Value(text.Substring(text.IndexOf(words[1]) + words[1].Length).Trim());
				if (value == null) UICore.UICoreScript.gameObject.SendMessage(words[1]);
				else UICore.UICoreScript.gameObject.SendMessage(words[1], value);
				break;
			case "show": Show(rest); break;
			default: Console.WriteLine("No such command: " + words[0]); break;
		}
	}

	/// <summary>
	/// The invariant culture makes "0.5" parse the same on every locale.
	/// </summary>
	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

	static object Value(string word)
	{
		// Numbers are tried first, then true or false, and anything else goes as a string, so "1"
		// becomes 1f and "true" becomes a bool.
		if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return number;
		if (bool.TryParse(word, out var flag)) return flag;
		return word;
	}

	static bool Key(string name)
	{
		// KeyCode parsing here is case-sensitive, so "space" is refused even though Input itself
		// ignores case.
		if (Enum.TryParse<KeyCode>(name, out _) || Buttons.Contains(name)) return true;
		Console.WriteLine("No such key: " + name);
		return false;
	}

	static void Mouse(string name, params string[] messages)
	{
		var target = GameObject.Find(name);
		if (!target) { Console.WriteLine("No active object named " + name); return; }
		foreach (var message in messages) target.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>The object of that name, active or not, with the plain members of its components.</summary>
	static void Show(string name)
	{
		// FindAny includes inactive objects, unlike the active-only lookup that Mouse uses.
		var target = Engine.FindAny(name);
		if (!target) { Console.WriteLine("No object named " + name); return; }
		Console.WriteLine($"{name} active={target.activeInHierarchy} position={target.transform.position} rotation={target.transform.eulerAngles}");
		// The Transform is skipped because the line above already prints its position and
		// rotation.
		foreach (var component in target.GetComponents(typeof(Component)).Where(c => !(c is Transform)))
		{
			var type = component.GetType();
			// Members that Object or Component declare are left out, but those from Behaviour and
			// MonoBehaviour remain.
			foreach (var member in type.GetMembers(BindingFlags.Public | BindingFlags.Instance))
				if (member.DeclaringType != typeof(UnityEngine.Object) && member.DeclaringType != typeof(Component))
					Print(type.Name + "." + member.Name, Read(component, member));
		}
	}

	/// <summary>
	/// Methods, indexers, write-only properties and getters that throw all give Skip, so they print
	/// nothing.
	/// </summary>
	static object Read(object target, MemberInfo member)
	{
		try
		{
			if (member is FieldInfo f) return f.GetValue(target);
			if (member is PropertyInfo p && p.GetIndexParameters().Length == 0 && p.CanRead) return p.GetValue(target);
		}
		catch (Exception) { }
		return Skip;
	}
	/// <summary>
	/// The sentinel tells "unreadable" apart from a real null, which prints as "null".
	/// </summary>
	static readonly object Skip = new object();

	static void Print(string label, object value)
	{
		if (value == Skip) return;
		// A Unity object prints its name, or "null" when it is missing or destroyed.
		if (value is UnityEngine.Object o) Console.WriteLine($"{label} = {(o ? o.name : "null")}");
		else if (value is null) Console.WriteLine($"{label} = null");
		else if (value is bool || value is IFormattable && (value.GetType().IsPrimitive || value.GetType().IsEnum)) Console.WriteLine($"{label} = {Convert.ToString(value, CultureInfo.InvariantCulture)}");
		else if (value is string || value is Vector2 || value is Vector3 || value is Color) Console.WriteLine($"{label} = {value}");
		else if (value is System.Array a)
		{
			Console.WriteLine($"{label}.Length = {a.Length}");
			// Only plain elements of an array are expanded. Arrays of numbers or of Unity objects
			// print just their length.
			for (int i = 0; i < a.Length; i++) if (Plain(a.GetValue(i))) PrintPlain($"{label}[{i}]", a.GetValue(i));
		}
		else if (Plain(value)) PrintPlain(label, value);
	}

	/// <summary>
	/// Plain means a serializable class of the game's global namespace, such as CarColor or
	/// AbstractRace, and excludes UnityEngine types.
	/// </summary>
	static bool Plain(object value) => value != null && value.GetType().IsDefined(typeof(SerializableAttribute), false) && !(value is UnityEngine.Object) && value.GetType().Namespace == null;

	static void PrintPlain(string label, object value)
	{
		foreach (var f in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (!(f.GetValue(value) is System.Array)) Print(label + "." + f.Name, f.GetValue(value));
	}
}
