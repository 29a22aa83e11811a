/*
 * Mirrors ResourceModel values in six bar icons. Start registers OnUpdateResource with the model's
 * general callback and directly with Population and Political. Each update compares the bar's
 * fillAmount with Value / 100 and starts a coroutine that moves the fill by 0.01 every 0.05 s,
 * tinted green when rising and red when falling, then restores the default tint. The four faction
 * bars also record whether they sit in a risk band, and while any of them does, the "Chatter"
 * effect fades in; otherwise it fades out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ReignsModels;


public class ResourceView : MonoBehaviour
{
    /// <summary>
    /// Assigned unconditionally, so the last instance to start becomes Instance.
    /// </summary>
    public static ResourceView Instance { get; private set; }

    /// <summary>
    /// Each rect needs an "Icon/Fill" Image, an "Icon/Background" child and a "Percent" Text.
    /// </summary>
    public RectTransform progressivesRect;
    public RectTransform socialistsRect;
    public RectTransform conservativesRect;
    public RectTransform capitalistsRect;
    public RectTransform populationRect;
    public RectTransform politicalRect;

    /// <summary>
    /// Update only ever switches the labels on, and it checks the progressives label to stand for
    /// all six.
    /// </summary>
    public bool showPercents = true;

    /// <summary>
    /// Total time a tint lasts, counted from the first step; for example, ten steps take 0.5 s,
    /// leaving a 1.0 s wait. A change of more than 30 steps leaves a negative wait, so the tint
    /// resets almost at once.
    /// </summary>
    private float BarsChangeTotalTime = 1.5f;
    /// <summary>
    /// Indexed Progressives 0, Conservatives 1, Capitalists 2, Socialists 3; Population and
    /// Political never set it.
    /// </summary>
    bool[] resourcesInRisk = new bool[4]; // Sets the sound to play or stop

    void Start()
    {
        Instance = this;

        var resourceModel = ResourceModel.Instance;
        resourceModel.RegisterOnResourcesUpdateCb(OnUpdateResource);
        resourceModel.GetResource("Population").RegisterOnUpdateCb(OnUpdateResource);
        resourceModel.GetResource("Political").RegisterOnUpdateCb(OnUpdateResource);
    }

    void Update ()
    {
        if (showPercents)
        {
            if (progressivesRect.Find("Percent").gameObject.activeSelf == false)
            {
                progressivesRect.Find("Percent").gameObject.SetActive(showPercents);
                socialistsRect.Find("Percent").gameObject.SetActive(showPercents);
                conservativesRect.Find("Percent").gameObject.SetActive(showPercents);
                capitalistsRect.Find("Percent").gameObject.SetActive(showPercents);
                populationRect.Find("Percent").gameObject.SetActive(showPercents);
                politicalRect.Find("Percent").gameObject.SetActive(showPercents);
            }
        }
	}

    /// <summary>
    /// When the fill already equals the new value, no coroutine starts and only the label and risk
    /// flag change.
    /// </summary>
    private void OnUpdateResource(Resource resource)
    {
        var resourceModel = ResourceModel.Instance;

        float threshold = 0;

        // Find which recipient needs to be changed
        switch (resource.Name)
        {
            // Referencing the resources from ResourceModel class
            case "Progressives":
                // A Value of 65 gives 0.65; with the fill at 0.50, the bar animates upward.
                threshold = resourceModel.GetResource("Progressives").Value / 100f;
                if (progressivesRect.Find("Icon/Fill").GetComponent<Image>().fillAmount < threshold)
                    StartCoroutine(ShowIncreaseResource("Progressives"));
                else if (progressivesRect.Find("Icon/Fill").GetComponent<Image>().fillAmount > threshold)
                    StartCoroutine(ShowDecreaseResource("Progressives"));

                // At or above 0.8 or at or below 0.2 counts as at risk; 0.5 does not.
                resourcesInRisk[0] = (threshold >= 0.8 || threshold <= 0.2f);
                progressivesRect.Find("Percent").GetComponent<Text>().text = resourceModel.GetResource("Progressives").Value + "%";
                break;
            case "Conservatives":
                threshold = resourceModel.GetResource("Conservatives").Value / 100f;
                if (conservativesRect.Find("Icon/Fill").GetComponent<Image>().fillAmount < threshold)
                    StartCoroutine(ShowIncreaseResource("Conservatives"));
                else if (conservativesRect.Find("Icon/Fill").GetComponent<Image>().fillAmount > threshold)
                    StartCoroutine(ShowDecreaseResource("Conservatives"));

                resourcesInRisk[1] = (threshold >= 0.8 || threshold <= 0.2f);
                conservativesRect.Find("Percent").GetComponent<Text>().text = resourceModel.GetResource("Conservatives").Value + "%";
                break;
            case "Capitalists":
                threshold = resourceModel.GetResource("Capitalists").Value / 100f;
                if (capitalistsRect.Find("Icon/Fill").GetComponent<Image>().fillAmount < threshold)
                    StartCoroutine(ShowIncreaseResource("Capitalists"));
                else if (capitalistsRect.Find("Icon/Fill").GetComponent<Image>().fillAmount > threshold)
                    StartCoroutine(ShowDecreaseResource("Capitalists"));

                resourcesInRisk[2] = (threshold >= 0.8 || threshold <= 0.2f);
                capitalistsRect.Find("Percent").GetComponent<Text>().text = resourceModel.GetResource("Capitalists").Value + "%";
                break;
            case "Socialists":
                threshold = resourceModel.GetResource("Socialists").Value / 100f;
                if (socialistsRect.Find("Icon/Fill").GetComponent<Image>().fillAmount < threshold)
                    StartCoroutine(ShowIncreaseResource("Socialists"));
                else if (socialistsRect.Find("Icon/Fill").GetComponent<Image>().fillAmount > threshold)
                    StartCoroutine(ShowDecreaseResource("Socialists"));

                resourcesInRisk[3] = (threshold >= 0.8 || threshold <= 0.2f);
                socialistsRect.Find("Percent").GetComponent<Text>().text = resourceModel.GetResource("Socialists").Value + "%";
                break;
            case "Population":
                threshold = resourceModel.GetResource("Population").Value / 100f;
                if (populationRect.Find("Icon/Fill").GetComponent<Image>().fillAmount < threshold)
                    StartCoroutine(ShowIncreaseResource("Population"));
                else if (populationRect.Find("Icon/Fill").GetComponent<Image>().fillAmount > threshold)
                    StartCoroutine(ShowDecreaseResource("Population"));

                populationRect.Find("Percent").GetComponent<Text>().text = resourceModel.GetResource("Population").Value + "%";
                break;
            case "Political":
                threshold = resourceModel.GetResource("Political").Value / 100f;
                if (politicalRect.Find("Icon/Fill").GetComponent<Image>().fillAmount < threshold)
                    StartCoroutine(ShowIncreaseResource("Political"));
                else if (politicalRect.Find("Icon/Fill").GetComponent<Image>().fillAmount > threshold)
                    StartCoroutine(ShowDecreaseResource("Political"));

                politicalRect.Find("Percent").GetComponent<Text>().text = resourceModel.GetResource("Political").Value + "%";
                break;

            default:
                // An unknown name changes nothing, but the chatter check below still runs on the
                // stored flags.
                Debug.LogError("Recurso indevido entrou na pilha: " + resource.Name);
                break;
        }

        // Play chatter sound if one or some scores in risk
        if(resourcesInRisk[0] || resourcesInRisk[1] || resourcesInRisk[2] || resourcesInRisk[3])
        {
            // This runs on every update; FadeIn does nothing when the effect is already playing.
            SoundView.Instance.PlaySFX("Chatter", 5.0f);
        }
        else // Otherwise, turn it off (while it's on)
        {
            SoundView.Instance.StopSFX("Chatter", 5.0f);
        }
    }

    // Increase resource
    private IEnumerator ShowIncreaseResource(string resourceString)
    {
        // Reads the model value itself, not a value passed in, so the target can be re-read during
        // the animation.
        var resourceRectTransform = GetRectTransform(resourceString);
        var resource = ResourceModel.Instance.GetResource(resourceString);
        Image resourceImage = resourceRectTransform.Find("Icon/Fill").GetComponent<Image>();
        float totalTime = 0f;
        // Read again after each step, so a bar still animating when a newer update starts another
        // coroutine heads for the newer value and the two do not pull against each other.
        float treshold = resource.Value / 100f;

        // Change the color of the fill icon
        resourceImage.color = Color.green;

        // If the bar fills up, the fill gets a red outline
        if (treshold == 1.0f)
        {
            Outline oo = resourceImage.gameObject.AddComponent<Outline>();
            oo.effectColor = Color.red;
            oo.effectDistance = new Vector2(4, 4);
        }

        // Going from 0.50 to 0.65 takes about 15 steps, roughly 0.75 s.
        while (resourceImage.fillAmount < treshold)
        {
            resourceImage.fillAmount += 0.01f;
            totalTime += 0.05f;

            yield return new WaitForSeconds(0.05f);
            treshold = resource.Value / 100f;
        }

        // Adding 0.01 repeatedly can overshoot the target, so the fill snaps to the exact value.
        resourceImage.fillAmount = treshold;

        yield return new WaitForSeconds(BarsChangeTotalTime - totalTime);

        // Restores the default fill tint once the colour period has elapsed.
        resourceImage.color = new Color(0xF4 / 255.0f, 0xE7 / 255.0f, 0xBB / 255.0f);
    }

    // Decrease resource
    private IEnumerator ShowDecreaseResource(string resourceString)
    {
        var resourceRectTransform = GetRectTransform(resourceString);
        var resource = ResourceModel.Instance.GetResource(resourceString);
        Image resourceImage = resourceRectTransform.Find("Icon/Fill").GetComponent<Image>();
        float totalTime = 0f;

        // Change the color of the fill icon
        resourceImage.color = Color.red;

        // Read after the colour change, and read again after each step, like the increase path.
        float treshold = resource.Value / 100f;

        // Check if the fill vanishes. If so, the background of the resource gets a red outline
        if(treshold == 0)
        {
            // An empty fill shows nothing, so a zero value puts the outline on the background
            // instead.
            var resourceBackground = resourceRectTransform.Find("Icon/Background");
            Outline oo = resourceBackground.gameObject.AddComponent<Outline>();
            oo.effectColor = Color.red;
            oo.effectDistance = new Vector2(4, 4);
        }

        while (resourceImage.fillAmount > treshold)
        {
            resourceImage.fillAmount -= 0.01f;
            totalTime += 0.05f;

            yield return new WaitForSeconds(0.05f);
            treshold = resource.Value / 100f;
        }

        // Snaps the fill to the exact value after the stepping may have undershot it.
        resourceImage.fillAmount = treshold;

        yield return new WaitForSeconds(BarsChangeTotalTime - totalTime);

        resourceImage.color = new Color(0xF4 / 255.0f, 0xE7 / 255.0f, 0xBB / 255.0f);
    }

    private RectTransform GetRectTransform(string resourceName)
    {
        // Maps a resource name to its inspector rect; any other name logs an error and returns
        // null.
        switch (resourceName)
        {
            case "Progressives":
                return progressivesRect;
            case "Socialists":
                return socialistsRect;
            case "Conservatives":
                return conservativesRect;
            case "Capitalists":
                return capitalistsRect;
            case "Population":
                return populationRect;
            case "Political":
                return politicalRect;
            default:
                Debug.LogError("Invalid resource name!");
                return null;
        }
    }
}
