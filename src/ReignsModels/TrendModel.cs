/*
 * Holds the active trend, tells listeners its name when it changes, and builds a synthetic card
 * that announces it. Clearing replaces the trend with the default struct and notifies listeners
 * with an empty string. Start also resets the saved game state when the save has no active game.
 */
using System;
using UnityEngine;

namespace ReignsModels
{
    public class TrendModel : MonoBehaviour
    {
        public static TrendModel Instance { get; private set; }

        private Action<String> onActiveTrendChange;

        public Trend ActiveTrend { get; private set; }

        // Use this for initialization
        void Start()
        {
            Instance = this;
            // A save without an active game gets a fresh GameState10112, which PlayerController
            // then initializes. An active one is kept so that TrendController can restore its
            // trend name.
            if(!PlayerModel.Instance.Save.state.Active)
            {
                PlayerModel.Instance.Save.state = new GameState10112();
                PlayerController.Instance.InitializeGameState();
            }
        }

        public Card GetTrendCard()
        {
            // Both sides get all-NEUTRAL modifiers and do-nothing actions.
            Modifier[] leftModifier = { Modifier.NEUTRAL, Modifier.NEUTRAL, Modifier.NEUTRAL, Modifier.NEUTRAL };
            Modifier[] rightModifier = { Modifier.NEUTRAL, Modifier.NEUTRAL, Modifier.NEUTRAL, Modifier.NEUTRAL };

            string[] quotes = { "Deveria ter preparado um discurso, né?", "Opa, tamos aí pro que der e vier.", "Tou na área, se derrubar é penâlti!", "Vamos seguir mudando!", "Operário e socialista desta vez!" };
            string[] images = { "Farei o melhor para o povo", "Agora é trabalho!", "Um país para todos!", "O país pode mais!", "Agora é a vez do povo!", "Juntos pelo país que queremos." };
            // Picks one quote and one image entry at random, each with an index from 0 to Length -
            // 1. The card text puts the trend's verb and name on two lines.
            return new Card(ActiveTrend.name, "Senhor Presidente", "Trend", "Você " + ActiveTrend.verb + "\n" + ActiveTrend.name, quotes[UnityEngine.Random.Range(0, quotes.Length)], images[UnityEngine.Random.Range(0, images.Length)], new Deck("TrendDeck", "Linear", "Trend", new Deck.Requirement("impossible", 99999, true), 0, 1), leftModifier, (Card card) => { }, rightModifier, (Card card) => { }, false, false);
        }

        public void SetTrend(Trend trend)
        {
            this.ActiveTrend = trend;

            if (onActiveTrendChange != null)
            {
                onActiveTrendChange(trend.name);
            }
        }

        public void DeleteTrend()
        {
            // default(Trend) leaves name, verb and modifiers null, which is how TrendController
            // detects that no trend is active.
            this.ActiveTrend = default(Trend);

            if (onActiveTrendChange != null)
            {
                onActiveTrendChange("");
            }
        }

        public void RegisterOnActiveTrendChange(Action<string> callback)
        {
            onActiveTrendChange += callback;
        }

        // Description of trend
        public struct Trend
        {
            /// <summary>
            /// The name keys the trend in TrendController and is the value listeners receive on
            /// change.
            /// </summary>
            public string name;
            public string verb;
            public TrendModifier[] modifiers;

            public Trend(string name, string verb, TrendModifier[] modifiers)
            {
                this.name = name;
                this.verb = verb;
                this.modifiers = modifiers;
            }
        }
        public struct TrendModifier
        {
            /// <summary>
            /// The type selects the behaviour, and "slow" is the one CheckTrend handles. The value
            /// is signed and sets both the size and the direction of the change.
            /// </summary>
            public string type;
            public string resourceName;
            public int value;

            public TrendModifier(string type, string resourceName, int value)
            {
                this.type = type;
                this.resourceName = resourceName;
                this.value = value;
            }
        }

        public enum Direction
        {
            LEFT, RIGHT
        };
    }
}
