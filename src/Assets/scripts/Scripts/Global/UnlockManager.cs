using UnityEngine;

// Nothing is locked behind it: Vegas and True Grit unlock in VegasModeController.
public class UnlockManager : MonoBehaviour
{
	/// <summary>
	/// Has no body, so calling init changes no state.
	/// </summary>
	public void init()
	{
	}
}
