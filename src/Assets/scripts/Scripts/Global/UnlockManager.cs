using UnityEngine;

// Called at start-up, before the mode unlocks are read (SiegeManager.Start). Nothing in the game is locked behind it:
// Vegas and True Grit unlock in VegasModeController, whose notices AchievementHandler shows through
// NotificationsManager.DisplayUnlockableNotice, and the paid unlock (ObscuredPrefs "gameStarted") has no writer.
public class UnlockManager : MonoBehaviour
{
	public void init()
	{
	}
}
