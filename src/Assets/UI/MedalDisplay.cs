/*
 * Shows the local player's medal count, for one medal type or for all three together, in the
 * TMP_Text on the same GameObject. OnEnable subscribes to the EventPrefs keys for the chosen type
 * and writes the text at once. OnDisable removes the same subscriptions. Each change notification
 * rebuilds the whole string through TournamentUtils.GetMedalDisplayText, using the serialized
 * format and border flag.
 */
using TMPro;
using UnityEngine;
using Library.Scripts.Utils;
using Tournament.Scripts.LocalHighscoreData;
using PridaLia;

namespace Library.Scripts.UI
{
    public class MedalDisplay : MonoBehaviour
    {
#pragma warning disable 0414
        /// <summary>
        /// The format string is handed to GetMedalDisplayText unchanged. The default is "x{0}".
        /// </summary>
        [SerializeField]
        private string m_format = "x{0}";
#pragma warning restore 0414

#pragma warning disable 0649
        /// <summary>
        /// Selects which keys OnEnable and OnDisable listen to. It must not change while the
        /// component is enabled, or OnDisable would remove listeners other than the ones that were
        /// added.
        /// </summary>
        [SerializeField]
        private MedalType m_medalType;
#pragma warning restore 0649
        
#pragma warning disable 0649
        [SerializeField]
        private bool m_showMedalsBorder;
#pragma warning restore 0649

        private TMP_Text m_text;

        private MedalType medalType
        {
            get
            {
                return m_medalType;
            }
        }

        private string format
        {
            get
            {
                return m_format;
            }
        }

        private bool showMedalsBorder
        {
            get
            {
                return m_showMedalsBorder;
            }
        }

        private TMP_Text text
        {
            get
            {
                // Lazy cache based on Unity's object truth test, so GetComponent runs again if the
                // cached component has been destroyed.
                return m_text ? m_text : m_text = GetComponent<TMP_Text>();
            }
        }

        private void OnEnable()
        {
            // This switch must mirror the one in OnDisable. Combined listens to all three keys, so
            // a change to any medal refreshes the total. A type not listed here adds no listener
            // but still gets one UpdateText below.
            switch (medalType)
            {
                case MedalType.Gold:
                    EventPrefs.AddListener("tournament.Gold", MedalChanged);
                    break;
                case MedalType.Silver:
                    EventPrefs.AddListener("tournament.Silver", MedalChanged);
                    break;
                case MedalType.Bronze:
                    EventPrefs.AddListener("tournament.Bronze", MedalChanged);
                    break;
                case MedalType.Combined:
                    EventPrefs.AddListener("tournament.Gold", MedalChanged);
                    EventPrefs.AddListener("tournament.Silver", MedalChanged);
                    EventPrefs.AddListener("tournament.Bronze", MedalChanged);
                    break;
            }

            // Refreshing on every enable picks up changes made while disabled, because no listener
            // was attached during that time.
            UpdateText();
        }

        private void OnDisable()
        {
            switch (medalType)
            {
                case MedalType.Gold:
                    EventPrefs.RemoveListener("tournament.Gold", MedalChanged);
                    break;
                case MedalType.Silver:
                    EventPrefs.RemoveListener("tournament.Silver", MedalChanged);
                    break;
                case MedalType.Bronze:
                    EventPrefs.RemoveListener("tournament.Bronze", MedalChanged);
                    break;
                case MedalType.Combined:
                    EventPrefs.RemoveListener("tournament.Gold", MedalChanged);
                    EventPrefs.RemoveListener("tournament.Silver", MedalChanged);
                    EventPrefs.RemoveListener("tournament.Bronze", MedalChanged);
                    break;
            }
        }

        /// <summary>
        /// The event id is ignored, because every subscribed key leads to the same full refresh.
        /// </summary>
        private void MedalChanged(string id)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            text.text = TournamentUtils.GetMedalDisplayText(medalType, format, showMedalsBorder);
        }
    }
}
