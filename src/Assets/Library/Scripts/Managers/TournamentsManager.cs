/*
 * Keeps the player's tournament medal counts and a few sign-in and notification flags, and starts
 * Google Play Games sign-in. Each stored value is read lazily from EventPrefs on first access,
 * cached in a nullable static, and written back only when a new value differs from the current
 * one. Sign-in goes through authenticateGameCenter, which blocks overlapping requests until
 * OnAuthFinished clears the flag and forwards the result to gameCenterAuthFinished.
 */
using PridaLia;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using Library.Scripts.Utils;
using System;
using UnityEngine;

namespace Library.Scripts.Managers
{
    public class TournamentsManager : Singleton<TournamentsManager>
    {
        public const string id = "tournament";
        /// <summary>
        /// Preference keys are built from id, so gold is stored under "tournament.Gold", and so on
        /// for the other medals.
        /// </summary>
        public const string goldId = id + ".Gold";
        public const string silverId = id + ".Silver";
        public const string bronzeId = id + ".Bronze";
        public bool authenticating { get; private set; }
        /// <summary>
        /// Reports the stored allowedGameCenterLogin preference, not the outcome of the last
        /// Authenticate call.
        /// </summary>
        public static bool authenticated { get {return allowedGameCenterLogin;}}
        public Action<bool> gameCenterAuthFinished { get; set; }


        /// <summary>
        /// A second call while a request is pending returns at once, so only one callback is
        /// outstanding at a time.
        /// </summary>
        public void authenticateGameCenter()
        {
            if (authenticating)
            {
                return;
            }

            authenticating = true;
            PlayGamesPlatform.Instance.Authenticate(OnAuthFinished);
        }

        private void OnAuthFinished(bool res)
        {
            // The flag is cleared before listeners run, so a listener may start a new sign-in from
            // inside the callback.
            authenticating = false;
            gameCenterAuthFinished?.Invoke(res);
        }
        
        
        [SerializeField]
        private static int? m_gold;

        /// <summary>
        /// The first read loads the stored value, with 0 if nothing is saved, and later reads use
        /// the cache.
        /// </summary>
        public static int gold
        {
            get
            {
                if (m_gold == null)
                {
                    m_gold = EventPrefs.GetInt(goldId, 0);
                }
                return (int) m_gold;
            }

            set
            {
                // Comparing through the getter loads the stored value first, so assigning the
                // value already saved writes nothing.
                if (gold != value)
                {
                    m_gold = value;
                    EventPrefs.SetInt(goldId, value);
                }
            }
        }

        [SerializeField]

        private static int? m_silver;

        public static int silver
        {
            get
            {
                if (m_silver == null)
                {
                    m_silver = EventPrefs.GetInt(silverId, 0);
                }
                return (int)m_silver;
            }

            set
            {
                if (silver != value)
                {
                    m_silver = value;
                    EventPrefs.SetInt(silverId, value);
                }
            }
        }

        [SerializeField]

        private static int? m_bronze;

        public static int bronze
        {
            get
            {
                if (m_bronze == null)
                {
                    m_bronze = EventPrefs.GetInt(bronzeId, 0);
                }
                return (int)m_bronze;
            }

            set
            {
                if (bronze != value)
                {
                    m_bronze = value;
                    EventPrefs.SetInt(bronzeId, value);
                }
            }
        }
        /// <summary>
        /// Gold counts 100, silver 10 and bronze 1, so 2 gold, 3 silver and 4 bronze give 200 + 30
        /// + 4 = 234.
        /// </summary>
        public static int combinedScore
        {
            get
            {
                return 100 * gold + 10 * silver + 1 * bronze;
            }
        }


        [SerializeField]
        private static bool? m_allowedGameCenterLogin;

        /// <summary>
        /// Both flags below use the same lazy load and write-on-change pattern as the medal
        /// counters, with false as the default.
        /// </summary>
        public static bool allowedGameCenterLogin
        {
            get
            {
                if (m_allowedGameCenterLogin == null)
                {
                    m_allowedGameCenterLogin = EventPrefs.GetBool(id + ".allowedGameCenterLogin", false);
                }
                return (bool)m_allowedGameCenterLogin;
            }

            set
            {
                if (allowedGameCenterLogin != value)
                {
                    m_allowedGameCenterLogin = value;
                    EventPrefs.SetBool(id + ".allowedGameCenterLogin", value);
                }
            }
        }

        [SerializeField]
        private static bool? m_notificationsPreviouslyRequested;

        public static bool notificationsPreviouslyRequested
        {
            get
            {
                if (m_notificationsPreviouslyRequested == null)
                {
                    m_notificationsPreviouslyRequested = EventPrefs.GetBool(id + ".notificationsPreviouslyRequested", false);
                }
                return (bool)m_notificationsPreviouslyRequested;
            }

            set
            {
                if (notificationsPreviouslyRequested != value)
                {
                    m_notificationsPreviouslyRequested = value;
                    EventPrefs.SetBool(id + ".notificationsPreviouslyRequested", value);
                }
            }
        }
    }
}
