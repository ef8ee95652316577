// Stand-in for the Unity engine (UnityEngine): the rendering, physics, canvas and audio components the scripts touch.
// Nothing is drawn or heard: these keep the state the game sets and reads back.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        public int sortingLayerID;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        /// <summary>
        /// Only stores the value; Unity sets it on the shader.
        /// </summary>
        public void SetFloat(string name, float value) => floats[name] = value;
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
    }

    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }

    public sealed class AudioClip : Object
    {
    }

    // A device: nothing is heard.
    public sealed class AudioSource : Behaviour
    {
        public AudioMixerGroup outputAudioMixerGroup;
        public float pitch = 1f;

        public void Play()
        {
        }

        public void PlayOneShot(AudioClip clip)
        {
        }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
        }
    }
}
