/*
 * Sets the SFXVolume mixer parameter from a 0-to-1 slider value and plays a click through the
 * manager's audio group as feedback.
 */
using UnityEngine;
using UnityEngine.Audio;

public class AudioSlider : MonoBehaviour 
{

    public SiegeManager manager;
    public AudioMixer audioMixer;
		public AudioSource audio;
		public AudioClip SFXChangeSound;
	
	public float maxLevel;
	public float minLevel;

	// Use this for initialization
	void Start () 
	{
		audio = this.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		audio.outputAudioMixerGroup = manager.audioGroup;
		SFXChangeSound = Resources.Load("sounds/SelectCard") as AudioClip;
	}

	public void setSFXLevel(float vol)
	{
        // Zero is sent as -80, the mixer's floor, instead of minLevel, so the bottom of the slider
        // silences effects.
        if (vol == 0)
        {
            audioMixer.SetFloat("SFXVolume", -80f);
        }
        else
        {
            audioMixer.SetFloat("SFXVolume", vol.RemapClamped(0,1, minLevel, maxLevel));
        }

        audio.PlayOneShot(SFXChangeSound);
	}
}
