/*
 * Slides a text panel down into view and back up, using a separate curve for each direction and
 * playing a sound on each move. moveIn drops content from local y 14 to 0. moveOut raises it back
 * to 14 and then deactivates it, while hideImmediately skips the animation.
 */
using UnityEngine;

public class PileBonusInfo : MonoBehaviour {
	public TMPro.TextMeshPro text;
	public float animationDelay;
	public GameObject content;
	public SiegeManager manager;
	
	public AnimationCurve inCurve;
	public AnimationCurve outCurve;
	
	private string nextText;
	
	private bool inPlace; 
	
	private AudioClip fx_in;
	private AudioSource audio;
	
	private bool soundPlayed;
	
	// Use this for initialization
	private void Start () {
		content.SetActive( false );
		animationDelay = 0;
		inPlace = false;
		
		audio = gameObject.AddComponent( typeof(AudioSource) ) as AudioSource;
		audio.outputAudioMixerGroup = manager.audioGroup;
		
		fx_in = Resources.Load( "sounds/betInfoIn" ) as AudioClip;
	}
	
	public void moveIn() {
		inPlace = false;
		soundPlayed = false;
		content.transform.localPosition = content.transform.localPosition.MoveYTo(  14 );
		content.SetActive( true );
		LeanTween.cancel( content );
		// With setOnCompleteOnStart, movedIn fires when the tween starts and again when it ends.
		// soundPlayed tells the two calls apart, so the sound plays at the start and inPlace is
		// set at the end.
		LeanTween.moveLocalY( content, 0, 0.45f ).setEase( inCurve ).setDelay( animationDelay ).setOnCompleteOnStart( true ).setOnComplete( movedIn );
	}
	
	private void movedIn() {
		if( soundPlayed ) {
			inPlace = true;
			nextText = string.Empty;
		}else{
			soundPlayed = true;
			audio.PlayOneShot( fx_in );
		}
	}
	
	public void moveOut() {
		soundPlayed = false;
		LeanTween.cancel( content );
		LeanTween.moveLocalY( content, 14, 0.45f ).setEase( outCurve ).setOnCompleteOnStart( true ).setDelay( animationDelay ).setOnComplete( movedOut );
	}
	
	private void movedOut() {
		if( !soundPlayed ) {
			soundPlayed = true;
			
			// The out sound plays only when the panel is actually showing.
			if( content.activeSelf ) {
				audio.PlayOneShot( fx_in );
			}
		}else{
			content.SetActive( false );
			inPlace = false;
		}
	}
	
	public void hideImmediately() {
		LeanTween.cancel( content );
		content.SetActive( false );
	}
	
	public void swapText( string nextText ) {
		text.text = nextText;
	}
	
	/// <summary>
	/// Shows the queued nextText and settles the panel at y 0 with a short elastic tween.
	/// </summary>
	private void topOfHop() {	
		Debug.Log( nextText );
		text.text = nextText;
		nextText = string.Empty;

		LeanTween.cancel( content );
		LeanTween.moveLocalY( content, 0, 0.1f ).setEase( LeanTweenType.easeOutElastic );
	}

}
