/*
 * Keeps the GameObject active for any percent above zero and deactivates it at zero.
 */
namespace Library.Scripts.UI.DisplayCollection.Tweens
{
    public class SetActiveTween : TweenComponent
    {
        public override void SetDisplay(float percent)
        {
            gameObject.SetActive(percent > 0);
        }
    }
}
