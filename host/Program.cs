// The host: does Unity's part for BOLD MOVES and no more. It points the settings at this machine,
// starts the boot scene (whose IntroLoadingScreen loads the game's "Main" scene), runs the frame
// loop in real time, prints the screen as text whenever it changes (dialogs, the level's board,
// the map's markers) and takes typed lines as the player's touches:
//   click <object path>        touch a button (path from the canvas, e.g. IntroScreenDialog/PlayButton;
//                              <path>#<n> the n-th visible one of several on the same path)
//   type <object path> <text>  type into an input field
//   tap <object path>          touch an object of the scene (a map marker) where the Game camera shows it
//   tap <col> <row>            touch a square of the level's board (printed as [Board])
//   swipe <col> <row> <dir>    move a finger from a square of the board up, down, left or right
//   back                       press the device's back key
//   pause, resume              the app goes to the background and comes back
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

		// The boot scene, the build's first: its loading screen loads the "Main" scene
		// (Resources/Scenes/Main: GameControl, InitManager, the cameras and the canvases).
		var boot = new GameObject("IntroLoading");
		boot.SetActive(false);
		IntroLoadingScreen loading = boot.AddComponent<IntroLoadingScreen>();
		loading.TextLoading = new GameObject("TextLoading").AddComponent<Text>();
		loading.TextPercent = new GameObject("TextPercent").AddComponent<Text>();
		boot.SetActive(true);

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
			// A finger's way over the screen, one step a frame; an empty step lifts it.
			Vector2[] step;
			if (sFingers.TryDequeue(out step))
				TouchScreen.Press(step);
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
	static readonly ConcurrentQueue<Vector2[]> sFingers = new ConcurrentQueue<Vector2[]>();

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
			case "swipe":
				string[] parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				Vector2? at = parts.Length == 2 ? ScreenPointOf(Find<Transform>(parts[1])) : parts.Length >= 3 ? ScreenPointOfSquare(parts[1], parts[2]) : null;
				if (at == null)
				{
					Console.WriteLine("[host] nothing there: " + line);
					return true;
				}
				// A finger down on the point and up again; a swipe moves it a square's way first.
				sFingers.Enqueue(new[] { at.Value });
				if (words[0] == "swipe")
				{
					string dir = parts.Length < 4 ? "" : parts[3];
					var way = new Vector2(dir == "right" ? 1f : dir == "left" ? -1f : 0f, dir == "up" ? 1f : dir == "down" ? -1f : 0f);
					sFingers.Enqueue(new[] { at.Value + way * 50f });
				}
				sFingers.Enqueue(new Vector2[0]);
				return true;
			case "pause":
			case "resume":
				FrameLoop.Pause(words[0] == "pause");
				return true;
			case "back":
				TouchScreen.PressKey(KeyCode.Escape);
				return true;
			case "touch":
				int fingers;
				if (words.Length < 2 || !int.TryParse(words[1], out fingers) || fingers < 1)
				{
					Console.WriteLine("[host] touch <fingers>");
					return true;
				}
				var centre = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
				sFingers.Enqueue(Enumerable.Range(0, fingers).Select(i => centre + new Vector2(60f * i, 0f)).ToArray());
				sFingers.Enqueue(new Vector2[0]);
				return true;
			default:
				Console.WriteLine("[host] commands: click <path>, type <path> <text>, tap <path>|<col> <row>, swipe <col> <row> <up|down|left|right>, back, pause, resume, touch <fingers>, wait <seconds>, screen, quit");
				return true;
		}
	}

	/// Where the Game camera shows an object of the scene.
	static Vector2? ScreenPointOf(Transform target)
	{
		if (target == null)
			return null;
		Vector3 point = CameraManager.Instance.GetCamera("Game").WorldToScreenPoint(target.position);
		return new Vector2(point.x, point.y);
	}

	/// Where the Game camera shows a square of the level's board.
	static Vector2? ScreenPointOfSquare(string col, string row)
	{
		int x, y;
		if (Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.Board == null || !int.TryParse(col, out x) || !int.TryParse(row, out y)
			|| x < 0 || y < 0 || x >= Globals.Grid.Width || y >= Globals.Grid.Height)
			return null;
		Vector3 point = CameraManager.Instance.GetCamera("Game").WorldToScreenPoint(Globals.Grid.GetPositionOf(y * Globals.Grid.Width + x));
		return new Vector2(point.x, point.y);
	}

	/// The component on the object at a path from a canvas (or anywhere by its name). Where several
	/// visible objects share the path, "<path>#<n>" picks the n-th (the first by default).
	static T Find<T>(string path) where T : Component
	{
		int n = 1;
		int hash = path.LastIndexOf('#');
		if (hash > 0 && int.TryParse(path.Substring(hash + 1), out n))
			path = path.Substring(0, hash);
		var found = new System.Collections.Generic.List<T>();
		foreach (CanvasBeacon canvas in UnityEngine.Object.FindObjectsOfType<CanvasBeacon>())
			Collect(canvas.transform, path.Split('/'), 0, found);
		if (found.Count == 0)
		{
			GameObject go = GameObject.Find(path);
			if (go != null && go.GetComponent<T>() != null)
				found.Add(go.GetComponent<T>());
		}
		return n >= 1 && n <= found.Count ? found[n - 1] : null;
	}

	static void Collect<T>(Transform parent, string[] names, int depth, System.Collections.Generic.List<T> found) where T : Component
	{
		foreach (Transform child in parent)
		{
			if (child.name != names[depth] || !child.gameObject.activeInHierarchy)
				continue;
			if (depth < names.Length - 1)
				Collect(child, names, depth + 1, found);
			else if (child.GetComponent<T>() != null)
				found.Add(child.GetComponent<T>());
		}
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
		DescribeBoard(screen);
		DescribeMarkers(screen);
		string text = screen.ToString();
		if (!always && text == sLastScreen)
			return;
		sLastScreen = text;
		sLastPrint = sClock.Elapsed.TotalSeconds;
		Console.WriteLine("==== screen " + Time.time.ToString("0.0") + "s ====");
		Console.Write(text.Length > 0 ? text : "(nothing on screen)\n");
		Console.WriteLine("====");
	}

	/// The level's board as the Game camera shows it: a row a line, a square as its tile's colour
	/// (two letters) and letter, "##" an obstacle, ".." nothing.
	static void DescribeBoard(StringBuilder screen)
	{
		if (Game.Instance == null || Game.Instance.CurrentState != GameState.Level || Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.Board == null)
			return;
		Grid grid = Globals.Grid;
		screen.AppendLine("[Board] " + grid.Width + " columns x " + grid.Height + " rows");
		for (int row = 0; row < grid.Height; row++)
		{
			screen.Append("  ");
			for (int col = 0; col < grid.Width; col++)
			{
				int index = row * grid.Width + col;
				GameTile tile = grid.GetGameTileAt(index);
				string square = tile != null ? tile.Type.ToString().Substring(0, 2) + (tile.Letter != LetterType.None ? tile.Letter.ToString() : " ")
					: grid.GetObstacleTileAt(index) != null ? "## " : ".. ";
				screen.Append(square.PadRight(4));
			}
			screen.AppendLine();
		}
	}

	/// The map's markers the Game camera shows, by the names `tap` takes, and the player's picture.
	static void DescribeMarkers(StringBuilder screen)
	{
		if (Game.Instance == null || (Game.Instance.CurrentState != GameState.Map && Game.Instance.CurrentState != GameState.Episode))
			return;
		var markers = UnityEngine.Object.FindObjectsOfType<BaseMapMarker>().Where(m => m.gameObject.activeInHierarchy)
			.Select(m => m.name + (m.Locked ? " (locked)" : m.Completed ? " (done)" : "")).ToList();
		PlayerMarker player = UnityEngine.Object.FindObjectsOfType<PlayerMarker>().FirstOrDefault(p => p.gameObject.activeInHierarchy && p.Picture.sprite != null);
		if (player != null)
			markers.Add("PlayerMarker (" + player.Picture.sprite.texture.name + ")");
		if (markers.Count > 0)
			screen.AppendLine("[Map] " + string.Join(", ", markers));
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
