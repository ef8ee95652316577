using PridaLia;
using UnityEngine;

// One tutorial card. show() puts its panel up and holds SiegeManager.showingTutorial until the player completes it:
// a Button on the panel (or a message) sends "doComplete", which takes it down and shows the next step, if any.
public class TutorialStep : MonoBehaviour
{
	public GameObject panel;
	public TutorialStep next;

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
		if (next != null)
		{
			next.show();
		}
	}
}
