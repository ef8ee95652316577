/*
 * Pauses the game and slides each active menu item from a shared point into the position it had at
 * Start, while a dark overlay fades in. Hiding unpauses the game, slides the active items back up
 * and fades the overlay out; when that fade ends, hideComplete disables the overlay and the
 * content. The hidden flag keeps a repeated hide from unpausing or animating again.
 */
using UnityEngine;
using Library.Scripts.Managers;
using SA.iOS.GameKit;

public class PauseMenuManager : MonoBehaviour
{
	public GameObject content;
	public GameObject[] menuItems;
	public Vector3[] menuPositions;
	public AnimationCurve hideCurve;
	public tk2dSprite fadeUp;

	public SiegeManager manager;

	public bool hidden = false;

	private void Start()
	{
		hidden = true;
		for(int i = 0; i < menuItems.Length; i++)
		{
			// Records the layout set up in the scene; menuPositions needs at least as many slots
			// as menuItems.
			menuPositions[i] = menuItems[i].transform.localPosition;
		}
		content.SetActive(false);
		fadeUp.gameObject.SetActive(false);
	}

	public void show()
	{
		manager.pauseGame();
		content.SetActive(true);
		for(int i = 0; i < menuItems.Length; i++)
		{
			// Inactive items are moved to the start point too but are not tweened, so they stay
			// there.
			menuItems[i].transform.localPosition = new Vector3(0, 13, -4);
			if(menuItems[i].activeSelf)
			{
				LeanTween.cancel(menuItems[i]);
				LeanTween.moveLocal(menuItems[i], menuPositions[i], .45f).setEase(LeanTweenType.easeOutCubic);
			}
		}
		
		LeanTween.cancel(fadeUp.gameObject);
		LeanTween.value(fadeUp.gameObject, fadeUp.color, new Color(0,0,0,.6f), .65f).setEase(LeanTweenType.easeOutCubic).setOnUpdate( (Color val)=> {
			fadeUp.color = val;
		} );
		
		fadeUp.gameObject.SetActive(true);
		
		hidden = false;
	}

	public void hide()
	{
		if(!hidden)
		{
			manager.unpauseGame();
			int fins = menuItems.Length - 1;
			for(int i = 0; i < menuItems.Length; i++)
			{
				if(menuItems[i].activeSelf)
				{
					LeanTween.cancel(menuItems[i]);
					LeanTween.moveLocal(menuItems[i], new Vector3(0, 13, -2), .45f).setEase(hideCurve);
					fins--;
				}
				else
				{
					// Items that were inactive are switched back on, so every item starts out
					// active the next time the menu opens.
					menuItems[i].SetActive(true);
				}
			}
			
			LeanTween.cancel(fadeUp.gameObject);
			LeanTween.value(fadeUp.gameObject, fadeUp.color, new Color(0,0,0,0), .65f).setEase(hideCurve).setOnUpdate( (Color val)=> {
				fadeUp.color = val;
			} ).setOnComplete(hideComplete);
		}
		
		
		
		hidden = true;
	}

	public void hideComplete()
	{
		fadeUp.color = new Color(0, 0, 0 ,0);
		fadeUp.gameObject.SetActive(false);
		content.SetActive(false);
	}
}
