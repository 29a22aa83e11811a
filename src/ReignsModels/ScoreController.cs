/*
 * Starts or resumes the score for a game and reacts to two fixed score values. Start registers
 * both listeners, sets the score from the saved state or to 1 for a new game, marks the game
 * active, and then tells PlayerModel the system is ready.
 */
using UnityEngine;

namespace ReignsModels
{
    public class ScoreController : MonoBehaviour
    {
        public static ScoreController Instance { get; private set; }

        void Start()
        {
            Instance = this;

            ScoreModel.Instance.RegisterToAlterScoreCb(AddReelectionParameter);

            ScoreModel.Instance.RegisterToAlterScoreCb(EndTheGame);

            // Check if there is a game to be recovered
            var gameState = PlayerModel.Instance.Save.state;
            if(gameState.Active) 
            {
                ScoreModel.Instance.Score = PlayerModel.Instance.Save.state.Score;
            }
            else
            {
                ScoreModel.Instance.Score = 1;
                gameState.Active = true;
            }

            PlayerModel.Instance.SystemReady();
            PlayerModel.Instance.ResetOnSystemReady();
        }

        void OnDestroy()
        {
            // The score model outlives the game scene; a later game's controller is the only one it calls.
            ScoreModel.Instance.UnregisterFromAlterScoreCb(AddReelectionParameter);
            ScoreModel.Instance.UnregisterFromAlterScoreCb(EndTheGame);
        }

        /// <summary>
        /// Acts only when the score is set to exactly 41 and the reelection parameter is not yet
        /// on. It raises that parameter, reopens decks waiting on it, queues the reelection card
        /// and clears the trend; a score that jumps past 41 never triggers it.
        /// </summary>
        private void AddReelectionParameter(int score)
        {
            if (score == 41 && !DeckModel.Instance.IsRequirementOn("reelection"))
            {
                DeckModel.Instance.IncreaseParameter("reelection");

                DeckController.Instance.CheckLockedDecks();
                QueueController.Instance.AddReelectionCardToQueue();
                TrendController.Instance.ClearTrend();
            }
        }

        private void EndTheGame(int score)
        {
            // A score of exactly 96 clears the trend and queues the end card; any other value does
            // nothing.
            if (score == 96)
            {
                TrendController.Instance.ClearTrend();
                QueueController.Instance.AddEndCardToQueue();
            }
        }
    }
}
