/*
 * Runs the main screen. It starts and stops the timer that creates recordings, keeps one pooled
 * table row per recording, draws a chart of recent recordings, shows averages, and mails or clears
 * all records. Recordings live in the shared Profile list, which RecalculateFrequencies sorts by
 * start time before ReloadTable lays out the rows newest first, so edits call them in that order.
 * Rows come from a pool of prefab instances in which an unparented row counts as free. Update
 * refreshes the running row from the clock and redraws each chart line every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine.UI;
using System;
using Vectrosity;

public class MainScript : MonoBehaviour
{
    public Text labelTime;
    public Text labelLength;
    public Text labelFrequency;
    public Text labelAverage5;
    public Text labelMaxFrequency;
    public Text labelTapIntervall;
    public Text label5mMarking;
    public Text label3mMarking;
    public Text debugLabel;

    public Text labelAreYouSure;
    public Button labelYes;
    public Button labelNo;

    public Button startButton;
    public Button sendMailButton;
    public Button deleteAllRecordsButton;

    /// <summary>
    /// Flipped only by StartButtonTapped; TimerIsActive instead reports whether a running row
    /// exists.
    /// </summary>
    private bool isTimerActive;

    public bool TimerIsActive { get { return ActiveCell != null; } }

    public GameObject tabelCellPrefab;

    public GameObject chartTop;
    public GameObject chartBottom;
    public CellInfo ActiveCell;
    public GameObject tableContentView;
    public GameObject hostpitalImage;
    public Text marking5m;
    public Text marking3m;
    public Text chartIntervalText;

    public Image exerciseImage;
    public Text averageLength;
    public Text averageFrequnce;

    public ScrollRect scrollView;
    public Scrollbar scrollBar;

    /// <summary>
    /// Minutes of history across the chart's width, chosen by intervalState.
    /// </summary>
    private float chartInterval = 5;
    /// <summary>
    /// Left margin of the chart in screen pixels, used by the axes and by every value line.
    /// </summary>
    private float chartXOffset = 25;
    private int intervalState;

    VectorLine chartYAxis;
    VectorLine chartXAxis;
    VectorLine chart5mMarking;
    VectorLine chart3mMarking;
    /// <summary>
    /// One three-point chart line per row, created lazily in UpdateLines and destroyed in
    /// DeleteCellInfo.
    /// </summary>
    Dictionary<CellInfo, VectorLine> chartVectors = new Dictionary<CellInfo, VectorLine>();

    public GameObject confirmDeletePanel;

    Color chartValueLineColor = new Color(255 /255f, 127/255f, 0.26953125f, 1);
    Color chartAxisColor = Color.white;
    Color chartIndicatorAxisColor = Color.white;
    Color chartLineColor = Color.white;

    public Material dottedLineMaterial;
    
    // List of all cell instances
    List<CellInfo> allCells = new List<CellInfo>();
    
    /// <summary>
    /// Language comes first because the start button text is read from it. Rows are then bound to
    /// the saved recordings, and only after that are frequencies and the table computed.
    /// </summary>
    void Start ()
    {
		InitializeLanguage ();

        // add some more cells, just to make it faster later
		AddMoreCells ();
		
		Profile profile = Singleton<AppInstance>.Instance.Profile;
		foreach ( CellData cellData in profile.recordings ) {
			GenerateCellInfo (cellData);
		}

        int chartUpperBoundsScreen = (int)Camera.main.WorldToScreenPoint(chartTop.transform.position).y;
        int chartLowerBoundsScreen = (int)Camera.main.WorldToScreenPoint(chartBottom.transform.position).y;
		// The chart maps a frequency of 600 s to full height, so the 3 and 5 minute guides sit at
		// 30% and 50% of it.
		int chartHeightIn3Minutes = (int)(Mathf.Abs( chartUpperBoundsScreen - chartLowerBoundsScreen ) * 0.3f);
		int chartHeightIn5Minutes = (int)(Mathf.Abs( chartUpperBoundsScreen - chartLowerBoundsScreen ) * 0.5f);

		chartYAxis = VectorLine.SetLine(chartAxisColor, new Vector2[] { new Vector2(chartXOffset, chartLowerBoundsScreen), new Vector2(chartXOffset, chartUpperBoundsScreen) } );
		chartYAxis.lineWidth = 0.1f;
		
		chartXAxis = VectorLine.SetLine(chartAxisColor, new Vector2[] { new Vector2(chartXOffset, chartLowerBoundsScreen), new Vector2(Screen.width-10, chartLowerBoundsScreen)} );
		
		Vector2[] markingPoints = new Vector2[2];
		markingPoints[0] = new Vector2(chartXOffset + 5, chartLowerBoundsScreen + chartHeightIn5Minutes);
		markingPoints[1] = new Vector2(Screen.width-10, chartLowerBoundsScreen + chartHeightIn5Minutes);
		chart5mMarking = new VectorLine("5Marking", markingPoints, chartIndicatorAxisColor, dottedLineMaterial, 2.0f);
		chart5mMarking.capLength = 4;
		chart5mMarking.textureScale = 5.4f;
		chart5mMarking.Draw ();
		markingPoints[0] = new Vector2(chartXOffset + 5, chartLowerBoundsScreen + chartHeightIn3Minutes);
		markingPoints[1] = new Vector2(Screen.width-10, chartLowerBoundsScreen + chartHeightIn3Minutes);
		chart3mMarking = new VectorLine("3Marking", markingPoints,
		                                chartIndicatorAxisColor, dottedLineMaterial, 2.0f);
		chart3mMarking.capLength = 4;
		chart3mMarking.textureScale = 5.4f;
		chart3mMarking.Draw ();

		// Midpoint between the two guides, e.g. with a 400 px chart: 3 m at +120, 5 m at +200,
		// image at +160.
		float centerOfLowerArea3m = Camera.main.ScreenToWorldPoint(new Vector3(0, (chartLowerBoundsScreen +
		                                                                       chartHeightIn3Minutes + Mathf.Abs( chartHeightIn5Minutes - chartHeightIn3Minutes )/2 ), 0)).y;
		float centerOfLowerArea5m = Camera.main.ScreenToWorldPoint(new Vector3(0, (chartLowerBoundsScreen +
		                                                                       chartHeightIn5Minutes ), 0)).y;
		float centerOfLowerArea3mAnd5m = Camera.main.ScreenToWorldPoint(new Vector3(0, (chartLowerBoundsScreen +
		                                                                       chartHeightIn3Minutes), 0)).y;

        hostpitalImage.transform.position = new Vector3(hostpitalImage.transform.position.x,
		                                                centerOfLowerArea3m, 0);
		marking5m.transform.position = new Vector3(marking5m.transform.position.x, centerOfLowerArea5m, 0);
		marking3m.transform.position = new Vector3(marking3m.transform.position.x, centerOfLowerArea3mAnd5m, 0);
		exerciseImage.gameObject.SetActive( false );
        UpdateChartInterval ();
		RecalculateFrequencies ();
		ReloadTable ();
        debugLabel.text += "Initialized";
    }

    void InitializeLanguage ()
    {
		Translations.LoadTranslations();
		startText = Translations.GetTranslation("LOC_START");
		stopText = Translations.GetTranslation("LOC_STOP");

		Text startButtonText = GetText (startButton);
		startButtonText.text = startText;

		labelAreYouSure.text = Translations.GetTranslation ("LOC_CLEARALL");
		Text yesText = GetText(labelYes);
		yesText.text = Translations.GetTranslation ("LOC_YES");
		Text noText = GetText(labelNo);
		noText.text = Translations.GetTranslation ("LOC_NO");

		labelTime.text = Translations.GetTranslation ("LOC_TIME");
		labelLength.text = Translations.GetTranslation ("LOC_LENGTH");
		labelFrequency.text = Translations.GetTranslation ("LOC_FREQUENCE");
		labelAverage5.text = Translations.GetTranslation ("LOC_AVERAGE5");
		labelMaxFrequency.text = Translations.GetTranslation ("LOC_FREQUENCY");
		labelTapIntervall.text = Translations.GetTranslation ("LOC_TAPINTERVAL");

		label5mMarking.text = "5m";
		label3mMarking.text = "3m";

		if (Translations.GetTranslation("LOC_LANGUAGE").Equals("KOREA")) {
			label5mMarking.text = "5분";
			label3mMarking.text = "3분";
		}
		else if ( Translations.GetTranslation("LOC_LANGUAGE").Equals("KINA") || Translations.GetTranslation("LOC_LANGUAGE").Equals("JAPAN")  ) {
			label5mMarking.text = "5分";
			label3mMarking.text = "3分";
		}
        debugLabel.text += "Language";
    }

    /// <summary>
    /// Resets only rows that belong to a recording, collapsing their detail panels.
    /// </summary>
    public void CloseAllDetailPanels(){
		Profile profile = Singleton<AppInstance>.Instance.Profile;
		foreach ( CellData cellData in profile.recordings ) {
			cellData.cellInfo.Reset ();
		}
	}

	/// <summary>
	/// Sorting in place matters: CalculateAverages, ReloadTable, StartButtonTapped and the mail
	/// export all treat the last entry as the newest.
	/// </summary>
	public void RecalculateFrequencies() {
		// order by startTime
		Singleton<AppInstance>.Instance.Profile.recordings.Sort ( (a, b) => a.startTime.CompareTo(b.startTime));

		DateTime previousEntryStartTime = DateTime.MinValue;
		bool isFirst = true;

		foreach ( CellData cellData in Singleton<AppInstance>.Instance.Profile.recordings ) {
			if (isFirst) {
				cellData.cellInfo.Frequency = 0;
				isFirst = false;
				previousEntryStartTime = cellData.startTime;
			}
			else {
				// Equals this start minus the previous start, e.g. 10:00:00 then 10:03:30 gives
				// 210 s.
				cellData.cellInfo.Frequency = -(float)(previousEntryStartTime - cellData.cellInfo.StartTime).TotalSeconds ;
				previousEntryStartTime = cellData.startTime;
			}
		}

		ReloadTable ();
	}
	
	/// <summary>
	/// Links data and row both ways; rows reach their data and MainScript reaches rows through this
	/// link.
	/// </summary>
	public void GenerateCellInfo(CellData d) {
		CellInfo newCell = GetNewCell ();
		d.cellInfo = newCell;
		newCell.data = d;			
	}
	
	/// <summary>
	/// Adds ten inactive, unparented rows, which GetNewCell treats as free.
	/// </summary>
	private void AddMoreCells() {
		for ( int i = 0; i < 10; i++ ) {
			CellInfo newCellTable = Instantiate (tabelCellPrefab).GetComponent<CellInfo>();
			newCellTable.gameObject.SetActive(false);
			allCells.Add(newCellTable);
		}
	}
	
	/// <summary>
	/// Returns the first unparented row attached to the table. When none is free it adds ten more
	/// and retries, which then succeeds.
	/// </summary>
	private CellInfo GetNewCell() {
		foreach ( CellInfo c in allCells ) {
			if ( c.gameObject.transform.parent == null ) {
				c.transform.SetParent(tableContentView.transform);
				c.transform.SetAsLastSibling();
				c.gameObject.SetActive(true);
				return c;
			}
		}

		AddMoreCells ();
		return GetNewCell ();
	}

	/// <summary>
	/// Returns the row to the pool by unparenting it and moving it to the end of the list. With
	/// refresh false the caller must recompute, redraw and save itself.
	/// </summary>
	public void DeleteCellInfo ( CellInfo ci, bool refresh = false ) {
		if (ci.data != null) {
			Singleton<AppInstance>.Instance.Profile.recordings.Remove (ci.data);
			ci.data = null;
			ci.transform.SetParent(null);
			ci.gameObject.SetActive(false);
			allCells.Remove(ci);
			allCells.Add (ci);
		}
		VectorLine vl = chartVectors [ci];
		VectorLine.Destroy( ref vl );
		chartVectors.Remove (ci);

		if (refresh) {
			RecalculateFrequencies ();
			UpdateLines ();
			ReloadTable();
			Singleton<AppInstance>.Instance.SaveState();
		}
	}

	#region canvas button
	
	string startText = "Start";
	string stopText = "Stop";

	Text GetText(Button b){
		return b.transform.FindChild ("Text").GetComponent<Text> ();
	}

	/// <summary>
	/// Averages over the last five recordings, skipping any with frequency 0. Gaps of 120, 180 and
	/// 0 count two entries and give "2m 30s"; with none counted, the divisor of 1 yields "0m 00s".
	/// </summary>
	public void CalculateAverages() {
		float sum = 0;
		float sumLength = 0;
		int number = 0;
		for (int i = 0; i < 5; i ++) {
			// Nothing more to calculate, fewer than 5 entries
			if (i >= Singleton<AppInstance>.Instance.Profile.recordings.Count) {
				break;
			}
			CellData cellData = Singleton<AppInstance>.Instance.Profile.recordings[Singleton<AppInstance>.Instance.Profile.recordings.Count-i-1];
			if ( cellData.cellInfo.Frequency > 0 ) {
				sum += cellData.cellInfo.Frequency;
				sumLength += cellData.elapsedTime;
				number += 1;
			}
		}

		averageFrequnce.text = CellInfo.FormatTime( sum / Mathf.Max (1, number) );
		averageLength.text = CellInfo.FormatTime ( sumLength / Mathf.Max (1, number) );
	}

	/// <summary>
	/// Stopping saves the profile, gives the finished row its final text, and adds ten rows to the
	/// pool once every pooled row holds a recording.
	/// </summary>
	public void StartButtonTapped() {
		Text startButtonText = GetText (startButton);

		if(isTimerActive) {
			iTween.ScaleFrom(startButtonText.gameObject, new Vector3(0.8f,0.8f,1), 0.6f);
			startButtonText.text = startText;
			startButtonText.color = Color.green;

			isTimerActive = false;
			SaveValues ();
			ActiveCell.UpdateUI();
			ActiveCell = null;
			CalculateAverages();

			if (allCells.Count == Singleton<AppInstance>.Instance.Profile.recordings.Count) {
				AddMoreCells ();
			}

			exerciseImage.gameObject.SetActive( false );
		} else {
			iTween.ScaleFrom(startButtonText.gameObject, new Vector3(0.8f,0.8f,1), 0.6f);
			exerciseImage.gameObject.SetActive( true );
			startButtonText.text = stopText;
			startButtonText.color = Color.red;
			
			isTimerActive = true;
			scrollBar.value = 1;
			
			// create new CellData and assign it to our data
			CellData newCellData = new CellData ();

			// NOTE NEW CELL DATA IS GENERATED HERE!!!
			ActiveCell = GetNewCell();
			ActiveCell.data = newCellData;
			newCellData.cellInfo = ActiveCell;

			ActiveCell.StartTime = DateTime.Now;
			// Measured against the last recording before the new one is added, so the gap isn't
			// taken against itself.
			if (Singleton<AppInstance>.Instance.Profile.recordings.Count > 0) {
				ActiveCell.Frequency = -(float)(Singleton<AppInstance>.Instance.Profile.recordings [Singleton<AppInstance>.Instance.Profile.recordings.Count - 1].startTime - ActiveCell.StartTime).TotalSeconds;
			}
			else {
				ActiveCell.Frequency = 0;
			}

			Singleton<AppInstance>.Instance.Profile.recordings.Add (newCellData);

			CloseAllDetailPanels();

			ReloadTable();
		}

	}
	
	/// <summary>
	/// Walking the list backwards and moving each row to the end shows the newest first. The prefab
	/// scale is reapplied because SetParent keeps world scale and so can change local scale.
	/// </summary>
	void ReloadTable()
	{
		for ( int i = Singleton<AppInstance>.Instance.Profile.recordings.Count-1; i >= 0; i-- ) {
			CellInfo ci = Singleton<AppInstance>.Instance.Profile.recordings[i].cellInfo;
			ci.transform.SetParent(tableContentView.transform);
			ci.transform.SetAsLastSibling();
			ci.transform.localScale = tabelCellPrefab.transform.localScale;
			ci.UpdateUI();
		}
		CalculateAverages ();
	}
	
	/// <summary>
	/// Positions are measured back from now, so lines drift right every frame.
	/// </summary>
	void UpdateLines()
	{
		int chartUpperBounds = (int)Camera.main.WorldToScreenPoint(chartTop.transform.position).y;
		int chartLowerBounds = (int)Camera.main.WorldToScreenPoint(chartBottom.transform.position).y;
		int chartAreaHeigth = Mathf.Abs( chartUpperBounds - chartLowerBounds );
		
		try {
			foreach( CellData cellData in Singleton<AppInstance>.Instance.Profile.recordings)
			{
				CellInfo ci = cellData.cellInfo;
				if (ci == null) {
					continue;
				}
				if( !chartVectors.ContainsKey(ci) ) {
					Vector2[] points = new Vector2[3];
					chartVectors[ci] = VectorLine.SetLine(chartValueLineColor, points);
				}

				VectorLine l = chartVectors[ci];
				
				Vector2[] p = l.points2;
				
				DateTime now = DateTime.Now;
				// Height is frequency/600, clamped to 0..1, of the chart height.
				float frequencyHeight = chartAreaHeigth * Mathf.Min( Mathf.Max(0, ci.Frequency / 600), 1 );
				
				// With a 5 minute interval, width 1000, start 150 s ago and length 30: start x
				// 525, end x 425, peak at 475.
				float start = chartXOffset + (float)(now - ci.StartTime).TotalSeconds / (chartInterval * 60 ) * Screen.width;
				float end = chartXOffset + (float)((now - ci.StartTime).TotalSeconds - ci.ElapsedTime) / (chartInterval * 60) * Screen.width;
				float mid =  start + (end-start) / 2;
				// starting x
				p[0].x = start;
				p[0].y = chartLowerBounds+1;
				
				// height
				p[1].x = mid;
				p[1].y = chartLowerBounds + frequencyHeight + 1;
				
				// end x
				p[2].x = end;
				p[2].y = chartLowerBounds + 1;
				
				chartVectors[ci].lineWidth = 2.0f;
				chartVectors[ci].points2 = p;
				chartVectors[ci].Draw();
			}
		}
		catch(Exception ex) {
			// Any failure while drawing replaces the debug label's text with the exception.
			debugLabel.text = ex.ToString();
		}
	}
	
	void SaveValues() {
		Singleton<AppInstance>.Instance.SaveState();
	}
	
	public void MailButtonTapped() {
		StringBuilder csv = new StringBuilder();
		
		// Tab-separated rows with CRLF endings, header from the localized labels, recordings
		// newest first.
		csv.Append (string.Format ("{0}\t{1}\t{2}\t\r\n", labelTime.text, labelLength.text, labelFrequency.text));
		
		foreach ( CellData cellData in Enumerable.Reverse(Singleton<AppInstance>.Instance.Profile.recordings)) {
			csv.Append (string.Format ("{0}\t{1}\t{2}\t\r\n", cellData.cellInfo.GetStartTimeAsDayClock(), cellData.cellInfo.GetLengthAsStringSimple() , cellData.cellInfo.GetFrequencyAsString() ));
		}
		
		Application.OpenURL ("mailto:?subject="+ Translations.GetTranslation("LOC_APPTITLE") +"&body=" + MyEscapeURL(csv.ToString ()));
	}
    
	string MyEscapeURL (string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}
	
	public void DeleteButtonTapped() {
		confirmDeletePanel.SetActive(true);
	}
	
	/// <summary>
	/// A running timer is stopped first, so the active row is finalized and saved before deletion.
	/// The list is emptied one entry at a time, and frequencies and the table are refreshed once at
	/// the end.
	/// </summary>
	public void YesButtonTapped() {
		confirmDeletePanel.SetActive(false);
		if (isTimerActive) {
			StartButtonTapped ();
		}

		while ( Singleton<AppInstance>.Instance.Profile.recordings.Count > 0 ) {
			DeleteCellInfo ( Singleton<AppInstance>.Instance.Profile.recordings[0].cellInfo , false );
		}
		chartVectors.Clear ();

		RecalculateFrequencies ();
		ReloadTable ();
	}
	
	public void NoButtonTapped() {
		confirmDeletePanel.SetActive(false);
	}

	#endregion

	// Update is called once per frame
	void Update ()
    {
		// Length is recomputed from the clock each frame rather than accumulated, so frame timing
		// can't make it drift.
		if (isTimerActive && ActiveCell != null ) {
			ActiveCell.ElapsedTime = (float) (DateTime.Now - ActiveCell.StartTime).TotalMilliseconds / 1000;
			ActiveCell.UpdateUI(true);
		}

		UpdateLines ();
	}

	public void OnPointerDown ()
	{
		intervalState++;
		UpdateChartInterval();
	}

	/// <summary>
	/// First sibling maps to 1 and last to 0, e.g. index 2 of 5 gives 0.5; Max(1, …) avoids
	/// dividing by zero with one row.
	/// </summary>
	public void ScrollToCellInfo( CellInfo c ) {
		scrollBar.value = 1 - (float)c.transform.GetSiblingIndex () / Mathf.Max (1, tableContentView.transform.childCount - 1);
	}

	void UpdateChartInterval () {
		// intervalState cycles 0..6, for 5, 10, 15, 30, 60, 120 and 240 minutes; past 6 it wraps
		// to 0.
		if (intervalState > 6) {
			intervalState = 0;
		}

		if (intervalState < 0) {
			intervalState = 0;
		}
		string msLabel = "m";
		if (Translations.GetTranslation("LOC_LANGUAGE").Equals("KOREA")) {
			msLabel = "분";
		}
		else if ( Translations.GetTranslation("LOC_LANGUAGE").Equals("KINA") || Translations.GetTranslation("LOC_LANGUAGE").Equals("JAPAN")  ) {
			msLabel = "分";
		}
		switch (intervalState) {
			case 0 :
				chartInterval = 5;
				chartIntervalText.text = "5" + msLabel;
				break;
			case 1:
				chartInterval = 10;
				chartIntervalText.text = "10" + msLabel;
				break;
			case 2:
				chartInterval = 15;
				chartIntervalText.text = "15" + msLabel;
				break;
			case 3:
				chartInterval = 30;
				chartIntervalText.text = "30" + msLabel;
				break;
			case 4:
				chartInterval = 60;
				chartIntervalText.text = "60" + msLabel;
				break;
			case 5:
				chartInterval = 120;
				chartIntervalText.text = "120" + msLabel;
				break;
			case 6:
				chartInterval = 240;
				chartIntervalText.text = "240" + msLabel;
				break;
			default:
				chartInterval = 5;
				chartIntervalText.text = "5m";
				break;
		}
	}
}
