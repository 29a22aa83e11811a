/*
 * Loads, converts and writes the player save, and keeps the running game mirrored into it. On
 * Start, a single instance survives scene loads and reads playerInfo.dat from
 * Application.persistentDataPath, falling back to the legacy PlayerSave layout and then to a fresh
 * save. InitializeGameState hooks callbacks on the deck, queue, resource, trend and score models
 * so that changes are copied into Save.state. DeckController and ScoreController read that state
 * back when a saved game is active. Save writes the whole PlayerSave10112 with BinaryFormatter.
 */
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ReignsModels
{
    public class PlayerController : MonoBehaviour
    {
        public static PlayerController Instance;

        private string saveFilename = "playerInfo.dat";

        private void Start()
        {
            // The first instance is kept across scene loads, and a later copy destroys its own
            // game object.
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }

            if (SaveFileExist())
            {
                // Tries the current format first, then the legacy one. If both throw, a default
                // save is written, the first exception's message is logged, and the legacy
                // attempt's exception is rethrown.
                try
                {
                    Load();
                }
                catch (Exception e)
                {
                    try
                    {
                        Debug.LogWarning("Try convert Save: " + e.Message);
                        LoadOldSave();
                    }
                    catch (Exception)
                    {
                        PlayerModel.Instance.InitializeSave();
                        Save();
                        // Reset save to default
                        Debug.LogError("Resetting save because: " + e.Message);
                        throw;
                    }
                }
            }
            else
            {
                // Make New Save
                PlayerModel.Instance.InitializeSave();
                Save();
            }
        }

        /// <summary>
        /// Registers callbacks that copy each later model change into Save.state; changes made
        /// before this call are not copied. Decks that are already available get their card
        /// callbacks through ForEachAvailableDeck, and decks made available later get them through
        /// RegisterOnAddAvailableDeck.
        /// </summary>
        public void InitializeGameState()
        {
            var gameState = PlayerModel.Instance.Save.state;

            var deckModel = DeckModel.Instance;

            deckModel.RegisterOnAddCardToDictionaryCb((card) => { gameState.CardsDictionary.Add(card.name, card); });
            deckModel.RegisterOnAddDeckToDictionaryCb((deck) => { gameState.DecksDictionary.Add(deck.deckName, deck); });

            deckModel.RegisterOnAddAvailableDeck((deck) => 
            { 
                // "TrendDeck" is never mirrored. Every other deck keeps an ordered list of card
                // names that follows additions at either end and removals.
                if(deck.Name != "TrendDeck")
                {
                    if(!gameState.AvailableDecks.ContainsKey(deck.Name))
                    {
                        gameState.AvailableDecks.Add(deck.Name, new LinkedList<string>());
                    }

                    deck.RegisterOnCardAddedFirst((card) => 
                    { 
                        gameState.AvailableDecks[deck.Name].AddFirst(card.Name);
                    });

                    deck.RegisterOnCardAddedLast((card) => 
                    { 
                        gameState.AvailableDecks[deck.Name].AddLast(card.Name);
                    });

                    deck.RegisterOnCardRemoved((card) => 
                    {
                        try
                        {
                            gameState.AvailableDecks[deck.Name].Remove(card.Name);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[RegisterOnAddAvailableDeck=>RegisterOnCardRemoved]Error when getting removing the card " + card.Name + " from deck " + deck.Name + "\n" + e.StackTrace);
                        }
                    });
                }
            });

            // This path adds no AvailableDecks entry, so each such deck is expected to have one
            // already; the indexer is used without a ContainsKey check.
            deckModel.ForEachAvailableDeck((deck) =>
            {
                if(deck.Name != "TrendDeck")
                {
                    deck.RegisterOnCardAddedFirst((card) => 
                    { 
                        gameState.AvailableDecks[deck.Name].AddFirst(card.Name);
                    });

                    deck.RegisterOnCardAddedLast((card) => 
                    { 
                        gameState.AvailableDecks[deck.Name].AddLast(card.Name);
                    });

                    deck.RegisterOnCardRemoved((card) => 
                    {
                        try
                        {
                            gameState.AvailableDecks[deck.Name].Remove(card.Name);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[ForEachAvailableDeck=>RegisterOnCardRemoved]Error when getting removing the card " + card.Name + " from deck " + deck.Name + "\n" + e.StackTrace);
                        }
                    });
                }
            });
            deckModel.RegisterOnRemoveAvailableDeck((deck) => { gameState.AvailableDecks.Remove(deck.Name); });
            deckModel.RegisterOnCloseDeck((deckName) => { gameState.ClosedDecks.Add(deckName); });
            // Locked deck names are added and removed as DeckModel locks and unlocks decks, so the
            // saved list follows the locked set.
            deckModel.RegisterOnAddLockedDeck((deckName) => { gameState.LockedDecks.Add(deckName); });
            deckModel.RegisterOnRemoveLockedDeck((deckName) => { gameState.LockedDecks.Remove(deckName); });
            // Keeps only the parameter's latest value; DeckController replays it on restore as
            // that many increases.
            deckModel.RegisterOnRequirementChange((parameter, value) => 
            { 
                if(!gameState.RequirementsMet.ContainsKey(parameter))
                {
                    gameState.RequirementsMet.Add(parameter, 0);
                }
                gameState.RequirementsMet[parameter] = value;
            });

            var queueModel = QueueModel.Instance;

            queueModel.RegisterOnCardAddedFirstCb((card) => 
            { 
                if(gameState.CardsDictionary.ContainsKey(card.Name))
                {
                    // Behind the card on display, as QueueModel.AddCardToQueueAsNext puts it, when the save
                    // records that card; a trend card on display is not recorded, so the new card goes first.
                    if(gameState.CardQueue.First != null && gameState.CardsDictionary.ContainsKey(queueModel.GetCurrentCard().Name))
                        gameState.CardQueue.AddAfter(gameState.CardQueue.First, card.Name);
                    else
                        gameState.CardQueue.AddFirst(card.Name);
                }
            });
            queueModel.RegisterOnCardAddedLastCb((card) => 
            {
                if(gameState.CardsDictionary.ContainsKey(card.Name))
                {
                    gameState.CardQueue.AddLast(card.Name);
                }
            });
            queueModel.RegisterOnCardRemovedCb((card) => 
            { 
                if(gameState.CardsDictionary.ContainsKey(card.Name))
                {
                    gameState.CardQueue.Remove(card.Name);
                }
            });
            // The save keeps the list passed in for that deck, replacing any earlier one.
            queueModel.RegisterOnAddedToRandomUsed((deck, list) => 
            { 
                if(!gameState.RandomUsed.ContainsKey(deck.Name))
                {
                    gameState.RandomUsed.Add(deck.Name, list);
                }
                else
                {
                    gameState.RandomUsed[deck.Name] = list;
                }
            });
            // A questline's count is stored as given, overwriting any earlier value.
            queueModel.RegisterOnAddToQuestPerQuestline((quest, value) => 
            { 
                if(!gameState.QuestsPerQuestline.ContainsKey(quest))
                {
                    gameState.QuestsPerQuestline.Add(quest, value);
                }
                else
                {
                    gameState.QuestsPerQuestline[quest] = value;
                }
            });
            // A second removal callback: every removed queue card decrements the count kept under
            // its deck's name, and an error is logged when that name has no count.
            queueModel.RegisterOnCardRemovedCb((card) => 
            {
                if(gameState.QuestsPerQuestline.ContainsKey(card.deck.Name))
                {
                    gameState.QuestsPerQuestline[card.deck.Name]--;
                }
                else
                {
                    Debug.LogError("Could not decrement from state for quest " + card.deck.Name);
                }
            });

            var resourceModel = ResourceModel.Instance;

            // Each of the six resources writes its new value to the matching state field on every
            // update.
            resourceModel.GetResource("Progressives").RegisterOnUpdateCb((resource) => { gameState.Progressives = resource.Value; });
            resourceModel.GetResource("Conservatives").RegisterOnUpdateCb((resource) => { gameState.Conservatives = resource.Value; });
            resourceModel.GetResource("Capitalists").RegisterOnUpdateCb((resource) => { gameState.Capitalists = resource.Value; });
            resourceModel.GetResource("Socialists").RegisterOnUpdateCb((resource) => { gameState.Socialists = resource.Value; });
            resourceModel.GetResource("Population").RegisterOnUpdateCb((resource) => { gameState.PopulationSupport = resource.Value; });
            resourceModel.GetResource("Political").RegisterOnUpdateCb((resource) => { gameState.PoliticalSupport = resource.Value; });

            TrendModel.Instance.RegisterOnActiveTrendChange(trendName => gameState.TrendName = trendName);
            ScoreModel.Instance.RegisterToAlterScoreCb((value) => { gameState.Score = value; });

            // Always Save after setting initializing the state
            Save();
        }

        /// <summary>
        /// Overwrites playerInfo.dat with the whole current PlayerModel save, including the game
        /// state.
        /// </summary>
        public void Save()
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = File.Create(Application.persistentDataPath + "/playerInfo.dat");
            
            var data = PlayerModel.Instance.Save;
            bf.Serialize(file, data);
            file.Close();

            DebugSave(data);
        }

        private static void DebugSave(PlayerSave10112 save)
        {
        }

        /// <summary>
        /// Hands the current-format save to PlayerModel, then fills in missing fields and trims the
        /// seen counts. The file is closed on both paths, and any failure is rethrown so Start can
        /// try the legacy format. Without a file it does nothing.
        /// </summary>
        public void Load()
        {
            if (File.Exists(Path.Combine(Application.persistentDataPath, saveFilename)))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(Path.Combine(Application.persistentDataPath, saveFilename), FileMode.Open);
                
                try
                {
                    PlayerSave10112 data = (PlayerSave10112)bf.Deserialize(file);
                    file.Close();
                    
                    PlayerModel.Instance.LoadSave(data);
                    CheckLegacySaves(data);
                    // Must follow CheckLegacySaves, which replaces a null timesSeenDeck that this
                    // call would otherwise iterate.
                    NormalizeSave(data);
                    DebugSave(data);
                }
                catch (Exception e)
                {
                    file.Close();
                    throw e;
                }
            }
        }

        /// <summary>
        /// Reads the same file as the legacy PlayerSave and copies its six lifetime fields into a
        /// new PlayerSave10112. The game state is not copied; CheckLegacySaves supplies an empty
        /// GameState10112 if the new save has none.
        /// </summary>
        public void LoadOldSave()
        {
            if (File.Exists(Application.persistentDataPath + "/playerInfo.dat"))
            {
                BinaryFormatter bf = new BinaryFormatter();
                FileStream file = File.Open(Application.persistentDataPath + "/playerInfo.dat", FileMode.Open);
                
                try
                {
                    PlayerSave data = (PlayerSave)bf.Deserialize(file);
                    file.Close();
                    
                    // Convert the legacy save to the new structure
                    var newSave = new PlayerSave10112();
                    newSave.timesPlayed = data.timesPlayed;
                    newSave.highestScore = data.highestScore;
                    newSave.timesSeenDeck = data.timesSeenDeck;
                    newSave.decksUnlocked = data.decksUnlocked;
                    newSave.decksTerminated = data.decksTerminated;
                    newSave.endingsSeen = data.endingsSeen;

                    PlayerModel.Instance.LoadSave(newSave);
                    CheckLegacySaves(newSave);
                    NormalizeSave(newSave);
                    DebugSave(newSave);
                }
                catch (Exception e)
                {
                    file.Close();
                    throw e;
                }
            }
        }

        /// <summary>
        /// Replaces each seen count with its remainder modulo 20; for example, 47 becomes 7 and 20
        /// becomes 0.
        /// </summary>
        private void NormalizeSave(PlayerSave10112 save)
        {
            Dictionary<string, int> newDeckSeenMap = new Dictionary<string, int>(); 
            
            foreach(var pair in save.timesSeenDeck) 
            {
                newDeckSeenMap.Add(pair.Key, pair.Value % 20);
            }

            save.timesSeenDeck = newDeckSeenMap;
        }

        /// <summary>
        /// Gives every field that an older save may lack an empty value, so later code can use the
        /// lists and state without null checks.
        /// </summary>
        private void CheckLegacySaves(PlayerSave10112 save)
        {
            if(save.timesSeenDeck == null) 
            {
                save.timesSeenDeck = new Dictionary<string, int>();
            }
            if(save.decksUnlocked == null) 
            {
                save.decksUnlocked = new List<string>();
            }
            if(save.decksTerminated == null) 
            {
                save.decksTerminated = new List<string>();
            }
            if(save.endingsSeen == null) 
            {
                save.endingsSeen = new List<string>();
                // A save with no ending list but a highest score of 96 or more is credited with
                // the "Dois Mandatos" ending.
                if(save.highestScore >= 96) {
                    save.endingsSeen.Add("Dois Mandatos");
                    // The gallery reads the loaded save; one that has not started yet reads it then.
                    if(GalleryController.Instance != null)
                        GalleryController.Instance.UpdateGallery();
                }
            }
            if(save.state == null) 
            {
                save.state = new GameState10112();
            }
        }

        public bool SaveFileExist()
        {
            return File.Exists(Application.persistentDataPath + "/playerInfo.dat");
        }

        /// <summary>
        /// Keeps the best score across games; for example, a highest of 70 and a current score of
        /// 85 store 85. The save is then written.
        /// </summary>
        public void UpdatePlayerSave()
        {
            var save = PlayerModel.Instance.Save;
            save.highestScore = Mathf.Max(save.highestScore, ScoreModel.Instance.Score);
            Save();
        }
    }
}
