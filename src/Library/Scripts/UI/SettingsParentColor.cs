/*
 * IParentColor whose colour is read live from the Settings scriptable-object singleton on every
 * access. hsbColor builds a new HSBColor from that value each time it is read. This class never
 * invokes parentColorEvent, so its listeners are called only if other code invokes it.
 */
using PridaLia;
using UnityEngine;

namespace Library.Scripts.UI
{
    public class SettingsParentColor : MonoBehaviour, IParentColor
    {
#pragma warning disable 0649
        [SerializeField]
        private ParentColorEvent m_parentColorEvent = new ParentColorEvent();
#pragma warning restore 0649

        public Color color
        {
            get
            {
                return SingletonScriptableObject<Settings>.instance.color;
            }
        }

        public HSBColor hsbColor
        {
            get
            {
                return new HSBColor(color);
            }
        }

        public ParentColorEvent parentColorEvent
        {
            get
            {
                return m_parentColorEvent;
            }
        }
    }
}
