/*
 * Serializable data shapes for one card definition: its text fields, an int array of modifiers for
 * each answer, and a CardAction for each answer that describes what choosing it triggers. A
 * reelection nests one ReelectionAction for winning and one for losing.
 */
using System;

namespace ReignsModels
{
    [Serializable]
    public class CardJson
    {
        public string name;
        public string politician;
        public string galleryType;
        public string quote;
        public string leftAnswer;
        public int[] leftModifiers;
        public CardAction leftActions;
        public string rightAnswer;
        public int[] rightModifiers;
        public CardAction rightActions;
    }

    [Serializable]
    public class CardAction
    {
        public bool scoreIncrease;
        public bool removeCard;
        public bool showAd;
        public bool addAnotherCard;
        public bool endGame;
        public string[] closeDecks;
        public string terminateDeck;
        public string[] terminateDecks;
        public string addCardToDeck;
        public string reactWith;
        public string addParameter;
        public string setCurrentTrend;
        /// <summary>
        /// Optional reelection branch. Its outcomes use ReelectionAction, which has the same fields
        /// as CardAction except reelectionWith, so nesting stops after one level.
        /// </summary>
        public Reelection reelectionWith;
    }

    [Serializable]
    public class Reelection
    {
        public string viceName;
        public string replaceWith;
        public int[] tryElectWith;
        public ReelectionAction onWin;
        public ReelectionAction onLose;
    }

    [Serializable]
    public class ReelectionAction
    {
        public bool scoreIncrease;
        public bool removeCard;
        public bool showAd;
        public bool addAnotherCard;
        public bool endGame;
        public string[] closeDecks;
        public string terminateDeck;
        public string[] terminateDecks;
        public string addCardToDeck;
        public string reactWith;
        public string addParameter;
        public string setCurrentTrend;
    }
}
