/*
 * Animates every TweenComponent on this object and its children between hidden (0) and shown (1)
 * with a LeanTween value tween. The tween starts whenever VisibilityUpdated runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Library.Scripts.UI.DisplayCollection.Tweens
{
    public class TweenDisplayableItem : DisplayableItem
    {
        [SerializeField] private bool m_transitionImmediateFirstTime;
        [SerializeField] private LeanTweenType m_leanTweenType = LeanTweenType.easeInOutExpo;
        [SerializeField] private float m_timeToTween = .5f;

        /// <summary>
        /// Filled once, on first use, from this object and its active children. Components added
        /// later are not picked up.
        /// </summary>
        private List<TweenComponent> m_displayableComponents;

        private bool transitionImmediateFirstTime => m_transitionImmediateFirstTime;

        private LeanTweenType leanTweenType => m_leanTweenType;
        private float timeToTween => m_timeToTween;

        private IEnumerable<TweenComponent> displayableComponents
        {
            get
            {
                if (m_displayableComponents == null)
                {
                    m_displayableComponents = new List<TweenComponent>();
                    GetComponentsInChildren(m_displayableComponents);
                }

                return m_displayableComponents;
            }
        }

        protected override void OnValidate()
        {
            base.OnValidate();
        }

        private void Start()
        {
            // Snaps straight to the current visible state without a tween.
            if (transitionImmediateFirstTime) SetDisplay(visible ? 1 : 0);
        }

        protected override void VisibilityUpdated()
        {
            var start = visible ? 0f : 1f;
            var end = visible ? 1f : 0f;

            if (!Mathf.Approximately(start, end))
            {
                // Cancels any running tween on this object so the two don't both write percents.
                // The new tween starts from 0 or 1, not from the point the old one had reached.
                LeanTween.cancel(gameObject);
                LeanTween.value(gameObject, SetDisplay, start, end, timeToTween)
                    .setEase(leanTweenType)
                    .setIgnoreTimeScale(true)
                    .setOnComplete(() =>
                    {
                        // Sets the exact endpoint, so components that test Mathf.Approximately
                        // against 0 or 1 reach their final state.
                        SetDisplay(end);
                    });
            }
        }

        private void SetDisplay(float percent)
        {
            foreach (var component in displayableComponents)
            {
                component.SetDisplay(percent);
            }
        }
    }
}
