using System.Collections;
using System.Collections.Generic;
using ReignsModels;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Keeps the card queue stocked with at least three cards. It picks general decks that have been
/// seen least often, restores a saved queue, and inserts special cards (trend, tutorial,
/// reelection, ending) at the front.
/// </summary>
public class QueueController : MonoBehaviour
{
    public static QueueController Instance { get; private set; }

    /// <summary>
    /// Slack added to the lowest seen-count when deciding which decks may be drawn. It grows on
    /// each failed fill and shrinks back towards 3. Reaching 100 ends the run.
    /// </summary>
    private int SearchParameter = 3;

    /// <summary>
    /// Decks already marked as seen in this session. They stay eligible regardless of their saved
    /// count and are not counted twice.
    /// </summary>
    List<string> SeenDecks;
    
    void Start()
    {
        Instance = this;

        SeenDecks = new List<string>();

        // Incremented before the tutorial check below, so a value of 1 means this is the first
        // game.
        PlayerModel.Instance.Save.timesPlayed++;

        QueueModel queueModel = QueueModel.Instance;
        GameState10112 state = PlayerModel.Instance.Save.state;
        if (state.Active)
        {
            // Restaurar CardQueue
            foreach (var cardInQueue in state.CardQueue)
            {
                bool cardFound = false;
                // Every available deck is searched. If more than one deck holds a card with this
                // name, the card is queued once per match.
                DeckModel.Instance.ForEachAvailableDeck((deck) =>
                {
                    Card card = deck.GetCard(cardInQueue);
                    if (card != null)
                    {
                        queueModel.AddCardToQueue(card);
                        cardFound = true;
                    }
                });
                if (!cardFound)
                    Debug.LogError("Card [" + cardInQueue + "] was not found when initiating game.");
            }

            // Restaurar QuestsPerQuestline
            foreach (var questline in state.QuestsPerQuestline)
            {
                // Replays the saved per-deck counts one step at a time, so each step goes through
                // the normal increment and observer path.
                for (int i = 0; i < questline.Value; i++)
                {
                    queueModel.AddToQuestPerQuestline(questline.Key);
                }
            }

            // Restaurar RandomUsed
            foreach (var random in state.RandomUsed)
            {
                Deck randomDeck = DeckModel.Instance.GetAvailableDeck(random.Key);
                foreach (var randomName in random.Value)
                {
                    // Added one name at a time. A list that fills the whole deck is trimmed to its
                    // last entry, as it is during play.
                    queueModel.AddToRandomUsed(randomDeck, randomName);
                }
            }

            // Records every later change to the restored queue in the save.
            PlayerController.Instance.InitializeGameState();
        }
        else
        {
            // Coloca a Carta de Trend
            if (TrendModel.Instance.ActiveTrend.name != null)
            {
                AddTrendCardToQueue();
            }

            // Caso seja a primeira vez jogando: adicionar carta de Tutorial
            if (PlayerModel.Instance.Save.timesPlayed == 1)
            {
                AddTutorialCardToQueue();
            }
        }
        // Atualizar o save quando a primeira carta mudar
        queueModel.RegisterOnFirstCardChange((card) =>
        {
            // Saving whenever the head card changes keeps the stored queue in step with what the
            // player sees; an answer saves again once its actions have run.
            PlayerController.Instance.UpdatePlayerSave();
        });
    }

    void Update()
    {
        // Fills to three cards in one frame. Each failed attempt widens the search by 1, and each
        // success narrows it by 1 down to a floor of 3. Capping the slack at 100 stops the loop
        // from running forever when no deck can supply a card.
        while (QueueModel.Instance.GetQueueSize() < 3 && SearchParameter < 100)
        {
            AddCardToQueue();

            // Aumentar o limite de busca em caso de falha
            if (QueueModel.Instance.GetQueueSize() < 3)
                SearchParameter++;
            // Diminui a procura de meia em meia carta, de maneira a não diminuir de uma vez.
            else
                SearchParameter = Mathf.Max(SearchParameter - 1, 3);
        }

        // The state is marked inactive before the reload, so the next start builds a fresh queue
        // instead of restoring the one that got stuck.
        if (SearchParameter >= 100 && PlayerModel.Instance.Save.state.Active)
        {
            PlayerModel.Instance.Save.state.Active = false;
            Debug.LogError("Impossível adicionar novas cartas");
            SceneManager.LoadScene("Main Scene");
        }
    }

