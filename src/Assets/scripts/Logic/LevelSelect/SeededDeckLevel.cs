/*
 * A clickable level tile that shows its level number and asks the set manager to load that level.
 */
using UnityEngine;
using TMPro;

public class SeededDeckLevel : InputEventHandler {
	public TextMeshPro levelText;
	public GameObject completed;
	public SeededDeckSetManager manager;
	public int level;
	
	public override void OnPointerClick( UnityEngine.EventSystems.PointerEventData pointerInfo ) {
		manager.loadLevel( level );
	}
}
