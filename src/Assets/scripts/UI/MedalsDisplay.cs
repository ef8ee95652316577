/*
 * Shows the combined gold, silver and bronze medal text in the TMP_Text on the same GameObject. It
 * listens to all three EventPrefs medal keys while enabled. Any change rebuilds the string with
 * TournamentUtils.GetMedalsDisplayText, using the serialized format and border flag.
 */
using TMPro;
using UnityEngine;
using Library.Scripts.Utils;

namespace Library.Scripts.UI
{
    public class MedalsDisplay : MonoBehaviour
    {
#pragma warning disable 0414
        [SerializeField]
        private string m_format = "x{0}";
#pragma warning restore 0414

#pragma warning disable 0649
        [SerializeField]
        private bool m_showMedalsBorder;
#pragma warning restore 0649

        private TMP_Text m_text;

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
                // Lazy cache; it is fetched again if the component was destroyed.
                return m_text ? m_text : m_text = GetComponent<TMP_Text>();
            }
        }

        private void OnEnable()
        {
            // The same three keys are removed in OnDisable, keeping the subscriptions paired.
            EventPrefs.AddListener("tournament.Gold", MedalChanged);
            EventPrefs.AddListener("tournament.Silver", MedalChanged);
            EventPrefs.AddListener("tournament.Bronze", MedalChanged);

            // Covers any changes made while the component was disabled and therefore not
            // listening.
            UpdateText();
        }

        private void OnDisable()
        {
            EventPrefs.RemoveListener("tournament.Gold", MedalChanged);
            EventPrefs.RemoveListener("tournament.Silver", MedalChanged);
            EventPrefs.RemoveListener("tournament.Bronze", MedalChanged);
        }

        private void MedalChanged(string id)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            text.text = TournamentUtils.GetMedalsDisplayText(format, showMedalsBorder);
        }
    }
}
