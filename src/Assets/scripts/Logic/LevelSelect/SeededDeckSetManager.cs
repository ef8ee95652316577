/*
 * Drives the seeded-deck level picker, which has 1000 levels per mode ("single" or "double") shown
 * 20 to a page. Start loads each mode's completion record from saved prefs. init then picks the
 * record for the mode and reopens the last saved page, filling each tile with its level index and
 * completed mark. A tile click calls loadLevel, which hands a seed to the SiegeManager, and
 * completedLevel records a win, saves it and moves the seed on.
 */
using UnityEngine;

#region Saved Sets

[System.Serializable]
public class CompletedSeedSet {
	public bool[] levels;
	public int completedLevels;
	
	public CompletedSeedSet() {
		levels = new bool[1000];
		
		for( int i = 0; i < 1000; i++ ) {
			levels[ i ] = false;
		}
		
		completedLevels = 0;
	}
}

#endregion

public class SeededDeckSetManager : MonoBehaviour {
	public SiegeManager manager;
	public SeededDeckLevel[] levels;
	public TMPro.TextMeshPro setTitle;
	public TMPro.TextMeshPro amtComplete;
	public GameObject decks;
	
	public string modeName;
	
	public Transform UILeftAnchor;
	public Transform UIRightAnchor;
	
	/// <summary>
	/// Pages run from 0 to 49, and at 20 levels a page that covers indexes 0 to 999.
	/// </summary>
	private int maxPage = 49;
	private int page;
	private int curLevel;
	
	private CompletedSeedSet singleSets;
	private CompletedSeedSet doubleSets;
	private CompletedSeedSet curSet;
	
	private bool holdNextGroup;
	private bool holdPrevGroup;
	private int numPagesMoved;
	
	private void Start() {
		loadSet( "single" );
		loadSet( "double" );
	}
	
	private void loadSet( string set ) {
		if( set == "single" ) {
			// Load returns null when the key is missing, so a fresh all-false record is used
			// instead.
			singleSets = PlayerPrefsSerializer.Load<CompletedSeedSet>( "completedSets_"+set );
			if( singleSets == null ) {
				singleSets = new CompletedSeedSet();
			}
		}else if( set == "double" ) {
			doubleSets = PlayerPrefsSerializer.Load<CompletedSeedSet>( "completedSets_"+set );
			if( doubleSets == null ) {
				doubleSets = new CompletedSeedSet();
			}	
		}
	}

	private void saveSet( string set ) {
		if( set == "single" ) {
			PlayerPrefsSerializer.Save( "completedSets_"+set, singleSets );
		}else if( set == "double" ) {
			PlayerPrefsSerializer.Save( "completedSets_"+set, doubleSets );
		}
	}
	
	private void Update() {
	}
	
	public void init( string mode ) {
		setup( mode );
		gotoPage( PlayerPrefs.GetInt( "setsPage_"+modeName, 0 ) );
	}
	
	/// <summary>
	/// Start must have loaded both records first, since curSet and the count text come from the
	/// chosen one.
	/// </summary>
	public void setup( string mode ) {
		modeName = mode;
		if( modeName == "single" ) {
			curSet = singleSets;
		}else if( modeName == "double" ) {
			curSet = doubleSets;
		}
		
		amtComplete.text = curSet.completedLevels + "/" + "1000";
	}
	
