/*
 * Builds the game's decks and cards from JSON and turns each card choice into game effects. Start
 * either rebuilds DeckModel from the saved game state, or, for a new game, loads every deck named
 * in decksToRead from Resources and sorts each one into available, locked or terminated. ParseDeck
 * and ParseCard turn DeckJson and CardJson into Deck and Card models. Each card's left and right
 * callbacks run ParseActions, which applies that answer's actions in a fixed order against
 * DeckModel, QueueController, ScoreModel, ResourceModel and the player save. CheckLockedDecks
 * opens locked decks once a requirement parameter reaches the count they need.
 */
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using GameAnalyticsSDK;

namespace ReignsModels
{
    public class DeckController : MonoBehaviour
    {
        /// <summary>
        /// Set in Start; ScoreController reaches CheckLockedDecks through it.
        /// </summary>
        public static DeckController Instance { get; private set; }

        /// <summary>
        /// Asset names read from Resources/Decks on a new game, in this order. The order matters
        /// because CheckLockedDecks, run while reading, can only open decks that were already read
        /// and locked.
        /// </summary>
        public static string[] decksToRead = new string[]
        {
            "Privatizacao",
            "UberxTaxi",
            "CasamentoGay",
            "AposentadoriasMulher",
            "FrasesFeitas",
            "JogosAzar",
            "EstatutoDesarmamento",
            "Ursal",
            "Educacao",
            "MinisterioTrabalho",
            "LimpaLento",
            "Seguranca",
            "MilitarizacaoDasEscolas",
            "JogosVorazes",
            "Agressivo",
            "RandomCapitalist",
            "RandomConservative",
            "RandomProgressist",
            "RandomSocialist",
            "RandomKleber",
            "AmigoJuvenal",
            "NomeLimpo",
            "DividasBrasileiros",
            "RandomKleber-2",
            "Reelection-Start",
            "Reelection-Bolsonaro",
            "Reelection-LulaLa",
            "GameOverCapitalist",
            "GameOverConservative",
            "GameOverProgressist",
            "GameOverSocialist",
            "Ending",
            "Tutorial"
        };

