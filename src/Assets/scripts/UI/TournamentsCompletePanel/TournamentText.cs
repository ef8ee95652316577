/*
 * Updates the tournament play button's label and interactability every frame. Nothing happens
 * until TournamentUtils.Current has a value. When no tournament is available, the button is
 * disabled with an internet message. Otherwise the label names the next available tournament,
 * marks it "Current" or "Next", and shows "Resume" with the remaining time when the stored
 * "tournamentseedName" matches that tournament, or "Play" when it does not.
 */
using PridaLia;
using Tournament.Scripts.LocalHighscoreData;
using Library.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs;

namespace Library.Scripts.UI.TournamentsCompletePanel
{
    using Button = UnityEngine.UI.Button;
    public class TournamentText : MonoBehaviour
    {
#pragma warning disable 0414
        public const int buyInCost = 0;
#pragma warning restore 0414

#pragma warning disable 0649
        [SerializeField]
        private Button m_button;
#pragma warning restore 0649

#pragma warning disable 0649
        [SerializeField]
        private TMP_Text m_text;
#pragma warning restore 0649

        private LocalHighscoreListManager highscoreManager
        {
            get
            {
                return Singleton<LocalHighscoreListManager>.Instance;
            }
        }

        private Button button
        {
            get
            {
                return m_button;
            }
        }

        private TMP_Text text
        {
            get
            {
                return m_text;
            }
        }

        /// <summary>
        /// The setter only acts on a real change, so setting true every frame is cheap.
        /// </summary>
        private bool interactable
        {
            get
            {
                return button.interactable;
            }
            set
            {
                if (button.interactable == value)
                    return;

                button.interactable = value;
                // The text alpha tracks the button state: for example, false gives black at 0.4
                // alpha, and true gives solid black.
                text.color = ElevenTools.NewAlpha(Color.black, value ? 1f : 0.4f);
            }
        }

        private void Update()
        {
            // Without a current tournament value the label and button keep their last state.
            if (!TournamentUtils.Current.HasValue)
                return;

            // no internet first play
            if (NoInternetFirstPlay())
                return;

            // text
            string newText;
            var nextAvailableTournamentId = TournamentUtils.GetNextAvailableTournamentId(true);
            // GetString comes from the statically imported ObscuredPrefs. A stored seed name equal
            // to the next available id selects the Resume label.
            if (GetString("tournamentseedName") == nextAvailableTournamentId)
            {
                // Time from now until the tournament's date, formatted by TimeSpanToString for the
                // label.
                var diff = TournamentUtils.GetDate(nextAvailableTournamentId) - System.DateTime.UtcNow;

                interactable = true;
                newText = string.Format("{3} Deal: #{0}        •        {1} {2}",
                    TournamentUtils.GetDisplayName(nextAvailableTournamentId), "Resume".Localize(),
                    TournamentUtils.TimeSpanToString(diff, false, false, false),
                    nextAvailableTournamentId == TournamentUtils.GetPresentTournamentId() ?
                    "Current" : "Next");
            }
            else
            {
                interactable = true;
                // For example, with the present tournament the label reads "Current Deal:
                // #<display name>", then the separator, then the localized "Play".
                newText = string.Format("{2} Deal: #{0}        •        {1}",
                    TournamentUtils.GetDisplayName(nextAvailableTournamentId),
                    "Play".Localize(), nextAvailableTournamentId ==
                    TournamentUtils.GetPresentTournamentId() ? "Current" : "Next");
            }
            text.text = newText;
        }

        /// <summary>
        /// Returns true and takes over the label only when no tournament is available while Current
        /// has a value; otherwise it leaves the button untouched.
        /// </summary>
        private bool NoInternetFirstPlay()
        {
            if (!TournamentUtils.TournamentAvailable)
            {
                if (TournamentUtils.Current.HasValue)
                {
                    interactable = false;
                    text.text = string.Format("First play requires internet.".Localize());
                    return true;
                }
            }
            return false;
        }
    }
}
