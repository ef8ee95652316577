// Stand-in for the Unity engine: UnityEngine.Audio (the mixer the sound slider sets), UnityEngine.SocialPlatforms
// (IScore) and UnityEngine.SceneManagement (imported, nothing used: a namespace from another assembly exists only
// through a type).
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IScore
    {
        string leaderboardID { get; }
        string formattedValue { get; }
        int rank { get; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
