using System;
using System.Collections.Generic;
using UnityEngine;

namespace ReignsModels
{
    /// <summary>
    /// Deck container class.
    /// Holds all information about the deck in game.
    /// </summary>
    /// 
    public class Deck
    {
        // Properties
        public string Name { get ; private set; }
        public string Type{ get ; private set; }
        public string Category { get ; private set; }
        public int Weight { get ; private set; }
        public int MaxCardsSimultaneous { get ; private set; }
        public Requirement UnlockWith { get ; private set; }

        /// <summary>
        /// Requirement is a struct, so UnlockWith hands out a copy. Its values are set only through
        /// the constructor.
        /// </summary>
        [Serializable]
        public struct Requirement 
        {
            public string Parameter { get; private set; }
            public int Quantity { get; private set; }
            public bool StayUnlocked { get; private set; }

            public Requirement(string parameter, int quantity, bool stayUnlocked)
            {
                StayUnlocked = stayUnlocked;
                Parameter = parameter;
                Quantity = quantity;
            }
        }

        // Actual list of cards to be played
        private LinkedList<Card> Cards;
        
        // Callbacks
        private Action<Card> onCardAddedFirst;
        private Action<Card> onCardAddedLast;
        private Action<Card> onCardRemoved;

        /// <summary>
        /// With no last argument, only one card from this deck is allowed at a time.
        /// </summary>
        public Deck(string name, string type, string category, Requirement requirement, int weight, int maxCardsSimultaneous = 1)
        {
            Name = name;
            Type = type;
            Category = category;
            Cards = new LinkedList<Card>();
            UnlockWith = requirement;
            Weight = weight;
            MaxCardsSimultaneous = maxCardsSimultaneous;
        }
        
        /// <summary>
        /// Get the first card in the deck queue.
        /// </summary>
        /// <returns>Returns the top card</returns>
        public Card GetFirstCard()
        {
            // Throws NullReferenceException on an empty deck because First is null there. Check
            // DeckSize() or use GetFirstNode() instead.
            return Cards.First.Value;
        }
        
        public LinkedListNode<Card> GetFirstNode()
        {
            // Returns null when the deck is empty.
            return Cards.First;
        }

        /// <summary>
        /// Gets the card that was passed in
        /// </summary>
        /// <param name="cardName">string with the name of the card</param>
        /// <returns>Returns null if not found</returns>
        public Card GetCard(string cardName)
        {
            // Linear scan of the queue. If two cards share a name, the one nearer the front is
            // returned.
            foreach (var card in Cards)
            {
                if (card.Name == cardName)
                {
                    return card;
                }
            }

            return null;
        }

        // A couple of methods to add cards to the queue. 
        // I made the deck a queue so it could delay some events that need to be played later :D
        public void AddFirstCard(Card card)
        {
            // The callback runs after the card is already at the front, so listeners see it in the
            // deck.
            Cards.AddFirst(card);
            
            if (onCardAddedFirst != null)
                onCardAddedFirst(card);
        }

        public void AddLastCard(Card card)
        {
            Cards.AddLast(card);

            if (onCardAddedLast != null)
                onCardAddedLast(card);
        }

        public void RemoveCard(Card card)
        {
            // Removes only the first matching entry. The removed callback fires even when the card
            // was not in the deck.
            Cards.Remove(card);
            
            if (onCardRemoved != null)
                onCardRemoved(card);
        }

        public int DeckSize()
        {
            return Cards.Count;
        }

        
        /// Callback functions to notify GameManager/MainPanelController that a new card was added.
        public void RegisterOnCardAddedFirst(Action<Card> callback)
        {
            // Callbacks are only ever added, so they stay attached for the deck's lifetime.
            onCardAddedFirst += callback;
        }
        
        public void RegisterOnCardAddedLast(Action<Card> callback)
        {
            onCardAddedLast += callback;
        }

        public void RegisterOnCardRemoved(Action<Card> callback)
        {
            onCardRemoved += callback;
        }
        
        public override string ToString()
        {
            // For example, deck "X" with Parameter "P" and Quantity 3 gives "X(P[3])".
            return Name + "(" + UnlockWith.Parameter + "[" + UnlockWith.Quantity + "])";
        }
        
    }
}
