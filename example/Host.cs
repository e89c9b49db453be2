// Stands in for the Unity host: builds the scene that the editor holds, runs its frames and turns typed commands into the taps of its buttons.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class Host
{
	/// <summary>
	/// Commands for the main script take no argument; those in cellTaps take a 1-based row number,
	/// counted from the top.
	/// </summary>
	static string[] mainTaps = { "StartButtonTapped", "MailButtonTapped", "DeleteButtonTapped", "YesButtonTapped", "NoButtonTapped", "OnPointerDown" };
	static string[] cellTaps = { "ToggleDetailPanel", "AddSecondToElapsedTime", "ReduceSecondToElapsedTime", "AddSecondToStartTime",
		"AddMinuteToStartTime", "ReduceMinuteFromStartTime", "DeleteInfo" };

	public MainScript main;
	/// <summary>
	/// Holds the objects already sent Start, so that each gets it only once.
	/// </summary>
	HashSet<GameObject> started = new HashSet<GameObject> ();

	Transform rows { get { return main.tableContentView.transform; } }

	// Builds the scene and runs its first frame, in which MainScript.Start runs.
	public Host () {
		main = BuildScene ();
		Frame ();
	}

	public static MainScript BuildScene () {
		MainScript main = new GameObject ("Main").AddComponent<MainScript> ();
		Fill (main);
		// Fill sets only GameObject and UI fields, so the material is set here.
		main.dottedLineMaterial = new Material ();
		main.chartTop.transform.position = new Vector3 (0, 300, 0);
		main.chartBottom.transform.position = new Vector3 (0, 100, 0);
		main.confirmDeletePanel.SetActive (false);

		CellInfo cell = main.tabelCellPrefab.AddComponent<CellInfo> ();
		main.tabelCellPrefab.AddComponent<LayoutElement> ();
		Fill (cell);
		cell.MainController = main;
		// Being inactive, the prefab is skipped by Frame, so it never gets Start or Update itself.
		main.tabelCellPrefab.SetActive (false);
		return main;
	}

	// Gives each GameObject and UI field of the script an object of its own under the script's, as the editor does.
	static void Fill (Component script) {
		foreach (FieldInfo field in script.GetType ().GetFields ()) {
			if (field.FieldType == typeof(GameObject)) {
				field.SetValue (script, Child (script.transform, field.Name));
			} else if (field.FieldType.Namespace == "UnityEngine.UI") {
				GameObject child = Child (script.transform, field.Name);
				// The field's type is known only at run time, so AddComponent is called through
				// reflection.
				field.SetValue (script, typeof(GameObject).GetMethod ("AddComponent").MakeGenericMethod (field.FieldType).Invoke (child, null));
				if (field.FieldType == typeof(Button)) {
					// Label finds a button's caption by this child name.
					Child (child.transform, "Text").AddComponent<Text> ();
				}
			}
		}
	}

	static GameObject Child (Transform parent, string name) {
		GameObject child = new GameObject (name);
		child.transform.SetParent (parent);
		return child;
	}

	// Runs Start on each active object not yet started, those that Start activates too, then Update on every active one.
	public void Frame () {
		GameObject[] fresh;
		// started.Add is false for objects seen before, so each pass holds only new ones;
		// repeating catches objects that a Start creates or activates, until a pass finds none.
		while ((fresh = UnityEngine.Object.FindObjectsOfType<GameObject> ().Where (started.Add).ToArray ()).Length > 0) {
			foreach (GameObject o in fresh) {
				o.SendMessage ("Start");
			}
		}
		foreach (GameObject o in UnityEngine.Object.FindObjectsOfType<GameObject> ()) {
			o.SendMessage ("Update");
		}
	}

	// Plays a typed command as the tap of its button, between two frames, and returns what the screen shows then.
	public string Tap (string command) {
		string[] words = command.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		GameObject target;
		int row = 0;
		if (words.Length == 1 && mainTaps.Contains (words [0])) {
			target = main.gameObject;
		} else if (words.Length == 2 && cellTaps.Contains (words [0])) {
			// A row that is not a number or is out of range returns before any frame runs.
			if (!int.TryParse (words [1], out row) || row < 1 || row > rows.childCount) {
				return "No row " + words [1] + "\n";
			}
			target = rows.GetChild (row - 1).gameObject;
		} else {
			return "Unknown command: " + command + "\n";
		}
		// The first frame starts anything made since the last call; the second starts and updates
		// what the tap made, so the screen is current.
		Frame ();
		target.SendMessage (words [0]);
		Frame ();
		return Show ();
	}

	// Sends OnApplicationQuit, as Unity does when the app closes.
	public void Quit () {
		foreach (GameObject o in UnityEngine.Object.FindObjectsOfType<GameObject> ()) {
			o.SendMessage ("OnApplicationQuit");
		}
	}

	public string Show () {
		StringBuilder screen = new StringBuilder ();
		screen.AppendLine (string.Format ("[{0}]  average length {1}  average frequency {2}  chart {3}",
			Label (main.startButton).text, main.averageLength.text, main.averageFrequnce.text, main.chartIntervalText.text));
		if (main.confirmDeletePanel.activeSelf) {
			screen.AppendLine (main.labelAreYouSure.text + " [" + Label (main.labelYes).text + "] [" + Label (main.labelNo).text + "]");
		}
		screen.AppendLine (string.Join ("\t", "#", main.labelTime.text, main.labelLength.text, main.labelFrequency.text));
		for (int i = 0; i < rows.childCount; i++) {
			CellInfo cell = rows.GetChild (i).GetComponent<CellInfo> ();
			screen.AppendLine (string.Join ("\t", i + 1, cell.startTimeText.text, cell.lengthText.text, cell.frequencyText.text,
				cell.detailPanel.activeSelf ? "(editing)" : ""));
		}
		foreach (Vector2[] line in VectorLine.drawn.Values) {
			screen.AppendLine ("line " + string.Join (" ", line.Select (p => string.Format ("({0:0},{1:0})", p.x, p.y))));
		}
		return screen.ToString ();
	}

	public static Text Label (Button button) {
		return button.transform.FindChild ("Text").GetComponent<Text> ();
	}

	public static void Main () {
		Host host = new Host ();
		Console.Write (host.Show ());
		string command;
		// The loop ends at the end of input or on "quit", and either way Quit runs.
		while ((command = Console.ReadLine ()) != null && command.Trim () != "quit") {
			Console.Write (host.Tap (command));
		}
		host.Quit ();
	}
}
