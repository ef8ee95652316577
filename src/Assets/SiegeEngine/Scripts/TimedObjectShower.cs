/*
 * Reveals a fixed list of objects one step at a time, waiting interval seconds after each step and
 * playing that step's sound through SiegeManager's audio source. show always calls hide first, so
 * every object starts inactive and at most one reveal runs at a time; showing holds that run so
 * hide can stop it.
 */
using System.Collections;
using PridaLia;
using UnityEngine;

public class TimedObjectShower : MonoBehaviour
{
	public TimedObject[] objects;
	public float interval = 0.5f;

	private Coroutine showing;

	public void show()
	{
		hide();
		showing = StartCoroutine(showObjects());
	}

	public void hide()
	{
		if (showing != null)
		{
			StopCoroutine(showing);
			showing = null;
		}
		foreach (TimedObject obj in objects)
		{
			obj.gameObject.SetActive(false);
			if (obj.auxObject != null)
			{
				obj.auxObject.gameObject.SetActive(false);
			}
		}
	}

	private IEnumerator showObjects()
	{
		foreach (TimedObject obj in objects)
		{
			if (!obj.showThis)
			{
				continue;
			}
			obj.gameObject.SetActive(true);
			play(obj.showSound);
			// Each step waits its own interval, so an object with both an aux object and an aux
			// function takes three intervals: 1.5 seconds at the default 0.5.
			yield return new WaitForSeconds(interval);
			if (obj.showAuxObject)
			{
				obj.auxObject.gameObject.SetActive(true);
				play(obj.auxShowSound);
				yield return new WaitForSeconds(interval);
			}
			if (obj.doAuxFunction)
			{
				obj.auxFunctionTarget.SendMessage(obj.auxFunction);
				play(obj.auxFunctionSound);
				yield return new WaitForSeconds(interval);
			}
		}
		// Cleared at the end so a later hide has no finished coroutine to stop.
		showing = null;
	}

	private void play(AudioClip clip)
	{
		if (clip != null)
		{
			Singleton<SiegeManager>.Instance.audio.PlayOneShot(clip);
		}
	}
}
