/*
 * Shows a "Contacting Server" overlay. show fades a black backdrop to 80% alpha, slides the
 * content from y -16 to 0, and then loops a card flip under an animated caption. hide fades the
 * backdrop out and slides the content to y 16 after a 1s delay. When the fade ends, it stops the
 * flip and deactivates everything. init resets the card, art and caption every time show runs.
 */
using UnityEngine;

public class ServerContactIdle : MonoBehaviour {
	public GameObject content;
	public GameObject rotatableCard;
	public tk2dSprite[] cardSide;
	public int[] sideBG;
	public tk2dSprite fadeUp;
	public TMPro.TextMeshPro text;
	
	private int textPeriods;
	private int side;
	private bool animating;
	
	// Use this for initialization
	void Start () {
		init();
	}
	
	public void show() {
		init();
		
		fadeUp.gameObject.SetActive( true );
		LeanTween.cancel( fadeUp.gameObject );
		// animate it
		LeanTween.value( fadeUp.gameObject, fadeUp.color, new Color( 0, 0, 0, 0.8f ), 0.65f ).setEase( LeanTweenType.easeOutCubic ).setOnUpdate( 
			(Color val) =>{
				fadeUp.color = val;
			}
		 );
		
		// animate everything in
		moveContentIn();
	}
	
	public void hide() {
		LeanTween.cancel( fadeUp.gameObject );
		
		LeanTween.value( fadeUp.gameObject, fadeUp.color, new Color( 0, 0, 0, 0 ), 0.65f ).setEase( LeanTweenType.easeOutCubic ).setOnUpdate( 
			(Color val) =>{
				fadeUp.color = val;
			} 
		).setOnComplete( hideComplete );
		
		moveContentOut();
	}
	
	public void hideComplete() {
		killAnimation();
		fadeUp.color = new Color( 0, 0, 0, 0 );
		fadeUp.gameObject.SetActive( false );
		content.SetActive( false );
	}
	
	private void init() {
		animating = false;
		side = 0;
		textPeriods = 0;
		text.text = "Contacting Server";
		
		content.transform.localPosition = content.transform.localPosition.MoveYTo( -16 );
		rotatableCard.transform.localEulerAngles = new Vector3( 0, 0, 0 );
		
		// Faces start as card backs 0 and 6, and changeSideArtRandomly keeps the two faces
		// different.
		sideBG[0] = 0;
		sideBG[1] = 6;
		fadeUp.color = new Color( 0, 0, 0, 0 );
		
		for( int i = 0; i < 2; i++ ) {
			cardSide[i].SetSprite( cardSide[i].GetSpriteIdByName( "cardBack"+sideBG[i]) );
		}

		content.SetActive( false );
	}
	
	private void moveContentIn() {
		content.SetActive( true );
		LeanTween.cancel( content );
		LeanTween.moveLocalY( content, 0, 0.65f ).setEase( LeanTweenType.easeOutCubic ).setOnComplete( startAnimation );
	}
	
	private void moveContentOut() {
		LeanTween.moveLocalY( content, 16, 0.65f ).setEase( LeanTweenType.easeOutCubic ).setDelay( 1f );
	}
	
	private void startAnimation() {
		LeanTween.rotateY( rotatableCard, 180, 0.8f ).setEase( LeanTweenType.easeInOutCubic ).setOnComplete( continueAnimation );
	}
	
	/// <summary>
	/// At the end of each flip, side toggles and the art on the other face is swapped. The card
	/// then flips again after 0.3s, alternating between targets 180 and 0. The caption gains one
	/// period per flip, cycling 1, 2, 3, then none.
	/// </summary>
	private void continueAnimation() {
		side += 1;
		if( side > 1 ) {
			side = 0;
		}
		
		if( side == 0 ) {
			changeSideArtRandomly( 1 );
			LeanTween.rotateY( rotatableCard, 180, 0.8f ).setDelay( 0.3f ).setEase( LeanTweenType.easeInOutCubic ).setOnComplete( continueAnimation );
		}else if( side == 1 ) {
			changeSideArtRandomly( 0 );
			LeanTween.rotateY( rotatableCard, 0, 0.8f ).setDelay( 0.3f ).setEase( LeanTweenType.easeInOutCubic ).setOnComplete( continueAnimation );
		}
		
		textPeriods += 1;
		if( textPeriods > 3 ) {
			textPeriods = 0;
		}
		
		text.text = "Contacting Server";
		
		for( int i = 0; i < textPeriods; i++ ) {
			text.text += ".";
		}
	}
	
	private void killAnimation() {
		LeanTween.cancel( rotatableCard );
	}
	
	/// <summary>
	/// Starts from the face's current value, so the loop always draws at least once. Each draw
	/// lands on 0 to 24 and repeats until it matches neither face.
	/// </summary>
	private void changeSideArtRandomly( int side ) {
		int newI = sideBG[side];
		while( newI == sideBG[0] || newI == sideBG[1] ) {
			newI = Mathf.FloorToInt( Random.Range( 0f, 24.99f ) );
		}
		
		sideBG[side] = newI;
		cardSide[side].SetSprite( cardSide[side].GetSpriteIdByName( "cardBack"+sideBG[side]) );
	}
}
