/*
 * Searches the cards in topCards for the best-scoring subset and keeps the winner in bestHand.
 * checkHands tries every subset size from 2 up to 5, or up to 6 in cribbage mode. For each size,
 * doCheck walks all index combinations over positions 0 to 8 and scores each one in the reused
 * checkHand. topCards therefore needs at least 9 slots, and any combination that touches a null
 * slot is skipped.
 */
using UnityEngine;

public class BestHandFinder
{

    public HandManager bestHand;
    private HandManager checkHand;

    public BestHandFinder()
    {
        bestHand = new HandManager();
        bestHand.init();

        checkHand = new HandManager();
        checkHand.init();
    }

    public void checkHands(CardInfo[] topCards, bool cribbageMode)
    {
        bestHand.clearCards();

        int stopAt = 5;
        if (cribbageMode)
        {
            stopAt = 6;
        }
        checkHand.cribbageMode = cribbageMode;
        bestHand.cribbageMode = cribbageMode;

        for (int i = 2; i <= stopAt; i++)
        {
            int[] handIndicies = new int[i];
            for (int x = 0; x < i; x++)
            {
                handIndicies[x] = x;
            }

            doCheck(topCards, handIndicies);
        }
    }


    private void doCheck(CardInfo[] topCards, int[] handIndicies)
    {
        bool solving = true;
        while (solving)
        {
            checkHand.clearCards();
            bool didAdd = true;
            for (int k = 0; k < handIndicies.Length; k++)
            {
                // A null card aborts this combination, so it is neither scored nor compared.
                if (topCards[handIndicies[k]] != null)
                {
                    checkHand.addCard(topCards[handIndicies[k]]);
                }
                else
                {
                    didAdd = false;
                    break;
                }
            }

            if (didAdd)
            {
                checkHand.processHand();
                // A strictly better quality always replaces bestHand. On a tie, a Fifteen with
                // fewer cards wins. Any other tie is settled by a coin flip, so equal hands are
                // picked at random.
                if (checkHand.curHandQuality >= bestHand.curHandQuality)
                {
                    bool shouldSwap = true;
                    if (checkHand.curHandQuality == bestHand.curHandQuality)
                    {
                        shouldSwap = false;
                        if (checkHand.curHandQuality == HandManager.HandQuality.Fifteen)
                        {
                            if (checkHand.cards.Count < bestHand.cards.Count)
                            {
                                shouldSwap = true;
                            }
                            else if (Random.value > .5f)
                            {
                                shouldSwap = true;
                            }
                        }
                        else if (Random.value > .5f)
                        {
                            shouldSwap = true;
                        }
                    }

                    if (shouldSwap)
                    {
                        // Copies the cards one by one instead of sharing the reference, because
                        // checkHand is cleared and refilled on the next pass.
                        bestHand.clearCards();
                        foreach (CardInfo c in checkHand.cards)
                        {
                            bestHand.addCard(c);
                        }

                        bestHand.curHandQuality = checkHand.curHandQuality;
                    }
                }
            }

            bool advanced = false;
            int increment = 1;
            // Advances to the next combination in lexicographic order. Position i may reach at
            // most 9 minus its distance from the end, so the last index stops at 8 and the one
            // before it at 7. The indices after the bumped one are reset to consecutive values.
            // For example, [0,8] becomes [1,2], and [7,8] cannot advance, which ends the loop.
            for (int i = handIndicies.Length - 1; i >= 0; i--)
            {
                if (handIndicies[i] < (9 - increment))
                {
                    advanced = true;
                    handIndicies[i]++;
                    int nextIndexAddition = 1;
                    for (int j = (i + 1); j < handIndicies.Length; j++)
                    {
                        handIndicies[j] = handIndicies[i] + nextIndexAddition;
                        nextIndexAddition++;
                    }
                    break;
                }
                increment++;
            }

            solving = advanced;
        }
    }
}
