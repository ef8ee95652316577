/*
 * Animates a bonus text flying into the score. resetFlyaways restores default sorting, full scale
 * and restartPosition. trigger moves the text to a specific sorting layer at order 500 and punches
 * its scale. After 0.55s it shrinks the text to zero over 0.6s while moving it to scoreLocation
 * over 0.4s.
 */
using UnityEngine;

public class PileBonus : MonoBehaviour {
	public GameObject flyawayText;
	public Transform scoreLocation;
	public Vector3 restartPosition;
	
	// Use this for initialization
	void Start () {
		resetFlyaways();
	}
	
	public void resetFlyaways() {
		flyawayText.GetComponent<TMPro.TextMeshPro>().sortingLayerID = 0;
		flyawayText.GetComponent<TMPro.TextMeshPro>().sortingOrder = 2;
		flyawayText.transform.localScale = new Vector3( 1, 1, 1 );
		flyawayText.transform.localPosition = restartPosition;
	}
	
	public void trigger() {
		flyawayText.GetComponent<TMPro.TextMeshPro>().sortingLayerID = -463634247;
		flyawayText.GetComponent<TMPro.TextMeshPro>().sortingOrder = 500;
		
		// Cancelling first keeps an earlier flight's tweens from fighting the new ones.
		LeanTween.cancel( flyawayText );
		LeanTween.scale( flyawayText, flyawayText.transform.localScale * 0.3f, 0.5f ).setDelay( 0.3f ).setEase( LeanTweenType.punch );
		LeanTween.scale( flyawayText, new Vector3( 0, 0, 0 ), 0.6f ).setEase( LeanTweenType.linear ).setDelay( 0.55f );
		
		LeanTween.move( flyawayText, scoreLocation.position, 0.4f ).setEase( LeanTweenType.linear ).setDelay( 0.55f );
	}
	
	public void hide() {
		flyawayText.GetComponent<TMPro.TextMeshPro>().sortingLayerID = 0;
		flyawayText.GetComponent<TMPro.TextMeshPro>().sortingOrder = 0;
		flyawayText.transform.localScale = new Vector3( 0, 0, 0 );
	}
}
