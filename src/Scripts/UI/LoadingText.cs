/*
 * Animates a localized title followed by zero to three dots, changing once per second and looping
 * for as long as the coroutine runs. The coroutine is started on each enable, so the animation
 * restarts from no dots.
 */
using System.Collections;
using Library.Scripts.Utils;
using TMPro;
using UnityEngine;

namespace Library.Scripts.UI
{
    public class LoadingText : MonoBehaviour
    {
#pragma warning disable 0414
        [SerializeField]
        private string m_title = "Loading";
#pragma warning restore 0414

        private TMP_Text m_text;

        private string title
        {
            get
            {
                // A null or empty title leaves only the dots, for example "..".
                if (string.IsNullOrEmpty(m_title))
                {
                    return string.Empty;
                }
                else
                {
                    // Localized on every read, so a change of language shows up on the next tick.
                    return m_title.Localize();
                }
            }
        }
        
        private TMP_Text text
        {
            get
            {
                if (m_text == null)
                {
                    m_text = GetComponent<TMP_Text>();
                }
                return m_text;
            }
        }

        private void OnEnable()
        {
            StartCoroutine(LoadingTextCoroutine());
        }

        private IEnumerator LoadingTextCoroutine()
        {
            while (true)
            {
                // Covers 0 to 3 dots inclusive, four states per four-second cycle: "Loading",
                // "Loading.", "Loading..", "Loading...".
                for (int i = 0; i <= 3; i++)
                {
                    text.text = title + new string('.', i);

                    yield return new WaitForSeconds(1);
                }
            }
        }
    }
}
