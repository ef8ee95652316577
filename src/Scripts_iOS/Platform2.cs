/*
 * Classifies the device by the screen's width-to-height ratio, so it expects portrait sizes. Each
 * check compares against a fixed ratio with a 0.01 tolerance, except isiPhoneX.
 */
using UnityEngine;

 public static class Platform2 
 {
	public static bool isiPhone()
	{
		// For example, 640 by 960 gives 0.667 and passes.
		if (Mathf.Abs((float)Screen.width / (float)Screen.height - (2f/3f)) < .01)
		{
			return true;
		}
		return false;
	}

	public static bool isiPhoneTall()
	{
		if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.5622189f) < .01)
		{
			return true;
		}
		return false;
	}

	public static bool isiPhoneX()
	{
		// Uses a cutoff instead of a tolerance, so any ratio below 0.52 counts. For example, 1125
		// by 2436 gives 0.46.
		if ((float)Screen.width / (float)Screen.height < .52)
		{
			return true;
		}
		return false;
	}

    public static bool isiPad()
    {
        // 4:3
        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.75f) < 0.01)
        {
            return true;
        }

        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.75f) < 0.01)
        {
            return true;
        }

        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.74963397f) < 0.01)
        {
            return true;
        }

        if (Mathf.Abs((float)Screen.width / (float)Screen.height - 0.69849247f) < 0.01)
        {
            return true;
        }

        return false;
    }
}
