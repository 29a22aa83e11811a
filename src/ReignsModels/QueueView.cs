/*
 * Shows the card queue and the faction hint dots for the current card, driven by callbacks that
 * Start registers on QueueModel and, once the player system reports ready, on DeckModel. Each
 * first-card change builds a card object under the queue and, after a short pause, resizes the
 * eight hint dots from that card's left and right modifiers. Each card is tracked in a dictionary
 * keyed by card until the queue reports it removed. ShowLeftTips, ShowRightTips and HideTips slide
 * those dots in and out, reading the queue's current card when they are called. A newly added deck
 * can trigger a popup with a burst of covered cards flying in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace ReignsModels {
    public class QueueView : MonoBehaviour {

        /**
         * Card queue visualization
         */
        [SerializeField] GameObject CardCover;
        [SerializeField] GameObject CardPrefab;
        [SerializeField] GameObject QueueGameObject;
        /// <summary>
        /// Maps each queued card to its object. Add rejects a second entry for the same card, and
        /// InstantiateCard catches that.
        /// </summary>
        private Dictionary<Card, GameObject> QueueGameObjects;

        /// <summary>
        /// ChangeTipsSize swaps these sprites in: the small dot for LOW or MORE modifiers, the big
        /// dot for any other non-neutral modifier.
        /// </summary>
        [SerializeField] Sprite ResourceDotSmall;
        [SerializeField] Sprite ResourceDotBig;

        /// <summary>
        /// Eight hint dots, one per faction and side. They rest at anchored y 181 when hidden and
        /// slide to y 90 when shown.
        /// </summary>
        [SerializeField] RectTransform ProgressivesTipLeft;
        [SerializeField] RectTransform ProgressivesTipRight;
        [SerializeField] RectTransform ConservativesTipLeft;
        [SerializeField] RectTransform ConservativesTipRight;
        [SerializeField] RectTransform CapitalistsTipLeft;
        [SerializeField] RectTransform CapitalistsTipRight;
        [SerializeField] RectTransform SocialistsTipLeft;
        [SerializeField] RectTransform SocialistsTipRight;

        /// <summary>
        /// Each instance sets this in Start, so the last one started is the one returned.
        /// </summary>
        public static QueueView Instance {
            get; private set;
        }

        /// <summary>
        /// InstantiateCard needs QueueGameObjects, which is created only after the callbacks are
        /// registered, so no first-card change may be raised until this method has returned.
        /// </summary>
        void Start() {
            Instance = this;

            QueueModel queue = QueueModel.Instance;
            queue.RegisterOnFirstCardChange(InstantiateCard);
            queue.RegisterOnCardRemovedCb(RemoveCard);

            QueueGameObjects = new Dictionary<Card, GameObject>();

            queue.RegisterOnFirstCardChange(UpdateResourceTips);

            // The deck callback is registered only once the player system reports ready, so
            // NewDecks is not hooked up before that point.
            PlayerModel.Instance.RegisterOnSystemReady(() => {
                DeckModel.Instance.RegisterOnAddAvailableDeck(NewDecks);
            });
        }

        /// <summary>
        /// A Reelection deck takes precedence. Otherwise a deck with an unlock parameter shows the
        /// unlock message, and any other deck shows nothing at all.
        /// </summary>
        void NewDecks(Deck deck) {
            bool show = false;
            GameObject canvas = GameObject.Find("Canvas");

            if(deck.Category == "Reelection") {
                canvas.transform.Find("Top Menu/Popup/Box/Text").GetComponent<Text>().text = "Chegou o momento da Reeleição!";
                show = true;
            } else if (deck.UnlockWith.Parameter != null) {
                canvas.transform.Find("Top Menu/Popup/Box/Text").GetComponent<Text>().text = "Novas cartas desbloqueadas!";
                show = true;
            }

            if(show) {
                // Each of the 12 covers flies longer than the one before. timeFinal starts at 0.4
                // and grows by 0.1 to 0.15 per card, so the first flies 0.5 to 0.55 s and the
                // twelfth 1.6 to 2.2 s. All of them start after the same 0.8 s delay.
                float timeFinal = 0.4f;

                for(int i = 0; i < 12; ++i) {
                    GameObject cardCovered = Instantiate(CardCover, GameObject.Find("Canvas/Queue").transform);
                    // Range(0, 2) excludes its upper bound and returns 0 or 1, which gives an even
                    // pick of side: x starts at 1200 or -1200, and y anywhere from -900 to 899.
                    int random = UnityEngine.Random.Range(0, 2) == 0 ? 1 : -1;
                    cardCovered.GetComponent<RectTransform>().anchoredPosition = new Vector2(1200 * random, UnityEngine.Random.Range(-900, 900));
                    timeFinal += UnityEngine.Random.Range(0.1f, 0.15f);
                    // Each cover destroys itself when its tween ends, so nothing from the burst
                    // outlives the animation.
                    cardCovered.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -184.9981f), timeFinal).SetDelay(0.8f).OnComplete(() => {
                        Destroy(cardCovered);
                    });
                }

                // The popup text is set above, before this trigger fires, so the animation shows
                // the chosen message.
                canvas.GetComponent<Animator>().SetTrigger("NewDecks");
            }
        }

        void InstantiateCard(Card cardData) {
            try {
                GameObject cardGameObject = Instantiate(CardPrefab, QueueGameObject.transform);

                // Moving it to first sibling makes the UI draw it behind the cards already in the
                // queue.
                cardGameObject.transform.SetAsFirstSibling();

                CardView.AddComponentToGameObject(cardGameObject, cardData);

                // If the card is already in the dictionary, Add throws ArgumentException. The
                // catch logs the card's name and the message instead of letting the exception
                // leave the callback.
                QueueGameObjects.Add(cardData, cardGameObject);
            } catch(ArgumentException  ex) {
                Debug.LogError("Failed because of card :" + cardData.Name + "\n" + ex.Message);        
            }
        }

        /// <summary>
        /// Only removes the mapping; the card's object is not touched here.
        /// </summary>
        void RemoveCard(Card cardData) {
            QueueGameObjects.Remove(cardData);
        }

        /// <summary>
        /// Both modifier arrays must hold at least four entries, indexed 0 Progressives, 1
        /// Conservatives, 2 Capitalists and 3 Socialists.
        /// </summary>
        public void UpdateResourceTips(Card card) {
            Modifier[] modifiersLeft = card.LeftModifiers;
            Modifier[] modifiersRight = card.RightModifiers;
            // Each call starts its own coroutine, so card changes that come close together each
            // apply their sprites after their own 0.2 s wait.
            StartCoroutine(ChangeTipsSize(modifiersLeft, modifiersRight));
        }

        IEnumerator ChangeTipsSize(Modifier[] modifiersLeft, Modifier[] modifiersRight) {
            yield return new WaitForSeconds(0.2f);

            // A NEUTRAL slot leaves its dot's sprite as an earlier card set it. For example, left
            // modifiers [LOW, NEUTRAL, LOWEST, MORE] make the Progressives dot small, leave
            // Conservatives unchanged, make Capitalists big and make Socialists small.
            if (modifiersLeft[0] != Modifier.NEUTRAL) {
                if (modifiersLeft[0] == Modifier.LOW || modifiersLeft[0] == Modifier.MORE) {
                    ProgressivesTipLeft.GetComponent<Image>().sprite = ResourceDotSmall;
                } else {
                    ProgressivesTipLeft.GetComponent<Image>().sprite = ResourceDotBig;
                }
            }

            if (modifiersLeft[1] != Modifier.NEUTRAL) {
                if (modifiersLeft[1] == Modifier.LOW || modifiersLeft[1] == Modifier.MORE) {
                    ConservativesTipLeft.GetComponent<Image>().sprite = ResourceDotSmall;
                } else {
                    ConservativesTipLeft.GetComponent<Image>().sprite = ResourceDotBig;
                }
            }

            if (modifiersLeft[2] != Modifier.NEUTRAL) {
                if (modifiersLeft[2] == Modifier.LOW || modifiersLeft[2] == Modifier.MORE) {
                    CapitalistsTipLeft.GetComponent<Image>().sprite = ResourceDotSmall;
                } else {
                    CapitalistsTipLeft.GetComponent<Image>().sprite = ResourceDotBig;
                }
            }

            if (modifiersLeft[3] != Modifier.NEUTRAL) {
                if (modifiersLeft[3] == Modifier.LOW || modifiersLeft[3] == Modifier.MORE) {
                    SocialistsTipLeft.GetComponent<Image>().sprite = ResourceDotSmall;
                } else {
                    SocialistsTipLeft.GetComponent<Image>().sprite = ResourceDotBig;
                }
            }

            // The right side repeats the same rule for the four right-hand dots.
            if (modifiersRight[0] != Modifier.NEUTRAL) {
                if (modifiersRight[0] == Modifier.LOW || modifiersRight[0] == Modifier.MORE) {
                    ProgressivesTipRight.GetComponent<Image>().sprite = ResourceDotSmall;
                } else {
                    ProgressivesTipRight.GetComponent<Image>().sprite = ResourceDotBig;
                }
            }

            if (modifiersRight[1] != Modifier.NEUTRAL) {
                if (modifiersRight[1] == Modifier.LOW || modifiersRight[1] == Modifier.MORE) {
                    ConservativesTipRight.GetComponent<Image>().sprite = ResourceDotSmall;
                } else {
                    ConservativesTipRight.GetComponent<Image>().sprite = ResourceDotBig;
                }
            }

            if (modifiersRight[2] != Modifier.NEUTRAL) {
                if (modifiersRight[2] == Modifier.LOW || modifiersRight[2] == Modifier.MORE) {
                    CapitalistsTipRight.GetComponent<Image>().sprite = ResourceDotSmall;
                } else {
                    CapitalistsTipRight.GetComponent<Image>().sprite = ResourceDotBig;
                }
            }

            if (modifiersRight[3] != Modifier.NEUTRAL) {
                if (modifiersRight[3] == Modifier.LOW || modifiersRight[3] == Modifier.MORE) {
                    SocialistsTipRight.GetComponent<Image>().sprite = ResourceDotSmall;
                } else {
                    SocialistsTipRight.GetComponent<Image>().sprite = ResourceDotBig;
                }
            }
        }

        /// <summary>
        /// Reads the queue's current card at call time rather than the card last passed to
        /// UpdateResourceTips. Only factions with a non-neutral left modifier slide up to y 90,
        /// over 0.2 s.
        /// </summary>
        public void ShowLeftTips() {
            Modifier[] leftModifiers = QueueModel.Instance.GetCurrentCard().LeftModifiers;

            if (leftModifiers[0] != Modifier.NEUTRAL) {
                ProgressivesTipLeft.DOAnchorPos(new Vector2(0, 90), 0.2f);
            }

            if (leftModifiers[1] != Modifier.NEUTRAL) {
                ConservativesTipLeft.DOAnchorPos(new Vector2(0, 90), 0.2f);
            }

            if (leftModifiers[2] != Modifier.NEUTRAL) {
                CapitalistsTipLeft.DOAnchorPos(new Vector2(0, 90), 0.2f);
            }

            if (leftModifiers[3] != Modifier.NEUTRAL) {
                SocialistsTipLeft.DOAnchorPos(new Vector2(0, 90), 0.2f);
            }
        }

        /// <summary>
        /// Mirrors ShowLeftTips, using the right modifiers and the right-hand dots.
        /// </summary>
        public void ShowRightTips() {
            Modifier[] rightModifiers = QueueModel.Instance.GetCurrentCard().RightModifiers;

            if (rightModifiers[0] != Modifier.NEUTRAL) {
                ProgressivesTipRight.DOAnchorPos(new Vector2(0, 90), 0.2f);
            }

            if (rightModifiers[1] != Modifier.NEUTRAL) {
                ConservativesTipRight.DOAnchorPos(new Vector2(0, 90), 0.2f);
            }

            if (rightModifiers[2] != Modifier.NEUTRAL) {
                CapitalistsTipRight.DOAnchorPos(new Vector2(0, 90), 0.2f);
            }

            if (rightModifiers[3] != Modifier.NEUTRAL) {
                SocialistsTipRight.DOAnchorPos(new Vector2(0, 90), 0.2f);
            }
        }

        /// <summary>
        /// Slides all eight dots back to y 181 whatever the card, including dots that were never
        /// shown.
        /// </summary>
        public void HideTips() {
            ProgressivesTipLeft.DOAnchorPos(new Vector2(0, 181), 0.2f);
            ConservativesTipLeft.DOAnchorPos(new Vector2(0, 181), 0.2f);
            CapitalistsTipLeft.DOAnchorPos(new Vector2(0, 181), 0.2f);
            SocialistsTipLeft.DOAnchorPos(new Vector2(0, 181), 0.2f);

            ProgressivesTipRight.DOAnchorPos(new Vector2(0, 181), 0.2f);
            ConservativesTipRight.DOAnchorPos(new Vector2(0, 181), 0.2f);
            CapitalistsTipRight.DOAnchorPos(new Vector2(0, 181), 0.2f);
            SocialistsTipRight.DOAnchorPos(new Vector2(0, 181), 0.2f);
        }
    }
}
