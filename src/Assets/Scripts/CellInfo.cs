/*
 * Drives one table row for a recording: it reads and edits the linked CellData and formats three
 * values for the row's texts, namely start time, length, and the gap since the previous recording
 * started. It also opens and closes the row's detail panel. Edits that move a start time go back
 * through MainController, which re-sorts the recordings, recomputes frequencies and rebuilds the
 * table. Each UpdateUI call also asks MainController to recompute the averages. Frequency is never
 * derived here; MainScript sets it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class CellInfo : MonoBehaviour
{
	public Text startTimeText;
	public Text lengthText;
	public Text frequencyText;

	public CellData data;

	private float frequency;
	/// <summary>
	/// Elapsed and start time live in the shared CellData, so edits here are what gets saved, while
	/// Frequency is kept only on the row.
	/// </summary>
	public float ElapsedTime{ get{ return data.elapsedTime; } set{ data.elapsedTime = value; } }
	/// <summary>
	/// Seconds between the previous recording's start and this one's, set by MainScript; 0 for the
	/// earliest recording.
	/// </summary>
	public float Frequency{ get{ return frequency; } set{ frequency = value; } }

	public DateTime StartTime{ get{ return data.startTime; } set{ data.startTime = value; } }
	
	public bool isInEditMode;

	public GameObject detailPanel;
	public GameObject detailButton;

	public MainScript MainController;

	public void Reset(){
		isInEditMode = false;
		UpdateToggleButton ();
	}

	/// <summary>
	/// Truncates to whole minutes and seconds, e.g. 75.9 gives "1m 15s"; any negative part, e.g.
	/// -5, returns "-".
	/// </summary>
	public static string FormatTime( float time )
	{
		int seconds = (int)(time%60);
		int minutes = (int)(time/60);

		string s = string.Empty;
		if (seconds < 10) {
			s = "0";
		}

		// do not show negative values
		if (minutes < 0 || seconds < 0) {
			return "-";
		}

		string msLabel = "m";
		string secLabel = "s";

		// When the LOC_LANGUAGE translation is KOREA, KINA or JAPAN, the m and s unit labels are
		// replaced by the characters below.
		if (Translations.GetTranslation("LOC_LANGUAGE").Equals("KOREA")) {
			msLabel = "분";
			secLabel = "초";
		}
		else if ( Translations.GetTranslation("LOC_LANGUAGE").Equals("KINA") || Translations.GetTranslation("LOC_LANGUAGE").Equals("JAPAN")  ) {
			msLabel = "分";
			secLabel = "秒";
		}
		
		return string.Format (  "{0}{1} {2}{3}{4}",
		                      minutes,
		                      msLabel,
		                      s, seconds,
		                      secLabel);
	}
	
	public void ToggleEditMode()
	{
		isInEditMode = !isInEditMode;
		UpdateUI ();
	}

	/// <summary>
	/// Fixed-width clock with hundredths, e.g. 65.25 s gives minutes 1, seconds 5, hundredths 25,
	/// so "01:05:25"; MainScript shows this only while the timer runs.
	/// </summary>
	public string GetLengthAsString(){
		int seconds = (int)(data.elapsedTime%60);
		int minutes = (int)(data.elapsedTime/60);
		int hundredths = (int)((data.elapsedTime - seconds - minutes * 60) * 100);
		
		string s = string.Empty;
		if (seconds < 10) {
			s = "0";
		}

		string h = string.Empty;
		if (hundredths < 10) {
			h = "0";
		}

		string m = string.Empty;
		if (minutes < 10) {
			m = "0";
		}

		return string.Format (  "{0}{1}:{2}{3}:{4}{5}",
		                      m,
		                      minutes,
		                      s, seconds,
		                      h, hundredths);
	}

	public string GetLengthAsStringSimple(){
		int seconds = (int)(data.elapsedTime%60);
		int minutes = (int)(data.elapsedTime/60);

		string s = string.Empty;
		if (seconds < 10) {
			s = "0";
		}

		string msLabel = "m";
		string secLabel = "s";

		if (Translations.GetTranslation("LOC_LANGUAGE").Equals("KOREA")) {
			msLabel = "분";
			secLabel = "초";
		}
		else if ( Translations.GetTranslation("LOC_LANGUAGE").Equals("KINA") || Translations.GetTranslation("LOC_LANGUAGE").Equals("JAPAN")  ) {
			msLabel = "分";
			secLabel = "秒";
		}

		return string.Format (  "{0}{1} {2}{3}{4}",
		                      minutes,
		                      msLabel,
		                      s, seconds,
		                      secLabel);
	}

	public string GetStartTimeAsDayClock(){
		return  string.Format ( "{0:HH:mm}", data.startTime );
	}

	/// <summary>
	/// Zero means no previous recording, so the earliest row shows "-" instead of "0m 00s".
	/// </summary>
	public string GetFrequencyAsString(){

		int seconds = (int)(frequency%60);
		int minutes = (int)(frequency/60);

		if ( minutes == 0 && seconds == 0 ) {
			return "-";
		}

		string s = string.Empty;
		if (seconds < 10) {
			s = "0";
		}

		// do not show negative values
		if (minutes < 0 || seconds < 0) {
			return "-";
		}

		string msLabel = "m";
		string secLabel = "s";

		if (Translations.GetTranslation("LOC_LANGUAGE").Equals("KOREA")) {
			msLabel = "분";
			secLabel = "초";
		}
		else if ( Translations.GetTranslation("LOC_LANGUAGE").Equals("KINA") || Translations.GetTranslation("LOC_LANGUAGE").Equals("JAPAN")  ) {
			msLabel = "分";
			secLabel = "秒";
		}

		return string.Format (  "{0}{1} {2}{3}{4}",
		                      minutes,
		                      msLabel,
		                      s, seconds,
		                      secLabel);
	}

	/// <summary>
	/// Pass true only for the running row so its length shows hundredths; otherwise minutes and
	/// seconds.
	/// </summary>
	public void UpdateUI(bool isActive = false)
	{
		if (isActive) {
			lengthText.text = GetLengthAsString ();		
		}
		else {
			lengthText.text = GetLengthAsStringSimple();
		}

		startTimeText.text = GetStartTimeAsDayClock ();
		frequencyText.text = GetFrequencyAsString();

		MainController.CalculateAverages ();
	}

	// Use this for initialization
	void Start () {
		detailPanel.SetActive(isInEditMode);
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void DeleteInfo()
	{
		MainController.DeleteCellInfo(this, true);
	}

	/// <summary>
	/// Keeps start plus length from passing the current time: at 10:00:50 with start 10:00:00 and
	/// length becoming 51, start moves back to 09:59:59.
	/// </summary>
	public void AddSecondToElapsedTime() {
		data.elapsedTime += 1;

		if (data.startTime.AddSeconds( data.elapsedTime ) > DateTime.Now) {
			data.startTime = DateTime.Now.AddSeconds( -ElapsedTime );
		}
		
		UpdateUI();
	}
	
	public void ReduceSecondToElapsedTime() {
		data.elapsedTime -= 1;

		if ( data.elapsedTime < 0 ) {
			data.elapsedTime = 0;
		}
		
		UpdateUI();
	}
	
	/// <summary>
	/// After the start time moves, MainController re-sorts the recordings and recomputes every gap,
	/// because this row's neighbours may change.
	/// </summary>
	public void AddSecondToStartTime() {
		data.startTime = data.startTime.AddSeconds(1);

		if (data.startTime.AddSeconds( data.elapsedTime ) > DateTime.Now) {
			data.startTime = DateTime.Now.AddSeconds( -ElapsedTime );
		}

		MainController.RecalculateFrequencies ();
		UpdateUI();
	}
	
	public void AddMinuteToStartTime() {
		data.startTime = data.startTime.AddMinutes(1);

		if (data.startTime.AddSeconds (data.elapsedTime) > DateTime.Now) {
			data.startTime = DateTime.Now.AddSeconds(-ElapsedTime);
		}

		MainController.RecalculateFrequencies ();
		UpdateUI();
		// The rebuilt table may have moved this row, so scroll back to it.
		MainController.ScrollToCellInfo (this);
	}
	
	/// <summary>
	/// Moving earlier can't push the end past now, so no clamp is needed here.
	/// </summary>
	public void ReduceMinuteFromStartTime() {
		data.startTime = data.startTime.AddMinutes(-1);
		MainController.RecalculateFrequencies ();
		UpdateUI();
		MainController.ScrollToCellInfo (this);
	}
	
	public void ToggleDetailPanel() {
		if ( MainController.TimerIsActive ) {
			return;
		}

		// Captured before CloseAllDetailPanels, which resets every recording's row including this
		// one, and then restored so only this row ends up toggled.
		bool wasInEditMode = !isInEditMode;
		MainController.CloseAllDetailPanels ();
		isInEditMode = wasInEditMode;

		UpdateToggleButton ();
	}

	/// <summary>
	/// Requires a LayoutElement on the same object; the row grows to 180 when open and shrinks to
	/// 69 when closed.
	/// </summary>
	void UpdateToggleButton() {
		LayoutElement layoutElement = GetComponent<LayoutElement> ();

		detailPanel.SetActive (isInEditMode);

		if (isInEditMode) {
			iTween.RotateTo(detailButton, new Vector3(0,0,-90), 0.2f);
			layoutElement.preferredHeight = 180;
		} else {
			iTween.RotateTo(detailButton, new Vector3(0,0,0), 0.2f);	
			layoutElement.preferredHeight = 69;
		}
		
		UpdateUI ();
	}
}
