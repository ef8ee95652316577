/*
 * Serializable list of achievement flags, indexed like the achievements array.
 */
using System;
using UnityEngine;

[Serializable]
public class AchievementData
{
	public bool[] storedAchievements;
}
