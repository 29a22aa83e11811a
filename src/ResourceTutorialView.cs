/*
 * Keeps one persistent instance that hooks the canvas buttons to the "Resource Tutorial" flag on
 * the canvas animator. The resource bar, the info button and both score bars toggle the flag, and
 * the tutorial panel clears it. Opening the tutorial also clears the options and quit menu flags,
 * so only one of these menus is set at a time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResourceTutorialView : MonoBehaviour
{
    public static ResourceTutorialView Instance { get; private set; }

    private GameObject canvas;

    // Use this for initialization
    void Start()
    {
        // The first instance survives scene loads, and any later copy destroys itself.
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (Instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A copy destroyed in Start still gets this frame's Update, and must not wire the canvas too.
        if (Instance != this) return;
        // After a scene load the old Canvas is destroyed and the cached reference compares equal
        // to null, so the listeners get wired onto the new canvas.
        if(canvas == null)
        {
            canvas = GameObject.Find("Canvas");

            canvas.gameObject.transform.Find("ResourceBar").
                GetComponent<Button>().onClick.AddListener(ClickResourceTutorial);

            canvas.gameObject.transform.Find("MenuBar/Info Button").
                GetComponent<Button>().onClick.AddListener(ClickResourceTutorial);

            canvas.gameObject.transform.Find("ScoreBar/Population").
                GetComponent<Button>().onClick.AddListener(ClickResourceTutorial);

            canvas.gameObject.transform.Find("ScoreBar/Political").
            GetComponent<Button>().onClick.AddListener(ClickResourceTutorial);

            canvas.gameObject.transform.Find("Resource Tutorial").
                GetComponent<Button>().onClick.AddListener(CloseResourceTutorial);
        }
    }

    private void ClickResourceTutorial()
    {
        SoundView.Instance.PlaySFX("ButtonClick");

        var canvasAnim = canvas.GetComponentInChildren<Animator>();
        canvasAnim.SetBool("Options Menu", false);
        canvasAnim.SetBool("Quit Menu", false);

        // Flips the flag, so these buttons both open and close the tutorial.
        canvasAnim.SetBool("Resource Tutorial", !canvasAnim.GetBool("Resource Tutorial"));
    }

    private void CloseResourceTutorial()
    {
        SoundView.Instance.PlaySFX("ButtonClick");

        var canvasAnim = canvas.GetComponentInChildren<Animator>();
        canvasAnim.SetBool("Resource Tutorial", false);
    }
}
