/*
 * Loads and caches the asset of type T from Resources by the type's name; while a load returns
 * null, the next call tries again.
 */
using UnityEngine;

namespace PridaLia
{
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
