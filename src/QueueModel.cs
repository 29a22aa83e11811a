/*
 * Holds the live card queue as a linked list whose head is the card being shown, together with a
 * per-deck count of queued cards and per-deck lists of names already drawn at random. Adds,
 * removals and count changes are pushed to registered Action observers, so callers such as a save
 * routine can mirror the state. Instance and the collections are created in Start, so nothing here
 * may be called before that Start has run. Cards normally join at the tail, while priority cards
 * go right behind the head so the card on screen keeps its place.
 */
using System;
using System.Collections.Generic;
using ReignsModels;
using UnityEngine;

public class QueueModel : MonoBehaviour
{
    public static QueueModel Instance { get; private set; }

    LinkedList<Card> CardQueue;
    /// <summary>
    /// Maps a deck name to how many of its cards are queued. AddToQuestPerQuestline raises the
    /// count, and RemoveCurrentCard lowers it for the removed card's deck.
    /// </summary>
    Dictionary<string, int> QuestsPerQuestline;
    Dictionary<Deck, List<string>> RandomUsed;

    // Observadores
    Action<Card> onCardAddedFirst;
    Action<Card> onCardAddedLast;
    Action<Card> onCardRemoved;
    /// <summary>
    /// Raised when a different card becomes the head, either by an add to an empty queue or by a
    /// removal that leaves cards behind.
    /// </summary>
    Action<Card> onFirstCardChange;

    // Observadores ao Quest Per Questline
    Action<string, int> onAddToQuestPerQuestline;

