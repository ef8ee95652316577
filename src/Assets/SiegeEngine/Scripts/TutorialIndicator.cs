/*
 * While shown, the object tweens toward 0.05 above its starting local Y along curve, again and
 * again in two-second runs; setActive scales it in from zero, or hides it and stops the loop.
 */
using UnityEngine;

public class TutorialIndicator : MonoBehaviour
{

	public bool enabled;
	public tk2dSprite sprite;
	public MeshRenderer renderer;

	public AnimationCurve curve;
	float initialY;
	// Use this for initialization
	void Start()
	{
		initialY = this.transform.localPosition.y;
		if (enabled)
			wiggle();
		else
		{
			renderer.enabled = false;
			sprite.enabled = false;
		}
	}

	public void setActive(bool active, float delay = 0)
	{
		enabled = active;

		if (enabled)
		{
			this.transform.localScale = new Vector3(0, 0, 0);
			renderer.enabled = true;
			sprite.enabled = true;

			wiggle();
			LeanTween.scale(this.gameObject, new Vector3(1, 1,1), .3f).setEase(LeanTweenType.easeOutCirc).setDelay(delay);
		}
		else
		{
			this.transform.localScale = new Vector3(1, 1, 1);

			renderer.enabled = false;
			sprite.enabled = false;
			killWiggle();
		}


	}

	public void killWiggle()
	{
		// Cancels every tween on the object, including a scale-in or pulse, and snaps Y back to
		// the start.
		LeanTween.cancel(this.gameObject);
		this.transform.localPosition = this.transform.localPosition.MoveYTo(initialY);
	}


	public void wiggle(int delay = 0)
	{
		killWiggle();

		LeanTween.moveLocalY(this.gameObject, initialY + 0.05f, 2).setDelay(delay).setEase(curve).setOnComplete(wiggleAgain);
	}

	void wiggleAgain()
	{
		// Each tween's completion starts the next, so the loop runs until killWiggle cancels it.
		LeanTween.moveLocalY(this.gameObject, initialY + 0.05f, 2).setEase(curve).setOnComplete(wiggleAgain);
	}

	public void pulse()
	{
		LeanTween.scale(this.gameObject, this.gameObject.transform.localScale * 0.4f, 1.8f).setEase(LeanTweenType.punch).setDelay(1f);
	}

}
