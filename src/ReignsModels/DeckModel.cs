/*
 * Central store for deck state, with change notifications for controllers. It tracks the decks
 * available to draw from, the names of closed decks, locked decks with the requirement that
 * unlocks them, a count for each requirement parameter, and card and deck definitions indexed by
 * name. Each mutator updates its collection first and then invokes the matching callback, so
 * observers read the new state. Observers subscribe through the Register methods, which append to
 * multicast delegates, and none of them can unsubscribe. All collections are created in Start, so
 * calls made before it throw NullReferenceException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

///////////////////////////////////////////////////////////////////////////////
/// Arquivo que guarda os dados relevantes dos decks e define eventos que 
/// informam mudanças de estado dos decks para os controllers
///////////////////////////////////////////////////////////////////////////////

namespace ReignsModels
{

    public class DeckModel : MonoBehaviour
    {

        /// <summary>
        /// Holds Deck objects by reference, and the same deck may be added more than once.
        /// </summary>
        private List<Deck> AvailableDecks;
        private List<String> ClosedDecks;
        private Dictionary<String, RequirementJson> LockedDecks;
        /// <summary>
        /// Maps a parameter name to how many times IncreaseParameter was called for it. Keys only
        /// appear with counts of 1 or more.
        /// </summary>
        private Dictionary<String, int> RequirementsMet;
        private Dictionary<string, CardJson> CardsDictionary;
        private Dictionary<string, DeckJson> DecksDictionary;

        private Action<Deck> onAddAvailableDeckCb;
        private Action<Deck> onRemoveAvailableDeckCb;
        private Action<string> onCloseDeckCb;
        private Action<string> onAddLockedDeckCb;
        private Action<string> onRemoveLockedDeckCb;
        private Action<string, int> onRequirementChange;
        private Action<CardJson> onAddCardToDictionaryCb;
        private Action<DeckJson> onAddDeckToDictionaryCb;

        public static DeckModel Instance { get; private set; }

        // Use this for initialization
        void Start()
        {
            Instance = this;
            AvailableDecks = new List<Deck>();
            ClosedDecks = new List<String>();
            LockedDecks = new Dictionary<String, RequirementJson>();
            RequirementsMet = new Dictionary<String, int>();
            CardsDictionary = new Dictionary<string, CardJson>();
            DecksDictionary = new Dictionary<string, DeckJson>();
        }

        #region Métodos de alteração de decks
        public void AddAvailableDeck(Deck deck)
        {
            AvailableDecks.Add(deck);
            if (onAddAvailableDeckCb != null)
            {
                onAddAvailableDeckCb(deck);
            }
        }

        /// <summary>
        /// List.Remove drops only the first matching entry. The callback fires even when the deck
        /// was not in the list.
        /// </summary>
        public void RemoveAvailableDeck(Deck deck)
        {
            AvailableDecks.Remove(deck);
            if (onRemoveAvailableDeckCb != null)
            {
                onRemoveAvailableDeckCb(deck);
            }
        }

        public void CloseDeck(string deckName)
        {
            // Duplicate names are kept, and IsDeckClosed only tests whether a name is present.
            ClosedDecks.Add(deckName);
            if (onCloseDeckCb != null)
            {
                onCloseDeckCb(deckName);
            }
        }

        public void AddLockedDeck(string deckName, RequirementJson requirement)
        {
            // Dictionary.Add throws ArgumentException if the deck is already locked, and the
            // callback is then skipped.
            LockedDecks.Add(deckName, requirement);
            if (onAddLockedDeckCb != null)
            {
                onAddLockedDeckCb(deckName);
            }
        }

        public void RemoveLockedDeck(string deckName)
        {
            // Removing an absent name is a no-op, but observers are still notified.
            LockedDecks.Remove(deckName);
            if (onRemoveLockedDeckCb != null)
            {
                onRemoveLockedDeckCb(deckName);
            }
        }

        public void AddCardToDictionary(CardJson cardJson)
        {
            // Card names must be unique and non-null. A repeated name throws before observers are
            // notified.
            CardsDictionary.Add(cardJson.name, cardJson);
            if (onAddCardToDictionaryCb != null)
            {
                onAddCardToDictionaryCb(cardJson);
            }
        }

        /// <summary>
        /// Returns null for an unknown name, unlike RetrieveDeckJson, which throws.
        /// </summary>
        public CardJson RetrieveCardJson(string cardName)
        {
            if (!CardsDictionary.ContainsKey(cardName))
            {
                return null;
            }
            return CardsDictionary[cardName];
        }

        public void AddDeckToDictionary(DeckJson deckJson)
        {
            DecksDictionary.Add(deckJson.deckName, deckJson);
            if (onAddDeckToDictionaryCb != null)
            {
                onAddDeckToDictionaryCb(deckJson);
            }
        }

        public DeckJson RetrieveDeckJson(string deckName)
        {
            // Throws KeyNotFoundException for a name that was never passed to AddDeckToDictionary.
            return DecksDictionary[deckName];
        }
        #endregion

        #region Métodos de consulta de propriedades do deck DeckModel
        public Deck GetAvailableDeck(string deckName)
        {
            // Returns the first deck with that Name, or null when none matches.
            return AvailableDecks.Find(deck => deck.Name == deckName);
        }

        public Boolean IsDeckClosed(string deckName)
        {
            return ClosedDecks.Contains(deckName);
        }

        public Boolean IsDeckLocked(string deckName)
        {
            return LockedDecks.ContainsKey(deckName);
        }

        public Boolean IsRequirementOn(String requirement)
        {
            // True once IncreaseParameter has run for this parameter at least once, whatever the
            // count.
            return RequirementsMet.ContainsKey(requirement);
        }
        #endregion

        /// <summary>
        /// Example: the first call for parameter p creates the entry at 0 and raises it to 1, then
        /// notifies (p, 1). A second call notifies (p, 2).
        /// </summary>
        public void IncreaseParameter(string parameter)
        {
            if (!RequirementsMet.ContainsKey(parameter))
                RequirementsMet.Add(parameter, 0);
            RequirementsMet[parameter]++;

            if (onRequirementChange != null)
                onRequirementChange(parameter, RequirementsMet[parameter]);
        }

        public void ForEachAvailableDeck(Action<Deck> action)
        {
            AvailableDecks.ForEach(action);
        }

        /// <summary>
        /// Enumerates the live dictionary, so the action must not add or remove locked decks
        /// through this model, or the enumeration throws InvalidOperationException.
        /// </summary>
        public void ForEachLockedDeck(Action<String, RequirementJson> action)
        {
            foreach (var kvp in LockedDecks)
            {
                action(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// The action must not call IncreaseParameter while this runs, since that changes the
        /// dictionary being enumerated.
        /// </summary>
        public void ForEachRequirementsMet(Action<String, int> action)
        {
            foreach (var kvp in RequirementsMet)
            {
                action(kvp.Key, kvp.Value);
            }
        }

        #region Métodos de registro de observers que escutam mudanças no componente DeckModel
        public void RegisterOnAddAvailableDeck(Action<Deck> callback)
        {
            // The += operator keeps earlier subscribers, so registering the same callback twice
            // makes it run twice for each event.
            onAddAvailableDeckCb += callback;
        }

        public void RegisterOnRemoveAvailableDeck(Action<Deck> callback)
        {
            onRemoveAvailableDeckCb += callback;
        }

        public void RegisterOnCloseDeck(Action<string> callback)
        {
            onCloseDeckCb += callback;
        }

        public void RegisterOnAddLockedDeck(Action<string> callback)
        {
            onAddLockedDeckCb += callback;
        }

        public void RegisterOnRemoveLockedDeck(Action<string> callback)
        {
            onRemoveLockedDeckCb += callback;
        }

        public void RegisterOnRequirementChange(Action<string, int> callback)
        {
            onRequirementChange += callback;
        }

        public void RegisterOnAddCardToDictionaryCb(Action<CardJson> callback)
        {
            onAddCardToDictionaryCb += callback;
        }

        public void RegisterOnAddDeckToDictionaryCb(Action<DeckJson> callback)
        {
            onAddDeckToDictionaryCb += callback;
        }
        #endregion

        #region Debug
        public void DebugAvailableDecks()
        {
            string aux = "";
            foreach (Deck deck in AvailableDecks)
            {
                // Builds one "[name, size] " entry for each deck, for example "[Base, 12] [Trend,
                // 1] ".
                aux += "[" + deck.Name + ", " + deck.DeckSize() + "]" + " ";
            }
            Debug.Log(aux);
        }
        #endregion
    }

    [Serializable]
    public class DeckJson
    {
        public string deckName;
        public string deckType;
        public string deckCategory;
        public CardJson[] cards;
        public RequirementJson requirement;
        /// <summary>
        /// The field initializer gives 1 unless the data sets another value.
        /// </summary>
        public int weight = 1;
    }

    [Serializable]
    public class RequirementJson
    {
        public bool stayUnlocked;
        public String parameter;
        public int quantity;

        #region Funções de Pré-Processamento
        /// <summary>
        /// Passes parameter, quantity and stayUnlocked in the order the Deck.Requirement
        /// constructor takes them, which differs from the declaration order here.
        /// </summary>
        public Deck.Requirement ToRequirement()
        {
            return new Deck.Requirement(parameter, quantity, stayUnlocked);
        }
        #endregion
    }
}
