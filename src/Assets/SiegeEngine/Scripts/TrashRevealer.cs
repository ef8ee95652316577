/*
 * Keeps the trash pile's touchDownOnCard flag true only while a pointer is held on this object;
 * releasing or sliding off clears it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TrashRevealer : InputEventHandler
{
	public HandManager trashPile;

	override public void OnPointerDown(PointerEventData pointerInfo)
	{
		trashPile.touchDownOnCard = true;
	}

	override public void OnPointerUp(PointerEventData pointerInfo)
	{
		trashPile.touchDownOnCard = false;
	}

	override public void OnPointerExit(PointerEventData pointerInfo)
	{
		trashPile.touchDownOnCard = false;
	}
}
