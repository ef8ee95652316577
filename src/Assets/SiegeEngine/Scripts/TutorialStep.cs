/*
 * Keeps one tutorial panel open at a time. The static current step is shared by every step, so
 * show hides the previous step's panel, and only the current step's doComplete clears
 * SiegeManager's showingTutorial flag.
 */
using PridaLia;
using UnityEngine;

public class TutorialStep : MonoBehaviour
{
	public GameObject panel;

	private static TutorialStep current;

	public void show()
	{
		if (current != null && current != this)
		{
			current.panel.SetActive(false);
		}
		current = this;
		panel.SetActive(true);
		Singleton<SiegeManager>.Instance.showingTutorial = true;
	}

	public void doComplete()
	{
		if (current != this)
		{
			return;
		}
		current = null;
		panel.SetActive(false);
		Singleton<SiegeManager>.Instance.showingTutorial = false;
	}
}
