/*
 * Serializable extra state for vegas games: multiplier, wager flag and wager level.
 */
using System;
using UnityEngine;

[Serializable]
public class GameStateVegasAdditional {
	public float currentMultiplier;
	public bool madeWager;
	public int wagerLevel;
}
