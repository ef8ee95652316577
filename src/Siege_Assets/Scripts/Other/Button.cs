/*
 * Turns pointer events into a SendMessage call of method on target, either on press or on click.
 * With behaveLikeButton set, it also plays a sound when the message is sent and grows the object
 * by 5% while it is held.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using PridaLia;

public class Button : InputEventHandler {
	public GameObject target;
	public string method;
	public bool enabled = true;
	public bool reportRelease;
	public bool actOnPress;
	public bool behaveLikeButton = true;
	
	private bool setScale;
	private Vector3 nativeScale;
	
	private void Start() {
		nativeScale = transform.localScale;
		setScale = true;
	}
	
	private void OnEnable() {
		// Restores the scale captured in Start, so a button hidden mid-press reappears at normal
		// size.
		if (setScale)
			gameObject.transform.localScale = nativeScale;
	}
	
	public override void OnPointerClick(PointerEventData pointerInfo) {
		if (enabled) {
			// With actOnPress set the message fires on press instead, so each press sends it once.
			if (!actOnPress) {
				target.SendMessage(method);
				if (behaveLikeButton) {
					Singleton<SiegeManager>.Instance.playButtonDownSound();
				}
			}
		}
	}
	
	public override void OnPointerDown(PointerEventData pointerInfo) {
		if (enabled) {
			if (actOnPress) {
				target.SendMessage(method);
				if (behaveLikeButton) {
					Singleton<SiegeManager>.Instance.playButtonDownSound();
				}
			}
			if (behaveLikeButton) {
				LeanTween.cancel(gameObject);
				LeanTween.scale(gameObject, nativeScale * 1.05f, 0.1f).setEase(LeanTweenType.easeInOutCubic);
			}
		}
	}
	
	public override void OnPointerUp(PointerEventData pointerInfo) {
		if (enabled) {
			if (behaveLikeButton) {
				if (reportRelease)
					target.SendMessage("releasedButton");
				LeanTween.scale(gameObject, nativeScale, 0.1f).setEase(LeanTweenType.easeInOutCubic);
			}
		}
	}
}
