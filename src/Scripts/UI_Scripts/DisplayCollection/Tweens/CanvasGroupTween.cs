/*
 * Drives a CanvasGroup, its Canvas and an optional GraphicRaycaster from a display percent. Alpha
 * follows the percent, and input is allowed only at full display. The Canvas draws for any percent
 * above zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Library.Scripts.UI.DisplayCollection.Tweens
{
    [RequireComponent(typeof(CanvasGroup))]
    [RequireComponent(typeof(Canvas))]
    public class CanvasGroupTween : TweenComponent
    {
        [SerializeField] private CanvasGroup m_canvasGroup;
        [SerializeField] private Canvas m_canvas;
        [SerializeField] private GraphicRaycaster m_graphicRaycaster;

        /// <summary>
        /// These lookups are cached. Unity's null test on a destroyed or unassigned object is
        /// false, so a missing reference is fetched again with GetComponent.
        /// </summary>
        private CanvasGroup canvasGroup => m_canvasGroup ? m_canvasGroup : m_canvasGroup = GetComponent<CanvasGroup>();
        private Canvas canvas => m_canvas ? m_canvas : m_canvas = GetComponent<Canvas>();
        private GraphicRaycaster graphicRaycaster => m_graphicRaycaster ? m_graphicRaycaster : m_graphicRaycaster = GetComponent<GraphicRaycaster>();

        public override void SetDisplay(float percent)
        {
            canvasGroup.alpha = percent;
            // At percent 0.5 alpha is 0.5, but blocksRaycasts and interactable are false, so a
            // half-faded panel ignores clicks.
            canvasGroup.blocksRaycasts = canvasGroup.interactable = Mathf.Approximately(percent, 1);

            if (canvas != null) canvas.enabled = !Mathf.Approximately(percent, 0);
            // The GraphicRaycaster isn't a required component, so it may be absent; when present
            // it follows blocksRaycasts.
            if (graphicRaycaster != null) graphicRaycaster.enabled = canvasGroup.blocksRaycasts;
        }
    }
}
