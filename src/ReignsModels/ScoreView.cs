using UnityEngine;
using UnityEngine.UI;

namespace ReignsModels {
    public class ScoreView : MonoBehaviour {
        private GameObject canvas;
        private Text scoreText;

        public static ScoreView Instance {
            get; private set;
        }

        /// <summary>
        /// Keeps the first instance across scene loads and destroys later copies before they
        /// register a score callback: a copy never finds its score text.
        /// </summary>
        void Start() {
            if(Instance == null) {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            } else {
                if(Instance != this) {
                    Destroy(gameObject);
                    return;
                }
            }

            ScoreModel.Instance.RegisterToAlterScoreCb(ChangeScoreUI);
        }

        /// <summary>
        /// Canvas lookup repeats whenever the reference is null, which also covers a new scene
        /// replacing the old canvas.
        /// </summary>
        void Update() {
            if (canvas == null) {
                canvas = GameObject.Find("Canvas");
                scoreText = canvas.gameObject.transform.Find("ScoreBar/Score").GetComponent<Text>();
            }
        }

        public void ChangeScoreUI(int x) {
            // Shows the score as the ordinal month of the mandate, for example 3 gives "3º mês do
            // Mandato".
            scoreText.text = (x + "º mês do Mandato");
            scoreText.gameObject.SetActive(true);
        }
    }
}
