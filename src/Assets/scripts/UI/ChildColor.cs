/*
 * Gives every Graphic on its GameObject the hue of the nearest ParentColor on the same object or
 * above it, while each graphic keeps its own saturation and brightness. It subscribes to that
 * parent's colour event and binds again whenever its transform parent changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Library.Scripts.UI
{
  public class ChildColor : MonoBehaviour
  {
    #region Class Variables

    private readonly List<Graphic> m_graphics = new List<Graphic>();
    private ParentColor m_parentColor;

    #endregion

    #region Properties

    public ParentColor parentColor
    {
      get { return m_parentColor; }
      // Moves the subscription from the old parent to the new one and applies the new hue at once;
      // assigning null only unsubscribes, so the colours stay as they were.
      set
      {
        if(m_parentColor == value)
        {
          return;
        }

        if(m_parentColor)
        {
          m_parentColor.parentColorEvent.RemoveListener(ParentColorChanged);
        }

        m_parentColor = value;

        if(m_parentColor)
        {
          m_parentColor.parentColorEvent.AddListener(ParentColorChanged);
          ParentColorChanged(m_parentColor);
        }
      }
    }

    private List<Graphic> graphics
    {
      get { return m_graphics; }
    }
    #endregion

    #region Unity Functions

    private void Awake()
    {
      GetComponents(graphics);
      parentColor = GetComponentInParent<ParentColor>();
    }

    private void OnTransformParentChanged()
    {
      parentColor = GetComponentInParent<ParentColor>();
    }

    private void OnDestroy()
    {
      // Clearing the parent removes this listener from a ParentColor that may outlive this object.
      parentColor = null;
    }

    #endregion

    #region Private Functions

    private void ParentColorChanged(IParentColor parentColor)
    {
      foreach(var graphic in graphics)
      {
        var color = new HSBColor(graphic.color) { h = parentColor.hsbColor.h };
        graphic.color = color.ToColor();
      }
    }
    #endregion
  }
}
