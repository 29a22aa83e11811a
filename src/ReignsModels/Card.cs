/*
 * Card holds the text and gallery data shown for one decision, plus the modifiers, ad flags and
 * callbacks for its left and right choices. Each side keeps a multicast Action<Card> that starts
 * from the constructor argument and grows through the Register methods. DoLeftAction and
 * DoRightAction pass the card itself to every subscriber, so one handler can serve many cards. The
 * score-increase flags are set apart from construction, through SetScoreIncrease.
 */
using System;
using UnityEngine;

namespace ReignsModels
{
    /// <summary>
    /// Card container class.
    /// Holds all the information about the Card in game.
    /// </summary>
    /// 
    public class Card
    {
        // Properties
        public string Name { get ; private set; }
        public string Character { get ; private set; } 
        public string GalleryType { get ; private set; } 
        public string Quote { get ; private set; } 
        public string LeftActionQuote { get ; private set; } 
        public string RightActionQuote { get ; private set; } 
        public Modifier[] LeftModifiers { get ; private set; }
        public Modifier[] RightModifiers { get ; private set; }
        public bool LeftActionShowAd { get ; private set; }
        public bool RightActionShowAd { get ; private set; }
        /// <summary>
        /// The constructor never sets these two flags, so they stay false until SetScoreIncrease is
        /// called.
        /// </summary>
        public bool ScoreIncreaseLeft { get ; private set; }
        public bool ScoreIncreaseRight { get ; private set; }

        /// <summary>
        /// Private, so outside code can only add handlers through the Register methods and can
        /// never remove them.
        /// </summary>
        private Action<Card> leftAction;
        private Action<Card> rightAction;

        // An easy way to get to the deck of the card 
        public Deck deck;

        public Card(string name, string character, string galleryType, string quote, string leftActionQuote, string rightActionQuote, Deck deck, Modifier[] leftModifiers, Action<Card> leftAction, Modifier[] rightModifiers, Action<Card> rightAction, bool leftActionShowAd, bool rightActionShowAd)
        {
            Name = name;
            Character = character;
            GalleryType = galleryType;
            Quote = quote;
            LeftActionQuote = leftActionQuote;
            RightActionQuote = rightActionQuote;
            this.deck = deck;
            LeftModifiers = leftModifiers;
            RightModifiers = rightModifiers;
            // Combining onto the still-null field leaves exactly the argument, so a null argument
            // keeps the field null and the matching action does nothing.
            this.leftAction += leftAction;
            this.rightAction += rightAction;
            LeftActionShowAd = leftActionShowAd;
            RightActionShowAd = rightActionShowAd;
        }

        public void DoLeftAction()
        {
            // With no handlers the delegate is null, and invoking it would throw a
            // NullReferenceException.
            if (leftAction != null)
            {
                // Runs every handler in the order it was combined, the constructor's first; an
                // exception in one handler stops the ones after it.
                leftAction(this);
            }
        }
        
        public void DoRightAction()
        {
            if (rightAction != null)
            {
                rightAction(this);
            }
        }

        public void RegisterLeftActionCb(Action<Card> leftAction)
        {
            // A null callback is ignored; registering the same callback twice makes it run twice
            // per action.
            if (leftAction != null)
            {
                this.leftAction += leftAction;
            }
        }

        public void RegisterRightActionCb(Action<Card> rightAction)
        {
            if (rightAction != null)
            {
                this.rightAction += rightAction;
            }
        }
        
        // This method will tell the front end whether the right action and left action will increase their
        // corresponding scores bar
        public void SetScoreIncrease(bool leftActionIncrease, bool rightActionIncrease)
        {
            // Both flags are overwritten on every call, so the caller must pass the current value
            // for the side it is not changing.
            ScoreIncreaseLeft = leftActionIncrease;
            ScoreIncreaseRight = rightActionIncrease;
        }

    }
}
