/*
 * Runs the main menu as one object that survives scene loads. The first Update that finds no
 * cached canvas wires the menu: it looks up the scene's Canvas, hooks the buttons, scatters ten
 * card covers beside the background and starts one of four themes. Later frames push the canvas
 * Animator into its menu state. Starting a game sweeps the covers in with staggered tweens and
 * loads the game scene after a delay, while the link buttons open one URL and fall back to a
 * second if the app did not pause.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace ReignsModels {
    public class MainMenuView : MonoBehaviour {
        private const string PRIVACY_POLICY_URL = "studio.example/privacypolicy";

        /// <summary>
        /// Static, so a copy made when the menu scene loads again can find the first one and remove
        /// itself in Start.
        /// </summary>
        private static MainMenuView Instance;
        /// <summary>
        /// Null means the menu still needs wiring; when a scene load destroys the old Canvas,
        /// Unity's null check turns true and Update wires the new one.
        /// </summary>
        private GameObject canvas;
        private List<GameObject> cardCovers;
        [SerializeField]
        private GameObject CardCover;

        /// <summary>
        /// Set by StartGame and cleared on rewiring; while set, an empty animation layer no longer
        /// re-fires the Load Menu trigger.
        /// </summary>
        private bool GameStarted;
        private bool leftApp;

        void Start() {
            if (Instance == null) {
                Instance = this;
                DontDestroyOnLoad(this.gameObject);
            } else {
                if (Instance != this) {
                    Destroy(this.gameObject);
                }
            }
        }

        void Update() {
            // A copy destroyed in Start still gets this frame's Update, and must not wire the canvas too.
            if (Instance != this) return;
            if (canvas == null) {
                // In a scene with no object named Canvas this stays null and the lookup repeats
                // every frame; in Main Scene each child path below must exist, since
                // Transform.Find returns null for a missing one.
                canvas = GameObject.Find("Canvas");
                GameStarted = false;
                if (SceneManager.GetActiveScene().name == "Main Scene") {
                    canvas.gameObject.transform.Find("Version Text").GetComponent<Text>().text = "v" + Application.version;
                    canvas.gameObject.transform.Find("Facebook/Button").GetComponent<Button>().onClick.AddListener(OpenFacebook);
                    canvas.gameObject.transform.Find("Start Game Button").GetComponent<Button>().onClick.AddListener(StartGame);
                    canvas.gameObject.transform.Find("Gallery Button").GetComponent<Button>().onClick.AddListener(LoadGallery);
                    canvas.gameObject.transform.Find("Credits Button").GetComponent<Button>().onClick.AddListener(LoadCredits);
                    canvas.gameObject.transform.Find("Privacy Policy Button").GetComponent<Button>().onClick.AddListener(OpenPrivacyPolicy);
                    canvas.gameObject.transform.Find("Top Menu/Credits View/Close Button").GetComponent<Button>().onClick.AddListener(CloseCredits);
                    if (PlayerModel.Instance.Save.state.Active) {
                        canvas.gameObject.transform.Find("Start Game Button/Text").GetComponent<Text>().text = "Continuar Mandato";
                    }
                    cardCovers = new List<GameObject>();
                    for (int i = 0; i < 10; i++) {
                        GameObject cardCover = Instantiate(CardCover, GameObject.Find("Canvas/Background").transform);
                        // Random.Range(0, 2) on ints gives 0 or 1, so each cover starts 1200 units
                        // left or right of centre at a height from -900 to 899; for example sign
                        // -1 and 350 give (-1200, 350).
                        int sign = Random.Range(0, 2) == 0 ? 1 : -1;
                        cardCover.GetComponent<RectTransform>().anchoredPosition = new Vector2(1200 * sign, Random.Range(-900, 900));
                        cardCovers.Add(cardCover);
                    }

                    //Randomizes which theme plays first.
                    var FirstTheme = Random.Range(1, 5);
                    // With FirstTheme 3, Theme3 is played and Themes 1, 2 and 4 are stopped, so
                    // only one theme is asked to play.
                    for (int i = 1; i <= 4; i++) {
                        if (i == FirstTheme) {
                            SoundView.Instance.PlayMusic("Theme" + i, 2);
                        } else {
                            SoundView.Instance.StopMusic("Theme" + i, 3);
                        }
                    }
                }
            } else {
                if (SceneManager.GetActiveScene().name == "Main Scene") {
                    var animationInfo = canvas.GetComponentInChildren<Animator>().GetCurrentAnimatorClipInfo(1);
                    if (animationInfo != null) {
                        // && binds tighter than ||: the trigger fires when layer 1 has no clip and
                        // no game was started, or when its current clip is Loading Menu, and fires
                        // again on each frame this holds.
                        if (animationInfo.Length == 0 && !GameStarted || animationInfo.Length != 0 && animationInfo[0].clip.name == "Loading Menu") {
                            canvas.GetComponentInChildren<Animator>().SetTrigger("Load Menu");
                        }
                    }
                }
            }
        }

        private void StartGame() {
            GameStarted = true;
            SoundView.Instance.PlaySFX("ButtonClick");
            canvas.gameObject.transform.Find("Start Game Button").GetComponent<Button>().onClick.RemoveAllListeners();
            canvas.GetComponentInChildren<Animator>().SetTrigger("Start Game");
            // Each cover's tween lasts 0.05 s longer than the one before: the first takes 0.45 s
            // and the tenth 0.9 s, so all end before the 1.5 s wait in LoadGameScene runs out.
            float delay = 0.4f;
            foreach (GameObject cardCover in cardCovers) {
                delay += 0.05f;
                cardCover.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0, -184.9981f), delay, false);
            }
            StartCoroutine(LoadGameScene());
        }

        private IEnumerator LoadGameScene() {
            yield return new WaitForSeconds(1.5f);
            SoundView.Instance.PlaySFX("Claps");
            SceneManager.LoadScene("Game Scene");
        }

        private void LoadGallery() {
            SoundView.Instance.PlaySFX("ButtonClick");
            canvas.GetComponentInChildren<Animator>().SetBool("Gallery", true);
        }

        private void LoadCredits() {
            SoundView.Instance.PlaySFX("ButtonClick");
            canvas.GetComponentInChildren<Animator>().SetBool("Credits", true);
        }

        private void CloseCredits() {
            SoundView.Instance.PlaySFX("ButtonClick");
            canvas.GetComponentInChildren<Animator>().SetBool("Credits", false);
        }

        private void OpenFacebook() {
            StartCoroutine(OpenURLPage("fb://page/000000000000000", "https://www.facebook.com/examplegamepage"));
        }

        private void OpenPrivacyPolicy() {
            StartCoroutine(OpenURLPage("https://studio.example/privacypolicy/index.html", "https://studio.example/privacypolicy/index.html"));
        }

        /// <summary>
        /// Opens url, then waits a second: a pause in that time means another app took over, so the
        /// flag is only cleared; otherwise the fallback URL is opened.
        /// </summary>
        private IEnumerator OpenURLPage(string url, string fallbackUrl) {
            Application.OpenURL(url);
            yield return new WaitForSeconds(1f);
            if (leftApp) {
                leftApp = false;
            } else {
                Application.OpenURL(fallbackUrl);
            }
        }

        private void OnApplicationPause() {
            leftApp = true;
        }

    }
}
