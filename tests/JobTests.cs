/*
 * Drives the app through the host with tapped commands and checks the screen text, the cells, the
 * drawn lines and the saved profile. A static host is launched once, after a two-recording profile
 * is saved, and its first screen is kept for the launch tests. The tests run one at a time under
 * the assembly-wide setting in ProfileManagerTests, so they never share the scene at the same
 * moment.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

// One scene for the whole test process: Translations' dictionary and the singleton are process-wide.
// Each test starts from an empty table, cleared as the user clears it.
public class JobTests : IDisposable
{
	/// <summary>
	/// Read once, so the times saved at launch and the times the launch test expects come from the
	/// same instant.
	/// </summary>
	static DateTime launchTime = DateTime.Now;
	static string launchScreen;
	static Host host = Launch ();

	// Launches on a saved profile of two contractions of 60 s each, 5 minutes apart.
	static Host Launch () {
		// Set before the host is built, so the stub's systemLanguage reads English when the scene
		// starts.
		CultureInfo.CurrentUICulture = new CultureInfo ("en-US");
		Profile saved = new Profile ();
		// The starts are 15 and 20 minutes back. The 5-minute gap gives the newer row a frequency
		// of 5m 00s, and the older row has no earlier one, so it shows "-".
		saved.recordings.Add (new CellData (launchTime.AddMinutes (-15), 60));
		saved.recordings.Add (new CellData (launchTime.AddMinutes (-20), 60));
		// The profile must be on disk before the host is constructed, because construction already
		// runs the first frame.
		ProfileManager.SaveGameProfile (saved);
		Host launched = new Host ();
		launchScreen = launched.Show ();
		return launched;
	}

	public JobTests () {
		// Reset on each test because KoreanShowsKoreanUnits switches the culture to Korean.
		CultureInfo.CurrentUICulture = new CultureInfo ("en-US");
		Tap ("DeleteButtonTapped");
		Tap ("YesButtonTapped");
	}

	public void Dispose () {
		// Deleted after each test, so a profile saved by one test is never loaded by the next.
		File.Delete ("Profile.dat");
	}

	static string Tap (string command) {
		return host.Tap (command);
	}

	static CellInfo Row (int number) {
		// Row numbers are 1-based, as in the host's commands; row 1 is the top child, the newest.
		return host.main.tableContentView.transform.GetChild (number - 1).GetComponent<CellInfo> ();
	}

	// Two rows: the older started a minute before the newer, which is on top.
	static void TwoContractionsAMinuteApart () {
		// The first Start/Stop pair records a row, which is then moved a minute back. The second
		// pair records the newer row, which goes on top.
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
		Tap ("ReduceMinuteFromStartTime 1");
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
	}

	static List<DateTime> SavedStartTimes () {
		// Loads from disk, so this checks what was saved rather than the table in memory.
		return ProfileManager.LoadGameProfile ().recordings.Select (r => r.startTime).ToList ();
	}

	[Fact]
	public void LaunchShowsTheSavedRowsNewestOnTopAndTheMarkings () {
		string[] lines = launchScreen.Split (Environment.NewLine);
		Assert.StartsWith ("[Start]", lines [0]);
		Assert.Equal ("#\tTime\tLength\tFrequency", lines [1]);
		Assert.Equal (string.Format ("1\t{0:HH:mm}\t1m 00s\t5m 00s\t", launchTime.AddMinutes (-15)), lines [2]);
		Assert.Equal (string.Format ("2\t{0:HH:mm}\t1m 00s\t-\t", launchTime.AddMinutes (-20)), lines [3]);
		Assert.Contains ("line (30,200) (310,200)", lines);
		Assert.Contains ("line (30,160) (310,160)", lines);
	}

	[Fact]
	public void AveragesCountOnlyTheRecordingsWithAFrequency () {
		// Both recordings last 60 s, so the average length is 1m 00s. Only the newer one has a
		// frequency, so the average frequency is its 5m 00s.
		Assert.StartsWith ("[Start]  average length 1m 00s  average frequency 5m 00s", launchScreen);
	}

	[Fact]
	public void StartThenStopTimesARowAndSavesIt () {
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
		Tap ("ReduceMinuteFromStartTime 1");

		// Row 1 is now the running recording. Its length shows as a clock, and its frequency is
		// the minute since the row that was moved back.
		Tap ("StartButtonTapped");
		Text button = Host.Label (host.main.startButton);
		Assert.Equal ("Stop", button.text);
		Assert.Equal (UnityEngine.Color.red, button.color);
		Assert.True (host.main.exerciseImage.gameObject.activeSelf);
		Assert.Matches (@"^\d\d:\d\d:\d\d$", Row (1).lengthText.text);
		Assert.Equal ("1m 00s", Row (1).frequencyText.text);

		Tap ("StartButtonTapped");
		Assert.Equal ("Start", button.text);
		Assert.Equal (UnityEngine.Color.green, button.color);
		Assert.Equal ("0m 00s", Row (1).lengthText.text);
		// The profile keeps the oldest first, the reverse of the table's order.
		Assert.Equal (new List<DateTime> { Row (2).StartTime, Row (1).StartTime }, SavedStartTimes ());
	}

	[Fact]
	public void EditsKeepTheirBoundsAndAMinuteBackReSortsAndScrolls () {
		// While a recording runs, tapping its row leaves the detail panel closed.
		Tap ("StartButtonTapped");
		Tap ("ToggleDetailPanel 1");
		Assert.False (Row (1).detailPanel.activeSelf);
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");

		// Opening one row's panel closes the other.
		Tap ("ToggleDetailPanel 2");
		Tap ("ToggleDetailPanel 1");
		Assert.True (Row (1).detailPanel.activeSelf);
		Assert.False (Row (2).detailPanel.activeSelf);

		// The length stops at zero, and the next tap cannot move the start time past now.
		Tap ("ReduceSecondToElapsedTime 1");
		Assert.Equal (0, Row (1).ElapsedTime);
		Tap ("AddSecondToStartTime 1");
		Assert.True (Row (1).StartTime <= DateTime.Now);

		CellInfo newest = Row (1);
		Assert.Equal (1, host.main.scrollBar.value);
		Tap ("ReduceMinuteFromStartTime 1");
		Assert.Same (newest, Row (2));
		// The moved row is now second. The row on top started 59 to 60 seconds after it; the range
		// allows for a clock second passing between taps.
		Assert.InRange (Row (1).Frequency, 59, 60);
		Assert.Equal (0, host.main.scrollBar.value);

		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
		Tap ("ReduceMinuteFromStartTime 1");
		Assert.Equal (0.5f, host.main.scrollBar.value);
	}

	[Fact]
	public void DeleteInfoRemovesTheRowAndItsLineAndSaves () {
		TwoContractionsAMinuteApart ();
		CellInfo newest = Row (1);
		int lines = VectorLine.drawn.Count;

		Tap ("DeleteInfo 2");
		// Deleting the older row leaves the newest with no earlier recording, so its frequency
		// turns to "-", and its chart line goes with the deleted row.
		Assert.Equal (1, host.main.tableContentView.transform.childCount);
		Assert.Same (newest, Row (1));
		Assert.Equal ("-", newest.frequencyText.text);
		Assert.Equal (lines - 1, VectorLine.drawn.Count);
		Assert.Equal (new List<DateTime> { newest.StartTime }, SavedStartTimes ());
	}

	[Fact]
	public void ClearAllAsksAndDeletesOnlyOnYes () {
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");

		// The confirm line appears in the screen text only while the panel is active.
		Assert.Contains ("Clear all?  [Yes] [No]", Tap ("DeleteButtonTapped"));
		Tap ("NoButtonTapped");
		Assert.False (host.main.confirmDeletePanel.activeSelf);
		Assert.Equal (1, host.main.tableContentView.transform.childCount);

		Tap ("DeleteButtonTapped");
		Tap ("YesButtonTapped");
		Assert.False (host.main.confirmDeletePanel.activeSelf);
		Assert.Equal (0, host.main.tableContentView.transform.childCount);
		Assert.Empty (Singleton<AppInstance>.Instance.Profile.recordings);

		// Clearing during a recording also stops it, returning the button to Start.
		Tap ("StartButtonTapped");
		Tap ("DeleteButtonTapped");
		Tap ("YesButtonTapped");
		Assert.Equal ("Start", Host.Label (host.main.startButton).text);
		Assert.Equal (0, host.main.tableContentView.transform.childCount);
	}

	[Fact]
	public void MailOpensTheTableTabSeparatedNewestFirst () {
		TwoContractionsAMinuteApart ();
		// OpenURL in the stub prints the URL, so the console is captured around the tap. It is
		// restored before asserting, so a failure cannot leave output redirected.
		TextWriter console = Console.Out;
		StringWriter output = new StringWriter ();
		Console.SetOut (output);
		Tap ("MailButtonTapped");
		Console.SetOut (console);

		// In the escaped body, %09 is a tab, %0D%0A a line break and %3A a colon; the trailing
		// NewLine comes from Console.WriteLine.
		Assert.Equal ("mailto:?subject=Birth Contraction Timer&body=Time%09Length%09Frequency%09%0D%0A"
			+ Row (1).startTimeText.text.Replace (":", "%3A") + "%090m%2000s%091m%2000s%09%0D%0A"
			+ Row (2).startTimeText.text.Replace (":", "%3A") + "%090m%2000s%09-%09%0D%0A" + Environment.NewLine, output.ToString ());
	}

	[Fact]
	public void ChartIntervalStepsRoundAndPeaksStopAtTenMinutes () {
		List<string> labels = new List<string> ();
		// Fourteen taps cover the seven-step cycle twice. The first "5m" is at index 6 at most, so
		// the eight labels read from it always fit within the fourteen.
		for (int i = 0; i < 14; i++) {
			Tap ("OnPointerDown");
			labels.Add (host.main.chartIntervalText.text);
		}
		Assert.Equal (new[] { "5m", "10m", "15m", "30m", "60m", "120m", "240m", "5m" }, labels.GetRange (labels.IndexOf ("5m"), 8));

		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
		// Twelve minutes back leaves 12 minutes between the two starts, more than the ten at which
		// peaks stop rising.
		for (int i = 0; i < 12; i++) {
			Tap ("ReduceMinuteFromStartTime 1");
		}
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
		Assert.Equal (301, VectorLine.drawn.Values.Where (p => p.Length == 3).Max (p => p [1].y));
	}

	[Fact]
	public void KoreanShowsKoreanUnits () {
		// Switched after launch; the Korean units must appear on the next taps.
		CultureInfo.CurrentUICulture = new CultureInfo ("ko-KR");
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
		Tap ("OnPointerDown");
		Assert.Equal ("0분 00초", Row (1).lengthText.text);
		Assert.EndsWith ("분", host.main.chartIntervalText.text);
	}

	[Fact]
	public void QuitSavesTheProfile () {
		Tap ("StartButtonTapped");
		Tap ("StartButtonTapped");
		Tap ("ReduceMinuteFromStartTime 1");
		// Quit sends OnApplicationQuit, after which the minute-back edit must be on disk.
		host.Quit ();
		Assert.Equal (new List<DateTime> { Row (1).StartTime }, SavedStartTimes ());
	}
}
