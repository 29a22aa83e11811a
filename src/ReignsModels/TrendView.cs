/*
 * Shows the active trend's icons on the four faction bars and slides an icon up when the choice
 * the player leans toward meets that trend's rule. On each first-card change, UpdateTrendTips sets
 * an icon for each trend modifier from its type and the sign of its value. ShowTrends reads the
 * queue's current card for the given direction and raises only the icons whose rule that side
 * meets, and HideTrends lowers all four. Start caches the four trend RectTransforms by name and
 * registers the card-change callback.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using static ReignsModels.TrendModel;

namespace ReignsModels {
    public class TrendView : MonoBehaviour {

        public Transform ResourceBar;

        public Sprite SlowTrendPositiveIcon;
        public Sprite SlowTrendNegativeIcon;
        public Sprite RevealTrendPositiveIcon;
        public Sprite RevealTrendNegativeIcon;

        /// <summary>
        /// Cached in Start and moved by ShowTrends and HideTrends. UpdateTrendTips looks up trend
        /// images through ResourceBar instead.
        /// </summary>
        private RectTransform ProgressiveTrend;
        private RectTransform ConservativesTrend;
        private RectTransform CapitalistsTrend;
        private RectTransform SocialistsTrend;

        public static TrendView Instance {
            get; private set;
        }

        void Start() {
            Instance = this;

            QueueModel.Instance.RegisterOnFirstCardChange(UpdateTrendTips);

            ProgressiveTrend = GameObject.Find("Progressives/Trend").GetComponent<RectTransform>();
            ConservativesTrend = GameObject.Find("Conservatives/Trend").GetComponent<RectTransform>();
            CapitalistsTrend = GameObject.Find("Capitalists/Trend").GetComponent<RectTransform>();
            SocialistsTrend = GameObject.Find("Socialists/Trend").GetComponent<RectTransform>();
        }

        /// <summary>
        /// Icons come only from the active trend, not from the card passed in. A trend whose name
        /// is null counts as none and leaves every icon as it was.
        /// </summary>
        void UpdateTrendTips(Card card) {
            if (TrendModel.Instance.ActiveTrend.name != null) {
                foreach (TrendModifier tm in TrendModel.Instance.ActiveTrend.modifiers) {

                    // A zero value, or a type other than slow or reveal, leaves sprite null, and
                    // that null is what gets assigned to the matching bar's image.
                    Sprite sprite = null;

                    switch(tm.type) {
                        case "slow":
                            if (tm.value > 0) {
                                sprite = SlowTrendPositiveIcon;
                            } else if (tm.value < 0) {
                                sprite = SlowTrendNegativeIcon;
                            }
                            break;
                        case "reveal":
                            if (tm.value > 0) {
                                sprite = RevealTrendPositiveIcon;
                            } else if (tm.value < 0) {
                                sprite = RevealTrendNegativeIcon;
                            }
                            break;
                    }

                    // A resource name that is not one of the four updates no bar.
                    switch (tm.resourceName) {
                        case "Progressives":
                            ResourceBar.Find("Progressives/Trend").GetComponent<Image>().sprite = sprite;
                            break;
                        case "Conservatives":
                            ResourceBar.Find("Conservatives/Trend").GetComponent<Image>().sprite = sprite;
                            break;
                        case "Capitalists":
                            ResourceBar.Find("Capitalists/Trend").GetComponent<Image>().sprite = sprite;
                            break;
                        case "Socialists":
                            ResourceBar.Find("Socialists/Trend").GetComponent<Image>().sprite = sprite;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The direction picks which side's modifiers and score flag are tested. Modifiers are
        /// indexed 0 Progressives, 1 Conservatives, 2 Capitalists and 3 Socialists.
        /// </summary>
        public void ShowTrends(Direction direction) {
            Card card = QueueModel.Instance.GetCurrentCard();
            Modifier[] modifiers = null;
            bool effectOnScore = false;

            if (direction == Direction.LEFT) {
                modifiers = card.LeftModifiers;
                effectOnScore = card.ScoreIncreaseLeft;
            } else if (direction == Direction.RIGHT) {
                modifiers = card.RightModifiers;
                effectOnScore = card.ScoreIncreaseRight;
            }
            
            if (TrendModel.Instance.ActiveTrend.name != null) {
                foreach (TrendModifier tm in TrendModel.Instance.ActiveTrend.modifiers) {

                    RectTransform position = null;

                    // A name that is not matched leaves position null. Every raise condition below
                    // also checks the name, so a null position is never moved.
                    switch (tm.resourceName) {
                        case "Progressives":
                            position = ProgressiveTrend;
                            break;
                        case "Conservatives":
                            position = ConservativesTrend;
                            break;
                        case "Capitalists":
                            position = CapitalistsTrend;
                            break;
                        case "Socialists":
                            position = SocialistsTrend;
                            break;
                    }

                    switch (tm.type) {
                        case "slow":
                            // A slow trend is raised only when the side's score flag is set and
                            // that side leaves the trend's faction NEUTRAL. For example, a slow
                            // trend on Capitalists, with ScoreIncreaseLeft true and
                            // LeftModifiers[2] NEUTRAL, raises the Capitalists trend icon for
                            // LEFT.
                            if(effectOnScore &&
                                ((tm.resourceName == "Progressives" && modifiers[0] == Modifier.NEUTRAL) ||
                                (tm.resourceName == "Conservatives" && modifiers[1] == Modifier.NEUTRAL) ||
                                (tm.resourceName == "Capitalists" && modifiers[2] == Modifier.NEUTRAL) ||
                                (tm.resourceName == "Socialists" && modifiers[3] == Modifier.NEUTRAL))) {
                                position.DOAnchorPos(new Vector2(0, 90), 0.2f);
                            }
                            break;
                        case "reveal":
                            // A positive reveal trend is flagged only by a MOST change to its
                            // faction, a negative one only by LOWEST; a zero value flags nothing.
                            if (tm.value > 0) {
                                // && binds tighter than ||, so each name test pairs with its own
                                // modifier slot without extra parentheses.
                                if(tm.resourceName == "Progressives" && modifiers[0] == Modifier.MOST || 
                                    tm.resourceName == "Conservatives" && modifiers[1] == Modifier.MOST || 
                                    tm.resourceName == "Capitalists" && modifiers[2] == Modifier.MOST || 
                                    tm.resourceName == "Socialists" && modifiers[3] == Modifier.MOST) {
                                    position.DOAnchorPos(new Vector2(0, 90), 0.2f);
                                }
                            } else if (tm.value < 0) {
                                if (tm.resourceName == "Progressives" && modifiers[0] == Modifier.LOWEST ||
                                    tm.resourceName == "Conservatives" && modifiers[1] == Modifier.LOWEST ||
                                    tm.resourceName == "Capitalists" && modifiers[2] == Modifier.LOWEST ||
                                    tm.resourceName == "Socialists" && modifiers[3] == Modifier.LOWEST) {
                                    position.DOAnchorPos(new Vector2(0, 90), 0.2f);
                                }
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Lowers all four trend icons to y 181 over 0.2 s, whether or not they were raised.
        /// </summary>
        public void HideTrends() {
            ProgressiveTrend.DOAnchorPos(new Vector2(0, 181), 0.2f);
            ConservativesTrend.DOAnchorPos(new Vector2(0, 181), 0.2f);
            CapitalistsTrend.DOAnchorPos(new Vector2(0, 181), 0.2f);
            SocialistsTrend.DOAnchorPos(new Vector2(0, 181), 0.2f);
        }
    }
}
