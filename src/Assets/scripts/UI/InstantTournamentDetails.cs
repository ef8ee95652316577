/*
 * Drives one tournament row: its ID label, the local player's score, a rank bullet, a live status
 * line and a click that opens the leaderboard. Initialize must run first, because it stores the
 * tournament id, reads the player's best score and the results time, and wires the button. After
 * that, Update rebuilds the status line and the row's colour, alpha and interactability every
 * frame. That state depends on whether the player has a score, whether the results time has
 * passed, whether NotificationsManager lists the tournament as already checked, and whether the
 * network is reachable. A click opens the highscore view with a local download after the
 * tournament ends and an online one while it is running.
 */
using System;
using PridaLia;
using Tournament.Scripts.LocalHighscoreData;
using Tournament.Scripts.LocalHighscoreData.iOS;
using Library.Scripts.Managers;
using Library.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Tournament.Scripts.LocalHighscoreData.LocalHighscoreListManager;

namespace Library.Scripts.UI
{
    using Button = UnityEngine.UI.Button;
    public class InstantTournamentDetails : MonoBehaviour
    {
#pragma warning disable 0649
        [SerializeField]
        private TMP_Text m_tournamentIDText;
#pragma warning restore 0649

#pragma warning disable 0414
        [SerializeField]
        private string m_tournamentIDTextFormat;
#pragma warning restore 0414

#pragma warning disable 0649
        [SerializeField]
        private TMP_Text m_scoreText;
#pragma warning restore 0649

#pragma warning disable 0414
        [SerializeField]
        private string m_scoreTextFormat;
#pragma warning restore 0414

#pragma warning disable 0649
        [SerializeField]
        private TMP_Text m_bulletText;
#pragma warning restore 0649

#pragma warning disable 0649
        [SerializeField]
        private TMP_Text m_completeInText;
#pragma warning restore 0649

#pragma warning disable 0414
        [SerializeField]
        private string m_completeInTextFormat;
#pragma warning restore 0414

        // Data
        private string tournamentID;
        /// <summary>
        /// Set from GetDateTimeOfResults in Initialize and always compared against DateTime.UtcNow,
        /// so it is treated as a UTC time.
        /// </summary>
        private DateTime resultsAvailableTime;

        // Components
        private Button m_button;
        /// <summary>
        /// Lazily resolved from the same GameObject by the parentColor property; the
        /// UpdateCompleteText branches tint it white or black.
        /// </summary>
        private ParentColor m_parentColor;
        /// <summary>
        /// Lazily resolved by the canvasGroup property. Its alpha encodes the row state: 1 when
        /// results are ready, 0.4 while counting down and 0.2 while waiting to sync.
        /// </summary>
        private CanvasGroup m_canvasGroup;

        private static LocalHighscoreListManager highscoreManager
        {
            get
            {
                return Singleton<LocalHighscoreListManager>.Instance;
            }
        }

        private string tournamentIDTextFormat
        {
            get
            {
                return m_tournamentIDTextFormat;
            }
        }

        private string tournamentIDText
        {
            get
            {
                return m_tournamentIDText.text;
            }
            set
            {
                m_tournamentIDText.text = value;
            }
        }

        private string scoreTextFormat
        {
            get
            {
                return m_scoreTextFormat.Localize();
            }
        }

        private string scoreText
        {
            get
            {
                return m_scoreText.text;
            }
            set
            {
                m_scoreText.text = value;
            }
        }

        private string bulletText
        {
            get
            {
                return m_bulletText.text;
            }
            set
            {
                m_bulletText.text = value;
            }
        }

        private string completeInTextFormat
        {
            get
            {
                return m_completeInTextFormat.Localize();
            }
        }

        private string completeInText
        {
            get
            {
                return m_completeInText.text;
            }
            set
            {
                m_completeInText.text = value;
            }
        }

        private string needInternetText
        {
            get
            {
                return "Need Internet for Results".Localize();
            }
        }

        private string viewResultsText
        {
            get
            {
                return "Tap Here For Results".Localize();
            }
        }

        private string notEnoughPlayersText
        {
            get
            {
                return "Not Enough Players".Localize();
            }
        }

        // Calculated
        private bool tournamentOver
        {
            get
            {
                // Becomes true once the current time reaches or passes the results time. For
                // example, 30 seconds left gives 30 > 0, which is false; 0 or fewer seconds left
                // gives true.
                return (resultsAvailableTime - DateTime.UtcNow).TotalSeconds <= 0;
            }
        }

        /// <summary>
        /// Best score of the local user, read in Initialize. A negative value is treated as "no
        /// score": the row shows "Incomplete" and "Tournament not finished", and DisplayHighScore
        /// does nothing.
        /// </summary>
        private int score;

        // Components
        private Button button
        {
            get
            {
                // Explicit null check with Unity's overloaded ==, so a destroyed Button is fetched
                // again.
                if (m_button == null)
                {
                    m_button = GetComponent<Button>();
                }
                return m_button;
            }
        }

        /// <summary>
        /// The parent color component.
        /// </summary>
        public ParentColor parentColor
        {
            get
            {
                return m_parentColor ? m_parentColor : m_parentColor = GetComponent<ParentColor>();
            }
        }

        public CanvasGroup canvasGroup
        {
            get
            {
                return m_canvasGroup ? m_canvasGroup : m_canvasGroup = GetComponent<CanvasGroup>();
            }
        }

