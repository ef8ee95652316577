/*
 * Serializable savings snapshot; iCloudHandler keeps whichever copy has the larger lastSaveTicks.
 */
using System;
using UnityEngine;

[Serializable]
public class VegasModeData
{
	public int totalSavings;
	public long lastSaveTicks;
}
