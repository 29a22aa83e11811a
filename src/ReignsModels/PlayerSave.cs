/*
 * PlayerSave is a serializable save record that holds lifetime counters, lists of deck and ending
 * identifiers, and a GameState snapshot of the run in progress. The constructor gives every
 * collection an empty, non-null instance, so new saves can be added to without null checks.
 * GameState keeps the card and deck lookups, the queues and the faction scores.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ReignsModels
{
    [System.Serializable]
    public class PlayerSave
    {
        public int timesPlayed;
        public int highestScore;
        public Dictionary<string, int> timesSeenDeck;
        public List<string> decksUnlocked;
        public List<string> decksTerminated;
        public List<string> endingsSeen;
        /// <summary>
        /// Always constructed here, so a fresh save holds an inactive state rather than null.
        /// </summary>
        public GameState state;

        public PlayerSave()
        {
            timesPlayed = 0;
            highestScore = 0;
            timesSeenDeck = new Dictionary<string, int>();
            decksUnlocked = new List<string>();
            decksTerminated = new List<string>();
            endingsSeen = new List<string>();
            state = new GameState();
        }
    }

    [System.Serializable]
    public class GameState
    {
        /// <summary>
        /// The Active property only wraps this field and adds no logic.
        /// </summary>
        private bool active;

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }

        public Dictionary<string, CardJson> CardsDictionary;
        public Dictionary<string, DeckJson> DecksDictionary;
        /// <summary>
        /// Keyed by the DeckJson object itself, unlike DecksDictionary's string keys, so lookups
        /// rely on DeckJson's Equals and GetHashCode.
        /// </summary>
        public Dictionary<DeckJson, LinkedList<CardJson>> AvailableDecks;
        public List<string> ClosedDecks;
        public List<string> LockedDecks;
        public Dictionary<string, int> RequirementsMet;
        public LinkedList<CardJson> CardQueue;
        public Dictionary<string, int> QuestsPerQuestline;
        public Dictionary<string, List<string>> RandomUsed;
        public int Progressives;
        public int Conservatives;
        public int Capitalists;
        public int Socialists;
        public int PopulationSupport;
        public int PoliticalSupport;
        public string TrendName;
        public int Score;

        public GameState()
        {
            Active = false;
            CardsDictionary = new Dictionary<string, CardJson>();
            DecksDictionary = new Dictionary<string, DeckJson>();
            AvailableDecks = new Dictionary<DeckJson, LinkedList<CardJson>>();
            ClosedDecks = new List<string>();
            LockedDecks = new List<string>();
            RequirementsMet = new Dictionary<string, int>();
            CardQueue = new LinkedList<CardJson>();
            QuestsPerQuestline = new Dictionary<string, int>();
            RandomUsed = new Dictionary<string, List<string>>();
            // The four faction scores start at 50, while PopulationSupport and PoliticalSupport
            // are not set and start at 0.
            Progressives = 50;
            Conservatives = 50;
            Capitalists = 50;
            Socialists = 50;
            // TrendName starts as an empty string rather than null.
            TrendName = "";
            Score = 0;
        }
        
    }
}
