/*
 * Slides a statistics panel open and closed, moving shoveObjects down and returning
 * nonShoveObjects to their recorded heights. The first Update while setup is false records each
 * object's local Y, plus shoveAmmount for shoveObjects, in lists indexed like the object lists, so
 * openStatistics must not run before that capture. Opening sends loadStatistics to the panel;
 * closing sends hideStatistics, tweens everything back and deactivates the panel when its move
 * finishes.
 */
using UnityEngine;
using System.Collections.Generic;

public class StatisticsHandler : MonoBehaviour
{
	public bool open;

	public List<GameObject> nonShoveObjects;
	List<float> nonshovedPosition;

	public List<GameObject> shoveObjects;
	List<float> unshovedPosition;
	List<float> shovedPosition;


	public GameObject statistics;

	public bool setup;

	/// <summary>
	/// Added to each recorded Y, so -2 moves shoved objects two units down.
	/// </summary>
	public float shoveAmmount = -2f;

	// Use this for initialization
	void Start()
	{
		setup = false;
		unshovedPosition = new List<float>();
		shovedPosition = new List<float>();
		nonshovedPosition = new List<float>();
	}

	// Update is called once per frame
	void Update()
	{
		// Setting setup to false from outside re-measures; adjust runs first so the recorded Y
		// reflects the adjusted layout.
		if (!setup)
		{
			open = false;
			unshovedPosition.Clear();
			shovedPosition.Clear();
			nonshovedPosition.Clear();
			foreach (GameObject obj in shoveObjects)
			{
				AspectRatioAdjuster oA = obj.GetComponent<AspectRatioAdjuster>();
				if (oA != null)
				{
					oA.adjust();
				}
				unshovedPosition.Add(obj.transform.localPosition.y);

				shovedPosition.Add(obj.transform.localPosition.y + shoveAmmount);
			}
			foreach (GameObject obj in nonShoveObjects)
			{
				nonshovedPosition.Add(obj.transform.localPosition.y);
			}

			setup = true;
		}
	}

	public void openStatistics()
	{
		if (!open)
		{
			open = true;

			if (!statistics.activeSelf)
			{
				statistics.transform.localPosition = statistics.transform.localPosition.MoveYTo(0);
				statistics.transform.localScale = statistics.transform.localScale.MoveYTo(0.7f);
			}

			for (int i = 0; i < nonShoveObjects.Count; i++)
			{
				GameObject obj = nonShoveObjects[i];

				LeanTween.cancel(obj);

				// Two objects are excluded by name; SendMessage by default logs an error when no
				// component on the receiver has the method.
				if (obj.activeSelf && obj.name != "True Grit Unlock" && obj.name != "Vegas Unlock")
				{
					obj.SendMessage("closeStatistics");
				}
				if (obj.transform.localPosition.y != nonshovedPosition[i])
				{
					LeanTween.cancel(obj);
					LeanTween.moveLocalY(obj, nonshovedPosition[i], 0.3f).setEase(LeanTweenType.easeOutCirc);
				}
			}
			for (int i = 0; i < shoveObjects.Count; i++)
			{
				GameObject obj = shoveObjects[i];


				LeanTween.cancel(obj);

				LeanTween.moveLocalY(obj, shovedPosition[i], 0.3f).setEase(LeanTweenType.easeOutCirc);
				if (obj.activeSelf && obj.name != "True Grit Unlock" && obj.name != "Vegas Unlock")
				{
					obj.SendMessage("closeStatistics");
				}
			}

			// Cancelling here also drops the deactivateStats callback of a close still in
			// progress, so reopening mid-close leaves the panel active.
			LeanTween.cancel(statistics);
			LeanTween.scaleY(statistics, 1f, 0.3f).setEase(LeanTweenType.easeOutCirc);
			LeanTween.moveLocalY(statistics, -1.72f, 0.3f).setEase(LeanTweenType.easeOutCirc); ;

			statistics.SetActive(true);
			statistics.SendMessage("loadStatistics");
		}
		else
		{
			closeStatistics();
		}
	}

	public void refreshStatistics()
	{
		statistics.SendMessage("loadStatistics");
	}

	public void closeStatistics()
	{
		if (open)
		{
			if (statistics.activeSelf)
			{
				statistics.SendMessage("hideStatistics");
			}
			open = false;

			for (int i = 0; i < shoveObjects.Count; i++)
			{
				GameObject obj = shoveObjects[i];
				LeanTween.moveLocalY(obj, unshovedPosition[i], 0.3f).setEase(LeanTweenType.easeOutCirc);
			}
			LeanTween.scaleY(statistics, 0.7f, 0.3f).setEase(LeanTweenType.easeOutCirc);
			LeanTween.moveLocalY(statistics, 0, 0.3f).setEase(LeanTweenType.easeOutCirc).setOnComplete(deactivateStats); ;
		}
	}

	void deactivateStats()
	{
		statistics.SetActive(false);
	}
}
