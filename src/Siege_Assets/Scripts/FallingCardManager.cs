/*
 * Keeps a stream of falling cards: init fills a pool and scatters 40 cards over the fall height,
 * then Update spawns two at the top whenever the delay passes. Live cards sit in activeCards,
 * which the cards prune as they recycle and which the pause, night mode, background and fade
 * methods walk.
 */
using System;
using UnityEngine;
using PridaLia;
using System.Collections.Generic;

public class FallingCardManager : MonoBehaviour {
	public SiegeManager manager;
	public FallingCard fallingCardPrefab;
	public Transform fallStart;
	public Transform fallEnd;
	public Transform leftScreenBound;
	public float delay = 0.001f;
	private float lastSpawnTime;
	private int layer;
	public bool paused;
	public List<FallingCard> activeCards;
	
	public void init() {
		paused = false;
		
		fallingCardPrefab.CreatePool(50);
		fallStart = GameObject.FindGameObjectWithTag("FallingCardStart").transform;
		fallEnd = GameObject.FindGameObjectWithTag("FallingCardEnd").transform;
		
		activeCards = new List<FallingCard>();
		
		for (int i = 0; i < 40; i++) {
			Vector3 pos = fallStart.position;
			// The x offset is drawn between leftScreenBound.x and its negation, so it is symmetric
			// around fallStart's x.
			pos.x += UnityEngine.Random.Range(leftScreenBound.position.x, leftScreenBound.position.x * -1);
			// Random heights across the whole fall range make the screen look full from the start.
			pos.y = UnityEngine.Random.Range(fallEnd.position.y, fallStart.position.y);
			
			FallingCard card = fallingCardPrefab.Spawn(pos,
				Quaternion.Euler(
					UnityEngine.Random.Range(0, 360),
					UnityEngine.Random.Range(0, 360),
					UnityEngine.Random.Range(0, 360)
					));
			card.setIndex(layer);
			card.cardManager = this;

			card.GetComponent<CardArtManager>().setNightMode(manager.nightMode);
			
			activeCards.Add(card);
			
			// During init the sort order steps by 5 and wraps at 1000, while each card uses its
			// index and index + 1.
			layer += 5;
			if (layer == 1000) {
				layer = 0;
			}
		}
		
		if (manager.lowMotion) {
			pause();
		}
	}
	
	public void changeBackgrounds() {
		foreach (FallingCard card in activeCards) {
			card.GetComponent<CardArtManager>().changeBackgroundPattern((int) manager.cardBGPattern);
		}
	}
	
	void Update () {
		// With a 0.001 s delay the check passes on nearly every frame, so about two cards spawn
		// per frame.
		if (lastSpawnTime + delay < Time.time && paused == false) {
			int numToSpawn = 2;
			for (int i = 0; i < numToSpawn; i++) {
				FallingCard card = fallingCardPrefab.Spawn(fallStart.position.AddXTo(UnityEngine.Random.Range(leftScreenBound.position.x, leftScreenBound.position.x * -1)),
					Quaternion.Euler(
						UnityEngine.Random.Range(0, 360),
						UnityEngine.Random.Range(0, 360),
						UnityEngine.Random.Range(0, 360)
						));
			
				card.setIndex(layer);
				card.cardManager = this;
				card.GetComponent<CardArtManager>().changeBackgroundPattern((int) manager.cardBGPattern);
				card.GetComponent<CardArtManager>().setNightMode(manager.nightMode);
				activeCards.Add(card);
			
				layer++;
				if (layer == 200) {
					layer = 0;
				}
			}
			
			lastSpawnTime = Time.time;
		}	
	}
	
	public void setNightMode (bool nightMode) {
		foreach (FallingCard card in activeCards) {
			card.GetComponent<CardArtManager>().setNightMode(nightMode);
		}
	}
	
	public void pause() {
		paused = true;
		
		foreach (FallingCard card in activeCards) {
			// Deactivating a card stops its Update and freezes it, and reactivating it rolls a new
			// fall speed in OnEnable.
			card.gameObject.SetActive(false);
		}
	}
	
	public void unpause() {
		// In low-motion mode everything stays paused.
		if (!manager.lowMotion) {
			paused = false;
			
			foreach (FallingCard card in activeCards) {
				card.gameObject.SetActive(true);
			}
		}
	}
	
	public void fadeOutCards() {
		// Both fades tween on the manager's own object, so cancelling first leaves at most one
		// fade running.
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, 1.0f, 0f, 0.25f).setEase(LeanTweenType.easeOutCirc).setOnUpdate( (float val) => {
		    foreach (FallingCard card in activeCards) {
			    card.art.updateAlpha(val);
			}
		});
	}
	
	public void fadeInCards() {
		LeanTween.cancel(gameObject);
		LeanTween.value(gameObject, 0, 1.0f, 0.25f).setEase(LeanTweenType.easeOutCirc).setDelay(0.1f).setOnUpdate( (float val) => {
		    foreach (FallingCard card in activeCards) {
			    card.art.updateAlpha(val);
			}
		});
	}
}
