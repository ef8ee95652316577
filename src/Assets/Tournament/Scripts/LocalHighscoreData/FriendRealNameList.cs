using System;
using System.Collections.Generic;

namespace Tournament.Scripts.LocalHighscoreData
{
    [Serializable]
    public class FriendRealNameList
    {
        private Dictionary<string, string> names = new Dictionary<string, string>();

        public void addDisplayName(string userId, string displayName)
        {
            // Adding an id again replaces its name instead of throwing.
            names[userId] = displayName;
        }

        public string getDisplayName(string userId)
        {
            // Unknown ids fall back to the id itself, so a name is always returned.
            return names.TryGetValue(userId, out string name) ? name : userId;
        }

        public string[] getFriendsList()
        {
            return new List<string>(names.Keys).ToArray();
        }
    }
}
