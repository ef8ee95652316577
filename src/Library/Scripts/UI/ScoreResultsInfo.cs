/*
 * View wrapper for one row of a results list. It exposes the row's background object and the text
 * of its position, player and results labels as plain strings. The player label is a legacy UI
 * Text, while the position and results labels are TextMeshPro. textColor reads the player label's
 * colour and, when set, recolours the player and results labels together; the position label keeps
 * its own colour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Library.Scripts.UI
{
    public class ScoreResultsInfo : MonoBehaviour
    {
#pragma warning disable 0649
        [SerializeField]
        private GameObject m_background;
#pragma warning restore 0649

#pragma warning disable 0649
        [SerializeField]
        private TextMeshProUGUI m_positionText;
#pragma warning restore 0649

#pragma warning disable 0649
        [SerializeField]
        private Text m_unityPlayerText;
#pragma warning restore 0649

#pragma warning disable 0649
        [SerializeField]
        private TextMeshProUGUI m_resultsText;
#pragma warning restore 0649
        
        public GameObject background
        {
            get
            {
                return m_background;
            }
        }

        public string positionText
        {
            get
            {
                return m_positionText.text;
            }
            set
            {
                m_positionText.text = value;
            }
        }

        public string playerText
        {
            get
            {
                return m_unityPlayerText.text;
            }
            set
            {
                m_unityPlayerText.text = value;
            }
        }

        public string resultsText
        {
            get
            {
                return m_resultsText.text;
            }
            set
            {
                m_resultsText.text = value;
            }
        }

        public Color textColor
        {
            get
            {
                return m_unityPlayerText.color;
            }
            set
            {
                // Only the player label is compared. If the results label has a different colour
                // while the player label already matches, the early return leaves the results
                // label as it is.
                if (m_unityPlayerText.color == value)
                    return;

                m_unityPlayerText.color = value;
                m_resultsText.color = value;
            }
        }
    }
}