    public void AddTrendCardToQueue()
    {
        AddCardToQueueAsFirst(TrendModel.Instance.GetTrendCard());
    }

    public void AddReelectionCardToQueue()
    {
        Deck deck = DeckModel.Instance.GetAvailableDeck("Reelection");
        AddCardToQueueAsFirst(deck.GetFirstCard());
    }

    public void AddTutorialCardToQueue()
    {
        AddCardToQueueAsFirst(DeckModel.Instance.GetAvailableDeck("Tutorial").GetFirstCard());
    }

    public void AddEndCardToQueue()
    {
        AddCardToQueueAsFirst(DeckModel.Instance.GetAvailableDeck("Ending").GetCard("Dois Mandatos"));
    }

    /// <summary>
    /// Appends one card from the general deck that is least seen and has the most free cards,
    /// breaking ties by weight. Nothing is queued if no deck qualifies.
    /// </summary>
    public void AddCardToQueue()
    {
        QueueModel queueModel = QueueModel.Instance;

        // Começar em 0
        int maximumCardsAvailable = 0;

        // Menor número de vezes que uma deck foi escolhida
        int leastTimeChosenDeck = 9999999;

        List<Deck> decksConsidered = new List<Deck>();

        //Salva a deck para ser a que será retornada. 
        Deck deckToReturn = null;

        //Salva carta, para mandar na hora de retorno.
        Card cardToReturn = null;

        // Buscar mínimo e guarda na lista se a deck estiver disponível e for do modo geral de cartas normais
        DeckModel.Instance.ForEachAvailableDeck((deck) =>
        {
            if (deck.Category == "Geral")
            {
                // Decks the save has never recorded count as seen 0 times.
                int TimesSeenDeck = PlayerModel.Instance.Save.timesSeenDeck.ContainsKey(deck.Name) ?
                                        PlayerModel.Instance.Save.timesSeenDeck[deck.Name] : 0;
                
                // Ocorre apenas na primeira busca
                if (SeenDecks.Contains(deck.Name) || TimesSeenDeck <= leastTimeChosenDeck + SearchParameter)
                {
                    // The minimum is still falling during this pass, so decks let in early may be
                    // dropped by the stricter check in the second pass.
                    leastTimeChosenDeck = Mathf.Min(TimesSeenDeck, leastTimeChosenDeck);
                    decksConsidered.Add(deck);
                }
            }
        });

        foreach (Deck deck in decksConsidered)
        {
            int TimesSeenDeck = PlayerModel.Instance.Save.timesSeenDeck.ContainsKey(deck.Name) ?
                                        PlayerModel.Instance.Save.timesSeenDeck[deck.Name] : 0;

            // Ocorre apenas na segunda busca, que exclui os decks muito jogados.
            if (SeenDecks.Contains(deck.Name) || TimesSeenDeck <= leastTimeChosenDeck + SearchParameter)
            {
                // Limite de decks seguindo - Para a Queue aceitar, 
                // deve ter menos Séries seguindo na fila que a deck seguinte que será passada.
                if (queueModel.GetNumberQuestline(deck.Name) <= deck.MaxCardsSimultaneous)
                {
                    // Contagem de cards disponíveis - Quanto mais cards disponíveis, maior a possibilidade de irmos para aquela deck
                    int CurrentNumberAvailableCards = Mathf.Min(deck.MaxCardsSimultaneous, deck.DeckSize() - queueModel.GetNumberQuestline(deck.Name));

                    if (CurrentNumberAvailableCards == 0) continue;

                    // Maior número atual de cards disponíveis para ser passado.
                    if (CurrentNumberAvailableCards >= maximumCardsAvailable)
                    {
                        maximumCardsAvailable = CurrentNumberAvailableCards;
                        // On a tie or a larger value, the new deck replaces the current pick with
                        // probability new/(old+new) by weight. With weights 3 and 1, the earlier
                        // deck stays 3 times in 4. Because Random.Range takes ints here, the
                        // result is an integer in [0, sum).
                        deckToReturn = (deckToReturn != null && Random.Range(0, deckToReturn.Weight + deck.Weight) < deckToReturn.Weight) ? deckToReturn : deck;
                    }
                }
            }
        }

        if (deckToReturn != null)
        {
            // Adicionar ao _SeenDecks
            if (!SeenDecks.Contains(deckToReturn.Name))
            {
                MarkAsSeen(deckToReturn.Name, leastTimeChosenDeck);
            }

            // Pega a carta na position associada a numbersInQueueWithDeck
            LinkedListNode<Card> temp = deckToReturn.GetFirstNode();
            // Skips as many nodes as there are cards from this deck already queued, so the cards
            // come out in deck order. The free-card check above keeps this walk inside the deck.
            for (int j = 0; j < queueModel.GetNumberQuestline(deckToReturn.Name); j++)
                temp = temp.Next;

            cardToReturn = temp.Value;

            queueModel.AddToQuestPerQuestline(deckToReturn.Name);
        }

        if (cardToReturn != null)
            QueueModel.Instance.AddCardToQueue(cardToReturn);
    }

