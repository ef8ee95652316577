using UnityEngine;

namespace PridaLia
{
    // Base of the settings assets: instance is the asset in Resources named after the type, loaded when first asked for.
    public class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
    {
        private static T loaded;

        public static T instance
        {
            get
            {
                if (loaded == null)
                {
                    loaded = Resources.Load<T>(typeof(T).Name);
                }
                return loaded;
            }
        }
    }
}