    // Observador dos Random
    Action<Deck, List<string>> onAddedToRandomUsed;


    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        CardQueue = new LinkedList<Card>();
        QuestsPerQuestline = new Dictionary<string, int>();
        RandomUsed = new Dictionary<Deck, List<string>>();
    }

    public void AddCardToQueue(Card card)
    {
        if (card != null)
        {
            // This fires before AddLast, so during the callback the queue is still empty and
            // GetCurrentCard would throw.
            if (CardQueue.Count == 0 && onFirstCardChange != null)
            {
                onFirstCardChange(card);
            }

            CardQueue.AddLast(card);
            if (onCardAddedLast != null)
            {
                onCardAddedLast(card);
            }
        }
        else
        {
            Debug.LogError("Card to be inserted was null.");
        }
    }

    public void AddCardToQueueAsNext(Card card)
    {
        if (card != null)
        {
            if (CardQueue.First != null)
            {
                // The card is inserted second so the current head keeps its place, and
                // onFirstCardChange is not raised on this path.
                CardQueue.AddAfter(CardQueue.First, card);
                if (onCardAddedFirst != null)
                {
                    onCardAddedFirst(card);
                }
            }
            else
            {
                CardQueue.AddFirst(card);
                if (onCardAddedFirst != null)
                {
                    onCardAddedFirst(card);
                }
                if (onFirstCardChange != null)
                {
                    onFirstCardChange(card);
                }
            }
        }
        else
        {
            Debug.LogError("Card to be inserted was null.");
        }
    }

    public Card GetCurrentCard()
    {
        if (CardQueue.First == null)
        {
            throw new Exception("Fila Vazia");
        }
        return CardQueue.First.Value;
    }

    public void RemoveCurrentCard()
    {
        if (onCardRemoved != null)
        {
            onCardRemoved(GetCurrentCard());
        }

        // The count is decremented with no floor; a deck never counted through
        // AddToQuestPerQuestline only gets a log entry.
        if (QuestsPerQuestline.ContainsKey(GetCurrentCard().deck.Name))
        {
            QuestsPerQuestline[GetCurrentCard().deck.Name]--;
        }
        else
        {
            Debug.LogError("Could not deduct from questline " + GetCurrentCard().deck.Name);
        }
        
        // After removal, the first-change event fires with the new head; emptying the queue fires
        // nothing.
        CardQueue.RemoveFirst();
        if (CardQueue.Count > 0 && onFirstCardChange != null)
        {
            onFirstCardChange(GetCurrentCard());
        }
    }

    public int GetQueueSize()
    {
        return CardQueue.Count;
    }

    public void AddToQuestPerQuestline(string deckName)
    {
        if (!QuestsPerQuestline.ContainsKey(deckName))
        {
            QuestsPerQuestline.Add(deckName, 0);
        }
        QuestsPerQuestline[deckName]++;
        if (onAddToQuestPerQuestline != null)
        {
            onAddToQuestPerQuestline(deckName, QuestsPerQuestline[deckName]);
        }
    }

    public int GetNumberQuestline(string deckName)
    {
        if (QuestsPerQuestline.ContainsKey(deckName))
            return QuestsPerQuestline[deckName];
        else
            return 0;
    }


    public void AddToRandomUsed(Deck randomDeck, string cardName)
    {
        if (!RandomUsed.ContainsKey(randomDeck))
        {
            RandomUsed.Add(randomDeck, new List<string>());
        }

        // Duplicate names also count toward the total compared below.
        RandomUsed[randomDeck].Add(cardName);
        // Checa se todos os nomes aleatórios estão na lista, caso estejam, remove todos exceto o último.
        if (RandomUsed[randomDeck].Count == DeckModel.Instance.RetrieveDeckJson(randomDeck.Name).cards.Length)
        {
            // Example: for a deck of three names, adding A, B and then C reaches three and leaves
            // the list as [C], so the next draw only avoids C.
            RandomUsed[randomDeck].Clear();
            RandomUsed[randomDeck].Add(cardName);
        }

        if (onAddedToRandomUsed != null)
        {
            onAddedToRandomUsed(randomDeck, RandomUsed[randomDeck]);
        }
    }

    public string GetNewRandomCardName(Deck randomDeck)
    {
        DeckJson deckSelected = DeckModel.Instance.RetrieveDeckJson(randomDeck.Name);

        // Requires at least one name already used for this deck; otherwise the lookup throws. The
        // loop keeps drawing until it finds a name not in the list; a deck of one card gives its
        // only name again.
        string str = RandomUsed[randomDeck][0];

        while (RandomUsed[randomDeck].Contains(str) && RandomUsed[randomDeck].Count < deckSelected.cards.Length)
        {
            // The int overload of Range excludes its upper bound, so the index stays inside the
            // cards array.
            str = deckSelected.cards[UnityEngine.Random.Range(0, deckSelected.cards.Length)].name;
        }
        return str;
    }

    // Observadores do Jogo

    public void RegisterOnCardAddedFirstCb(Action<Card> callback)
    {
        onCardAddedFirst += callback;
    }

    public void RegisterOnCardAddedLastCb(Action<Card> callback)
    {
        onCardAddedLast += callback;
    }

    public void RegisterOnCardRemovedCb(Action<Card> callback)
    {
        onCardRemoved += callback;
    }

    public void RegisterOnFirstCardChange(Action<Card> callback)
    {
        onFirstCardChange += callback;
    }

    public void RegisterOnAddToQuestPerQuestline(Action<string, int> callback)
    {
        onAddToQuestPerQuestline += callback;
    }

    public void RegisterOnAddedToRandomUsed(Action<Deck, List<string>> callback)
    {
        onAddedToRandomUsed += callback;
    }

    public bool IsCardOnQueue(Card card)
    {
        // This is a linear scan of the linked list.
        return CardQueue.Contains(card);
    }

    public void DebugQueue()
    {
        string queueWithCards = "";
        foreach (Card card in CardQueue)
        {
            queueWithCards += "[" + card.Name + "] ";
        }
        Debug.Log(queueWithCards);
    }

    private void DebugQuestsPerQuestline()
    {
        string queueWithQPQ = "";
        foreach (KeyValuePair<string, int> questline in QuestsPerQuestline)
        {
            // Each pair prints in KeyValuePair's "[key, value]" form.
            queueWithQPQ +=  questline + " ";
        }
        Debug.Log(queueWithQPQ);
    }
}
