using System;
using System.IO;
using System.Linq;
using ReignsModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game through the host, as a person would drive it, in a persistent data folder
/// of its own; the engine stand-in is reset first, as a new process would be.
/// </summary>
public sealed class Play
{
    public readonly StringWriter Output = new StringWriter();
    public readonly string DataPath;
    Host host;

    public Play(string dataPath = null, string scene = Scenes.Main, int seed = 7)
    {
        var root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "CardGame.sln"))) root = Path.GetDirectoryName(root);
        Directory.SetCurrentDirectory(root);
        DataPath = dataPath ?? Directory.CreateTempSubdirectory("game-test").FullName;
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", DataPath);
        Engine.Reset();
        Engine.Out = Output;
        UnityEngine.Random.InitState(seed);
        host = new Host(scene);
    }

    /// <summary>Runs typed commands and returns what they printed.</summary>
    public string Do(params string[] commands)
    {
        int from = Output.GetStringBuilder().Length;
        foreach (var command in commands) host.Execute(command);
        return Output.ToString().Substring(from);
    }

    public void StartGame() => Do("click Start Game Button", "wait 2.5");

    public static Transform Canvas => GameObject.Find("Canvas").transform;
    public static string Text(string path) => Canvas.Find(path).GetComponent<Text>().text;
    public static bool Flag(string name) => Canvas.GetComponent<Animator>().GetBool(name);
    public static Card Front => QueueModel.Instance.GetCurrentCard();
    public static PlayerSave10112 Save => PlayerModel.Instance.Save;
    public static Resource Faction(string name) => ResourceModel.Instance.GetResource(name);

    /// <summary>Puts the named card of an available deck right behind the front card, then answers the
    /// front card (tutorial or not) so that the named one comes to the front, face up.</summary>
    public Card Bring(string deckName, string cardName, string answerFront = "right")
    {
        var deck = DeckModel.Instance.GetAvailableDeck(deckName);
        var card = deck.GetCard(cardName);
        if (card == null || QueueModel.Instance.IsCardOnQueue(card))
            card = DeckController.Instance.ParseCard(DeckModel.Instance.RetrieveCardJson(cardName), deck);
        QueueController.Instance.AddCardToQueueAsFirst(card);
        Do(answerFront, "wait 1");
        Assert.Equal(cardName, Front.Name);
        return card;
    }

    public int ErrorCount => Engine.Errors;
    public bool Said(string line) => Output.ToString().Split('\n').Any(l => l.TrimEnd() == line);
}
