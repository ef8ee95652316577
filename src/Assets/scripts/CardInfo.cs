/*
 * Moves, flips and handles pointer input for one card. Update eases the transform toward targetPos
 * and targetRot, which HandManager rewrites every frame and OnDrag sets while dragging. Taps
 * toggle selection through the owning HandManager. discard moves the card from that hand into the
 * manager's trash pile, then reveals the hand's next card or reports the emptied row. init syncs
 * the targets to the transform and turns easing on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class CardInfo : InputEventHandler
{
    public CardDef def;
    public CardArtManager cardArt;

    [HideInInspector]
    public float cardWidth;

    [HideInInspector]
    public Vector3 targetPos, targetRot;

    [HideInInspector]
    public bool selected;
    [HideInInspector]
    public bool dragging;
    public bool draggable;

    public float lerpSpeed = 0.13f;
    public float rotationLerpSpeed = 10f;
    public float snap = 0.01f;

    /// <summary>
    /// Squared screen distance in pixels: the default 100 means a pointer that moves more than 10
    /// pixels before release counts as a drag, not a tap.
    /// </summary>
    public float noTapDistSq = 100f;

    private Vector3 oldMouseScreen;
	private Vector2 oldMouse;
    private Vector3 screenSpace, dragOffset;

    private bool discarded;

    public bool flipOnDiscard = true;

    Transform myTransform;
    public HandManager parentHand;
    Vector3 newPos;
    Quaternion newRot;

    /// <summary>
    /// moving stays true while the position differs from targetPos, and OnPointerDown ignores taps
    /// on a card in flight.
    /// </summary>
    public bool lerpActive;
    public bool moving;

    [HideInInspector]
    public bool revealed;

    private AudioClip flipped;
    private AudioClip fx_discard;

    private AudioSource audio;

    private void Awake()
    {
        lerpActive = false;
        myTransform = transform;
        // Each card gets its own AudioSource routed to the SiegeManager's mixer group, so an
        // object tagged "manager" with that component must exist when the card wakes.
        audio = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
        audio.outputAudioMixerGroup = GameObject.FindGameObjectWithTag("manager").GetComponent<SiegeManager>().audioGroup;

        flipped = Resources.Load("sounds/flipped") as AudioClip;
        fx_discard = Resources.Load("sounds/discard") as AudioClip;

        discarded = false;
    }

    public void init()
    {
        cardWidth = 1.0f;
        revealed = false;
        updatePosRotInfo();
        selected = false;
        dragging = false;
        parentHand = null;
        lerpActive = true;
        moving = false;
    }

    void Update()
    {
        if (lerpActive)
        {
            moving = true;
            if (!myTransform.position.Equals(targetPos))
            {
                // Each frame closes a fixed fraction of the remaining gap: with lerpSpeed 0.13 and
                // deltaTime 0.016 the fraction is about 0.123, so a card 1 unit away moves about
                // 0.12.
                newPos = myTransform.position - (myTransform.position - targetPos) / lerpSpeed * Time.deltaTime;

                // Per-axis snapping lets the position become exactly equal to targetPos, which the
                // exact Equals test above needs before moving can turn false.
                if (Mathf.Abs(newPos.x - targetPos.x) < snap)
                {
                    newPos.x = targetPos.x;
                }

                if (Mathf.Abs(newPos.y - targetPos.y) < snap)
                {
                    newPos.y = targetPos.y;
                }

                if (Mathf.Abs(newPos.z - targetPos.z) < snap)
                {
                    newPos.z = targetPos.z;
                }
            }
            else
            {
                moving = false;
            }

            if (!myTransform.rotation.Equals(Quaternion.Euler(targetRot.x, targetRot.y, targetRot.z)))
            {
                myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.Euler(targetRot.x, targetRot.y, targetRot.z), Time.deltaTime * rotationLerpSpeed);
            }

            // This assignment happens even when the card is already at its target, so newPos must
            // hold a valid position; updatePosRotInfo seeds it with the current one.
            myTransform.position = newPos;
        }
    }

    public void AddToHand(HandManager hand)
    {
        hand.addCard(this);
        parentHand = hand;
        def.Pile = hand.gameObject.name;
    }

    public void revealFast()
    {
        rotationLerpSpeed = 20f;
        targetRot.y = 0;
        revealed = true;
    }

    public void revealInstant()
    {
        myTransform.eulerAngles = myTransform.eulerAngles.MoveYTo(0f);
        targetRot.y = 0;
        revealed = true;
    }

    public void reveal()
    {
        rotationLerpSpeed = 10f;
        
        // The face turns and the flip sound plays 0.6 seconds later; revealed stays false until
        // then, so taps are ignored meanwhile.
        StartCoroutine(playFlipOnDelay(0.6f));
    }

    public void hide()
    {
        rotationLerpSpeed = 20f;
        targetRot.y = 180;
        revealed = false;
    }

    IEnumerator playFlipOnDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        audio.PlayOneShot(flipped);
        targetRot.y = 0;
        revealed = true;
    }

    public void updatePosRotInfo()
    {
        targetPos = myTransform.position;
        targetRot.x = myTransform.eulerAngles.x;
        targetRot.y = myTransform.eulerAngles.y;
        targetRot.z = myTransform.eulerAngles.z;
        newPos = targetPos;
        newRot = myTransform.rotation;
    }

    public void killWiggle()
    {
        LeanTween.cancel(gameObject);
        transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public void wiggle(int delay = 0)
    {
        if (!discarded)
        {
            killWiggle();
            LeanTween.cancel(gameObject);
            // killWiggle first resets scale to 1, so the punch tween works from unit scale over 2
            // seconds and resets it again when it completes.
            LeanTween.scale(this.gameObject, gameObject.transform.localScale * 0.2f, 2).setDelay(delay).setEase(LeanTweenType.punch).setOnComplete(killWiggle);
        }
    }

    
    public override void OnPointerDown(PointerEventData pointerInfo)
    {
        // Non-draggable revealed cards toggle selection on press; every other press records the
        // drag start for OnDrag and OnPointerUp.
        if (!draggable && revealed)
        {
            if (parentHand != null && !moving)
            {
                selected = !selected;
                if (selected)
                {
                    parentHand.selectedCard(this);
                }
                else
                {
                    parentHand.deselectedCard(this);
                }
            }
        }
        else
        {
            screenSpace = Camera.main.WorldToScreenPoint(transform.position);
            oldMouseScreen = Camera.main.ScreenToWorldPoint(new Vector3(pointerInfo.position.x, pointerInfo.position.y, screenSpace.z));

            dragOffset = myTransform.position - oldMouseScreen;
			oldMouse.Set(pointerInfo.position.x, pointerInfo.position.y);
        }
    }

    public override void OnDrag(PointerEventData pointerInfo)
    {
        if (draggable)
        {
            Vector3 currentScreenSpace = new Vector3(pointerInfo.position.x, pointerInfo.position.y, screenSpace.z);
            Vector3 curMouseScreen = Camera.main.ScreenToWorldPoint(currentScreenSpace);

            float z = targetPos.z;
            targetPos = curMouseScreen + dragOffset;
            targetPos.z = z;
            oldMouseScreen = curMouseScreen;

            dragging = true;
        }
    }

    public override void OnPointerUp(PointerEventData pointerInfo)
    {
        bool drag = false;
        if (dragging)
        {
            dragging = false;
            Vector2 diff = oldMouse;
			diff.x -= pointerInfo.position.x;
			diff.y -= pointerInfo.position.y;

            if (diff.sqrMagnitude > noTapDistSq)
            {
                drag = true;
            }
        }

        // A release that moved 10 pixels or less on a revealed draggable card acts as a tap and
        // toggles selection through the parent hand.
        if (!drag && revealed && draggable)
        {
            selected = !selected;
            if (selected)
            {
                parentHand.selectedCard(this);
            }
            else
            {
                parentHand.deselectedCard(this);
            }
        }
    }

    void OnDestroy()
    {
        if (parentHand != null)
        {
            parentHand.removeCard(this);
        }
    }

    public void discard()
    {
        discarded = true;

        killWiggle();

        audio.PlayOneShot(fx_discard);
        // Called directly only to take the card out of its hand list; the GameObject is not
        // destroyed.
        OnDestroy();

        parentHand.turnOffSelector();
        parentHand.bonus.gameObject.SetActive(false);

        doNextCard();

        if (parentHand.manager.trashPile.cards.Count > 0)
        {
            // The previous top card of the trash pile switches to its mini-suit art before this
            // card covers it.
            parentHand.manager.trashPile.cards[parentHand.manager.trashPile.cards.Count - 1].cardArt.showMiniSuit();
        }

        parentHand.manager.trashPile.addCard(this);
        def.Pile = parentHand.manager.trashPile.gameObject.name;

        transform.SetParent(parentHand.manager.trashPile.transform);

        // The sorting layer rises with pile size. For example, the third card added gets 103, so
        // newer discards draw above older ones.
        cardArt.updateSortingLayer(100 + parentHand.manager.trashPile.cards.Count);

        


        LeanTween.scale(this.gameObject, gameObject.transform.localScale * 0.63f, 0.2f).setEase(LeanTweenType.easeOutCubic);
        if (flipOnDiscard)
        {
            hide();
        }
    }

    public void use(float delay = 0)
    {
        // After the delay, SendMessage calls discard by name on each component of this GameObject
        // that has a method with that name.
        StartCoroutine(launchFunctionIn(delay, "discard"));
    }

    IEnumerator launchFunctionIn(float waitTime, string func)
    {
        yield return new WaitForSeconds(waitTime);
        gameObject.SendMessage(func);
    }

    public void doNextCard()
    {
        if (parentHand.cards.Count > 0)
        {
            parentHand.cards[parentHand.cards.Count - 1].reveal();
            parentHand.checkForBonus(1.3f);
        }
        else
        {
            parentHand.manager.addPileBonus(parentHand, def.Row);
        }
    }
}
