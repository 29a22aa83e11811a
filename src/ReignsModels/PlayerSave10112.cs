/*
 * PlayerSave10112 is a second save record with the same fields and defaults as PlayerSave, but its
 * state type differs. GameState10112 keeps AvailableDecks and CardQueue as plain strings instead
 * of DeckJson and CardJson objects, while CardsDictionary and DecksDictionary still hold the
 * objects. The constructors create every collection empty and non-null and set Active to false.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ReignsModels
{
    [System.Serializable]
    public class PlayerSave10112
    {
        public int timesPlayed;
        public int highestScore;
        public Dictionary<string, int> timesSeenDeck;
        public List<string> decksUnlocked;
        public List<string> decksTerminated;
        public List<string> endingsSeen;
        /// <summary>
        /// Always constructed here, so the state is never null on a new save.
        /// </summary>
        public GameState10112 state;

        public PlayerSave10112()
        {
            timesPlayed = 0;
            highestScore = 0;
            timesSeenDeck = new Dictionary<string, int>();
            decksUnlocked = new List<string>();
            decksTerminated = new List<string>();
            endingsSeen = new List<string>();
            state = new GameState10112();
        }
    }

    [System.Serializable]
    public class GameState10112
    { 
        private bool active;

        public bool Active
        {
            get { return active; }
            set { active = value; }
        }
        
        public Dictionary<string, CardJson> CardsDictionary;
        public Dictionary<string, DeckJson> DecksDictionary;
        /// <summary>
        /// Both key and list entries are strings, so this map does not depend on DeckJson equality
        /// the way GameState.AvailableDecks does.
        /// </summary>
        public Dictionary<string, LinkedList<string>> AvailableDecks;
        public List<string> ClosedDecks;
        public List<string> LockedDecks;
        public Dictionary<string, int> RequirementsMet;
        /// <summary>
        /// Holds strings only, while the matching GameState queue holds CardJson objects.
        /// </summary>
        public LinkedList<string> CardQueue;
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

        /// <summary>
        /// Same defaults as GameState: the four factions start at 50, PopulationSupport and
        /// PoliticalSupport at 0, and TrendName as an empty string.
        /// </summary>
        public GameState10112()
        {
            Active = false;
            CardsDictionary = new Dictionary<string, CardJson>();
            DecksDictionary = new Dictionary<string, DeckJson>();
            AvailableDecks = new Dictionary<string, LinkedList<string>>();
            ClosedDecks = new List<string>();
            LockedDecks = new List<string>();
            RequirementsMet = new Dictionary<string, int>();
            CardQueue = new LinkedList<string>();
            QuestsPerQuestline = new Dictionary<string, int>();
            RandomUsed = new Dictionary<string, List<string>>();
            Progressives = 50;
            Conservatives = 50;
            Capitalists = 50;
            Socialists = 50;
            TrendName = "";
            Score = 0;
        }
        
    }
}
