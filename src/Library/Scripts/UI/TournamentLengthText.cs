/*
 * Shows how often tournaments run. The text is refreshed when the component is enabled and
 * whenever ServerSettingsManager raises settingsReceived. Each refresh is deferred by one frame
 * through a coroutine before TournamentUtils.TournamentLength is read.
 */
using System.Collections;
using PridaLia;
using Library.Scripts.Managers;
using Library.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Library.Scripts.UI
{
    public class TournamentLengthText : MonoBehaviour
    {
        // Components
        private TMP_Text m_text;

        // Components
        private TMP_Text text
        {
            get
            {
                return m_text ? m_text : m_text = GetComponent<TMP_Text>();
            }
        }

        private void OnEnable()
        {
            // The listener is removed in OnDisable, so a disabled object ignores settings updates
            // and instead refreshes on the next enable.
            Singleton<ServerSettingsManager>.Instance.settingsReceived.AddListener(SettingsReceived);

            StartCoroutine(UpdateTextAsync());
        }

        private void OnDisable()
        {
            Singleton<ServerSettingsManager>.Instance.settingsReceived.RemoveListener(SettingsReceived);
        }

        // Lifecycle
        private void SettingsReceived()
        {
            StartCoroutine(UpdateTextAsync());
        }

        private IEnumerator UpdateTextAsync()
        {
            // Waits one frame before reading TournamentLength.
            yield return null;

            UpdateText();
        }

        // Logic
        private void UpdateText()
        {
            // An unknown length or one of 10 minutes or less clears the text. For example, 10
            // minutes shows nothing, while 1 hour shows the sentence with the formatted span.
            if (!TournamentUtils.TournamentLength.HasValue ||
                TournamentUtils.TournamentLength.Value.TotalMinutes <= 10)
            {
                text.text = string.Empty;
            }
            else
            {
                text.text = "Tournaments currently running every " +
                    TournamentUtils.TimeSpanToString(TournamentUtils.TournamentLength.Value,
                    false, true, false);
            }
        }
    }
}
