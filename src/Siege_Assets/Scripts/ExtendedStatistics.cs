/*
 * Shows a statistics panel for one game mode. show picks one of three layouts by mode name, fills
 * two text columns, and slides the panel in over a darkening backdrop; hide slides it out and then
 * deactivates it. Labels go in statsCats and values in statsVats, one per line, so the columns
 * line up only while both keep the same row order and count. Values come partly from the passed
 * Statistics texts and partly from per-mode counters in ObscuredPrefs. Start must run before show,
 * because it creates the audio source and sets the tall-layout flag that the setup methods read.
 */
using System;
using UnityEngine;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class ExtendedStatistics : MonoBehaviour {
	public GameObject stats;
	public Transform closeButton;
	public TextMeshPro statsCats;
	public TextMeshPro statsVats;
	public TextMeshPro modeName;
	public GameObject everything;
	public SiegeManager manager;
	public tk2dSprite fadeBG;
	public Transform content;
	/// <summary>
	/// True only when the screen's long-to-short ratio floors to 17 in tenths, as set in Start.
	/// </summary>
	private bool isTallPhone;
	public AnimationCurve contentFallIn;
	public AnimationCurve contentPullOut;
	private AudioSource audio;
	private AudioClip fx_show;
	private AudioClip fx_hide;

    private void Start() {
        // The audio source is added at runtime and routed to the manager's mixer group.
        audio = gameObject.AddComponent(typeof(UnityEngine.AudioSource)) as AudioSource;
		audio.outputAudioMixerGroup = manager.audioGroup;
		fx_show = Resources.Load("sounds/deal2") as AudioClip;
        fx_hide = Resources.Load("sounds/deal3") as AudioClip;
		int width = Screen.width;
    	int height = Screen.height;
    	float minSide = Mathf.Min(width, height);
    	float maxSide = Mathf.Max(width, height);
    	float ratio = maxSide / minSide;
    	int tryRatio = Mathf.FloorToInt(ratio * 10.0f); //3:2 will be 15, 16:9 will be 17, 4:3 will be 13
    	
    	// Only a floored value of exactly 17 selects the tall layout; for example, 1125 by 2436
    	// gives 2.165, so 21, and keeps the standard layout.
    	isTallPhone = false;
    	if (tryRatio == 15) {
    		
    	}
    	else if (tryRatio == 17) {
    		isTallPhone = true;
    	}
    	else if (tryRatio == 13) {
    		
    	}
	}
	
    public void show(Statistics statistics) {
        audio.PlayOneShot(fx_show);
        // The mode name chooses the layout: cribbage, vegas and grit have their own, and every
        // other name uses the normal one.
        if (statistics.modeName == "cribbage")
            setupCribbage(statistics);
        else if (statistics.modeName == "vegas" || statistics.modeName == "grit")
            setupVegas(statistics);
        else
            setupNormal(statistics);


        everything.SetActive(true);
        // The content restarts 18 units above its rest position each time, so the slide-in always
        // begins from the same spot even if a hide tween was midway.
        Vector3 pos = content.localPosition;
    	pos.y = 18;
    	content.localPosition = pos;
    	
        LeanTween.cancel(content.gameObject);
        LeanTween.moveLocalY(content.gameObject, 0, 0.6f).setEase(contentFallIn);
        
        // The backdrop alpha restarts at 0 and rises to 0.8 over half a second.
        fadeBG.color = new Color(0, 0, 0, 0);
        LeanTween.cancel(fadeBG.gameObject);
        LeanTween.value(fadeBG.gameObject, fadeBG.color, new Color(0,0,0,0.8f), 0.5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate( (Color val) => {
            fadeBG.color = val;
		});
    }

    public void hide() {
        audio.PlayOneShot(fx_hide);
        LeanTween.cancel(content.gameObject);
        // The content moves to 19 rather than 18, and setInactive runs only when this move
        // finishes, so the panel stays active through the 0.7 s slide.
        LeanTween.moveLocalY(content.gameObject, 19, 0.7f).setEase(contentPullOut).setOnComplete(setInactive);
        LeanTween.cancel(fadeBG.gameObject);
        // This fade starts from the backdrop's current color, so hiding in the middle of a fade
        // does not jump.
        LeanTween.value(fadeBG.gameObject, fadeBG.color, new Color(0,0,0,0), 0.8f).setEase(LeanTweenType.easeOutCubic).setOnUpdate( (Color val) => {
            fadeBG.color = val;
		});
    }

    private void setInactive() {
        everything.SetActive(false);
    }
    
    /// <summary>
    /// Lays out and fills the panel for modes without their own layout: the stats block and close
    /// button take tall or standard heights, and the columns sit at fixed x positions.
    /// </summary>
    public void setupNormal(Statistics statistics) {
	    Vector3 statPos = stats.transform.localPosition;
		if (isTallPhone) {
			statPos.y = 0.62f;
		}else{
			statPos.y = -0.14000005f;
		}
	    
	    // The label and value columns stay 0.97 apart here and in every band of setupVegas.
	    statsCats.transform.localPosition = statsCats.transform.localPosition.MoveXTo(1.48f);
    	statsVats.transform.localPosition = statsVats.transform.localPosition.MoveXTo(2.45f);
    	
	    stats.transform.localPosition = statPos;

		Vector3 closePos = closeButton.localPosition;
		if (isTallPhone) {
			closePos.y = 2.85f;
		}else{
			closePos.y = 3.59f;
		}
		closeButton.localPosition = closePos;


        // The <size=80%> tag shrinks every following row, so the eight hand counters print smaller
        // than the six main rows.
        statsCats.text = "Best Score\nBest Time\nLifetime Clears\nTotal Games Completed\nLeast Turns To Win\nLeast Trashes To Win\n<size=80%>";
        // On the tall layout both columns add one blank line at the same point, which keeps label
        // and value rows paired.
        if (isTallPhone) {
        	statsCats.text += "\n";
        }
        statsCats.text += "Total Pairs\nTotal 3 Card Straights\nTotal Three Of A Kinds\nTotal 5 Card Straights\nTotal Full Houses\nTotal Flushes\nTotal Four Of A Kinds\nTotal Straight Flushes";
        
        statsVats.text = string.Empty;
        // Values are appended in label order, and every main row except turns takes its text from
        // the Statistics object.
        statsVats.text += statistics.tx_score.text + "\n";
        statsVats.text += statistics.tx_time.text + "\n";
        statsVats.text += statistics.tx_clears.text + "\n";
        statsVats.text += statistics.tx_totalGames.text + "\n";
        
        // 99999 is the default when nothing is stored, and exactly that value prints as n/a; a
        // stored count such as 42 prints as is.
        int turnsForWin = ObscuredPrefs.GetInt("numTurns_" + statistics.modeName, 99999);
		if (turnsForWin != 99999)
			statsVats.text += turnsForWin + "\n";
		else
			statsVats.text += "n/a\n";
		
        statsVats.text += statistics.tx_leastTrashes.text + "\n<size=80%>";
        if (isTallPhone) {
        	statsVats.text += "\n";
        }
        
        // Each counter is read per mode under its prefix plus the mode name, for example
        // nPair_single, and a missing key prints 0.
        statsVats.text += ObscuredPrefs.GetInt("nPair_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n3Str_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n3Kind_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n5Str_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nFull_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nFlush_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n4Kind_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nStrFlush_" + statistics.modeName, 0) + "\n";
        
        // Only single and double set a title here, so any other name leaves modeName showing
        // whatever it held before.
        if (statistics.modeName == "single")
            modeName.text = "Single Deck Mode Statistics";
        else if (statistics.modeName == "double")
            modeName.text = "Double Deck Mode Statistics";
    }
    
    /// <summary>
    /// Builds the same rows as setupNormal under money labels, but the column x positions shift
    /// left as the longer of the score and clears texts grows.
    /// </summary>
    public void setupVegas(Statistics statistics) {
	    Vector3 statPos = stats.transform.localPosition;
		if (isTallPhone) {
			statPos.y = 0.62f;
		}else{
			statPos.y = -0.14000005f;
		}
	    
	    // maxLength is the longer of the two texts; for example, 9 characters falls in the
	    // 8-or-more band and gives 1.06 and 2.03, while 4 or fewer keeps the normal 1.48 and 2.45.
	    int maxLength = 0;
	    if (statistics.tx_score.text.Length > maxLength)
	    	maxLength = statistics.tx_score.text.Length;
	    if (statistics.tx_clears.text.Length > maxLength)
	    	maxLength = statistics.tx_clears.text.Length;
	    
	    if (maxLength > 10) {
		    statsCats.transform.localPosition = statsCats.transform.localPosition.MoveXTo(0.65f);
	    	statsVats.transform.localPosition = statsVats.transform.localPosition.MoveXTo(1.62f);
	    }
	    else if (maxLength >= 8) {
		    statsCats.transform.localPosition = statsCats.transform.localPosition.MoveXTo(1.06f);
	    	statsVats.transform.localPosition = statsVats.transform.localPosition.MoveXTo(2.03f);
	    }
	    else if (maxLength > 4) {
		    statsCats.transform.localPosition = statsCats.transform.localPosition.MoveXTo(1.29f);
	    	statsVats.transform.localPosition = statsVats.transform.localPosition.MoveXTo(2.26f);
	    }
	    else {
	    	statsCats.transform.localPosition = statsCats.transform.localPosition.MoveXTo(1.48f);
    		statsVats.transform.localPosition = statsVats.transform.localPosition.MoveXTo(2.45f);
    	}
    	
	    stats.transform.localPosition = statPos;

		Vector3 closePos = closeButton.localPosition;
		if (isTallPhone) {
			closePos.y = 2.85f;
		}else{
			closePos.y = 3.59f;
		}
		closeButton.localPosition = closePos;
		
        // The labels are money-themed, but the values still come from the score, time, clears and
        // total-games texts, in that order.
        statsCats.text = "Highest Bank\nBiggest Win\nLifetime Winnings\nTotal Games Completed\nLeast Turns To Win\nLeast Trashes To Win\n<size=80%>";
        if (isTallPhone) {
        	statsCats.text += "\n";
        }
        statsCats.text += "Total Pairs\nTotal 3 Card Straights\nTotal Three Of A Kinds\nTotal 5 Card Straights\nTotal Full Houses\nTotal Flushes\nTotal Four Of A Kinds\nTotal Straight Flushes";
        
        statsVats.text = string.Empty;
        statsVats.text += statistics.tx_score.text + "\n";
        statsVats.text += statistics.tx_time.text + "\n";
        statsVats.text += statistics.tx_clears.text + "\n";
        statsVats.text += statistics.tx_totalGames.text + "\n";
        
        int turnsForWin = ObscuredPrefs.GetInt("numTurns_" + statistics.modeName, 99999);
		if (turnsForWin != 99999)
			statsVats.text += turnsForWin + "\n";
		else
			statsVats.text += "n/a\n";
        statsVats.text += statistics.tx_leastTrashes.text + "\n<size=80%>";
        if (isTallPhone) {
        	statsVats.text += "\n";
        }
        
        statsVats.text += ObscuredPrefs.GetInt("nPair_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n3Str_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n3Kind_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n5Str_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nFull_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nFlush_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n4Kind_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nStrFlush_" + statistics.modeName, 0) + "\n";
        
        // Any mode routed here other than vegas gets the True Grit title.
        if (statistics.modeName == "vegas")
            modeName.text = "Vegas Mode Statistics";
        else
            modeName.text = "True Grit Mode Statistics";
    }
    
    /// <summary>
    /// The cribbage layout sits higher than the other two, leaves the close button where it is, and
    /// adds a Fifteens row.
    /// </summary>
    public void setupCribbage(Statistics statistics) {
    	Vector3 statPos = stats.transform.localPosition;
		if (isTallPhone) {
			statPos.y = 1.25f;
		}else{
			statPos.y = 0.29f;
		}
	    stats.transform.localPosition = statPos;
	    
	    statsCats.transform.localPosition = statsCats.transform.localPosition.MoveXTo(1.48f);
    	statsVats.transform.localPosition = statsVats.transform.localPosition.MoveXTo(2.45f);
    	
        statsCats.text = "Best Score\nBest Time\nLifetime Clears\nTotal Games Completed\nLeast Turns To Win\nLeast Trashes To Win\n<size=80%>";
        if (isTallPhone) {
        	statsCats.text += "\n";
        }
        // Total Fifteens is third among the counter labels, matching the n15_ value read third
        // below.
        statsCats.text += "Total Pairs\nTotal 3 Card Straights\nTotal Fifteens\nTotal Three Of A Kinds\nTotal 5 Card Straights\nTotal Full Houses\nTotal Flushes\nTotal Four Of A Kinds\nTotal Straight Flushes";
        
        statsVats.text = string.Empty;
        statsVats.text += statistics.tx_score.text + "\n";
        statsVats.text += statistics.tx_time.text + "\n";
        statsVats.text += statistics.tx_clears.text + "\n";
        statsVats.text += statistics.tx_totalGames.text + "\n";
        
        int turnsForWin = ObscuredPrefs.GetInt("numTurns_" + statistics.modeName, 99999);
		if (turnsForWin != 99999)
			statsVats.text += turnsForWin + "\n";
		else
			statsVats.text += "n/a\n";
        statsVats.text += statistics.tx_leastTrashes.text + "\n<size=80%>";
        if (isTallPhone) {
        	statsVats.text += "\n";
        }
        
        statsVats.text += ObscuredPrefs.GetInt("nPair_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n3Str_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n15_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n3Kind_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n5Str_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nFull_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nFlush_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("n4Kind_" + statistics.modeName, 0) + "\n";
        statsVats.text += ObscuredPrefs.GetInt("nStrFlush_" + statistics.modeName, 0) + "\n";
    
        modeName.text = "Fifteens Mode Statistics";
    }
}