	/// <summary>
	/// Clamps the page to the range 0 to maxPage and numbers the tiles in order, so page 3 gives
	/// indexes 60 to 79, shown as 61 to 80. levels should hold 20 tiles so that the last page stays
	/// within index 999. The page is saved per mode, and init reopens it.
	/// </summary>
	private void gotoPage( int page ) {
		if( page < 0 ) {
			page = 0;
		}
		if( page > maxPage ) {
			page = maxPage;
		}
		
		this.page = page;
		int curLevel = page * 20;
		
		if( modeName == "single" ) {
			setTitle.text = "Single Deck - Seeded ("+(page*20+1)+"-"+(page*20+20)+")";
		}else if( modeName == "double" ) {
			setTitle.text = "Double Deck - Seeded ("+(page*20+1)+"-"+(page*20+20)+")";
		}
		
		foreach( SeededDeckLevel lvl in levels ) {
			lvl.levelText.text = (curLevel+1)+"";
			lvl.level = curLevel;
			Debug.Log( curLevel );
			lvl.completed.SetActive( curSet.levels[curLevel] );
			curLevel++;
		}
		
		PlayerPrefs.SetInt( "setsPage_"+modeName, page );
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Double mode adds 10000 to the seed so its levels use seeds apart from single mode. For
	/// example, level 5 becomes seed 10005.
	/// </summary>
	public void loadLevel( int level ) {
		curLevel = level;
		
		if( modeName == "single" ) {
			manager.seed = level;
			manager.gotoSingleSeeded();
		}else if( modeName == "double" ) {
			manager.seed = level + 10000;
			manager.gotoDoubleSeeded();
		}
	}
	
	/// <summary>
	/// Only the first win on a level raises the count and saves. Returns false when curLevel is the
	/// last on its page (19, 39, … 999). Otherwise it moves curLevel and the seed on, so 7 becomes
	/// 8, or seed 10008 in double mode.
	/// </summary>
	public bool completedLevel() {
		if( !curSet.levels[curLevel] ) {
			curSet.completedLevels += 1;
			curSet.levels[curLevel] = true;
			saveSet( modeName );
		}
		
		setup( modeName );
		
		if( (curLevel+1)%20 == 0 ) {
			gotoPage( Mathf.FloorToInt( curLevel / 20 ) );
			return false;
		}else{
			gotoPage( Mathf.FloorToInt( curLevel / 20 ) );
			// next level
			curLevel += 1;
			manager.seed = modeName == "double" ? curLevel + 10000 : curLevel;
		}
		return true;
	}
	
	public void nextGroupFast() {
		LeanTween.moveLocalX( gameObject, UILeftAnchor.localPosition.x-3, 0.1f ).setEase( LeanTweenType.easeInCubic ).setOnComplete( nextGroupBackInFast );
	}
	
	/// <summary>
	/// Slides the panel off to the left, then nextGroupBackIn changes the page. While holdNextGroup
	/// stays set, checkForHoldNext repeats the move with 0.1s tweens until releasedButton clears
	/// the flag.
	/// </summary>
	public void nextGroup() {
		LeanTween.moveLocalX( gameObject, UILeftAnchor.localPosition.x-3, 0.3f ).setEase( LeanTweenType.easeInCubic ).setOnComplete( nextGroupBackInSlow );
		numPagesMoved = 1;
		holdNextGroup = true;
	}
	
	private void nextGroupBackInSlow() {
		nextGroupBackIn( 0.3f );
	}
	
	private void nextGroupBackInFast() {
		nextGroupBackIn( 0.1f );
	}
	
	private void nextGroupBackIn( float speed ) {
		// numPagesMoved starts at 1 and rises with each step, so the first nine steps move one
		// page each and every step from the tenth on moves five.
		if( numPagesMoved >= 10 ) {
			page += 5;
		}else{
			page += 1;
		}
		
		// gotoPage clamps the page again to maxPage and stores the final value.
		if( page > maxPage+1 ) {
			page = maxPage+1;
		}
		numPagesMoved += 1;
		setup( modeName );
		gotoPage( page );
		
		Vector3 pos = this.transform.localPosition;
		pos.x = UIRightAnchor.localPosition.x+3;
		this.transform.localPosition = pos;
		
		LeanTween.moveLocalX( gameObject, 0.089f, speed ).setEase( LeanTweenType.easeOutCubic ).setOnComplete( checkForHoldNext );
	}
	
	public void releasedButton() {
		holdNextGroup = false;
		holdPrevGroup = false;
	}
	
	private void checkForHoldNext() {
		if( holdNextGroup ) {
			nextGroupFast();
		}
	}
	
	public void prevGroup() {
		LeanTween.moveLocalX( gameObject, UIRightAnchor.localPosition.x+3, 0.3f ).setEase( LeanTweenType.easeInCubic ).setOnComplete( prevGroupBackInSlow );
		numPagesMoved = 1;
		holdPrevGroup = true;
	}
	
	public void prevGroupFast() {
		LeanTween.moveLocalX( gameObject, UIRightAnchor.localPosition.x+3, 0.1f ).setEase( LeanTweenType.easeInCubic ).setOnComplete( prevGroupBackInFast );
	}
	
	private void prevGroupBackInSlow() {
		prevGroupBackIn( 0.3f );
	}
	
	private void prevGroupBackInFast() {
		prevGroupBackIn( 0.1f );
	}
	
	/// <summary>
	/// Works like nextGroupBackIn with the same step sizes, but clamps at page 0 and enters from
	/// the left.
	/// </summary>
	private void prevGroupBackIn( float speed ) {
		if( numPagesMoved >= 10 ) {
			page -= 5;
		}else{
			page -= 1;
		}

		if( page < 0 ) {
			page = 0;
		}
		numPagesMoved += 1;
		setup( modeName );		
		gotoPage( page );
		
		Vector3 pos = this.transform.localPosition;
		pos.x = UILeftAnchor.localPosition.x-3;
		this.transform.localPosition = pos;

		LeanTween.moveLocalX( gameObject, 0.089f, speed ).setEase( LeanTweenType.easeOutCubic ).setOnComplete( checkForHoldPrev );
	}
	
	private void checkForHoldPrev() {
		if( holdPrevGroup ) {
			prevGroupFast();
		}
	}
	
	
}
