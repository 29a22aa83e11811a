/*
 * Runs the top menu: the quit, options and sound-control panels on whichever scene's Canvas is
 * loaded, through one instance that is kept across scene loads. Update finds the Canvas whenever
 * its reference is null, attaches every button listener, and sets the sound labels and icons from
 * SoundView's mute flags. The handlers then play a click, set animator booleans that open and
 * close the panels, and store the music and effects choices in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ReignsModels {
    public class TopMenuView : MonoBehaviour {
        private GameObject canvas;

        public static TopMenuView Instance {
            get; private set;
        }

        /// <summary>
        /// The first instance is kept across scene loads, and any later copy destroys its own
        /// object.
        /// </summary>
        void Start() {
            if (Instance == null) {
                Instance = this;
                DontDestroyOnLoad(gameObject);
            } else {
                if (Instance != this) {
                    Destroy(gameObject);
                }
            }
        }
        void Update() {
            // A copy destroyed in Start still gets this frame's Update, and must not wire the canvas too.
            if (Instance != this) return;
            // A Canvas destroyed by a scene load compares equal to null under Unity's equality, so
            // the next Update finds the new Canvas. Listeners are added only on this path, so each
            // Canvas is wired once.
            if (canvas == null) {
                canvas = GameObject.Find("Canvas");
                canvas.gameObject.transform.Find("MenuBar/Quit Button").GetComponent<Button>().onClick.AddListener(OpenQuitMenu);
                canvas.gameObject.transform.Find("Top Menu/Quit Menu/Yes Button").GetComponent<Button>().onClick.AddListener(QuitGame);
                canvas.gameObject.transform.Find("Top Menu/Quit Menu/No Button").GetComponent<Button>().onClick.AddListener(CloseQuitMenu);

                canvas.gameObject.transform.Find("MenuBar/Menu Button").GetComponent<Button>().onClick.AddListener(OpenOptionsMenu);
                canvas.gameObject.transform.Find("Top Menu/Options Menu/Back Button").GetComponent<Button>().onClick.AddListener(CloseOptionsMenu);

                canvas.gameObject.transform.Find("Top Menu/Options Menu/Options Button").GetComponent<Button>().onClick.AddListener(OpenControlMenu);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Music Button").GetComponent<Button>().onClick.AddListener(ToggleSound);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Effects Button").GetComponent<Button>().onClick.AddListener(ToggleEffects);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Back Button").GetComponent<Button>().onClick.AddListener(CloseControlMenu);

                // Icons and labels are set from SoundView's current mute flags, so the panel
                // matches them on every newly found Canvas.
                SoundView sound = SoundView.Instance;

                canvas.gameObject.transform.Find("Top Menu/Control Options/Music Button/Sound-On").gameObject.SetActive(!sound.muteMusic);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Music Button/Sound-Off").gameObject.SetActive(sound.muteMusic);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Music Button/Text").GetComponent<Text>().text = sound.muteMusic ? "Ativar Música" : "Desativar Música";

                canvas.gameObject.transform.Find("Top Menu/Control Options/Effects Button/Sound-On").gameObject.SetActive(!sound.muteEffects);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Effects Button/Sound-Off").gameObject.SetActive(sound.muteEffects);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Effects Button/Text").GetComponent<Text>().text = sound.muteEffects ? "Ativar Som" : "Desativar Som";
            }
        }

        void OpenQuitMenu() {
            SoundView.Instance.PlaySFX("ButtonClick");
            // The resource tutorial flag is cleared before the quit panel opens.
            this.canvas.GetComponentInChildren<Animator>().SetBool("Resource Tutorial", false);
            this.canvas.GetComponentInChildren<Animator>().SetBool("Quit Menu", true);
        }

        void CloseQuitMenu() {
            SoundView.Instance.PlaySFX("ButtonClick");
            canvas.GetComponentInChildren<Animator>().SetBool("Quit Menu", false);
        }

        void QuitGame() {
            SoundView.Instance.PlaySFX("ButtonClick");
            // In the main scene this closes the application; from any other scene it loads the
            // main scene instead.
            if(SceneManager.GetActiveScene().name == "Main Scene") {
                Application.Quit();
                return;
            }
            SceneManager.LoadScene("Main Scene");
        }

        void OpenOptionsMenu() {
            SoundView.Instance.PlaySFX("ButtonClick");
            string message = "meses";

            // The best shown is the larger of the saved highest score and the current score, and
            // the singular word is used only for exactly 1. For example, saved 5 and current 7
            // show 7 with the plural word.
            if(Mathf.Max(PlayerModel.Instance.Save.highestScore, ScoreModel.Instance.Score) == 1) {
                message = "mês";
            }

            canvas.gameObject.transform.Find("Top Menu/Options Menu/Card Cover/Text").GetComponent<Text>().text = "Maior Mandato\n" + Mathf.Max(PlayerModel.Instance.Save.highestScore, ScoreModel.Instance.Score) + " " +  message;
            
            canvas.GetComponentInChildren<Animator>().SetBool("Options Menu", true);

        }
        
        void CloseOptionsMenu() {
            SoundView.Instance.PlaySFX("ButtonClick");
            canvas.GetComponentInChildren<Animator>().SetBool("Options Menu", false);
        }

        void OpenControlMenu() {
            SoundView.Instance.PlaySFX("ButtonClick");
            this.canvas.GetComponentInChildren<Animator>().SetBool("Control Menu", true);
        }

        void CloseControlMenu() {
            SoundView.Instance.PlaySFX("ButtonClick");
            canvas.GetComponentInChildren<Animator>().SetBool("Control Menu", false);
        }

        /// <summary>
        /// Turning music on picks one of four themes, plays it and stops the other three; turning
        /// it off stops all music. The new state is stored under "music" as 1 or 0 in PlayerPrefs.
        /// </summary>
        void ToggleSound() {
            SoundView.Instance.PlaySFX("ButtonClick");
            var soundView = SoundView.Instance;

            if(soundView.muteMusic) {
                soundView.muteMusic = false;

                // With ints, Range(1, 5) excludes 5, so the pick is Theme1 to Theme4. For example,
                // 3 plays Theme3 with 2f and stops Theme1, Theme2 and Theme4 with 3f.
                int themeNumber = UnityEngine.Random.Range(1, 5);

                for (int themeNumberAux = 1; themeNumberAux <= 4; themeNumberAux++) {
                    if (themeNumberAux == themeNumber) {
                        soundView.PlayMusic("Theme" + themeNumberAux, 2f);
                    } else {
                        soundView.StopMusic("Theme" + themeNumberAux, 3f);
                    }
                }
                PlayerPrefs.SetInt("music", 1);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Music Button/Text").GetComponent<Text>().text = "Desativar Música";
            } else {
                soundView.muteMusic = true;
                soundView.StopMusics(2f);
                PlayerPrefs.SetInt("music", 0);
                canvas.gameObject.transform.Find("Top Menu/Control Options/Music Button/Text").GetComponent<Text>().text = "Ativar Música";
            }
            // The icons are set from the flag after the branch, so either path leaves exactly one
            // of the two icons active.
            canvas.gameObject.transform.Find("Top Menu/Control Options/Music Button/Sound-On").gameObject.SetActive(!soundView.muteMusic);
            canvas.gameObject.transform.Find("Top Menu/Control Options/Music Button/Sound-Off").gameObject.SetActive(soundView.muteMusic);
        }

        /// <summary>
        /// Unlike the other handlers, this plays the click only when effects are being turned on,
        /// and only after the mute flag is cleared; muting plays no click.
        /// </summary>
        void ToggleEffects() {
            var soundView = SoundView.Instance;
            
            if(soundView.muteEffects) {
                soundView.muteEffects = false;
                SoundView.Instance.PlaySFX("ButtonClick");
                canvas.gameObject.transform.Find("Top Menu/Control Options/Effects Button/Text").GetComponent<Text>().text = "Desativar Som";
                // Stored under "effects" as 1 or 0 in PlayerPrefs.
                PlayerPrefs.SetInt("effects", 1);
            } else {
                soundView.muteEffects = true;
                canvas.gameObject.transform.Find("Top Menu/Control Options/Effects Button/Text").GetComponent<Text>().text = "Ativar Som";
                PlayerPrefs.SetInt("effects", 0);
            }
            canvas.gameObject.transform.Find("Top Menu/Control Options/Effects Button/Sound-On").gameObject.SetActive(!soundView.muteEffects);
            canvas.gameObject.transform.Find("Top Menu/Control Options/Effects Button/Sound-Off").gameObject.SetActive(soundView.muteEffects);
        }
    }
}
