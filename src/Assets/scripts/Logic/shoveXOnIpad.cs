/*
 * On iPad only, shifts this object's local x by shoveAmt once in Awake.
 */
using UnityEngine;

public class shoveXOnIpad : MonoBehaviour {
	public float shoveAmt;
	// Use this for initialization
	void Awake () {
		if( Platform2.isiPad() ) {
			transform.localPosition = transform.localPosition.AddXTo( shoveAmt );
		}
	}
}
