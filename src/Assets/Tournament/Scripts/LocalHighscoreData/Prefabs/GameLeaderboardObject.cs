/*
 * Drives a leaderboard panel: it toggles the panel, switches between the friends and global views,
 * pages through results ten at a time, and steps a day offset back through up to seven earlier
 * days. Each redraw clears the name and score text, marks the title as offline when Game Center is
 * not logged in, updates the previous-page button, and rebuilds the rank column for the current
 * page.
 */
using UnityEngine;
using PridaLia;
using Tournament.Scripts.LocalHighscoreData.iOS;
using TMPro;

namespace Tournament.Scripts.LocalHighscoreData.Prefabs
{
    public class GameLeaderboardObject : MonoBehaviour
    {
        public GameObject stuff;
        public TextMeshPro names;
        public TextMeshPro scores;
        public TextMeshPro title;
        public TextMeshPro ranks;
        public Button friendsBtn;
        public Button globalBtn;
        public GameObject friendsConnector;
        public GameObject globalConnector;
        public GameObject prevPageButton;
        public GameObject nextPageButton;
        public ServerContactIdle idler;
        /// <summary>
        /// Days back from the current one, kept between 0 and 7 by prevDay and nextDay.
        /// </summary>
        public int seedBack;
        /// <summary>
        /// Zero-based page index, with ten ranks per page.
        /// </summary>
        public int curPage;
        public bool friendsOnly;

        public void quit()
        {
            stuff.SetActive(false);
        }

        /// <summary>
        /// Unlike quit, this also hides the server-contact idle indicator.
        /// </summary>
        public void hide()
        {
            idler.hide();
            stuff.SetActive(false);
        }

        public void show()
        {
            stuff.SetActive(true);
            names.text = string.Empty;
            scores.text = string.Empty;
            seedBack = 0;
            setFriends(true);
            displayCurrentLeaderboard(-1);
            setupPage();
        }

        public void nextPage()
        {
            displayCurrentLeaderboard(curPage + 1);
            setupPage();
        }

        public void prevPage()
        {
            displayCurrentLeaderboard(curPage - 1);
            setupPage();
        }

        /// <summary>
        /// Rank numbers are rankNum = i + 1 + curPage * 10, so page 2 shows 21 to 30. Numbers are
        /// padded to three digits, and the leading zeros are wrapped in a "&lt;#00000022&gt;" color
        /// tag; for example, rank 7 becomes the tagged "00" followed by 7.
        /// </summary>
        public void setupPage()
        {
            ranks.text = string.Empty;
            for (int i = 0; i < 10; i++)
            {
                int rankNum = i + 1 + (curPage * 10);
                ranks.text += "<#00000022>";
                if (rankNum < 100)
                {
                    ranks.text += "0";
                }

                if (rankNum < 10)
                {
                    ranks.text += "0";
                }

                ranks.text += "</color>";
                ranks.text += rankNum;
                ranks.text += "\n";
            }
        }

        public void prevDay()
        {
            if (seedBack < 7)
            {
                seedBack++;
                displayCurrentLeaderboard(-1);
            }
        }

        /// <summary>
        /// When already at the current day the offset is restored to 0 and nothing is redrawn;
        /// otherwise the view moves one day forward.
        /// </summary>
        public void nextDay()
        {
            seedBack--;
            if (seedBack < 0)
            {
                seedBack = 0;
            }
            else
            {
                displayCurrentLeaderboard(-1);
            }
        }

        public void displayCurrentLeaderboard(int page)
        {
            bool first = false;
            // -1 means open from the start: it resets to page 0, which show, the day buttons and
            // the view switches use.
            if (page == -1)
            {
                page = 0;
                first = true;
            }
            curPage = page;

            names.text = string.Empty;
            scores.text = string.Empty;
            string playerColor = string.Empty;

            if (GamecenterHandler.Instance.loggedIntoGameCenter)
            {
            }
            else
            {
                // Any existing suffix is removed before it is appended, so repeated redraws add "
                // // offline" only once.
                title.text = title.text.Replace(" // offline", string.Empty) + " // offline";
            }

            updatePageButtonsActive();
            setupPage();
        }

        public void updatePageButtonsActive()
        {
            // Only the previous-page button is toggled here, and it is hidden on page 0.
            prevPageButton.SetActive(curPage > 0);
        }

        public void showFriends()
        {
            setFriends(true);
            displayCurrentLeaderboard(-1);
        }

        public void showGlobal()
        {
            setFriends(false);
            displayCurrentLeaderboard(-1);
        }

        /// <summary>
        /// The connectors and button states are inverse: in the friends view the global button and
        /// its connector are active, and in the global view the friends ones are.
        /// </summary>
        public void setFriends(bool friends)
        {
            friendsOnly = friends;
            globalConnector.SetActive(friends);
            friendsConnector.SetActive(!friends);
            friendsBtn.enabled = !friends;
            globalBtn.enabled = friends;
        }
    }
}
