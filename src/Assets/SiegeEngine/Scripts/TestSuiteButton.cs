/*
 * Every tenth press opens the Heyzap mediation test suite and restarts the count.
 */
using UnityEngine;
using Heyzap;

public class TestSuiteButton : MonoBehaviour {

	int tap;
	
	public void onPressTestSuite()
	{
		//only 10 taps.
		tap++;

		if (tap >= 10)
		{
			HeyzapAds.ShowMediationTestSuite();
			tap = 0;
		}
	}
}
