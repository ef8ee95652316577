/*
 * Holds inspector settings for revealing an object: a show sound, an optional auxiliary
 * TimedObject with its own sounds, and a target with a function name.
 */
using UnityEngine;

public class TimedObject : MonoBehaviour {
	public bool showThis = true;
	public AudioClip showSound;

	public bool showAuxObject = false;
	public TimedObject auxObject;
	public AudioClip auxShowSound;
	public AudioClip auxFunctionSound;

	public GameObject auxFunctionTarget;
	public string auxFunction;
	public bool doAuxFunction = false;
	public GameObject shareImage;

	public void adjustShareImage()
	{
	}
}
