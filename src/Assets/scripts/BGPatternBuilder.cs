/*
 * Tiles a background with copies of one sprite, picked by a 1-based pattern number, over the area
 * framed by three anchor transforms. Start and setNightMode read the saved number from
 * ObscuredPrefs under a day key or a night key. setPattern then turns that number into a two-digit
 * sprite name, and initPattern rebuilds the grid. nextPattern and prevPattern step the number with
 * wraparound and save it under the current mode's key. Awake must run first, because initPattern
 * clears the list that Awake creates.
 */
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class BGPatternBuilder : MonoBehaviour 
{
	public Transform Anchor_UL;
	public Transform Anchor_UR;
	public Transform Anchor_LL;
	public tk2dSprite templateSprite;

	public int numPatterns = 9;
	public string defaultPattern = "01";

	public ObscuredInt curPattern = 1;

	List<GameObject> sprites;

	public Material invertableShader;

	private bool nightMode;

	// Use this for initialization
	void Awake () 
	{
		sprites = new List<GameObject> ();
	}

	// Use this for initialization
	void Start () 
	{
		// nightMode is still false here unless setNightMode ran before Start, so the day key is
		// read. The defaults differ by mode: 2 at night, 1 by day.
		curPattern = nightMode ? ObscuredPrefs.GetInt("bgPatternNight", 2) : ObscuredPrefs.GetInt("bgPattern", 1);
		setPattern (curPattern);
	}

	// Update is called once per frame
	void Update () 
	{
	}

	void nextPattern()
	{
		curPattern++;

		// Wraps past the last pattern back to 1. With numPatterns 9, stepping from 9 gives 1.
		if (curPattern > numPatterns) 
		{
			curPattern = 1;
		}

		setPattern (curPattern);
		if (nightMode)
		{
			ObscuredPrefs.SetInt ("bgPatternNight", curPattern);
		}
		else
		{
			ObscuredPrefs.SetInt ("bgPattern", curPattern);
		}

		ObscuredPrefs.Save ();
	}

	void prevPattern()
	{
		curPattern--;

		if (curPattern == 0) 
		{
			curPattern = numPatterns;
		}

		setPattern (curPattern);
		if (nightMode)
		{
			ObscuredPrefs.SetInt ("bgPatternNight", curPattern);
		}
		else
		{
			ObscuredPrefs.SetInt ("bgPattern", curPattern);
		}
		ObscuredPrefs.Save ();
	}

	public void setPattern(int n)
	{
		curPattern = n;
        

        
		// Pads to two digits to match the sprite names: 3 becomes "03", while 12 stays "12".
		string pattern = "" + n;
		if (n < 10) 
		{
			pattern = "0" + pattern;
		}
		initPattern (pattern);
	}

	void initPattern(string pattern)
	{
		// Destroys the previous tiles first, so repeated calls don't stack grids on top of each
		// other.
		foreach (GameObject go in sprites) 
		{
			Destroy (go);
		}
		sprites.Clear ();

		int index = templateSprite.GetSpriteIdByName (pattern);
		templateSprite.SetSprite (index);

		Bounds bounds = templateSprite.GetBounds ();

		float spriteWidth = bounds.extents.x * 2f;
		float spriteHeight = bounds.extents.y * 2f;

		// Columns cover the anchor width, and rows cover 1.5 times the anchor height. For example,
		// a width of 10 and a sprite width of 3 give ceil(3.33) = 4 columns.
		int count = Mathf.CeilToInt ((Anchor_UR.position.x - Anchor_UL.position.x) / spriteWidth);
		int countRows = Mathf.CeilToInt ((Anchor_UL.position.y - Anchor_LL.position.y)*1.5f / spriteHeight);

		for (int n = 0; n < count; n++) 
		{
			for (int n2 = 0; n2 < countRows; n2++) 
			{
				Vector3 newPos = Anchor_UL.position;
				// Rows start at this object's y, not the anchor's, and step downward. Columns
				// start at the upper-left anchor's x and step right.
				newPos.y = this.transform.position.y;
				newPos.x += n * spriteWidth;
				newPos.y -= n2 * spriteHeight;
				newPos.z = 0f;

				GameObject go = (GameObject)Instantiate (Resources.Load ("Prefabs/PatternSprite"), newPos, Quaternion.identity);
				tk2dSprite spr = go.GetComponent<tk2dSprite> ();
				spr.SetSprite (index);

				go.transform.parent = this.transform;
				go.GetComponent<Renderer> ().sortingLayerID = templateSprite.GetComponent<Renderer> ().sortingLayerID;
				sprites.Add (go);
			}
		}
	}

	public void setNightMode(bool nightMode)
	{
		if (nightMode)
		{
			// Writes _Invert on the referenced material, so every renderer that uses that material
			// switches at once.
			invertableShader.SetFloat ("_Invert", 1f);
		}
		else
		{
			invertableShader.SetFloat ("_Invert", 0f);
		}

		this.nightMode = nightMode;
		if (nightMode)
		{
			curPattern = ObscuredPrefs.GetInt ("bgPatternNight", 2);
		}
		else
		{
			curPattern = ObscuredPrefs.GetInt ("bgPattern", 1);
		}
		setPattern (curPattern);
	}
}
