/*
 * Loads trend definitions from JSON resources and applies the active trend to the player's card
 * choices. Start parses every file named in trendsToRead into trendsAvailable. Once the save shows
 * at least two plays, it restores the saved trend or picks a random one, then subscribes to card
 * and resource events. For each answered card, CheckTrend applies the trend's "slow" modifiers to
 * resources. The first resource to reach its limit clears the trend, which also stops those
 * modifiers.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

namespace ReignsModels
{
    public class TrendController : MonoBehaviour
    {
        private Dictionary<string, TrendModel.Trend> trendsAvailable;
        /// <summary>
        /// File names under Trends/ to parse. Trend names must be unique across all of these files,
        /// because ParseTrends adds each one to a dictionary.
        /// </summary>
        public static string[] trendsToRead = new string[] { "BasicTrends" };

        public static TrendController Instance { get; private set; }

        // Use this for initialization
        void Start()
        {
            Instance = this;
            trendsAvailable = new Dictionary<string, TrendModel.Trend>();

            foreach (var fileName in trendsToRead)
            {
                var textAsset = Resources.Load<TextAsset>("Trends/" + fileName);
                ParseTrends(JsonUtility.FromJson<TrendsJson>(textAsset.text));
            }

            PlayerSave10112 save = PlayerModel.Instance.Save;
            // With fewer than two plays, no trend is set and no subscriptions are made, so trends
            // have no effect.
            if (save.timesPlayed >= 2)
            {
                // restore current state
                GameState10112 state = PlayerModel.Instance.Save.state;
                if (state.Active)
                {
                    SetTrend(state.TrendName);
                }
                else
                {
                    List<string> trendNameList = new List<string>(trendsAvailable.Keys);
                    // Random.Range with ints excludes the upper bound, so any index from 0 to
                    // Count - 1 can be picked.
                    String trendName = trendNameList[UnityEngine.Random.Range(0, trendNameList.Count)];
                    SetTrend(trendName);
                }

                // register for card changes to make decisions
                QueueModel.Instance.RegisterOnFirstCardChange((Card card) =>
                {
                    card.RegisterLeftActionCb((Card registeringCard) => CheckTrend(registeringCard, TrendModel.Direction.LEFT));
                    card.RegisterRightActionCb((Card registeringCard) => CheckTrend(registeringCard, TrendModel.Direction.RIGHT));
                });

                ResourceModel.Instance.RegisterOnResourcesUpdateCb(CheckGameOver);
            }

        }

        public void SetTrend(String trendName)
        {
            // Unknown names are ignored, which leaves the current trend as it was.
            if (trendsAvailable.ContainsKey(trendName))
            {
                TrendModel.Instance.SetTrend(trendsAvailable[trendName]); 
            }
        }

        public void ClearTrend()
        {
            TrendModel.Instance.DeleteTrend();
        }

        private void CheckGameOver(Resource resource)
        {
            if (resource.IsLimitReached())
            {
                // Unsubscribing first makes this happen only once. The cleared trend has a null
                // name, which makes CheckTrend skip all modifiers afterwards.
                ResourceModel.Instance.UnregisterOnResourcesUpdateCb(CheckGameOver);
                TrendModel.Instance.DeleteTrend();
            }
        }

        private TrendModel.Trend[] ParseTrends(TrendsJson trends)
        {
            // Fills the shared dictionary as a side effect and also returns the parsed trends in
            // file order.
            TrendModel.Trend[] trendArray = new TrendModel.Trend[trends.trends.Length];
            for (int i = 0; i < trendArray.Length; i++)
            {
                TrendModel.Trend trend = ParseTrend(trends.trends[i]);
                trendsAvailable.Add(trend.name, trend);
                trendArray[i] = trend;
            }
            return trendArray;
        }

        private TrendModel.Trend ParseTrend(TrendJson trend)
        {
            return new TrendModel.Trend(trend.name, trend.verb, ParseTrendModifiers(trend.modifiers));
        }

        private TrendModel.TrendModifier[] ParseTrendModifiers(TrendModsJson[] trendMods)
        {
            TrendModel.TrendModifier[] trendModifierArray = new TrendModel.TrendModifier[trendMods.Length];
            for (int i = 0; i < trendModifierArray.Length; i++)
            {
                trendModifierArray[i] = new TrendModel.TrendModifier(trendMods[i].type, trendMods[i].resource, trendMods[i].value);
            }
            return trendModifierArray;
        }

        private void CheckTrend(Card card, TrendModel.Direction direction)
        {
            // Modifiers are indexed by resource: 0 Progressives, 1 Conservatives, 2 Capitalists, 3
            // Socialists, matching the checks below.
            Modifier[] politicianModifiers = null;
            bool scoreIncrease = false;
            if (direction == TrendModel.Direction.LEFT)
            {
                politicianModifiers = card.LeftModifiers;
                scoreIncrease = card.ScoreIncreaseLeft;
            }
            else if (direction == TrendModel.Direction.RIGHT)
            {
                politicianModifiers = card.RightModifiers;
                scoreIncrease = card.ScoreIncreaseRight;
            }

            ResourceModel resourceModel = ResourceModel.Instance;
            TrendModel.Trend trend = TrendModel.Instance.ActiveTrend;
            // A default Trend, as set by DeleteTrend or present before any SetTrend, has a null
            // name and means no trend is active.
            if (TrendModel.Instance.ActiveTrend.name != null)
            {
                foreach (TrendModel.TrendModifier trendModifier in trend.modifiers)
                {
                    // Slow modifiers only act on answers that increase the score, and only on a
                    // resource that the chosen answer leaves NEUTRAL.
                    if (trendModifier.type == "slow" && scoreIncrease)
                    {
                        if ((trendModifier.resourceName == "Progressives" && politicianModifiers[0] == Modifier.NEUTRAL) ||
                            (trendModifier.resourceName == "Conservatives" && politicianModifiers[1] == Modifier.NEUTRAL) ||
                            (trendModifier.resourceName == "Capitalists" && politicianModifiers[2] == Modifier.NEUTRAL) ||
                            (trendModifier.resourceName == "Socialists" && politicianModifiers[3] == Modifier.NEUTRAL))
                        {
                            // Applies a random amount with the modifier's sign, from 1 up to its
                            // magnitude. Value 3 gives 1 to 3 via Range(1, 4), value -2 gives -1
                            // or -2, and value 0 does nothing.
                            if (trendModifier.value > 0)
                                resourceModel.GetResource(trendModifier.resourceName).ModifyResource(UnityEngine.Random.Range(1, trendModifier.value + 1));
                            else if (trendModifier.value < 0)
                                resourceModel.GetResource(trendModifier.resourceName).ModifyResource(-UnityEngine.Random.Range(1, -trendModifier.value + 1));
                        }
                    }
                }
            }
        }

        #region Trend Description Classes
        /// <summary>
        /// Top-level shape of a trends file, holding its array of trend definitions.
        /// </summary>
        public class TrendsJson
        {
            public TrendJson[] trends;
        }

        [Serializable]
        public class TrendJson
        {
            public String name;
            public String verb;
            public TrendModsJson[] modifiers;
        }
        [Serializable]
        public class TrendModsJson
        {
            /// <summary>
            /// CheckTrend compares type against "slow". The resource field serves as the resource
            /// name both in CheckTrend's comparisons and in ResourceModel.GetResource.
            /// </summary>
            public string type;
            public string resource;
            public int value;
        }
        #endregion
    }
}
