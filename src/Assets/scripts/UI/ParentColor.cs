/*
 * Holds a colour and reports changes to it through a serializable UnityEvent that carries this
 * component as an IParentColor. Listeners receive the sender and can read both color and the
 * cached hsbColor.
 */
using UnityEngine;

namespace Library.Scripts.UI
{
    [System.Serializable]
    public class ParentColorEvent : UnityEngine.Events.UnityEvent<IParentColor>
    {

    }

    public class ParentColor : MonoBehaviour, IParentColor
    {
#pragma warning disable 0414
        [SerializeField]
        private Color m_color;
#pragma warning restore 0414

#pragma warning disable 0649
        [SerializeField]
        private ParentColorEvent m_parentColorEvent = new ParentColorEvent();
#pragma warning restore 0649

        public Color color
        {
            get
            {
                return m_color;
            }
            set
            {
                // Equal values return early without raising the event. Callers that assign the
                // same colour every frame, such as the tournament row's Update, therefore do not
                // re-notify listeners.
                if (m_color == value)
                    return;

                m_color = value;
                ColorUpdated();
            }
        }

        public HSBColor hsbColor
        {
            get;
            private set;
        }

        public ParentColorEvent parentColorEvent
        {
            get
            {
                return m_parentColorEvent;
            }
        }

        /// <summary>
        /// Raises the event once with the serialized colour, so listeners wired in the inspector
        /// start in sync.
        /// </summary>
        protected virtual void Awake()
        {
            ColorUpdated();
        }

        private void ColorUpdated()
        {
            // hsbColor is refreshed before Invoke, so listeners reading it see the new colour.
            hsbColor = new HSBColor(m_color);
            parentColorEvent.Invoke(this);
        }
    }
}
