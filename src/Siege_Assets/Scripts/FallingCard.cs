/*
 * Drives one pooled falling card: it randomizes its face once, spins and falls each frame, and
 * once below the end marker removes itself from the manager's list and recycles into the pool.
 */
using System;
using UnityEngine;
using PridaLia;

public class FallingCard : MonoBehaviour {
	private Transform fallStart;
	private Transform fallEnd;
	public CardArtManager art;
	public float fallSpeed;
	public float rotSpeed;
	public FallingCardManager cardManager;

	void Awake() {
		// Fetching art here lets the manager call setIndex right after Spawn, before Start runs.
		art = gameObject.GetComponent<CardArtManager>();
	}

	void Start () {
		art = gameObject.GetComponent<CardArtManager>();
		fallStart = GameObject.FindGameObjectWithTag("FallingCardStart").transform;
		fallEnd = GameObject.FindGameObjectWithTag("FallingCardEnd").transform;
		fallSpeed = -1 * UnityEngine.Random.Range(2, 4);
		rotSpeed = 100;
		
		art.setupSprite(
			(int) Mathf.Floor(UnityEngine.Random.Range(0.0f, 3.99f)),
			(int) Mathf.Floor(UnityEngine.Random.Range(2.0f, 14.99f)),
			(int) cardManager.manager.cardBGPattern
			);
		
		OnEnable();
	}
	
	void OnEnable() {
		// Each reactivation rolls a new speed; the integer Random.Range excludes 4, so the speed
		// is -2 or -3 units per second.
		fallSpeed = -1 * UnityEngine.Random.Range(2, 4);
	}
	
	public void setIndex(int index) {
		art.updateSortingLayer(index);
	}
	
	void Update() {
		transform.Rotate(Vector3.right * Time.deltaTime * rotSpeed);
		transform.position = transform.position.AddYTo(fallSpeed * Time.deltaTime);
		
		if (transform.position.y < fallEnd.position.y) {
			cardManager.activeCards.Remove(this);
			gameObject.Recycle();
		}
	}
}
