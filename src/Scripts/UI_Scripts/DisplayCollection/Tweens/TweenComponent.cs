/*
 * Base for effects that render a 0–1 display percent; each needs a TweenDisplayableItem beside it.
 */
using UnityEngine;

namespace Library.Scripts.UI.DisplayCollection.Tweens
{
    [RequireComponent(typeof(TweenDisplayableItem))]
    public abstract class TweenComponent : MonoBehaviour
    {
        public abstract void SetDisplay(float percent);
    }
}