    /// <summary>
    /// Puts the card second in the queue, or first if the queue is empty, so the card being shown
    /// is never replaced. It also counts the card against its deck.
    /// </summary>
    public void AddCardToQueueAsFirst(Card card)
    {
        int leastTimeChosenDeck = 9999999;
        bool isInAvailableDecks = false;
        // Buscar mínimo
        DeckModel.Instance.ForEachAvailableDeck((deck) =>
        {
            int TimesSeenDeck = PlayerModel.Instance.Save.timesSeenDeck.ContainsKey(deck.Name) ?
                                       PlayerModel.Instance.Save.timesSeenDeck[deck.Name] : 0;

            leastTimeChosenDeck = Mathf.Min(TimesSeenDeck, leastTimeChosenDeck);

            if (deck.Name == card.deck.Name) isInAvailableDecks = true;
        });

        // Single & evaluates both sides; with plain bools the result equals &&. A deck that is not
        // currently available is not marked as seen.
        if (!SeenDecks.Contains(card.deck.Name) & isInAvailableDecks)
        {
            MarkAsSeen(card.deck.Name, leastTimeChosenDeck);
        }
        QueueModel.Instance.AddToQuestPerQuestline(card.deck.Name);

        QueueModel.Instance.AddCardToQueueAsNext(card);
    }

    /// <summary>
    /// Bumps the saved seen-count so the deck drops behind less-seen decks. For example, count 4
    /// with minimum 2 becomes 4 + (4-2+1) = 7. A new deck starts at max(1, minimum) so that it
    /// joins the pack without jumping ahead of it.
    /// </summary>
    private void MarkAsSeen(string deckName, int leastTimeChosenDeck)
    {
        SeenDecks.Add(deckName);
        if (PlayerModel.Instance.Save.timesSeenDeck.ContainsKey(deckName))
            PlayerModel.Instance.Save.timesSeenDeck[deckName] += PlayerModel.Instance.Save.timesSeenDeck[deckName] - leastTimeChosenDeck + 1;
        else
            PlayerModel.Instance.Save.timesSeenDeck.Add(deckName, Mathf.Max(1, leastTimeChosenDeck));
    }

    public void DoLeftAction()
    {
        Card currentCard = QueueModel.Instance.GetCurrentCard();
        // The card is removed before its action runs, so an action that queues a card as next puts
        // it behind the new head card.
        QueueModel.Instance.RemoveCurrentCard();
        currentCard.DoLeftAction();
        PlayerController.Instance.UpdatePlayerSave();
    }
    public void DoRightAction()
    {
        Card currentCard = QueueModel.Instance.GetCurrentCard();
        QueueModel.Instance.RemoveCurrentCard();
        currentCard.DoRightAction();
        PlayerController.Instance.UpdatePlayerSave();
    }
}
