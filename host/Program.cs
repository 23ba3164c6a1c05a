// The host: does Unity's part for BOLD MOVES and no more. It points the settings at this machine,
// loads the game's "Main" prefab as the first scene, runs the frame loop in real time, prints the
// screen as text whenever it changes and takes typed lines as the player's touches:
//   click <object path>        touch a button (path from the canvas, e.g. IntroScreenDialog/PlayButton)
//   type <object path> <text>  type into an input field
//   tap <object path>          touch an object of the scene (a map marker) where the Game camera shows it
//   touch <fingers>            put that many fingers on the screen for a frame (4: the debug menu)
//   wait <seconds>             let the game run
//   screen                     print the screen now
//   quit                       leave (so does the end of the input)
// Settings: BOLDMOVES_SERVER_URL (server and CDN, default http://127.0.0.1:8642/),
// BOLDMOVES_PERSISTENT_DATA (the device's data folder), BOLDMOVES_RESOURCES.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
	const string kDefaultServer = "http://127.0.0.1:8642/";

	static readonly BlockingCollection<string> sInput = new BlockingCollection<string>();
	static string sLastScreen = "";
	static double sLastPrint = -1;
	static readonly Stopwatch sClock = new Stopwatch();

	static int Main(string[] args)
	{
		string server = Environment.GetEnvironmentVariable(REST.Restful.kServerUrlSetting);
		if (string.IsNullOrEmpty(server))
			server = kDefaultServer;
		if (!server.EndsWith("/"))
			server += "/";
		Environment.SetEnvironmentVariable(REST.Restful.kServerUrlSetting, server);
		Globals.URL = server;
		Globals.AssetURL = server + "AssetBundles/android_";
		Console.WriteLine("[host] server " + server + ", device data " + Application.persistentDataPath);

		GameObject main = Resources.Load<GameObject>("Game/Objects/Main");
		UnityEngine.Object.Instantiate(main).name = "Main";

		var reader = new Thread(ReadInput) { IsBackground = true };
		reader.Start();

		sClock.Start();
		double last = 0;
		while (true)
		{
			// One frame per 1/60 s of real time, each as long as the real time it covers.
			Thread.Sleep(Math.Max(0, (int)((last + FrameLoop.kFrameTime - sClock.Elapsed.TotalSeconds) * 1000)));
			double now = sClock.Elapsed.TotalSeconds;
			FrameLoop.Step((float)Math.Min(now - last, 0.25));
			last = now;
			if (sLiftFingers)
			{
				TouchScreen.Release();
				sLiftFingers = false;
			}
			if (now - sLastPrint >= 0.5)
				PrintScreen(false);

			string line;
			if (sWaitUntil > now || !sInput.TryTake(out line))
				continue;
			if (line == null || !Run(line.Trim(), now))
				break;
		}
		FrameLoop.Pause(true);
		return 0;
	}

	static double sWaitUntil;
	static bool sLiftFingers;

	static void ReadInput()
	{
		string line;
		while ((line = Console.ReadLine()) != null)
			sInput.Add(line);
		sInput.Add(null);
	}

	/// Carries out a typed line; false to quit.
	static bool Run(string line, double now)
	{
		if (line.Length == 0)
			return true;
		Console.WriteLine("> " + line);
		string[] words = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		switch (words[0])
		{
			case "quit":
				return false;
			case "screen":
				PrintScreen(true);
				return true;
			case "wait":
				double seconds;
				if (words.Length > 1 && double.TryParse(words[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out seconds))
					sWaitUntil = now + seconds;
				return true;
			case "click":
				Button button = words.Length > 1 ? Find<Button>(words[1]) : null;
				if (button == null)
					Console.WriteLine("[host] no button " + (words.Length > 1 ? words[1] : ""));
				else if (!button.Press())
					Console.WriteLine("[host] the button does not respond");
				return true;
			case "type":
				InputField field = words.Length > 1 ? Find<InputField>(words[1]) : null;
				if (field == null)
					Console.WriteLine("[host] no input field " + (words.Length > 1 ? words[1] : ""));
				else
				{
					// The player types, then leaves the field.
					field.text = words.Length > 2 ? words[2] : "";
					field.onEndEdit.Invoke(field.text);
				}
				return true;
			case "tap":
				Transform target = words.Length > 1 ? Find<Transform>(words[1]) : null;
				if (target == null)
				{
					Console.WriteLine("[host] no object " + (words.Length > 1 ? words[1] : ""));
					return true;
				}
				// A finger down and up on the object's screen point: the touch, then the click signal.
				Vector3 point = CameraManager.Instance.GetCamera("Game").WorldToScreenPoint(target.position);
				TouchScreen.Press(new Vector2(point.x, point.y));
				sLiftFingers = true;
				Signal.Send(SigType.TouchDown, new Vector2(point.x, point.y));
				Signal.Send(SigType.Click, new Vector2(point.x, point.y));
				return true;
			case "touch":
				int fingers;
				if (words.Length < 2 || !int.TryParse(words[1], out fingers) || fingers < 1)
				{
					Console.WriteLine("[host] touch <fingers>");
					return true;
				}
				var centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
				TouchScreen.Press(Enumerable.Range(0, fingers).Select(i => centre + new Vector2(60f * i, 0f)).ToArray());
				sLiftFingers = true;
				return true;
			default:
				Console.WriteLine("[host] commands: click <path>, type <path> <text>, tap <path>, touch <fingers>, wait <seconds>, screen, quit");
				return true;
		}
	}

	/// The component on the object at a path from a canvas (or anywhere by its name).
	static T Find<T>(string path) where T : Component
	{
		foreach (CanvasBeacon canvas in UnityEngine.Object.FindObjectsOfType<CanvasBeacon>())
		{
			Transform t = canvas.transform.Find(path);
			if (t != null && t.gameObject.activeInHierarchy && t.GetComponent<T>() != null)
				return t.GetComponent<T>();
		}
		GameObject go = GameObject.Find(path);
		return go == null ? null : go.GetComponent<T>();
	}

	/// The dialogs on the canvases: each with its visible texts and buttons.
	static void PrintScreen(bool always)
	{
		var screen = new StringBuilder();
		foreach (CanvasBeacon canvas in UnityEngine.Object.FindObjectsOfType<CanvasBeacon>().OrderBy(c => c.Type))
			foreach (Transform dialog in canvas.transform)
			{
				if (!dialog.gameObject.activeInHierarchy)
					continue;
				screen.AppendLine("[" + dialog.name + "]");
				Describe(dialog, dialog.name, screen);
			}
		string text = screen.ToString();
		if (!always && text == sLastScreen)
			return;
		sLastScreen = text;
		sLastPrint = sClock.Elapsed.TotalSeconds;
		Console.WriteLine("==== screen " + Time.time.ToString("0.0") + "s ====");
		Console.Write(text.Length > 0 ? text : "(nothing on screen)\n");
		Console.WriteLine("====");
	}

	static void Describe(Transform parent, string path, StringBuilder screen)
	{
		foreach (Transform child in parent)
		{
			if (!child.gameObject.activeInHierarchy)
				continue;
			string childPath = path + "/" + child.name;
			Button button = child.GetComponent<Button>();
			Text text = child.GetComponent<Text>();
			Image image = child.GetComponent<Image>();
			if (button != null)
			{
				Text label = child.GetComponentInChildren<Text>();
				screen.AppendLine("  (" + childPath + ")" + (label != null ? " \"" + label.text + "\"" : "") + (button.interactable ? "" : " [disabled]"));
				continue;
			}
			if (text != null && !string.IsNullOrEmpty(text.text))
				screen.AppendLine("  " + child.name + ": " + text.text.TrimEnd().Replace("\n", "\n    "));
			if (image != null && image.fillAmount < 1f)
				screen.AppendLine("  " + child.name + ": " + new string('#', (int)(image.fillAmount * 20)) + new string('.', 20 - (int)(image.fillAmount * 20)));
			Describe(child, childPath, screen);
		}
	}
}
