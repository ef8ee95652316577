/*
 * Serializable snapshot of one game: its cards, remaining ditches, score, time, trash and turn
 * counts, and per-hand counters.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class GameState {
	public List<CardDef> cards;
	public int remainingDitches;
	public int score;
	public float time;
	public int numTrashes;
	public int numTurns;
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
