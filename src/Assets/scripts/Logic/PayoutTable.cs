/*
 * Maps a hand's quality to a payout and a display title. init fills two 12-slot tables indexed by
 * the numeric HandQuality value, one for normal scoring and a smaller one for Vegas mode.
 * figureBonuses then copies the entry from the chosen table into payout and sets handTitle. For
 * scoring hands the title is a plain name, and for the fail qualities it is a red TextMeshPro
 * rich-text message.
 */
using UnityEngine;

public class PayoutTable : MonoBehaviour {
	public int payout;
	public string handTitle;
	public int[] payouts;
	public int[] vegasPayouts;

	/// <summary>
	/// Must run before figureBonuses, which indexes these arrays. Any slot not named below stays 0.
	/// </summary>
	public void init() {
		payouts = new int[12];
		vegasPayouts = new int[12];
		
		for( int i = 0; i < 12; i++ ) {
			payouts[i] = 0;
			vegasPayouts[i] = 0;
		}
		
		payouts[ (int)HandManager.HandQuality.Nothing ] = 0;
		payouts[ (int)HandManager.HandQuality.RowFail ] = 0;
		payouts[ (int)HandManager.HandQuality.OnePair ] = 10;
		payouts[ (int)HandManager.HandQuality.ThreeCardStraight ] = 20;
		payouts[ (int)HandManager.HandQuality.Fifteen ] = 20;
		payouts[ (int)HandManager.HandQuality.ThreeOfAKind ] = 30;
		payouts[ (int)HandManager.HandQuality.Straight ] = 50;
		payouts[ (int)HandManager.HandQuality.FullHouse ] = 70;
		payouts[ (int)HandManager.HandQuality.Flush ] = 90;
		payouts[ (int)HandManager.HandQuality.FourOfAKind ] = 100;
		payouts[ (int)HandManager.HandQuality.StraightFlush ] = 150;
		
		vegasPayouts[ (int)HandManager.HandQuality.Nothing ] = 0;
		vegasPayouts[ (int)HandManager.HandQuality.RowFail ] = 0;
		vegasPayouts[ (int)HandManager.HandQuality.OnePair ] = 1;
		vegasPayouts[ (int)HandManager.HandQuality.ThreeCardStraight ] = 2;
		vegasPayouts[ (int)HandManager.HandQuality.Fifteen ] = 2;
		vegasPayouts[ (int)HandManager.HandQuality.ThreeOfAKind ] = 3;
		vegasPayouts[ (int)HandManager.HandQuality.Straight ] = 5;
		vegasPayouts[ (int)HandManager.HandQuality.FullHouse ] = 8;
		vegasPayouts[ (int)HandManager.HandQuality.Flush ] = 10;
		vegasPayouts[ (int)HandManager.HandQuality.FourOfAKind ] = 20;
		vegasPayouts[ (int)HandManager.HandQuality.StraightFlush ] = 40;
	}
	
	/// <summary>
	/// For example, OnePair pays 10, or 1 when vegas is set. A quality with a negative numeric
	/// value pays 0 without reading either table, and other values must stay below 12 to index it.
	/// </summary>
	public void figureBonuses( HandManager.HandQuality quality, bool vegas = false ) {
		if( vegas ) {
			if( quality >= 0 ) {
				payout = vegasPayouts[ (int)quality ];
			}else{
				payout = 0;
			}
		}else{
			if( quality >= 0 ) {
				payout = payouts[ (int)quality ];
			}else{
				payout = 0;
			}
		}
		
		// Fail cases get a red, slightly shrunk message, Nothing clears the title, and any quality
		// not listed shows "error".
		switch( quality ) {
			default:
				handTitle = "error";
				break;
			case HandManager.HandQuality.Nothing:
				handTitle = string.Empty;
				break;
			case HandManager.HandQuality.CardFlush3Fail:
				handTitle = "<#ED4857><size=93%>Flushes must be 5 cards</size></color>";
				break;
			case HandManager.HandQuality.CardFlush4Fail:
				handTitle = "<#ED4857><size=93%>Flushes must be 5 cards</size></color>";
				break;
			case HandManager.HandQuality.CardStraight4Fail:
				handTitle = "<#ED4857><size=93%>3 or 5 card straights only</size></color>";
				break;
			case HandManager.HandQuality.TwoPairFail:
				handTitle = "<#ED4857><size=83%>Two Pair isn't a hand in Sage :(</size></color>";
				break;
			case HandManager.HandQuality.RowFail:
				handTitle = "<#ED4857><size=93%>You must use at least 2 rows</size></color>";
				break;
			case HandManager.HandQuality.OnePair:
				handTitle = "Pair";
				break;
			case HandManager.HandQuality.ThreeCardStraight:
				handTitle = "3 Card Straight";
				break;
			case HandManager.HandQuality.Fifteen:
				handTitle = "Fifteen";
				break;
			case HandManager.HandQuality.ThreeOfAKind:
				handTitle = "3 Of A Kind";
				break;
			case HandManager.HandQuality.Straight:
				handTitle = "5 Card Straight";
				break;
			case HandManager.HandQuality.FullHouse:
				handTitle = "Full House";
				break;
			case HandManager.HandQuality.Flush:
				handTitle = "Flush";
				break;
			case HandManager.HandQuality.FourOfAKind:
				handTitle = "4 Of A Kind";
				break;
			case HandManager.HandQuality.StraightFlush:
				handTitle = "Straight Flush";
				break;
		}
	}
}
