/*
 * Owns the six Resource objects, four faction values and two support values, plus the weight
 * arrays used to derive each support from the factions. Other scripts fetch them by name through
 * GetResource, which logs an error and returns null for any unknown name. Everything is created in
 * Start, so Instance stays null until then.
 */
using System;
using ReignsModels;
using UnityEngine;

public class ResourceModel : MonoBehaviour
{
    public static ResourceModel Instance { get; private set; }
    Resource progressives, conservatives, capitalists, socialists;
    Resource populationSupport, politicalSupport;
    public int[] RatioPopulation { get; private set; }
    public int[] RatioPolitics { get; private set; }

    // Start is called before the first frame update
    void Start()
    {
        Instance = this;
        progressives = new Resource("Progressives", 50, 0, 100);
        conservatives = new Resource("Conservatives", 50, 0, 100);
        capitalists = new Resource("Capitalists", 50, 0, 100);
        socialists = new Resource("Socialists", 50, 0, 100);

        populationSupport = new Resource("Population", 50, 0, 100);
        politicalSupport = new Resource("Political", 50, 0, 100);

        // Each array has five weights. The derivation in ResourceController reads indices 0, 1, 3
        // and 4, and index 2 is 0 in both arrays, so it only counts in the divisor.
        RatioPopulation = new int[] { 2, 14, 0, 5, 2 };
        RatioPolitics = new int[] { 1, 2, 0, 9, 6 };
    }

    public Resource GetResource(string resourceName)
    {
        switch (resourceName)
        {
            case ("Progressives"):
                return progressives;

            case ("Conservatives"):
                return conservatives;

            case ("Capitalists"):
                return capitalists;

            case ("Socialists"):
                return socialists;

            case ("Population"):
                return populationSupport;

            case ("Political"):
                return politicalSupport;

            default:
                Debug.LogError("Invalid resource name!");
                return null;
        }
    }

    public void RegisterOnResourcesUpdateCb(Action<Resource> callback)
    {
        // Only the four factions get the callback; the two supports are not watched, so the
        // game-over check ignores them.
        progressives.RegisterOnUpdateCb(callback);
        conservatives.RegisterOnUpdateCb(callback);
        capitalists.RegisterOnUpdateCb(callback);
        socialists.RegisterOnUpdateCb(callback);
    }

    public void UnregisterOnResourcesUpdateCb(Action<Resource> callback)
    {
        progressives.UnregisterOnUpdateCb(callback);
        conservatives.UnregisterOnUpdateCb(callback);
        capitalists.UnregisterOnUpdateCb(callback);
        socialists.UnregisterOnUpdateCb(callback);
    }

    public void DebugResources()
    {
        Debug.Log(progressives.Value + " / "
            + conservatives.Value + " /  / "
            + capitalists.Value + " / "
            + socialists.Value);
    }
}
