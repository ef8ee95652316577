/*
 * Shows a game-over screen: doGameOver fades a black overlay in and reveals the text once that
 * fade ends, while hide removes both at once and clears the gameover flag.
 */
using UnityEngine;

public class GameOverManager : MonoBehaviour {
	public tk2dSprite fadeUpBG;
	public TimedObjectShower text;
	public bool gameover;
	
    void Start() {
	    fadeUpBG.gameObject.SetActive(false);
	    gameover = false;
    }

    public void bailOnGameOver() {

    }

    public void doGameOver() {
    	gameover = true;

		fadeUpBG.color = new Color(0,0,0,0);
		fadeUpBG.gameObject.SetActive(true);
		// Cancelling first stops an earlier fade from writing its colors over this one.
		LeanTween.cancel(fadeUpBG.gameObject);
		LeanTween.value(fadeUpBG.gameObject, fadeUpBG.color, new Color(0,0,0,0.8f), 0.75f).setEase(LeanTweenType.easeOutCubic).setOnUpdate( (Color val) => {
		    fadeUpBG.color = val;
		}).setOnComplete(fadeUpDone);
    }

    public void hide() {
        gameover = false;
		fadeUpBG.gameObject.SetActive(false);
		text.hide();
    }

    private void fadeUpDone() {
    	text.show();
    }
}
