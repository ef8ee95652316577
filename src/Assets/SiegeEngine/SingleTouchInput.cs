using UnityEngine;

public class SingleTouchInput : UnityEngine.EventSystems.BaseInput
{

	/// <summary>
	/// Reports at most one touch to the UI event system, so extra fingers are ignored.
	/// </summary>
	public override int touchCount
	{
		get
		{
			// Maximum of 1 reported "Touches" == 1 finger: 
			return Mathf.Min(base.touchCount, 1);
		}
	}

}
