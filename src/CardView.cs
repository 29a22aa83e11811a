/*
 * Drives one card on the table. The static factory attaches this component to a card object and
 * fills its images and texts from the card data. Each frame, Update acts only on the frontmost
 * sibling: a face-down front card is flipped by Reveal, and once EndFlip has run, horizontal drags
 * over the "Politician" image steer the animator's "Movement" float and show left or right tips.
 * Releasing past the threshold runs the matching QueueController action, then Discard animates the
 * card out and destroys it a second later.
 */
using DG.Tweening;
using ReignsModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CardView : MonoBehaviour
{
    // Drag behaviours
    private float releaseTreshold = 0.20f;
    /// <summary>
    /// Share of the previous movementDelta kept each frame; an idle card decays by 0.85 per frame,
    /// so 1.0 drops to about 0.2 after ten frames.
    /// </summary>
    private float smooth = 0.85f;

    // Animators
    Animator canvasAnim;
    Animator anim;

    // Info Tips
    bool LeavingScene = false;
    float horizontalPosTouch;
    float initialTouchPoint;
    bool startDrag = false;
    bool leftShowing = false;
    bool rightShowing = false;

    // Frequent actions helpers
    bool canAct = false;
    /// <summary>
    /// Smoothed drag amount sent to the animator; its targets lie in [-1, 1], so it stays in that
    /// range.
    /// </summary>
    float movementDelta = 0;

    public Card CardData { get; private set; }

    /// <summary>
    /// GalleryType must be one of the four handled values; politicians are looked up by Character,
    /// all other types by Name.
    /// </summary>
    public static CardView AddComponentToGameObject(GameObject gameObject, Card cardData)
    {
        CardView newCard = gameObject.AddComponent<CardView>();
        newCard.CardData = cardData;

        CardImageData viewData = null;
        if (cardData.GalleryType == "Politician")
            viewData = CardModel.Instance.GetPoliticianImageData(cardData.Character);
        else if (cardData.GalleryType == "Trend")
            viewData = CardModel.Instance.GetTrendImageData(cardData.Name);
        else if (cardData.GalleryType == "Ending")
            viewData = CardModel.Instance.GetEndingImageData(cardData.Name);
        else if (cardData.GalleryType == "Popup")
            viewData = CardModel.Instance.GetPopupImageData(cardData.Name);

        // Every Find below depends on this child hierarchy under the card object.
        string prefix = "Card Pivot/Card Scaler/Card Image/";

        // Change the colors and images
        gameObject.transform.Find(prefix + "Background").GetComponent<Image>().color = viewData.BackgroundColor;
        gameObject.transform.Find(prefix + "Politician").GetComponent<Image>().sprite = viewData.Image;

        // Set the action tips
        gameObject.transform.Find(prefix + "Tips Pivot/LeftActionTxt").GetComponent<Text>().text = cardData.LeftActionQuote;
        // The ad icon under each action text is shown only when that side's ShowAd flag is set.
        gameObject.transform.Find(prefix + "Tips Pivot/LeftActionTxt/AdIcon").gameObject.SetActive(cardData.LeftActionShowAd);

        gameObject.transform.Find(prefix + "Tips Pivot/RightActionTxt").GetComponent<Text>().text = cardData.RightActionQuote;
        gameObject.transform.Find(prefix + "Tips Pivot/RightActionTxt/AdIcon").gameObject.SetActive(cardData.RightActionShowAd);

        // Set helper transform to the front image
        Image helper = gameObject.transform.Find(prefix + "Tips Pivot/ActionHelper").GetComponent<Image>();

        // Show the character quote and name after the card flip, so set text contents prior to the flip
        var characterNameObject = gameObject.transform.Find("Character Name").gameObject;
        // Name and quote stay hidden until Reveal turns them on.
        characterNameObject.SetActive(false);
        characterNameObject.GetComponent<Text>().text = cardData.Character;

        var quoteObject = gameObject.transform.Find("Quote").gameObject;
        quoteObject.SetActive(false);
        quoteObject.GetComponent<Text>().text = cardData.Quote;

        newCard.anim = gameObject.GetComponentInChildren<Animator>();
        // canvasAnim is only read, for the menu flags that block input in Update.
        newCard.canvasAnim = GameObject.Find("Canvas").GetComponentInChildren<Animator>();

        gameObject.name = cardData.Name;

        return newCard;
    }

    void Update()
    {
        // In a UI parent the last child is drawn on top, so the last sibling is the front card.
        int lastSibling = (int)(transform.parent.transform.childCount - 1);     // Is it the front card?

        // If not, do nothing
        if (lastSibling != transform.GetSiblingIndex()) return;
        // A front card that is not the queue's current card moves to the back, which lets the
        // correct card reach the front on a later frame.
        if(this.CardData != QueueModel.Instance.GetCurrentCard() && !LeavingScene)
        {
            // Sends the wrong card behind the correct card
            this.transform.SetAsFirstSibling();
            return;
        }

        // Don't respond to input if the menu is activated
        if (canvasAnim.GetBool("Quit Menu") || canvasAnim.GetBool("Options Menu") || canvasAnim.GetBool("Resource Tutorial")) return;

        // If the card is face up, allow to drag the card to pick actions
        if (anim.GetBool("Flip"))
        {
            if (!canAct) return;

            // Get data from inputs
            Vector3 pointerPos = Input.mousePosition;
            // Raycasts every UI object under the pointer, to test below whether the press landed
            // on the card image.
            PointerEventData ped = new PointerEventData(EventSystem.current);
            ped.position = new Vector2(pointerPos.x, pointerPos.y);
            List<RaycastResult> results = new List<RaycastResult>();
            EventSystem.current.RaycastAll(ped, results);

            // Calculates horizontal position of the touch/mouse
            horizontalPosTouch = (pointerPos.x - Screen.width / 2) / Screen.width * 2;

            // Drag controller
            if (startDrag)
            {
                // Ends drag
                if (Input.GetMouseButtonUp(0))
                {
                    // Example: a press at 0.1 released at -0.15 moves -0.25, which passes -0.2 and
                    // picks the left action; a shorter drag only ends the drag, and the card eases
                    // back as movementDelta decays.
                    if (Mathf.Abs(horizontalPosTouch - initialTouchPoint) > releaseTreshold)
                    {
                        if (horizontalPosTouch - initialTouchPoint < -releaseTreshold)
                        {
                            QueueController.Instance.DoLeftAction();
                        }
                        else if(horizontalPosTouch - initialTouchPoint > releaseTreshold)
                        {
                            QueueController.Instance.DoRightAction();
                        }

                        canAct = false;
                        HideTips();
                        Discard();
                    }

                    startDrag = false;
                }
            }
            else
            {
                // When nobody is dragging the card, the movement reduces to 0
                movementDelta *= smooth;
                // With no drag active, movementDelta shrinks toward zero each frame.
                anim.SetFloat("Movement", movementDelta);
            }

            // Check the raycast to see whether the user's touching somewhere that he can drag the card or not
            bool touchingInside = false;

            // The press counts as inside if any hit object is named "Politician".
            foreach (RaycastResult result in results)
            {
                if (result.gameObject.name == "Politician")
                {
                    touchingInside = true;
                }
            }

            // Begins drag
            if (Input.GetMouseButtonDown(0) && touchingInside)
            {
                // The release check above runs before this, so a drag cannot end in the frame it
                // starts.
                startDrag = true;

                // Register where the player first touched the card
                initialTouchPoint = (pointerPos.x - Screen.width / 2) / Screen.width * 2;
            }

            // Controls the movement of the card
            if (startDrag && anim)
            {
                // Offsets inside the threshold pass through unchanged, and anything beyond it
                // snaps to ±1; an offset of 0.1 stays 0.1, while 0.3 becomes 1.
                float tempMovementDelta = horizontalPosTouch - initialTouchPoint;

                if (tempMovementDelta <= -releaseTreshold)
                {
                    tempMovementDelta = -1.0f;
                }
                else if (tempMovementDelta >= releaseTreshold)
                {
                    tempMovementDelta = 1.0f;
                }

                // Exponential smoothing: moving from 0 toward 1 gives 0.15 after one frame and
                // 0.2775 after two.
                movementDelta = movementDelta * smooth + tempMovementDelta * (1f - smooth);

                anim.SetFloat("Movement", movementDelta);

                // Show the tip of the action
                if (horizontalPosTouch - initialTouchPoint < -releaseTreshold && !leftShowing)
                {
                    ShowLeftTips();
                    leftShowing = true;
                }
                else if (horizontalPosTouch - initialTouchPoint > releaseTreshold && !rightShowing)
                {
                    ShowRightTips();
                    rightShowing = true;
                }
                else if(horizontalPosTouch - initialTouchPoint >= -releaseTreshold && horizontalPosTouch - initialTouchPoint < releaseTreshold)
                {
                    if(leftShowing || rightShowing)
                    {
                        HideTips();
                        leftShowing = false;
                        rightShowing = false;
                    }
                }
            }
        }
        // Else, flip
        else
        {
            // A face-down card flips as soon as it is at the front and no menu is open.
            Reveal();
        }
    }

    private void ShowLeftTips()
    {
        // Clearing both views first leaves only the chosen side's tips and trends on screen.
        HideTips();
        QueueView.Instance.ShowLeftTips();
        TrendView.Instance.ShowTrends(TrendModel.Direction.LEFT);
    }

    private void ShowRightTips()
    {
        HideTips();
        QueueView.Instance.ShowRightTips();
        TrendView.Instance.ShowTrends(TrendModel.Direction.RIGHT);
    }

    private void HideTips()
    {
        QueueView.Instance.HideTips();
        TrendView.Instance.HideTrends();
    }

    private void Reveal()
    {
        anim.SetTrigger("Flip");

        // Show the character quote and name after the card flip
        gameObject.transform.Find("Character Name").gameObject.SetActive(true);
        gameObject.transform.Find("Quote").gameObject.SetActive(true);
    }
    
    /// <summary>
    /// Hides the tips, plays the discard animation and hides the texts; destruction waits one
    /// second so the animation can play.
    /// </summary>
    private void Discard()
    {
        HideTips();
        LeavingScene = true;
        anim.SetTrigger("Discard");

        gameObject.transform.Find("Character Name").gameObject.SetActive(false);
        gameObject.transform.Find("Quote").gameObject.SetActive(false);

        // Invoke looks the method up by its name string, so renaming DestroyGO would stop the card
        // from ever being destroyed.
        Invoke("DestroyGO", 1.0f);

    }

    private void DestroyGO()
    {
        Destroy(this.gameObject);
    }
    
    /// <summary>
    /// Not called in this class; until it runs, Update returns before it reads any input.
    /// </summary>
    public void EndFlip()
    {
        canAct = true;
    }
}
