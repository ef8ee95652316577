/*
 * Hides a button by moving it to ten times its starting world position and shows it by moving it
 * back; setting the background color also reveals a hidden button.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class MovableButton : MonoBehaviour
{
	public tk2dCamera cam;
	public tk2dSprite background;
	public TextMeshPro text;
	public tk2dCameraAnchor anchor;

	/// <summary>
	/// World position captured in Start; hiding scales it by 10, e.g. a button at (1, 2, 0) is
	/// parked at (10, 20, 0).
	/// </summary>
	private Vector3 offset;

	public bool hidden = false;

	private void Start()
	{
		offset = transform.position;

		if(hidden)
		{
			transform.position = offset * 10;
		}
	}

	private void Update()
	{

	}

	public void setText(string text)
	{
		this.text.text = text;
	}

	public void setColor(Color c)
	{
		background.color = c;
		if(hidden)
		{
			show();
		}
	}

	public void hide()
	{
		if(!hidden)
		{
			hidden = true;
			transform.position = offset * 10;
		}
	}

	public void show()
	{
		if(hidden)
		{
			hidden = false;
			transform.position = offset;
		}

	}
}
