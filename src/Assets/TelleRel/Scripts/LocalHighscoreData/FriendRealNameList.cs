using System;
using System.Collections.Generic;

namespace TelleRel.Scripts.LocalHighscoreData
{
    // The display names of the players met on leaderboards, by user id; saved under "LHFriendList".
    [Serializable]
    public class FriendRealNameList
    {
        private Dictionary<string, string> names = new Dictionary<string, string>();

        public void addDisplayName(string userId, string displayName)
        {
            names[userId] = displayName;
        }

        // The stored name, or the id itself for a player not met yet.
        public string getDisplayName(string userId)
        {
            return names.TryGetValue(userId, out string name) ? name : userId;
        }

        public string[] getFriendsList()
        {
            return new List<string>(names.Keys).ToArray();
        }
    }
}
