/*
 * Base class for UI items with a visible flag. Changing the flag runs the subclass's
 * VisibilityUpdated hook and then raises visibilityUpdated with the item.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Library.Scripts.UI.DisplayCollection
{
  [System.Serializable]
  public class DisplayableItemEvent : UnityEvent<DisplayableItem>
  {
  }

  public abstract class DisplayableItem : MonoBehaviour
  {
    [SerializeField]
    private bool m_visible;
    [SerializeField]
    private DisplayableItemEvent m_visibilityUpdated = new DisplayableItemEvent();

    public bool visible
    {
      get { return m_visible; }
      // Assigning the current value does nothing, so the hook and the event fire only on a real
      // change; a value set on the serialized field in the inspector fires neither.
      set
      {
        if(visible == value)
        {
          return;
        }

        m_visible = value;
        UpdateVisibility();
      }
    }

    public void ToggleVisibility()
    {
      visible = !visible;
    }

    public DisplayableItemEvent visibilityUpdated
    {
      get { return m_visibilityUpdated; }
    }

    protected virtual void OnValidate()
    {
    }


    protected abstract void VisibilityUpdated();

    protected virtual void Awake()
    {
    }

    protected virtual void OnDestroy()
    {
    }

    protected virtual void OnEnable()
    {
    }

    /// <summary>
    /// Disabling hides the item and fires the update if it was visible; overrides must call base to
    /// keep this behaviour.
    /// </summary>
    protected virtual void OnDisable()
    {
      visible = false;
    }

    protected void UpdateVisibility()
    {
      VisibilityUpdated();
      visibilityUpdated.Invoke(this);
    }
  }
}
