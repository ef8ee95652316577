/*
 * Plays its audio source at the inspector-set pitch whenever a pointer is released over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class soundTest : InputEventHandler
{

	public AudioSource audio;
	public float pitch;

	void Start()
	{
		
	}

	void Update()
	{

	}

	override public void OnPointerUp(PointerEventData pointerInfo)
	{
		Debug.Log("hey");
		audio.pitch = pitch;
		audio.Play();
	}
}
