/*
 * Opens and closes the overlay that lists scoring hands. Each time it opens, it picks a cribbage,
 * Vegas or normal layout, slides the content down and fades in a dark backdrop. Closing slides the
 * content up and fades the backdrop out; when the slide ends, setInactive hides the overlay and
 * may show the next tutorial prompt. manager.handListOpen is kept in step with the overlay, and
 * layout offsets depend on a tall-phone check made once in Start.
 */
using UnityEngine;
using Library.Scripts.Managers;

public class HandListDisplay : MonoBehaviour
{
	// possible containers
	public GameObject normalHands;
	public GameObject cribbageHands;
	public GameObject vegasDisclaimer;
	public Transform closeButton;
	public GameObject everything;
	public SiegeManager manager;
	public tk2dSprite fadeBG;
	public Transform content;

	/// <summary>
	/// Chooses between the two sets of y offsets used by the setup methods; it is set only in
	/// Start.
	/// </summary>
	private bool isTallPhone = false;

	public AnimationCurve contentFallIn;
	public AnimationCurve contentPullOut;
	
	private AudioSource audio;
	private AudioClip fx_show;
	private AudioClip fx_hide;

	private void Start()
	{
		// The audio source is created at runtime and routed to the manager's mixer group.
		// showHandList and hideHandList use it, so Start must have run before either is called.
		audio = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		audio.outputAudioMixerGroup = manager.audioGroup;
		fx_show = Resources.Load("sounds/deal2") as AudioClip;
		fx_hide = Resources.Load("sounds/deal3") as AudioClip;
		isTallPhone = false;
		if(Platform2.isiPhoneTall())
		{
			isTallPhone = true;
		}
	}
	
	public void showHandList() {

		manager.handListOpen = true;
		audio.PlayOneShot(fx_show);
		string mode = manager.getModeName();
		
		if(manager.scoringHand.cribbageMode)
		{
			setupCribbage();
		}
		else if (mode == "Vegas Mode" || mode == "True Grit Mode")
		{
			// Vegas and True Grit use the Vegas layout only after the hand-requirement tutorial is
			// done; before that, for example on the first opening, they get the normal layout.
			if(manager.doneTutorialVegasHandRequirement)
			{
				setupVegas();
			}
			else
			{
				setupNormal();
			}
		}
		else
		{
			setupNormal();
		}
		
		everything.SetActive(true);
		// Starts the content at local y 18 and tweens it to 0 over 0.6 seconds.
		Vector3 newPos = content.localPosition;
		newPos.y = 18;
		content.localPosition = newPos;
		
		// Cancelling also drops a pending close tween and its completion callback, so reopening
		// during a close leaves the overlay active.
		LeanTween.cancel(content.gameObject);
		LeanTween.moveLocalY(content.gameObject, 0, .6f).setEase(contentFallIn);
		
		fadeBG.color = new Color(0,0,0,0);
		
		LeanTween.cancel(fadeBG.gameObject);
		LeanTween.value(fadeBG.gameObject, fadeBG.color, new Color(0,0,0,.8f), .5f).setEase(LeanTweenType.easeOutCubic).setOnUpdate( (Color val)=> {
			fadeBG.color = val;
		} );
	}
	
	public void hideHandList() {
		manager.handListOpen = false;
		audio.PlayOneShot(fx_hide);
		LeanTween.cancel(content.gameObject);
		// setInactive runs only once this slide finishes, not when hideHandList is called.
		LeanTween.moveLocalY(content.gameObject, 19, .7f).setEase(contentPullOut).setOnComplete(setInactive);
		
		LeanTween.cancel(fadeBG.gameObject);
		LeanTween.value(fadeBG.gameObject, fadeBG.color, new Color(0,0,0,0), .8f).setEase(LeanTweenType.easeOutCubic).setOnUpdate( (Color val)=> {
			fadeBG.color = val;
		} );
	}
	
	/// <summary>
	/// Advances the tutorials once. In Vegas modes, the first close after the overview tutorial
	/// shows the hand-requirement prompt; in other modes, the first close after the cards tutorial
	/// shows the try-it prompt. Each flag is saved to PlayerPrefs so the prompt does not return.
	/// </summary>
	private void setInactive()
	{
		everything.SetActive(false);
		
		
		
		if(manager.getModeName() == "Vegas Mode" || manager.getModeName() == "True Grit Mode")
		{
			if(!manager.doneTutorialVegasHandRequirement && manager.doneTutorialVegasOverview)
			{
				manager.doneTutorialVegasHandRequirement = true;
				PlayerPrefs.SetInt("doneTutorialVegasHandRequirement", 1);
				manager.tutorialVegasHandRequirement.show();
			}
		}
		else
		{
			if(!manager.doneTutorialTryIt && manager.doneTutorialCards)
			{
				manager.doneTutorialTryIt = true;
				PlayerPrefs.SetInt("doneTutorialTryIt", 1);
				manager.tutorialTryIt.show();
			}
		}
	}
	
	public void setupNormal()
	{
		Vector3 newPos = normalHands.transform.localPosition;
		if(isTallPhone)
		{
			newPos.y = -.32f;
		}
		else
		{
			newPos.y = -1.08f;
		}
		normalHands.transform.localPosition = newPos;
		newPos = closeButton.localPosition;
		if(isTallPhone)
		{
			newPos.y = 2.85f;
		}
		else
		{
			newPos.y = 3.59f;
		}
		closeButton.localPosition = newPos;
		cribbageHands.SetActive(false);
		vegasDisclaimer.SetActive(false);
	}
	
	/// <summary>
	/// The hand list sits 0.3 higher than in setupNormal for both phone sizes; the close button
	/// uses the same heights in all three layouts.
	/// </summary>
	public void setupVegas()
	{
		if(isTallPhone)
		{
			normalHands.transform.localPosition = normalHands.transform.localPosition.MoveYTo(-0.02f);
		}
		else
		{
			normalHands.transform.localPosition = normalHands.transform.localPosition.MoveYTo(-0.78f);
		}
		Vector3 newPos = closeButton.localPosition;
		if(isTallPhone)
		{
			newPos.y = 2.85f;
		}
		else
		{
			newPos.y = 3.59f;
		}
			closeButton.localPosition = newPos;
		vegasDisclaimer.SetActive(true);
		cribbageHands.SetActive(false);
	}
	
	/// <summary>
	/// The normal hands move up so the cribbage hands can be placed below them; both heights depend
	/// on isTallPhone.
	/// </summary>
	public void setupCribbage()
	{
		Vector3 newPos = normalHands.transform.localPosition;
		if(isTallPhone)
		{
			newPos.y = 1.06f;
		}
		else
		{
			newPos.y = .1f;
		}
		normalHands.transform.localPosition = newPos;
		Debug.Log(normalHands.transform.localPosition.y);
		newPos = cribbageHands.transform.localPosition;
		if(isTallPhone)
		{
			newPos.y = 0.53f;
		}
		else
		{
			newPos.y = -0.08f;
		}
		cribbageHands.transform.localPosition = newPos;
		newPos = closeButton.localPosition;
		if(isTallPhone)
		{
			newPos.y = 2.85f;
		}
		else
		{
			newPos.y = 3.59f;
		}
		closeButton.localPosition = newPos;
		cribbageHands.SetActive(true);
		vegasDisclaimer.SetActive(false);
	}
}
