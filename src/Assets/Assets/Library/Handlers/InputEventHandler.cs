/*
 * Gives subclasses empty virtual handlers for Unity's pointer click, down, up, enter, exit and
 * drag events, so a subclass overrides only the events it reacts to.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public abstract class InputEventHandler : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, IDragHandler
{
    public virtual void OnPointerClick(PointerEventData pointerInfo) { }
    public virtual void OnPointerDown(PointerEventData pointerInfo) { }
    public virtual void OnPointerUp(PointerEventData pointerInfo) { }
    public virtual void OnPointerEnter(PointerEventData pointerInfo) { }
    public virtual void OnPointerExit(PointerEventData pointerInfo) { }
    public virtual void OnDrag(PointerEventData pointerInfo) { }
}
