/*
 * Per-type MonoBehaviour singleton. Instance returns the object registered in Awake, or searches
 * the scene when none is set. OnDestroy clears the registration only if it belongs to the object
 * being destroyed.
 */
using UnityEngine;

namespace PridaLia
{
    public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            instance = this as T;
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
