/*
 * Lists the stored highscore lists of the local highscore manager's "tournament" group as
 * instantiated detail items, in descending ordinal key order. When no list remains, it shows a
 * placeholder item instead. Lists flagged by TournamentUtils.ShouldDeleteResults are removed, and
 * the group is saved on each rebuild. Before each rebuild, and every frame, it checks the
 * tournament seed saved in ObscuredPrefs. A seed that no longer matches the current one triggers a
 * -1 score submission under its saved name and the removal of both keys.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using PridaLia;
using Tournament.Scripts.LocalHighscoreData;
using Library.Scripts.Managers;
using Library.Scripts.Utils;
using UnityEngine;

namespace Library.Scripts.UI.Displays
{
    public class TournamentsPanel : Panel
    {
        [SerializeField] private InstantTournamentDetails m_prefabTournamentDetails;
        [SerializeField] private GameObject m_noTournamentsItemPrefab;
        [SerializeField] private Transform m_detailsParent;

        private static LocalHighscoreListManager highscoreManager => Singleton<LocalHighscoreListManager>.Instance;

        private InstantTournamentDetails prefabTournamentDetails => m_prefabTournamentDetails;
        private GameObject noTournamentsItemPrefab => m_noTournamentsItemPrefab;
        private Transform detailsParent => m_detailsParent;

        /// <summary>
        /// Set in Start, so VisibilityUpdated rebuilds only after Start has done the first build.
        /// </summary>
        private bool initialized { get; set; }

        protected virtual void Start()
        {
            initialized = true;
            ResetTournaments();
        }

        protected override void VisibilityUpdated()
        {
            base.VisibilityUpdated();

            if (visible && initialized)
            {
                ResetTournaments();
            }
        }

        private void Update()
        {
            // Passes true because nothing else rebuilds the list when a seed expires mid-frame.
            StoreExpiredTournaments(true);
        }

        private void ResetTournaments()
        {
            // Passes false because FillTournaments runs right after anyway.
            StoreExpiredTournaments(false);
            FillTournaments();
        }

        private void StoreExpiredTournaments(bool refillTournaments)
        {
            var prevTournamentSeed = ObscuredPrefs.GetInt("tournamentseed", 0);
            var prevTournamentSeedName = ObscuredPrefs.GetString("tournamentseedName", string.Empty);

            // This needs a saved name, a non-zero saved seed and a seed different from the current
            // one.
            if (!string.IsNullOrEmpty(prevTournamentSeedName) && prevTournamentSeed != 0 &&
                prevTournamentSeed != TournamentUtils.GetCurrentTournamentSeed())
            {
                // The keys are deleted before submitting, so a failing submission is not retried
                // every frame.
                ObscuredPrefs.DeleteKey("tournamentseed");
                ObscuredPrefs.DeleteKey("tournamentseedName");

                try
                {
                    highscoreManager.groups["tournament"]
                        .submitScore(-1, "!", prevTournamentSeedName, LocalHighscoreListManager.platformCode);
                }
                catch (System.Exception e)
                {
                    // The exception is logged and swallowed, so the caller still refills the list.
                    Debug.LogException(e);
                }

                if (refillTournaments)
                {
                    FillTournaments();
                }
            }
        }

        private void FillTournaments()
        {
            // Old items are destroyed; Destroy takes effect at the end of the frame.
            for (var i = detailsParent.childCount - 1; i >= 0; i--)
            {
                Destroy(detailsParent.GetChild(i).gameObject);
            }

            var noTournaments = true;

            if (highscoreManager.groups != null && highscoreManager.groups.ContainsKey("tournament"))
            {
                var tournamentGroup = highscoreManager.groups["tournament"];

                var seedsToRemove = new List<string>();

                var highscoreLists = new List<KeyValuePair<string, LocalHighscoreList>>();

                foreach (var kvp in tournamentGroup.highscoreLists)
                {
                    highscoreLists.Add(kvp);
                }

                // The negated ordinal comparison sorts keys in descending order, for example "b"
                // before "a".
                highscoreLists.Sort((x, y) => -string.CompareOrdinal(x.Key, y.Key));

                foreach (var kvp in highscoreLists)
                {
                    if (TournamentUtils.ShouldDeleteResults(kvp.Key))
                    {
                        // Flagged lists get no item and are removed after the loop.
                        seedsToRemove.Add(kvp.Key);
                        continue;
                    }

                    noTournaments = false;
                    var details = Instantiate(prefabTournamentDetails, detailsParent);
                    details.Initialize(kvp.Key);
                }

                foreach (var seed in seedsToRemove)
                {
                    tournamentGroup.highscoreLists.Remove(seed);
                }

                // The group is saved whenever it exists, even if nothing was removed.
                tournamentGroup.saveGroup();
            }

            // This also covers the case where the "tournament" group is missing.
            if (noTournaments)
            {
                Instantiate(noTournamentsItemPrefab, detailsParent);
            }
        }

        public void PlayTournament()
        {
            Singleton<NotificationsManager>.Instance.DoActionIfLoggedInToGameCenter(
                Singleton<SiegeManager>.Instance.gotoTournament,
                () =>
                {
                    // The second delegate given to DoActionIfLoggedInToGameCenter sets this panel
                    // visible.
                    visible = true;
                });
        }
    }
}
