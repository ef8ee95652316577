/*
 * Lays out a list of CardInfo objects as a fanned horizontal row or a vertical stack, ranks them
 * as a poker-style hand, and shows a selector and a bonus marker. Every frame Update recomputes
 * each card's targetPos and targetRot, which CardInfo then eases toward, so a card only needs to
 * be in cards to move into place. Selection is single: selectedCard clears other cards' flags and
 * reports the card to the SiegeManager found by the "manager" tag. processHand reads each card's
 * CardDef to set curHandQuality. checkForBonus shows the bonus sprite when the last card's suit
 * matches the manager's bonusSuit.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class HandManager : MonoBehaviour
{
    /// <summary>
    /// This gap is added after each card's width along the layout axis, and negative values overlap
    /// cards. In stack mode with dynamicSpacing, Update overwrites it every frame.
    /// </summary>
    public float cardSpacing = -0.4f;
    public float cardZOffset = -0.05f;

    /// <summary>
    /// Z rotation step in degrees between neighbouring cards. cardTiltYOffset lowers each
    /// unselected card by its absolute tilt times that offset.
    /// </summary>
    public float cardTilt = -0.1f;
    public float cardTiltYOffset = 1.2f;

    /// <summary>
    /// Selected cards shift by this along y in row mode but along x in stack mode, and move by
    /// selectedCardZOffset in z.
    /// </summary>
    public float selectedCardYOffset = 1f;
    public float selectedCardZOffset = -1f;

    public bool cribbageMode;

    public HandQuality curHandQuality;
    public Justification justification;

    public SiegeManager manager;

    public tk2dSprite selector;
    public tk2dSprite bonus;

    public bool stack;
    /// <summary>
    /// When doRevealCardSpacing and touchDownOnCard are both set, a stacked card whose value is
    /// within one of any value in revealCards gets revealCardSpacing after it instead of
    /// cardSpacing.
    /// </summary>
    public bool doRevealCardSpacing;
    public bool touchDownOnCard;
    public List<int> revealCards;

    public bool respectCardRotation;

    public bool dynamicSpacing = true;


    public float revealCardSpacing = 2f;

    /// <summary>
    /// Left starts the first card at the hand's position, Center shifts left by half the total
    /// width, and Right shifts left by the full width.
    /// </summary>
    public enum Justification
    {
        Left = -1,
        Center = 0,
        Right = 1
    }

    Transform myTransform;

    AudioClip bonusShow;

    private AudioSource audio;

    public List<CardInfo> cards;

    /// <summary>
    /// Seconds left during which Update keeps the bonus marker following the last card;
    /// updateBonusFor sets it.
    /// </summary>
    public float updateBonusTime;

    /// <summary>
    /// Order matters because processHand compares values with &lt;. The negative fail results,
    /// RowFail, Nothing, OnePair and ThreeCardStraight all rank below Fifteen.
    /// </summary>
    public enum HandQuality
    {
        TwoPairFail = -4,
        CardFlush3Fail = -3,
        CardFlush4Fail = -2,
        CardStraight4Fail = -1,
        RowFail = 0,
        Nothing,
        OnePair,
        ThreeCardStraight,
        Fifteen,
        ThreeOfAKind,
        Straight,
        FullHouse,
        Flush,
        FourOfAKind,
        StraightFlush
    }

    /// <summary>
    /// Linear remap with no clamping, for example mapSource(5, 0, 10, 0, 100) = 5/10 × 100 + 0 =
    /// 50.
    /// </summary>
    float mapSource(float source, float minIn, float maxIn, float minOut, float maxOut)
    {
        return (source - minIn) / (maxIn - minIn) * (maxOut - minOut) + minOut;
    }

    void Start()
    {
        revealCards = new List<int>();
        myTransform = transform;
        // Needs an object tagged "manager" carrying a SiegeManager; the hand's sound plays through
        // that manager's mixer group.
        manager = GameObject.FindGameObjectWithTag("manager").GetComponent<SiegeManager>();
        audio = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        audio.outputAudioMixerGroup = manager.audioGroup;
        bonusShow = Resources.Load("sounds/bonusShow") as AudioClip;
        
        if (selector != null)
        {
            selector.GetComponent<MeshRenderer>().enabled = false;
        }

        curHandQuality = HandQuality.Nothing;

        updateBonusTime = 0.0f;

        // init replaces the card list, so any cards held before Start runs are dropped.
        init();
    }

    public void init()
    {
        cards = new List<CardInfo>();

        updateBonusTime = 0.0f;
    }

    void Update()
    {
        // While the timer runs, the marker is held 1.17 units above the last card's local y. This
        // indexes cards, so it relies on the hand being non-empty for that time.
        if(updateBonusTime > 0)
        {
            updateBonusTime -= Time.deltaTime;

            Vector3 v = bonus.transform.localPosition;
            v.y = cards[cards.Count - 1].gameObject.transform.localPosition.y + 1.17f;
            bonus.transform.localPosition = v;
        }
        // Layout runs before the spacing update below, so a new cardSpacing value first takes
        // effect on the next frame.
        updateCardPositions();

        if(stack && dynamicSpacing)
        {
            float cardCount = (float)cards.Count;
            // The card count goes to ExtensionMethods.RemapClamped with 2 to 10 as the input
            // bounds and -1.2 to -1.05 as the output bounds; getDynamicSpacing computes the same
            // value without storing it.
            cardSpacing = ExtensionMethods.RemapClamped(cardCount, 2f, 10f, -1.2f, -1.05f);
            
            

        }
    }

    public float getDynamicSpacing()
    {
        float cardCount = (float)cards.Count;
        return ExtensionMethods.RemapClamped(cardCount, 2f, 10f, -1.2f, -1.05f);
    }

    void updateCardPositions()
    {
        Vector3 curRot;
        curRot = new Vector3();

        // The starting tilt uses integer division of the count. Five cards give 5/2 = 2, so with
        // cardTilt -0.1 the tilts run 0.2, 0.1, 0, -0.1, -0.2; four cards also start at 0.2 but
        // end at -0.1.
        curRot.Set(0, 0, cards.Count / 2 * cardTilt * -1);

        Vector3 curPos;

        // just your standard summation
        float totalWidth = 0;
        foreach (CardInfo ci in cards)
        {
            totalWidth += ci.cardWidth;
        }

        if (stack)
        {
            if (cards.Count > 0)
            {
                    // A stack uses only the first card's width to justify, since its cards are
                    // laid along y and share one x.
                    totalWidth = cards[0].cardWidth;


                switch (justification)
                {
                    case Justification.Left:
                        curPos = myTransform.position;
                        break;
                    default:
                    case Justification.Center:
                        curPos = myTransform.position;
                        curPos.x -= totalWidth / 2.0f;
                        break;
                    case Justification.Right:
                        curPos = myTransform.position;
                        curPos.x -= totalWidth;
                        break;
                }

                foreach (CardInfo curCard in cards)
                {

                    // A dragged card keeps the x and y that OnDrag gave it and only has its z set
                    // to selectedCardZOffset. curPos still advances, so the other cards keep its
                    // slot.
                    if (!curCard.dragging)
                    {

                        curCard.targetPos = curPos;

                        if (!respectCardRotation)
                        {
                            curCard.targetRot = curRot;
                        }
                    }
                    else
                    {
                        if (!respectCardRotation)
                        {
                            curCard.targetRot.z = 0;
                        }
                        curCard.targetPos.z = selectedCardZOffset;
                    }


                    if (curCard.selected)
                    {
                        if (!curCard.dragging)
                        {
                            curCard.targetPos.x += selectedCardYOffset;
                            curCard.targetPos.z += selectedCardZOffset;
                            if (!respectCardRotation)
                            {
                                curCard.targetRot.z = 0;
                            }
                        }
                    }
                    else
                    {
                        // Unselected cards drop in proportion to their tilt: a tilt of 0.2 with
                        // cardTiltYOffset 1.2 moves a card down 0.24, so the fan's outer cards sit
                        // lower.
                        curCard.targetPos.y -= cardTiltYOffset * Math.Abs(curCard.targetRot.z);
                    }

                    // The next card's y is this card's width plus the spacing chosen below: width
                    // 1 and spacing -1.2 put each following card 0.2 lower, overlapping most of
                    // the one before.
                    curPos.y += curCard.cardWidth;


                    // With revealCards holding 7, cards valued 6, 7 and 8 get revealCardSpacing (2
                    // by default) after them. A listed 14 also opens that gap after a 2.
                    if (doRevealCardSpacing && touchDownOnCard)
                    {
                        bool revealCard = false;

                        foreach(int crd in revealCards)
                        {
                            if(Mathf.Abs(curCard.def.Value - crd) <= 1)
                            {
                                revealCard = true;
                                break;
                            }

                            if (curCard.def.Value == 2 && crd == 14)
                            {
                                revealCard = true;
                                break;
                            }

                        }

                        if (revealCard)
                        {
                            curPos.y += revealCardSpacing;
                        }
                        else
                        {
                            curPos.y += cardSpacing;
                        }

                    }
                    else
                    {
                         curPos.y += cardSpacing;                      
                    }


                        curPos.z += cardZOffset;

                    if (!respectCardRotation)
                    {
                        curRot.z += cardTilt;
                    }


                }
            }
        }
        else
        {

         // Row width is the card widths plus the gaps between them. Three cards of width 1 with
         // spacing -0.4 give 3 - 0.8 = 2.2, so Center starts 1.1 left of the hand.
         totalWidth += cardSpacing * (cards.Count - 1);


            switch (justification)
            {
                case Justification.Left:
                    curPos = myTransform.position;
                    break;
                default:
                case Justification.Center:
                    curPos = myTransform.position;
                    curPos.x -= totalWidth / 2.0f;
                    break;
                case Justification.Right:
                    curPos = myTransform.position;
                    curPos.x -= totalWidth;
                    break;
            }

            foreach (CardInfo curCard in cards)
            {

                if (!curCard.dragging)
                {

                    curCard.targetPos = curPos;

                    if (!respectCardRotation)
                    {
                        curCard.targetRot = curRot;
                    }
                }
                else
                {
                    if (!respectCardRotation)
                    {
                        curCard.targetRot.z = 0;
                    }
                    curCard.targetPos.z = selectedCardZOffset;
                }

                if (curCard.selected)
                {
                    if (!curCard.dragging)
                    {
                        // In row mode a selected card lifts along y, moves by selectedCardZOffset
                        // in z, and has its tilt cleared.
                        curCard.targetPos.y += selectedCardYOffset;
                        curCard.targetPos.z += selectedCardZOffset;
                        if (!respectCardRotation)
                        {
                            curCard.targetRot.z = 0;
                        }
                    }
                }
                else
                {
                    curCard.targetPos.y -= cardTiltYOffset * Math.Abs(curCard.targetRot.z);
                }

                // x advances by this card's width plus the gap, and the tilt by one step, for the
                // next card.
                curPos.x += curCard.cardWidth;
                curPos.x += cardSpacing;
                curPos.z += cardZOffset;

                if (!respectCardRotation)
                {
                    curRot.z += cardTilt;
                }
            }
        }
    }

    public void pulseSelector(float amt)
    {
        // Cancelling and resetting scale first keeps repeated pulses from building on a scale left
        // mid-tween.
        LeanTween.cancel(selector.gameObject);
        selector.transform.localScale = new Vector3(1f, 1f, 1f);
        LeanTween.scale(selector.gameObject, selector.gameObject.transform.localScale * amt, 1f).setEase(LeanTweenType.punch);
    }

    public void addCard(CardInfo card)
    {
        cards.Add(card);
    }

    public void removeCard(CardInfo card)
    {
        cards.Remove(card);
    }

    public void clearCards()
    {
        // This only empties the list and resets the quality; the cards' GameObjects and their
        // parentHand references are left as they are.
        cards.Clear();
        curHandQuality = HandQuality.Nothing;
    }

    public void deleteCards()
    {
        foreach(CardInfo thisCard in cards)
        {
            // Destroy takes effect after the current frame's updates. Each card's OnDestroy
            // therefore calls removeCard after the list below is cleared, not during this loop.
            Destroy(thisCard.gameObject);
        }
        cards.Clear();
        curHandQuality = HandQuality.Nothing;
    }

    public void selectedCard(CardInfo card)
    {
        // Only one card stays selected: every other card's flag is cleared before the manager is
        // told.
        foreach (CardInfo c in cards)
        {
            if (c != card)
            {
                c.selected = false;
            }
        }

        // tell the manager
        manager.addCardToHand(card);
        // place and show selector
        Vector3 v = selector.transform.localPosition;
        // The selector moves to the card's local y and draws one sorting order above the card's
        // art layer.
        v.y = card.gameObject.transform.localPosition.y;
        selector.transform.localPosition = v;
        selector.GetComponent<MeshRenderer>().enabled = true;
        selector.SortingOrder = card.cardArt.layer + 1;
        

    }

    public void deselectedCard(CardInfo card)
    {
        foreach(CardInfo c in cards)
        {
            if(c!=card)
            {
                c.selected = false;
            }
        }

        manager.removeCardFromHand(card);

        // turn off the selector
        turnOffSelector();
    }

    public void turnOffSelector()
    {
        selector.GetComponent<MeshRenderer>().enabled = false;
    }


    public bool checkHandForSuit(int suit)
    {
        // Returns true as soon as any card's CardDef has the given suit; an empty hand returns
        // false.
        List<CardDef> lcd = new List<CardDef>();


        foreach (CardInfo ci in cards)
        {
            lcd.Add(ci.gameObject.GetComponent<CardInfo>().def);
        }

        foreach (CardDef cd in lcd)
        {
           if(cd.Suit ==  suit)
            {
                return true;
            }
        }

        return false;
    }

    public void updateBonusFor(float time)
    {
        if(bonus.gameObject.activeSelf)
            updateBonusTime = time;
    }

    public void checkForBonus(float delay = 1.3f, bool sound = true)
    {
        // The marker hides at once. It reappears only if, after the delay, the hand is non-empty
        // and its last card's suit equals manager.bonusSuit.
        bonus.gameObject.SetActive(false);
        StartCoroutine(checkForBonusOnDelay(delay, sound));
    }

    IEnumerator checkForBonusOnDelay(float delay, bool playSound = true)
    {

        yield return new WaitForSeconds(delay);
        if (cards.Count > 0 && cards[cards.Count - 1].def.Suit == manager.bonusSuit)
        {
            Vector3 v = bonus.transform.localPosition;
            v.y = cards[cards.Count - 1].gameObject.transform.localPosition.y + 1.17f;
            bonus.transform.localPosition = v;

            if (playSound)
            {
                audio.PlayOneShot(bonusShow);
            }
            bonus.gameObject.SetActive(true);
        }

    }

    public void processHand()
    {
                

        List<CardDef> lcd = new List<CardDef>();


        foreach(CardInfo ci in cards)
        {
            lcd.Add(ci.gameObject.GetComponent<CardInfo>().def);
        }


        foreach (CardDef cd in lcd)
        {
            // partOfHand is cleared for every card, then set below on each card whose value
            // another card shares.
            cd.partOfHand = false;
        }

        int startRow = -1;
        bool rowFail = false;

        // rowFail turns true as soon as any card's Row differs from the first card's.
        foreach(CardDef cf in lcd)
        {
            if(startRow == -1)
            {
                startRow = cf.Row;
            }
            else
            {
                if(startRow != cf.Row)
                {
                    rowFail = true;
                    break;
                }
            }
        }

        int pairCount = 0;
        int threeKind = 0;
        int fourKind = 0;

        int fiveKind = 0;

        // get the count of pairs, etc.
        if(lcd.Count <= 5)
        {
            // Only hands of up to five cards are ranked. With six or more this block is skipped
            // and curHandQuality keeps its earlier value, though the cribbage check below still
            // runs.
            foreach (CardDef cd in lcd)
            {
                // matches counts the cards sharing this value, itself included, so each card of a
                // group adds one to the counter for that group size.
                int matches = 1;

                foreach (CardDef cdd in lcd)
                {
                    if (cdd != cd)
                    {
                        if (cdd.Value == cd.Value)
                        {
                            matches++;
                            cd.partOfHand = true;
                        }
                    }
                }

                if (matches == 2)
                {
                    pairCount++;
                }
                else if (matches == 3)
                {
                    threeKind++;
                }
                else if (matches == 4)
                {
                    fourKind++;
                }
                else if (matches == 5)
                {
                    fiveKind++;
                }
            }

            // Each group was counted once per member, so division gives group counts. For
            // 7,7,9,9,9, pairCount reaches 2 and threeKind 3, giving one pair and one three of a
            // kind.
            pairCount /= 2;
            threeKind /= 3;
            fourKind /= 4;
            fiveKind /= 5;

            // determine if we have a straight
            bool straight = false;

            // find the minimum value
            int minimumValue = 100;
            foreach (CardDef cf in lcd)
            {
                int value = cf.Value;
                if (value < minimumValue)
                {
                    minimumValue = value;
                }
            }
            int lowestVal = minimumValue;

            if (lcd.Count >= 3)
            {
                straight = true;
                // A straight needs every value from the minimum up to minimum + count - 1; for 5,
                // 6, 7 the loop finds 6 and 7.
                for (int i = 1; i < lcd.Count; ++i)
                {
                    bool found = false;

                    foreach (CardDef cf in lcd)
                    {
                        if (cf.Value == minimumValue + i)
                        {
                            found = true;
                        }

                    }

                    if (!found)
                    {
                        // The ace (14) may fill the top slot of a straight starting at 2. For A,
                        // 2, 3 the minimum is 2, the 4 at i = 2 is missing, and i equals
                        // lastCardValue 2, so the ace keeps the straight.
                        int lastCardValue = 2;
                        if (lcd.Count == 5)
                        {
                            lastCardValue = 4;
                        }
                        if (lcd.Count == 4)
                        {
                            lastCardValue = 3;
                        }

                        if (i == lastCardValue && lowestVal == 2)
                        {
                            bool foundAce = false;
                            for (int k = 0; k < lcd.Count; ++k)
                            {
                                if (lcd[k].Value == 14)
                                {
                                    foundAce = true;
                                }
                            }

                            if (!foundAce)
                            {
                                straight = false;
                            }
                        }
                        else
                        {
                            straight = false;
                        }
                    }
                }
            }

            // determine if we have a flush
            bool flush = true;
            bool aceFlush = true;
            // flush stays true unless two cards differ in suit, so an empty or one-card hand
            // counts as a flush here; the card-count checks below keep that from scoring.
            foreach (CardDef cd in lcd)
            {
                foreach (CardDef cdd in lcd)
                {
                    if (cdd != cd)
                    {
                        if (cdd.Suit != cd.Suit)
                        {
                            flush = false;
                        }
                        if (cdd.Value <= 10)
                        {
                            aceFlush = false;
                        }

                        if (!flush && !aceFlush)
                        {
                            break;
                        }

                    }
                }
            }

            // Checks run in priority order, each tied to an exact card count: straight flush and
            // flush need five cards, four of a kind four, three of a kind three, and one pair two.
            if (straight && flush && lcd.Count == 5)
            {
                curHandQuality = HandQuality.StraightFlush;
            }
            else if (fourKind == 1 && lcd.Count == 4)
            {
                curHandQuality = HandQuality.FourOfAKind;
            }
            else if (straight)
            {
                if (lcd.Count == 5)
                {
                    curHandQuality = HandQuality.Straight;
                }
                else if (lcd.Count == 3)
                {
                    curHandQuality = HandQuality.ThreeCardStraight;
                }

            }
            else if (pairCount == 1 && threeKind == 1 && lcd.Count == 5)
            {
                curHandQuality = HandQuality.FullHouse;
            }
            else if (flush && lcd.Count == 5)
            {
                curHandQuality = HandQuality.Flush;
            }
            else if (threeKind == 1 && lcd.Count == 3)
            {
                curHandQuality = HandQuality.ThreeOfAKind;
            }
            else if (pairCount == 1 && lcd.Count == 2)
            {
                curHandQuality = HandQuality.OnePair;
            }
            else
            {
                curHandQuality = HandQuality.Nothing;
            }

            // When nothing scored, near-misses get negative fail values. In four cards these are
            // two pairs, else a flush, else a straight; in three cards only a flush counts.
            if (curHandQuality == HandQuality.Nothing)
            {
                // check for 2 pair fails
                if (lcd.Count == 4)
                {
                    if (pairCount == 2)
                    {
                        curHandQuality = HandQuality.TwoPairFail;
                    }
                    else if (flush)
                    {
                        curHandQuality = HandQuality.CardFlush4Fail;
                    }
                    else if (straight)
                    {
                        curHandQuality = HandQuality.CardStraight4Fail;
                    }
                }
                else if (lcd.Count == 3)
                {
                    if (flush)
                    {
                        curHandQuality = HandQuality.CardFlush3Fail;
                    }
                }
            }
        }
        if (cribbageMode)
        {
            // cribbage scoring
            int cribbageScore = 0;
            // Cribbage count: an ace counts 1 and values above 10 count 10, so a 5 and a 13 total
            // 15.
            foreach (CardDef cd in lcd)
            {
                if (cd.Value == 14)
                {
                    cribbageScore += 1;
                }
                else
                {
                    cribbageScore += Mathf.Min(cd.Value, 10);
                }
            }

            // Fifteen only replaces results ranked below it in the enum, so ThreeOfAKind and
            // higher are kept.
            if (curHandQuality < HandQuality.Fifteen && cribbageScore == 15)
                curHandQuality = HandQuality.Fifteen;
        }

        if (!rowFail && curHandQuality != HandQuality.Nothing)
        {
            curHandQuality = HandQuality.RowFail;
        }
    }
}
