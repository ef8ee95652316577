using System;
using TMPro;
using UnityEngine;

// What AspectRatioAdjuster applies on one kind of screen.
[Serializable]
public class AAA_Setting
{
	public bool addValues;
	public Vector3 position;
	public Vector3 scale;
	public RectTransform rectTransform;
	public float rtWidth;
	public float rtHeight;
	public TextMeshPro tmpPro;
	public float fontSize;
}
