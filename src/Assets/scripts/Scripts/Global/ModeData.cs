/*
 * Serializable per-mode stats record that iCloudHandler builds from ObscuredPrefs and merges back;
 * for Vegas-style modes, bestTime holds the biggest win.
 */
using System;
using UnityEngine;

[Serializable]
public class ModeData
{
	public int bestScore;
	public float bestTime;
	public int lifetimeClears;
	public int totalGames;
	public int leastTurns;
	public int leastTrashes;
	public int nPair;
	public int n3Str;
	public int n15;
	public int n3Kind;
	public int n5Str;
	public int nFull;
	public int nFlush;
	public int n4Kind;
	public int nStrFlush;
}
