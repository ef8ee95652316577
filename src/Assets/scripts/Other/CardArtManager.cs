/*
 * Sets up and restyles one card's seven sprites. setupSprite picks the suit, number and back art,
 * and the other methods change draw order, transparency, back pattern or front style on all the
 * parts together. The falling-card code uses one instance per card.
 */
using UnityEngine;
using PridaLia;

public class CardArtManager : MonoBehaviour {
    public tk2dSprite backPattern;
    public tk2dSprite backBacking;
    public tk2dSprite frontBacking;
    public tk2dSprite bigSuit;
    public tk2dSprite miniSuit;
    public tk2dSprite miniNumber;
    public tk2dSprite number;
    public int layer;
	
	/// <summary>
	/// Backings draw at layer and every symbol or pattern at layer + 1, so each card takes two sort
	/// orders; for example, layer 10 gives 10 and 11.
	/// </summary>
	public void updateSortingLayer (int layer) {
		backPattern.SortingOrder = layer + 1;
		backBacking.SortingOrder = layer;
		frontBacking.SortingOrder = layer;
		bigSuit.SortingOrder = layer + 1;
		miniSuit.SortingOrder = layer + 1;
		miniNumber.SortingOrder = layer + 1;
		number.SortingOrder = layer + 1;
		this.layer = layer;
	}
	
	public void updateAlpha(float alpha) {
		backPattern.color = backPattern.color.NewAlpha(alpha);
		backBacking.color = backBacking.color.NewAlpha(alpha);
		frontBacking.color = frontBacking.color.NewAlpha(alpha);
		bigSuit.color = bigSuit.color.NewAlpha(alpha);
		miniSuit.color = miniSuit.color.NewAlpha(alpha);
		miniNumber.color = miniNumber.color.NewAlpha(alpha);
		number.color = number.color.NewAlpha(alpha);
	}
	
	public void showMiniSuit () {
		miniSuit.GetComponent<MeshRenderer>().enabled = true;
		miniNumber.GetComponent<MeshRenderer>().enabled = true;
	}
	
	public void changeBackgroundPattern (int pattern) {
		// Pattern 3 looks up the sprite named cardBack3.
		backPattern.SetSprite(backPattern.GetSpriteIdByName("cardBack" + pattern));
	}
	
	public void setNightMode (bool nightMode) {
		int spriteID;
		if (nightMode) {
			spriteID = frontBacking.GetSpriteIdByName("cardFrontNight");
		}
		else {
			spriteID = frontBacking.GetSpriteIdByName("cardFront");
		}
		frontBacking.SetSprite(spriteID);
		backBacking.SetSprite(spriteID);
	}
	
	public void setupSprite(int suit, int value, int backPattern) {
		
		// Suits 0 to 3 each select a fixed sprite id for both suit sprites, and any other suit
		// leaves them unchanged.
		if (suit == 0) {
			bigSuit.SetSprite(2);
			miniSuit.SetSprite(2);
		}
		else if (suit == 1) {
			bigSuit.SetSprite(0);
			miniSuit.SetSprite(0);
		}
		else if (suit == 2) {
			bigSuit.SetSprite(8);
			miniSuit.SetSprite(8);
		}
		else if (suit == 3) {
			bigSuit.SetSprite(3);
			miniSuit.SetSprite(3);
		}

		// Value 14 reuses the n1 sprite, so it shows the same number art as 1.
		if (value == 14) {
			number.SetSprite(number.GetSpriteIdByName("n" + 1));
		}
		else {
			number.SetSprite(number.GetSpriteIdByName("n" + value));
		}
		
		miniNumber.SetSprite(number.spriteId);
		
		changeBackgroundPattern(backPattern);
	}
}