        // LifeCycle
        public void Initialize(string tournamentID)
        {
            // Looks up tournamentID in the "tournament" group of the highscore manager. The id
            // must already be present there before this runs.
            this.tournamentID = tournamentID;

            // Tournament ID
            tournamentIDText = string.Format(tournamentIDTextFormat,
                tournamentID.GetDisplayName());

            // Score
            score = highscoreManager.groups["tournament"].highscoreLists[tournamentID]
                .getBestScoreForName(CURRENT_LOCAL_USER);
            // For example, a score of 1250 fills {0} of the localized score format; a score of -1
            // shows the localized "Incomplete" instead.
            scoreText = score >= 0 ?
                string.Format(scoreTextFormat.Localize(), score) :
                "Incomplete".Localize();

            // Must be set before the first Update, because tournamentOver and the countdown both
            // read it.
            resultsAvailableTime = tournamentID.GetDateTimeOfResults();
            updateBulletText(tournamentID);

            // Each call adds another listener, and this class never removes it.
            button.onClick.AddListener(DisplayHighScore);
        }

        private void updateBulletText(string tournamentID)
        {
            // Plain bullet by default. It is replaced by a tinted sprite only when the list holds
            // at least 4 scores and the local rank is 1, 2 or 3. For example, rank 1 among 3
            // scores keeps the plain bullet.
            bulletText = "<space=-1em>•";
            // The threshold of 4 is the same one UpdateCompleteText uses to show "Not Enough
            // Players".
            if (highscoreManager.groups["tournament"].highscoreLists[tournamentID].scores.Count >= 4)
            {
                int rank = highscoreManager.groups["tournament"].highscoreLists[tournamentID]
                .getRankForName(CURRENT_LOCAL_USER);
                if (rank == 1)
                {
                    bulletText = "<space=-1em><size=70%><sprite=1 color=#EFE267>";
                }
                else if (rank == 2)
                {
                    bulletText = "<space=-1em><size=70%><sprite=1 color=#CCE2E2>";
                }
                else if (rank == 3)
                {
                    bulletText = "<space=-1em><size=70%><sprite=1 color=#BAA479>";
                }
            }
        }

        /// <summary>
        /// Runs every frame because the remaining time, the sync list and reachability change
        /// without raising any event here.
        /// </summary>
        private void Update()
        {
            UpdateCompleteText();
        }

        private void UpdateCompleteText()
        {
            // Computed up front but used only in the countdown branch below.
            TimeSpan timeSpanDiff = resultsAvailableTime - DateTime.UtcNow;

            // The order of checks matters. A missing score wins over every other state, even after
            // the results time has passed, and this branch leaves colour, alpha and button
            // untouched.
            if (score < 0)
            {
                completeInText = "Tournament not finished".Localize();
            }
            else if (tournamentOver)
            {
                // Once the tournament is in the checked list, the row is fully shown and
                // clickable. The bullet is recomputed because the score list may have grown since
                // Initialize.
                if (Singleton<NotificationsManager>.Instance.alreadyCheckedTournaments
                    .Contains(tournamentID))
                {
                    // Fewer than 4 scores shows "Not Enough Players"; 4 or more shows the prompt
                    // to view results.
                    if (highscoreManager.groups["tournament"].highscoreLists[tournamentID].scores
                        .Count < 4)
                    {
                        completeInText = notEnoughPlayersText;
                    }
                    else
                    {
                        completeInText = viewResultsText;
                    }
                    parentColor.color = Color.white;
                    canvasGroup.alpha = 1f;
                    button.interactable = true;
                    updateBulletText(tournamentID);
                }
                else
                {
                    // The results time has passed but the tournament is not yet checked. The row
                    // is blacked out at alpha 0.2 and not clickable. The text says whether the
                    // device is offline or syncing.
                    if (Application.internetReachability == NetworkReachability.NotReachable)
                    {
                        completeInText = needInternetText;
                    }
                    else
                    {
                        completeInText = "----- Syncing -----".Localize();
                    }
                    parentColor.color = Color.black;
                    canvasGroup.alpha = 0.2f;
                    button.interactable = false;
                }
            }
            else
            {
                // The tournament is still running. The row shows the countdown at alpha 0.4 and
                // stays clickable, so the player can open the online leaderboard.
                completeInText = string.Format(completeInTextFormat.Localize(),
                    TournamentUtils.TimeSpanToString(timeSpanDiff, false,
                    true, false));
                parentColor.color = Color.white;
                canvasGroup.alpha = 0.4f;
                button.interactable = true;
            }
        }

        /// <summary>
        /// Does nothing without a score. A finished tournament opens with a Local download even
        /// when offline. A running one needs the network: when unreachable, a notice is shown
        /// instead of the leaderboard.
        /// </summary>
        private void DisplayHighScore()
        {
            if (score < 0)
                return;

            DownloadType downloadType;
            if (tournamentOver)
            {
                downloadType = DownloadType.Local;
            }
            else
            {
                downloadType = DownloadType.Online;
            }

            if (!tournamentOver && Application.internetReachability == NetworkReachability.NotReachable)
            {
                Singleton<NotificationsManager>.Instance.Display("No Internet".Localize(),
                    "Internet is required for this feature.".Localize(), null,
                    "Ok".Localize());
            }
            else
            {
                Singleton<NotificationsManager>.Instance.DisplayHighscore("tournament", tournamentID,
                    tournamentID.GetDisplayName(), false, downloadType, false, false);
            }
        }
    }
}
