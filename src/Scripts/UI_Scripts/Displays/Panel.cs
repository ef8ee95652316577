/*
 * Base panel: a tween-driven item whose behaviour is enabled only while visible. It plays the
 * button-down sound when hidden, before the tween starts.
 */
using PridaLia;
using Library.Scripts.UI.DisplayCollection.Tweens;
using UnityEngine;

namespace Library.Scripts.UI.Displays
{
    public class Panel : TweenDisplayableItem
    {
        protected override void VisibilityUpdated()
        {
            enabled = visible;

            if (!visible && Singleton<SiegeManager>.Instance)
            {
                Singleton<SiegeManager>.Instance.playButtonDownSound();
            }

            base.VisibilityUpdated();
        }
    }
}
