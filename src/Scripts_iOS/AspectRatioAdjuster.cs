/*
 * Applies one of four per-screen layout settings to this object when it wakes. adjust picks the
 * first setting whose Platform2 check passes, testing iPhone, iPhoneTall, iPhoneX and iPad in that
 * order. If none matches, it only logs the screen size and ratio. applyAAA either offsets or
 * replaces the local position and scale. It also sets the RectTransform size and the tmpPro font
 * size when those are assigned.
 */
using UnityEngine;

public class AspectRatioAdjuster : MonoBehaviour 
{
	public AAA_Setting iPhone;
	public AAA_Setting iPhoneTall;
	public AAA_Setting iPhoneX;
	public AAA_Setting iPad;

	// Use this for initialization
	void Awake () 
	{
		adjust ();
	}

	public void adjust()
	{
		if (Platform2.isiPhone ()) 
		{
			Debug.Log ("DEV - isiPhone");
			applyAAA (iPhone);
		} 
		else if (Platform2.isiPhoneTall ()) 
		{
			applyAAA (iPhoneTall);
			Debug.Log ("DEV - isiPhoneTall");
		} 
		else if (Platform2.isiPhoneX ()) 
		{
			applyAAA (iPhoneX);
			Debug.Log ("DEV - isiPhoneX");
		} 
        else if (Platform2.isiPad()) 
        {
            applyAAA(iPad);
            Debug.Log("DEV - isiPad");
        }
        else
        {
            Debug.Log("DEV - is NOTHING");
            Debug.Log("DEV - " + Screen.width + " / " + Screen.height + " = " + (float)Screen.width / (float)Screen.height);
        }
	}

	public void applyAAA(AAA_Setting aaa)
	{
		if (aaa.addValues) {
			this.transform.localPosition += aaa.position;
		} 
		else
		{
			this.transform.localPosition = aaa.position;
		}

		if (aaa.addValues) {
			this.transform.localScale += aaa.scale;
		} 
		else
		{
			this.transform.localScale = aaa.scale;
		}

		if (aaa.rectTransform != null) 
		{
			aaa.rectTransform.sizeDelta = new Vector2 (aaa.rtWidth, aaa.rtHeight);
		}

		if (aaa.tmpPro != null) 
		{
			aaa.tmpPro.fontSize = aaa.fontSize;
		}
	}

	/// <summary>
	/// Seeds every setting's position and scale with the current transform. A setting with
	/// addValues off then leaves the object where it is until that setting is edited.
	/// </summary>
	public void copyDefaults()
	{
		iPhone.position = this.transform.localPosition;
		iPhone.scale = this.transform.localScale;
		iPhoneTall.position = this.transform.localPosition;
		iPhoneTall.scale = this.transform.localScale;
		iPhoneX.position = this.transform.localPosition;
		iPhoneX.scale = this.transform.localScale;
		iPad.position = this.transform.localPosition;
		iPad.scale = this.transform.localScale;
	}
}
