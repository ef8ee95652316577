/*
 * Shows a paged leaderboard of up to ten rows, fetched through the GamecenterHandler singleton.
 * Display stores the query, resets to the first global page and requests data. PageUp, PageDown
 * and ToggleFriends change the page or the friends filter and request again. Each request disables
 * navigation and shows the loading object until HandleGetLeaderboardCallback fills the pre-built
 * rows or shows an error. While enabled, Update rewrites a countdown to the seed's result time
 * every frame.
 */
using System.Collections.Generic;
using PridaLia;
using Tournament.Scripts.LocalHighscoreData;
using Tournament.Scripts.LocalHighscoreData.iOS;
using Library.Scripts.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Library.Scripts.UI.Displays
{
    using Button = UnityEngine.UI.Button;
    public class HighscorePanel : Panel
    {
        /// <summary>
        /// Rows per page. A callback with SCORE_TABLE_SIZE + 1 records (11) is taken to mean
        /// another page exists.
        /// </summary>
        private const int SCORE_TABLE_SIZE = 10;

        [SerializeField] private ScoreResultsInfo m_scoreResultsPrefab;
        [SerializeField] private Transform m_scoreResultsParent;
        [SerializeField] private GameObject m_loadingObject;
        [SerializeField] private TMP_Text m_payouTitleText;
        [SerializeField] private string m_titleFormat = "{0}";
        [SerializeField] private TMP_Text m_errorText;
        [SerializeField, Multiline] private string m_errorFormat;
        [SerializeField] private Button m_upButton;
        [SerializeField] private Button m_downButton;
        [SerializeField] private TMP_Text m_downButtonText;
        [SerializeField] private Button m_friendsButton;
        [SerializeField] private TMP_Text m_upButtonText;
        [SerializeField] private TMP_Text m_friendsText;
        [SerializeField] private TMP_Text m_displayText;

        private readonly List<ScoreResultsInfo> m_resultInstances = new List<ScoreResultsInfo>();

        private int m_page;
        private bool m_friendsOnly;

        private GamecenterHandler gamecenterHandler => Singleton<GamecenterHandler>.Instance;
        private ScoreResultsInfo scoreResultsPrefab => m_scoreResultsPrefab;
        private Transform scoreResultsParent => m_scoreResultsParent;
        private GameObject loadingObject => m_loadingObject;
        private TMP_Text payoutTitleText => m_payouTitleText;
        private string titleFormat => m_titleFormat;

        private TMP_Text errorText => m_errorText;
        /// <summary>
        /// This is localized each time it is read. DisplayError passes the title as {0} and the
        /// message as {1}.
        /// </summary>
        private string errorFormat => m_errorFormat.Localize();

        private Button upButton => m_upButton;
        private Button downButton => m_downButton;
        private TMP_Text downButtonText => m_downButtonText;
        private Button friendsButton => m_friendsButton;
        private TMP_Text upButtonText => m_upButtonText;
        private TMP_Text friendsText => m_friendsText;

        private string displayText
        {
            get { return m_displayText.text; }
            set
            {
                // The early return stops Update's per-frame writes from reassigning unchanged
                // text. An empty value also hides the text object.
                if (m_displayText.text == value) return;
                m_displayText.text = value;
                m_displayText.gameObject.SetActive(!string.IsNullOrEmpty(value));
            }
        }

        private List<ScoreResultsInfo> resultInstances => m_resultInstances;

        private bool allowFriends { get; set; }
        private bool allowPaging { get; set; }
        private int page
        {
            get { return m_page; }
            // Clamped at zero, so PageDown on the first page requests page 0 again.
            set { m_page = Mathf.Max(0, value); }
        }
        private bool friendsOnly
        {
            get { return m_friendsOnly; }
            set
            {
                // The label is refreshed only when the value really changes.
                if (m_friendsOnly == value) return;
                m_friendsOnly = value;
                UpdateFriendsText();
            }
        }
        private string leaderboardName { get; set; }
        private string seed { get; set; }
        private bool cache { get; set; }
        private DownloadType downloadType { get; set; }

        protected override void VisibilityUpdated()
        {
            base.VisibilityUpdated();

            if (!visible)
            {
                // Panel's override, reached through base, disables this behaviour while hidden, so
                // Update stops and the cleared text stays empty.
                displayText = string.Empty;
            }
        }

        public void Display(string leaderboardName, string seed, string displayName, bool cache, DownloadType downloadType, bool paging, bool allowFriends)
        {
            visible = true;
            downButton.gameObject.SetActive(paging);
            upButton.gameObject.SetActive(paging);
            friendsButton.gameObject.SetActive(allowFriends);
            payoutTitleText.text = string.Format(titleFormat, displayName);
            this.leaderboardName = leaderboardName;
            this.seed = seed;
            this.cache = cache;
            this.downloadType = downloadType;
            this.allowFriends = allowFriends;

            friendsOnly = false;
            allowPaging = paging;
            page = 0;

            // friendsOnly may already have been false, in which case its setter skipped the
            // refresh, so the label is updated explicitly here.
            UpdateFriendsText();
            GetLeaderboardInfo();
        }

        private void Update()
        {
            // The countdown compares the result time derived from seed with the current UTC time.
            var endTime = TournamentUtils.GetDateTimeOfResults(seed);
            var timeSpan = endTime - System.DateTime.UtcNow;

            if (timeSpan.TotalSeconds > 0)
            {
                displayText = $"Complete in {TournamentUtils.TimeSpanToString(timeSpan, false, true, false)}";
            }
            else
            {
                displayText = "Complete";
            }
        }

        private void GetLeaderboardInfo()
        {
            // These stay disabled until HandleGetLeaderboardCallback runs, so the buttons can't
            // start a second request while one is pending.
            downButton.interactable = false;
            upButton.interactable = false;
            friendsButton.interactable = false;
            ShowLoadingText();

            gamecenterHandler.getLeaderboardInfo(HandleGetLeaderboardCallback, leaderboardName, seed, cache, downloadType, page, SCORE_TABLE_SIZE, friendsOnly);
        }

        private void UpdateFriendsText()
        {
            // The selected option is plain and the other is wrapped in a translucent white color
            // tag. For example, with friendsOnly false, "Friends" is tinted and "Global" is plain.
            friendsText.text = $"{(friendsOnly ? string.Empty : "<color=#FFFFFF66>")}{"Friends".Localize()}{(friendsOnly ? string.Empty : "</color>")} " +
                $"<color=#FFFFFF66>/</color> {(!friendsOnly ? string.Empty : "<color=#FFFFFF66>")}{"Global".Localize()}{(!friendsOnly ? string.Empty : "</color>")}";
        }

        protected override void Awake()
        {
            base.Awake();

            for (int i = resultInstances.Count - 1; i >= 0; i--)
            {
                Destroy(resultInstances[i].gameObject);
            }

            resultInstances.Clear();

            // Builds a fixed pool of ten rows once; callbacks only fill and toggle them. Odd rows
            // (1, 3, 5…) show their background, giving alternating stripes.
            for (int i = 0; i < SCORE_TABLE_SIZE; i++)
            {
                var resultInstance = Instantiate(scoreResultsPrefab);
                resultInstance.transform.SetParent(scoreResultsParent);
                // SetParent keeps world scale by default, so local scale is reset to one after
                // reparenting.
                resultInstance.transform.localScale = Vector3.one;
                resultInstance.gameObject.SetActive(false);
                resultInstance.background.SetActive(i % 2 == 1);
                resultInstances.Add(resultInstance);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            Debug.Log("Destroying");
        }

        public void PageUp()
        {
            page++;
            GetLeaderboardInfo();
        }

        public void PageDown()
        {
            page--;
            GetLeaderboardInfo();
        }

        public void ToggleFriends()
        {
            friendsOnly = !friendsOnly;
            page = 0;
            GetLeaderboardInfo();
        }

        private void HandleGetLeaderboardCallback(LeaderboardResults results)
        {
            HideLoadingText();
            // The friends toggle returns whatever the outcome, but only if Display allowed
            // friends.
            friendsButton.interactable = allowFriends;

            if (!results.Success)
            {
                downButton.interactable = false;
                upButton.interactable = false;

                DisplayError("Error", results.Message);
            }
            else if (results.Records.Count == 0)
            {
                downButton.interactable = false;
                upButton.interactable = false;

                DisplayError("No Scores", string.Empty);
            }
            else
            {
                // Worked example: on page 2, value = (2 - 1) * 10 + 1 = 11, so the button reads "<
                // 11-20".
                downButton.interactable = page > 0;

                if (downButton.interactable)
                {
                    var value = (page - 1) * SCORE_TABLE_SIZE + 1;
                    downButtonText.text = $"< {value}-{value + SCORE_TABLE_SIZE - 1}";
                }

                // On page 2 with 11 records, value = 3 * 10 + 1 = 31, so the button reads "31-40
                // >".
                upButton.interactable = results.Records.Count == SCORE_TABLE_SIZE + 1;

                if (upButton.interactable)
                {
                    var value = (page + 1) * SCORE_TABLE_SIZE + 1;
                    upButtonText.text = $"{value}-{value + SCORE_TABLE_SIZE - 1} >";
                }

                // The records are copied into a typed list so they can be sorted.
                var records = new List<LeaderboardRecord>();

                foreach (var record in results.Records)
                {
                    records.Add((LeaderboardRecord)record);
                }

                // Highest score first. List.Sort is unstable, so equal scores have no fixed order.
                records.Sort((a, b) =>
                {
                    if (a.Score > b.Score) return -1;
                    if (a.Score < b.Score) return 1;
                    return 0;
                });

                for (var i = 0; i < resultInstances.Count; i++)
                {
                    var resultInstance = resultInstances[i];

                    // Rows beyond the record count are hidden. With 11 records, the eleventh has
                    // no row and only marks that a next page exists.
                    if (i < results.Records.Count)
                    {
                        var record = records[i];
                        var userID = record.UserId;

                        // The local user's row shows the service display name in black; every
                        // other row uses white.
                        if (userID == LocalHighscoreListManager.CURRENT_LOCAL_USER)
                        {
                            userID = LocalHighscoreListManager.serviceDisplayName;
                            resultInstance.textColor = Color.black;
                        }
                        else
                        {
                            resultInstance.textColor = Color.white;
                        }

                        // Position is continuous across pages: page 2, row 0 gives #21.
                        resultInstance.positionText = $"#{SCORE_TABLE_SIZE * page + i + 1}";
                        resultInstance.playerText = userID.ReplaceCharacters("[\\^{}∫†‡§()\\[\\]]*");
                        resultInstance.resultsText = record.Score.ToString();
                        resultInstance.gameObject.SetActive(true);
                    }
                    else
                    {
                        resultInstance.gameObject.SetActive(false);
                    }

                }
            }
        }

        /// <summary>
        /// The error text and all rows are hidden while a request is pending.
        /// </summary>
        private void ShowLoadingText()
        {
            loadingObject.SetActive(true);
            errorText.gameObject.SetActive(false);
            HideScoresTable();
        }

        private void HideLoadingText()
        {
            loadingObject.SetActive(false);
        }

        private void DisplayError(string title, string message)
        {
            HideLoadingText();
            // Rows from an earlier page are hidden so only the error shows.
            HideScoresTable();
            errorText.text = string.Format(errorFormat, title, message);
            errorText.gameObject.SetActive(true);
        }

        private void HideScoresTable()
        {
            for (var i = 0; i < resultInstances.Count; i++)
            {
                var resultInstance = resultInstances[i];
                resultInstance.gameObject.SetActive(false);
            }
        }
    }
}
