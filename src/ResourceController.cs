/*
 * Applies the effects of a chosen answer to the four faction resources, derives the two support
 * values from them, and watches for a faction reaching its limit so a game-over card can be
 * queued. In Start it hooks each new head card so that its left and right actions run
 * ApplyModifiersLeft or ApplyModifiersRight. Start also restores saved faction values when a saved
 * game is active, and subscribes CheckGameOver only when no faction starts at its limit.
 * ResourceModel, QueueModel and PlayerModel instances must already exist when this Start runs.
 */
using System;
using ReignsModels;
using UnityEngine;

public class ResourceController : MonoBehaviour
{
    public static ResourceController Instance { get; private set; }

    void Start()
    {
        Instance = this;

        ResourceModel resourceModel = ResourceModel.Instance;

        Resource progressives = resourceModel.GetResource("Progressives");
        Resource conservatives = resourceModel.GetResource("Conservatives");
        Resource capitalists = resourceModel.GetResource("Capitalists");
        Resource socialists = resourceModel.GetResource("Socialists");

        // Every card that becomes the head gets both handlers registered, so the modifiers are
        // applied through the card's own action callbacks rather than directly here.
        QueueModel.Instance.RegisterOnFirstCardChange((card) =>
        {
            card.RegisterLeftActionCb(ApplyModifiersLeft);
            card.RegisterRightActionCb(ApplyModifiersRight);
        });

        // Load state (resources)
        GameState10112 state = PlayerModel.Instance.Save.state;
        // Values are set before the game-over subscription below, so restoring them cannot itself
        // trigger CheckGameOver.
        if (state.Active)
        {
            progressives.SetResource(state.Progressives);
            conservatives.SetResource(state.Conservatives);
            capitalists.SetResource(state.Capitalists);
            socialists.SetResource(state.Socialists);
        }

        //Check Game Over
        if (!progressives.IsLimitReached() &&
            !conservatives.IsLimitReached() &&
            !capitalists.IsLimitReached() &&
            !socialists.IsLimitReached())
        {
            ResourceModel.Instance.RegisterOnResourcesUpdateCb(CheckGameOver);
        }
    }

    private void CheckGameOver(Resource resource)
    {
        if (resource.IsLimitReached() && !ScoreModel.Instance.IsReelectionPeriod())
        {
            // Unsubscribing first means only one game-over card is queued, even if other factions
            // reach limits later. During a reelection period no card is queued and the
            // subscription stays.
            ResourceModel.Instance.UnregisterOnResourcesUpdateCb(CheckGameOver);

            // Coloca carta correspondente
            Card card = DeckController.Instance.GetGameOverCardForResource(resource);
            QueueController.Instance.AddCardToQueueAsFirst(card);
        }
    }

    private void ApplyModifiersLeft(Card card)
    {
        ResourceModel resourceModel = ResourceModel.Instance;

        Resource progressives = resourceModel.GetResource("Progressives");
        Resource conservatives = resourceModel.GetResource("Conservatives");
        Resource capitalists = resourceModel.GetResource("Capitalists");
        Resource socialists = resourceModel.GetResource("Socialists");
        Resource populationSupport = resourceModel.GetResource("Population");
        Resource politicalSupport = resourceModel.GetResource("Political");

        // The first four entries map by position to progressives, conservatives, capitalists and
        // socialists, and the right-hand version uses the same order.
        Modifier[] modifiers = card.LeftModifiers;
        ApplyModifier(modifiers[0], progressives);
        ApplyModifier(modifiers[1], conservatives);
        ApplyModifier(modifiers[2], capitalists);
        ApplyModifier(modifiers[3], socialists);

        // Supports are recomputed only after all four factions have changed, so they reflect the
        // new values.
        CalculateResourceByRatio(resourceModel.RatioPopulation, populationSupport);
        CalculateResourceByRatio(resourceModel.RatioPolitics, politicalSupport);
    }

