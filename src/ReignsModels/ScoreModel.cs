/*
 * Tracks the player's score, which starts at 1, and notifies listeners each time it is assigned.
 */
using System;
using UnityEngine;

namespace ReignsModels
{
    /// <summary>
    /// Kept across scenes as a singleton; assigning Score notifies listeners, while Awake sets the
    /// field directly without notifying.
    /// </summary>
    public class ScoreModel : MonoBehaviour
    {
        private int score;

        public static ScoreModel Instance { get; private set; }

        private Action<int> alterScore;

        public int Score
        {
            get
            {
                return score;
            }
            set
            {
                // Listeners run on every assignment, even when the value is unchanged, and they
                // receive the new value.
                score = value;

                if(alterScore != null)
                {
                    alterScore(score);
                }
            }
        }
        // Use this for initialization
        void Awake()
        {
            if(Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else if(Instance != this)
            {
                Destroy(gameObject);
            }
            // This also runs on a duplicate, but a duplicate only resets its own field before
            // being destroyed, so the kept instance's score is untouched.
            score = 1;
        }

        public void RegisterToAlterScoreCb(Action<int> callback)
        {
            alterScore += callback;
        }

        public void UnregisterFromAlterScoreCb(Action<int> callback)
        {
            // Removes one registration of the callback. Other copies added with += stay
            // registered.
            alterScore -= callback;
        }

        public Boolean IsReelectionPeriod() {
            // Inclusive range of six scores: 40 gives false, 41 and 46 give true, and 47 gives
            // false.
            return (score >= 41 && score <= 46); 
        }
    }
}