        void Start()
        {
            Instance = this;

            var gameState = PlayerModel.Instance.Save.state;
            // An active saved game is rebuilt from the mirrored state instead of the JSON assets.
            // Nothing on this path calls CheckLockedDecks, so the locked set stays exactly as it
            // was saved.
            if(gameState.Active)
            {
                var dM = DeckModel.Instance;
                // Initialize the DeckModel dictionaries with the stored values
                foreach(var card in gameState.CardsDictionary.Values)
                {
                    dM.AddCardToDictionary(card);
                }

                foreach(var deck in gameState.DecksDictionary.Values)
                {
                    dM.AddDeckToDictionary(deck);
                }

                // Initialize the PlayerModel.AvailableDecks with the stored values
                foreach(var pair in gameState.AvailableDecks)
                {
                    // The dictionaries are filled first because RetrieveDeckJson and
                    // RetrieveCardJson read from them. Saved card names are appended in their
                    // stored order, so each deck gets its cards back in the same sequence.
                    var deck = ParseDeck(dM.RetrieveDeckJson(pair.Key));
                    dM.AddAvailableDeck(deck);

                    foreach(var cardName in pair.Value)
                    {
                        deck.AddLastCard(ParseCard(dM.RetrieveCardJson(cardName), deck));
                    }
                }

                // Initialize Closed and Locked Decks
                gameState.ClosedDecks.ForEach((deckName) =>
                {
                    dM.CloseDeck(deckName);
                });
                
                gameState.LockedDecks.ForEach((deckName) =>
                {
                    var deckJson = dM.RetrieveDeckJson(deckName);
                    dM.AddLockedDeck(deckName, deckJson.requirement);
                });

                // Each saved count is replayed as single increases; for example, a value of 3
                // calls IncreaseParameter three times, and 0 calls it never.
                foreach(var reqPair in gameState.RequirementsMet)
                {
                    for(int i = 0; i < reqPair.Value; i++)
                    {
                        dM.IncreaseParameter(reqPair.Key);
                    }
                }
            }
            else
            {
                GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "Game");

                var dM = DeckModel.Instance;
                foreach(var deckName in decksToRead)
                {
                    // Every deck and all of its cards go into the dictionaries, whatever the
                    // deck's status, so later lookups by name (reactWith, addCardToDeck, game-over
                    // cards) can find them.
                    var deckResource = Resources.Load<TextAsset>("Decks/" + deckName);
                    var deckJson = JsonUtility.FromJson<DeckJson>(deckResource.text);

                    dM.AddDeckToDictionary(deckJson);
                    foreach(var cardJson in deckJson.cards)
                    {
                        dM.AddCardToDictionary(cardJson);
                    }

                    // decksTerminated lives in the save across games, so a terminated deck is
                    // never offered again; only its ending cards are credited to the gallery
                    // below.
                    var isDeckNotTerminated = !PlayerModel.Instance.Save.decksTerminated.Contains(deckJson.deckName);
                    if(isDeckNotTerminated)
                    {
                        // Check Requirement
                        if(deckJson.requirement.parameter == null 
                        || PlayerModel.Instance.Save.decksUnlocked.Contains(deckJson.deckName))
                        {
                            // Reached when the deck has no requirement parameter or the save lists
                            // it as permanently unlocked; any other deck is kept as locked, with
                            // its requirement, in the else branch.
                            var deckModel = ParseDeck(deckJson);
                            // Check to see if we unlocked some decks (Add to Available Decks)
                            DeckModel.Instance.AddAvailableDeck(deckModel);
                            // A permanently unlocked deck also raises its own unlock parameter and
                            // runs CheckLockedDecks, so decks chained on that parameter open too.
                            // Only decks already locked at this point can open, since later names
                            // have not been read yet.
                            if(PlayerModel.Instance.Save.decksUnlocked.Contains(deckModel.Name))
                            {
                                DeckModel.Instance.IncreaseParameter(deckModel.UnlockWith.Parameter);
                                CheckLockedDecks();
                            }

                            InsertCardsToDeck(deckJson, deckModel);
                        }
                        else
                        {
                            DeckModel.Instance.AddLockedDeck(deckJson.deckName, deckJson.requirement);
                        }
                    }
                    else
                    {
                        // Each card of a terminated deck with galleryType "Ending" that is not yet
                        // in endingsSeen is added there and the gallery is rebuilt; the Contains
                        // check prevents duplicates.
                        foreach(var cardJson in deckJson.cards) {
                            if(cardJson.galleryType == "Ending" && !PlayerModel.Instance.Save.endingsSeen.Contains(cardJson.name)) {
                                PlayerModel.Instance.Save.endingsSeen.Add(cardJson.name);
                                GalleryController.Instance.UpdateGallery();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Seeds a newly made deck by its deckType. "Tree" gets only its first card, "Random" gets
        /// one card, "Linear" and "GameOver" get every card in file order, and any other type gets
        /// none. Tree and Random decks with an empty cards array throw on the index.
        /// </summary>
        private void InsertCardsToDeck(DeckJson deckJson, Deck deckModel)
        {
            if (deckJson.deckType == "Tree")
            {
                deckModel.AddFirstCard(ParseCard(deckJson.cards[0], deckModel));
            }
            else if(deckJson.deckType == "Random")
            {
                // With int bounds, Random.Range excludes the upper bound, so for 4 cards the index
                // runs from 0 to 3.
                deckModel.AddLastCard(ParseCard(deckJson.cards[UnityEngine.Random.Range(0, deckJson.cards.Length)], deckModel));
            }
            else if(deckJson.deckType == "Linear" || deckJson.deckType == "GameOver")
            {
                foreach (var cardJson in deckJson.cards)
                {
                    deckModel.AddLastCard(ParseCard(cardJson, deckModel));
                }
            }
        }

        /// <summary>
        /// Picks the game-over card for the resource that ended the run. A value of 0 gives that
        /// group's UnderFlow card and any other value gives its OverFlow card; for example,
        /// Capitalists at 0 gives "UnderFlow Capitalists: 1". The card is bound to a newly parsed
        /// copy of the matching GameOver deck, and an unknown resource name throws.
        /// </summary>
        public Card GetGameOverCardForResource(Resource resourceCause)
        {
            var dM = DeckModel.Instance;

            switch (resourceCause.Name)
            {
                case "Progressives":
                    return resourceCause.Value == 0 ?
                        ParseCard(dM.RetrieveCardJson("UnderFlow Progressives: 1"), ParseDeck(dM.RetrieveDeckJson("GameOver Progressives"))) :
                        ParseCard(dM.RetrieveCardJson("OverFlow Progressives: 1"), ParseDeck(dM.RetrieveDeckJson("GameOver Progressives")));
                case "Conservatives":
                    return resourceCause.Value == 0 ?
                        ParseCard(dM.RetrieveCardJson("UnderFlow Conservatives: 1"), ParseDeck(dM.RetrieveDeckJson("GameOver Conservatives"))) :
                        ParseCard(dM.RetrieveCardJson("OverFlow Conservatives: 1"), ParseDeck(dM.RetrieveDeckJson("GameOver Conservatives")));
                case "Capitalists":
                    return resourceCause.Value == 0 ?
                        ParseCard(dM.RetrieveCardJson("UnderFlow Capitalists: 1"), ParseDeck(dM.RetrieveDeckJson("GameOver Capitalists"))) :
                        ParseCard(dM.RetrieveCardJson("OverFlow Capitalists: 1"), ParseDeck(dM.RetrieveDeckJson("GameOver Capitalists")));
                case "Socialists":
                    return resourceCause.Value == 0 ?
                        ParseCard(dM.RetrieveCardJson("UnderFlow Socialists: 1"), ParseDeck(dM.RetrieveDeckJson("GameOver Socialists"))) :
                        ParseCard(dM.RetrieveCardJson("OverFlow Socialists: 1"), ParseDeck(dM.RetrieveDeckJson("GameOver Socialists")));
                default:
                    throw new Exception("Impossible Resource! (" + resourceCause.Name + ")");
            }
        }

        /// <summary>
        /// Creates the Deck with no cards; cards are added afterwards by InsertCardsToDeck, the
        /// restore loop or card actions.
        /// </summary>
        public Deck ParseDeck(DeckJson deckJson)
        {
            var deckModel = new Deck(deckJson.deckName, deckJson.deckType, deckJson.deckCategory, deckJson.requirement.ToRequirement(), deckJson.weight, 1);

            return deckModel;
        }

        /// <summary>
        /// The left and right callbacks capture cardJson, so each choice first logs a design event
        /// and then runs that side's actions through ParseActions on the card passed in.
        /// </summary>
        public Card ParseCard(CardJson cardJson, Deck deck)
        {
            var leftModifiers = ParseModifiers(cardJson.leftModifiers);
            var rightModifiers = ParseModifiers(cardJson.rightModifiers);
            var card = new Card(
                cardJson.name,
                cardJson.politician,
                cardJson.galleryType,
                cardJson.quote,
                cardJson.leftAnswer,
                cardJson.rightAnswer,
                deck,                
                leftModifiers, 
                (originalCard) => 
                {
                    // ':' and ' ' become '-' because GameAnalytics splits design-event ids at ':';
                    // for example, "OverFlow Progressives: 1" gives
                    // "OverFlow-Progressives--1:Action:Left".
                    GameAnalytics.NewDesignEvent(cardJson.name.Replace(':', '-').Replace(' ', '-') + ":Action:Left");
                    ParseActions(cardJson.leftActions, originalCard);
                }, 
                rightModifiers,
                (originalCard) =>
                {
                    GameAnalytics.NewDesignEvent(cardJson.name.Replace(':', '-').Replace(' ', '-') + ":Action:Right");
                    ParseActions(cardJson.rightActions, originalCard);
                },
                cardJson.leftActions.showAd,
                cardJson.rightActions.showAd);
            
            card.SetScoreIncrease(
                cardJson.leftActions.scoreIncrease,
                cardJson.rightActions.scoreIncrease
            );

            return card;
        }

        /// <summary>
        /// The result always has 5 slots. Any value other than -2, -1, 1 or 2, including 0, becomes
        /// NEUTRAL. Slots past the input's length keep the enum's default value, and an input
        /// longer than 5 throws on the index.
        /// </summary>
        private Modifier[] ParseModifiers(int[] modifierArray)
        {
            var modifiers = new Modifier[5];

            for (int i = 0; i < modifierArray.Length; i++)
            {
                Modifier modifier;
                switch (modifierArray[i])
                {
                    case -2:
                        modifier = Modifier.LOWEST;
                        break;
                    case -1:
                        modifier = Modifier.LOW;
                        break;
                    case 1:
                        modifier = Modifier.MORE;
                        break;
                    case 2:
                        modifier = Modifier.MOST;
                        break;
                    default:
                        modifier = Modifier.NEUTRAL;
                        break;
                }

                modifiers[i] = modifier;
            }

            return modifiers;
        }

        /// <summary>
        /// Applies one answer's actions in a fixed order: card removal, score, game end, closing
        /// and terminating decks, adding a card, queueing the next card, parameters, trend,
        /// reelection, and last the Random-deck refill. Each field is checked on its own, so
        /// several steps can run in one call.
        /// </summary>
        private void ParseActions(CardAction actions, Card originalCard)
        {
            if (actions.removeCard)
            {
                originalCard.deck.RemoveCard(originalCard);
            }

            if(actions.scoreIncrease)
            { 
                var score = ScoreModel.Instance;
                score.Score += 1;
            }
            
            if (actions.endGame)
            {
                // Reports Fail below a score of 96 and Complete otherwise, then records the card
                // as a seen ending and saves before loading the main scene. The method does not
                // return here, so the remaining actions below still run.
                GameAnalytics.NewProgressionEvent(
                    ScoreModel.Instance.Score < 96 ? GAProgressionStatus.Fail : GAProgressionStatus.Complete,
                    "Game",
                    ScoreModel.Instance.Score);
                if(!PlayerModel.Instance.Save.endingsSeen.Contains(originalCard.Name)) {
                    PlayerModel.Instance.Save.endingsSeen.Add(originalCard.Name);
                    GalleryController.Instance.UpdateGallery();
                }

                // Clearing Active makes the next DeckController and ScoreController Start begin a
                // new game instead of restoring this one.
                PlayerModel.Instance.Save.state.Active = false;
                PlayerController.Instance.Save();

                SceneManager.LoadScene("Main Scene");
            }

            if (actions.closeDecks != null)
            {
                foreach (var deck in actions.closeDecks)
                {
                    CloseDeck(deck);
                }
            }

            if (actions.terminateDeck != null)
            {
                TerminateDeck(actions.terminateDeck);
            }

            if (actions.terminateDecks != null)
            {
                foreach (var deck in actions.terminateDecks)
                {
                    TerminateDeck(deck);
                }
            }

            // The named card is looked up in the card dictionary and appended to the end of this
            // card's own deck.
            if (actions.addCardToDeck != null)
            {
                originalCard.deck.AddLastCard(ParseCard(
                    DeckModel.Instance.RetrieveCardJson(actions.addCardToDeck),
                    originalCard.deck));
            }

            // Exactly one branch runs per call. A reactWith card is appended to the deck and also
            // put at the front of the queue so it shows next; otherwise the queue draws its next
            // card as usual.
            if (actions.reactWith != null)
            {
                var card = ParseCard(DeckModel.Instance.RetrieveCardJson(actions.reactWith), originalCard.deck);
                originalCard.deck.AddLastCard(card);
                QueueController.Instance.AddCardToQueueAsFirst(card);
            } 
            else 
            {
                QueueController.Instance.AddCardToQueue();
            }

            // Raising a parameter may meet a locked deck's requirement, so the locked decks are
            // checked again right away.
            if (actions.addParameter != null)
            {
                DeckModel.Instance.IncreaseParameter(actions.addParameter);
                CheckLockedDecks();
            }

            if (actions.setCurrentTrend != null)
            {
                TrendController.Instance.SetTrend(actions.setCurrentTrend);
                QueueController.Instance.AddTrendCardToQueue();
            }

            // Averages each group's current value with its target in tryElectWith (indices 0 to 3:
            // Progressives, Conservatives, Capitalists, Socialists); for example, a target of 80
            // and a current value of 40 give 60. A group counts as won at 50 or more. Winning at
            // least 2 of the 4 runs onWin, otherwise onLose, and the chosen outcome goes through
            // the whole action sequence again.
            if (actions.reelectionWith.tryElectWith != null)
            {
                var progressives = ResourceModel.Instance.GetResource("Progressives");
                var conservatives = ResourceModel.Instance.GetResource("Conservatives");
                var capitalists = ResourceModel.Instance.GetResource("Capitalists");
                var socialists = ResourceModel.Instance.GetResource("Socialists");

                progressives.SetResource((actions.reelectionWith.tryElectWith[0] + progressives.Value) / 2);
                conservatives.SetResource((actions.reelectionWith.tryElectWith[1] + conservatives.Value) / 2);
                capitalists.SetResource((actions.reelectionWith.tryElectWith[2] + capitalists.Value) / 2);
                socialists.SetResource((actions.reelectionWith.tryElectWith[3] + socialists.Value) / 2);

                var progWins = progressives.Value >= 50 ? 1 : 0;
                var consWins = conservatives.Value >= 50 ? 1 : 0;
                var capiWins = capitalists.Value >= 50 ? 1 : 0;
                var sociWins = socialists.Value >= 50 ? 1 : 0;

                if (progWins + consWins + capiWins + sociWins >= 2)
                {
                    ParseActions(actions.reelectionWith.onWin, originalCard);
                }
                else
                {
                    ParseActions(actions.reelectionWith.onLose, originalCard);
                }
            }

            // After any choice from a Random deck, the shown card is marked as used and QueueModel
            // names a replacement, which is appended so the deck keeps supplying cards.
            if(originalCard.deck.Type == "Random")
            {
                var dM = DeckModel.Instance;
                var qM = QueueModel.Instance;

                qM.AddToRandomUsed(originalCard.deck, originalCard.Name);
                var randomName = qM.GetNewRandomCardName(originalCard.deck);
                originalCard.deck.AddLastCard(ParseCard(dM.RetrieveCardJson(randomName), originalCard.deck));
            }
        }

        /// <summary>
        /// Copies a ReelectionAction into a CardAction so onWin and onLose share the main sequence;
        /// reelectionWith gets a new Reelection instead of a copy.
        /// </summary>
        private void ParseActions(ReelectionAction actions, Card originalCard) 
        {
            var cardAction = new CardAction();
            cardAction.scoreIncrease = actions.scoreIncrease;
            cardAction.removeCard = actions.removeCard;
            cardAction.showAd = actions.showAd;
            cardAction.addAnotherCard = actions.addAnotherCard;
            cardAction.endGame = actions.endGame;
            cardAction.closeDecks = actions.closeDecks;
            cardAction.terminateDeck = actions.terminateDeck;
            cardAction.terminateDecks = actions.terminateDecks;
            cardAction.addCardToDeck = actions.addCardToDeck;
            cardAction.reactWith = actions.reactWith;
            cardAction.addParameter = actions.addParameter;
            cardAction.setCurrentTrend = actions.setCurrentTrend;
            cardAction.reelectionWith = new Reelection();
            ParseActions(cardAction, originalCard);
        }
        
        /// <summary>
        /// Opens locked decks whose requirement is met. The parameter name must match and its count
        /// must equal the required quantity exactly; for example, a deck needing 2 of "reelection"
        /// opens when the count is 2 but not when it is 3. A matched deck is made available and
        /// seeded unless it is closed or terminated, is saved as unlocked when stayUnlocked is set,
        /// and leaves the locked set either way.
        /// </summary>
        public void CheckLockedDecks()
        {
            var dM = DeckModel.Instance;

            List<string> decksToRemove = new List<string>();

            dM.ForEachRequirementsMet((requirementName, requirementValue) =>
            {
                dM.ForEachLockedDeck((deckName, requirementJson) =>
                {
                    if (requirementName == requirementJson.parameter && requirementValue == requirementJson.quantity)
                    {
                        if (!DeckModel.Instance.IsDeckClosed(deckName) && !PlayerModel.Instance.Save.decksTerminated.Contains(deckName))
                        {
                            var deckJson = dM.RetrieveDeckJson(deckName);
                            var deck = ParseDeck(deckJson);
                            dM.AddAvailableDeck(deck);
                            InsertCardsToDeck(deckJson, deck);
                        }       

                        if(requirementJson.stayUnlocked && !PlayerModel.Instance.Save.decksUnlocked.Contains(deckName))
                        {
                            PlayerModel.Instance.Save.decksUnlocked.Add(deckName);
                        }

                        // Removal waits until both walks finish, so the locked set is not changed
                        // while it is being walked; the IsDeckLocked check keeps a name listed
                        // twice from being removed twice.
                        decksToRemove.Add(deckName);
                    }
                });
            });

            foreach (var deckName in decksToRemove) 
            {
                if(dM.IsDeckLocked(deckName))
                    dM.RemoveLockedDeck(deckName);
            }
        }

        /// <summary>
        /// Closes a deck for this game only. It is marked closed once in DeckModel and taken out of
        /// the available decks if present; calling it again changes nothing.
        /// </summary>
        private void CloseDeck(string deckName)
        {
            var dM = DeckModel.Instance;
            if (!dM.IsDeckClosed(deckName))
            {
                dM.CloseDeck(deckName);
            }
            var availableDeck = dM.GetAvailableDeck(deckName);
            if (availableDeck != null)
            {
                dM.RemoveAvailableDeck(availableDeck);
            }
        }

        /// <summary>
        /// Unlike CloseDeck, this writes the name into the save's decksTerminated list, which a new
        /// game's Start checks, so the deck stays out of later games too. Repeated calls add no
        /// duplicate.
        /// </summary>
        private void TerminateDeck(string deckName)
        {
            var dM = DeckModel.Instance;
            if (!PlayerModel.Instance.Save.decksTerminated.Contains(deckName))
            {
                PlayerModel.Instance.Save.decksTerminated.Add(deckName);
            }
            var availableDeck = dM.GetAvailableDeck(deckName);
            if (availableDeck != null)
            {
                dM.RemoveAvailableDeck(availableDeck);
            }
        }
    }
}