    private void ApplyModifiersRight(Card card)
    {
        // Obj: Armazenar todos os elementos

        ResourceModel resourceModel = ResourceModel.Instance;

        Resource progressives = resourceModel.GetResource("Progressives");
        Resource conservatives = resourceModel.GetResource("Conservatives");
        Resource capitalists = resourceModel.GetResource("Capitalists");
        Resource socialists = resourceModel.GetResource("Socialists");
        Resource populationSupport = resourceModel.GetResource("Population");
        Resource politicalSupport = resourceModel.GetResource("Political");

        Modifier[] modifiers = card.RightModifiers;
        ApplyModifier(modifiers[0], progressives);
        ApplyModifier(modifiers[1], conservatives);
        ApplyModifier(modifiers[2], capitalists);
        ApplyModifier(modifiers[3], socialists);

        CalculateResourceByRatio(resourceModel.RatioPopulation, populationSupport);
        CalculateResourceByRatio(resourceModel.RatioPolitics, politicalSupport);
    }

    private void ApplyModifier(Modifier mod, Resource resource)
    {
        int modifier = 0;

        // Any value outside these five cases leaves the modifier at 0.
        switch (mod)
        {
            case Modifier.LOWEST:
                modifier = -12;
                break;
            case Modifier.LOW:
                modifier = -5;
                break;
            case Modifier.NEUTRAL:
                modifier = 0;
                break;
            case Modifier.MORE:
                modifier = 5;
                break;
            case Modifier.MOST:
                modifier = 12;
                break;
        }

        // Scales by a random factor from 0.75 to 1.25, then rounds to nearest with ties to even.
        // MOST therefore moves a resource by 9 to 15, and LOW by -4 to -6.
        modifier = (int)Math.Round((double)(modifier * (1 + UnityEngine.Random.Range(-.25f, .25f))));

        resource.ModifyResource(modifier);
    }

    private void CalculateResourceByRatio(int[] ratio, Resource resource)
    {
        ResourceModel resourceModel = ResourceModel.Instance;
        double finalValue = 0.0;
        float section = 0;

        // section is the sum of every ratio entry, including index 2, which only adds to the
        // divisor.
        for (int i = 0; i < ratio.Length; i++)
        {
            section += ratio[i];
        }

        // Each weight divided by section gives a share. With the shown arrays, index 2 is 0, so if
        // all four faction values equal v, the weighted sum is v.
        finalValue += (ratio[0] / section * resourceModel.GetResource("Progressives").Value);
        finalValue += (ratio[1] / section * resourceModel.GetResource("Socialists").Value);
        finalValue += (ratio[3] / section * resourceModel.GetResource("Conservatives").Value);
        finalValue += (ratio[4] / section * resourceModel.GetResource("Capitalists").Value);

        // The cubic maps 0 to 0, 50 to about 50.99 and 100 to about 100.13. The int cast then
        // truncates these to 0, 50 and 100.
        finalValue = 0.05666667 * finalValue + 0.02908 * Math.Pow(finalValue, 2) - 0.0001963333 * Math.Pow(finalValue, 3);

        resource.SetResource((int)finalValue);
    }

    private void DebugModifiers(Modifier[] modifiers)
    {
        ResourceModel resourceModel = ResourceModel.Instance;

        Resource progressives = resourceModel.GetResource("Progressives");
        Resource socialists = resourceModel.GetResource("Socialists");
        Resource conservatives = resourceModel.GetResource("Conservatives");
        Resource capitalists = resourceModel.GetResource("Capitalists");

        Debug.Log("Debug Modifiers: \n" +
            modifiers[0] + ":" + 
            modifiers[1] + ":" +
            modifiers[2] + ":" +
            modifiers[3] + ":" +
            modifiers[4] + "\n" +
            progressives.Name + ": " + progressives.Value + "\n" +
            socialists.Name + ": " + socialists.Value + "\n" +
            conservatives.Name + ": " + conservatives.Value + "\n" +
            capitalists.Name + ": " + capitalists.Value);
    }
}
