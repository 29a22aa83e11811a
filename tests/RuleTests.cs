/*
 * Checks the game's rules end to end. Each test builds a fresh Play, which resets the engine,
 * points persistent data at a new temporary folder and seeds the random generator with 7; the test
 * then starts a game and drives it with typed commands through Do. Assertions read the game's
 * singleton models directly through Play's static accessors (Save, Front, Faction), so state set
 * in one step is seen by the next. Tests run one at a time under the assembly-wide setting in
 * Play.cs. Bring forces a chosen card to the front, so a test does not depend on deck order, and
 * timed waits let queued steps finish before state is read.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ReignsModels;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: deck choice, input, modifiers, resources, unlocking, reelection, saves.</summary>
public class RuleTests
{
    [Fact]
    public void DeckChoiceTakesTheLeastSeenDeckFirst()
    {
        var play = new Play();
        // Every deck read is marked as seen 10 times and Ursal as seen 0 times, so Ursal is the
        // single least-seen deck for the chooser to pick after the tutorial.
        foreach (var deck in DeckController.decksToRead) Play.Save.timesSeenDeck[deck] = 10;
        Play.Save.timesSeenDeck["Ursal"] = 0;
        play.StartGame();
        // The second queue entry names the chosen deck and its first card, and choosing the deck
        // raises its count from 0 to 1.
        Assert.Equal(new[] { "Tutorial", "Ursal: 1" }, Play.Save.state.CardQueue.Take(2));
        Assert.Equal(1, Play.Save.timesSeenDeck["Ursal"]);
    }

    [Fact]
    public void MarkAsSeenPushesADeckBehindTheLeastSeen()
    {
        var play = new Play();
        Play.Save.timesSeenDeck["Tutorial"] = 4;
        play.StartGame();
        // The least-seen deck counts 0, so 4 becomes 4 + (4 - 0) + 1; a deck never seen starts at 1.
        Assert.Equal(9, Play.Save.timesSeenDeck["Tutorial"]);
        // The deck is read from the name before the colon, so "Ursal: 1" gives the key "Ursal".
        Assert.Equal(1, Play.Save.timesSeenDeck[Play.Save.state.CardQueue.ElementAt(1).Split(':')[0]]);
    }

    [Fact]
    public void ADragMustPassTheThresholdToAnswer()
    {
        var play = new Play();
        play.StartGame();
        // Drags of 0.09 and 0.11 bracket the answer threshold: the first leaves the tutorial at
        // the front, and the second answers it.
        play.Do("drag -0.09", "release");
        Assert.Equal("Tutorial", Play.Front.Name);
        play.Do("drag -0.11", "release");
        Assert.NotEqual("Tutorial", Play.Front.Name);
    }

    [Fact]
    public void NoAnswerWhileAMenuIsOpen()
    {
        var play = new Play();
        play.StartGame();
        // With the quit menu open, the left answer is ignored; after closing it with No, the open
        // main menu must block the answer too.
        play.Do("click MenuBar/Quit Button", "left");
        Assert.Equal("Tutorial", Play.Front.Name);
        play.Do("click Top Menu/Quit Menu/No Button", "click MenuBar/Menu Button", "left");
        Assert.Equal("Tutorial", Play.Front.Name);
    }

    [Fact]
    public void ParseModifiersFillsFiveSlotsAndReadsOnlyTwoStepsEachWay()
    {
        var play = new Play();
        play.StartGame();
        // The left modifiers map -2, -1, 1 and 2 to LOWEST, LOW, MORE and MOST, and the fifth slot
        // is padded with NEUTRAL; the right steps 3 and -3 are out of range and are dropped, so
        // every right slot stays NEUTRAL.
        var json = new CardJson { name = "x", leftModifiers = new[] { -2, -1, 1, 2 }, rightModifiers = new[] { 3, -3 }, leftActions = new CardAction(), rightActions = new CardAction() };
        var card = DeckController.Instance.ParseCard(json, DeckModel.Instance.GetAvailableDeck("Ursal"));
        Assert.Equal(new[] { Modifier.LOWEST, Modifier.LOW, Modifier.MORE, Modifier.MOST, Modifier.NEUTRAL }, card.LeftModifiers);
        Assert.Equal(Enumerable.Repeat(Modifier.NEUTRAL, 5), card.RightModifiers);
    }

    [Fact]
    public void AnAnswerMovesEachFactionByItsStepWithNoise()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("CasamentoGay", "CasamentoGay: 1");
        // All factions start at 50 so each change can be read off directly: 59 to 65 is a rise of
        // 9 to 15, 35 to 41 is a fall of the same size, and an untouched faction stays exactly 50.
        foreach (var faction in Scenes.Factions) Play.Faction(faction).SetResource(50);
        play.Do("right", "wait 1");
        Assert.InRange(Play.Faction("Progressives").Value, 59, 65);
        Assert.InRange(Play.Faction("Conservatives").Value, 35, 41);
        Assert.Equal(50, Play.Faction("Capitalists").Value);

        play.Bring("Privatizacao", "Privatizacao: 2b");
        foreach (var faction in Scenes.Factions) Play.Faction(faction).SetResource(50);
        // No wait follows this answer, so the change is applied on the answer itself; the ranges
        // 44 to 46 and 54 to 56 are smaller steps of 4 to 6.
        play.Do("right");
        Assert.InRange(Play.Faction("Progressives").Value, 44, 46);
        Assert.Equal(50, Play.Faction("Conservatives").Value);
        Assert.InRange(Play.Faction("Capitalists").Value, 54, 56);
    }

    [Fact]
    public void SupportsAreWeightedAndReshapedFromTheFactions()
    {
        var play = new Play();
        play.StartGame();
        // Only Socialists is pushed to 100 before the tutorial answer; the Population and
        // Political supports are then recomputed from the factions, giving 90 and 59 from this
        // start.
        Play.Faction("Socialists").SetResource(100);
        play.Do("left");
        Assert.Equal(90, Play.Faction("Population").Value);
        Assert.Equal(59, Play.Faction("Political").Value);
    }

    [Fact]
    public void ResourcesAreClampedAndReachTheirLimitAtEitherEnd()
    {
        // This check needs no Play. Adding 60 to 50 clamps to 100, the top limit; setting -5
        // clamps to 0, the bottom limit; a step up to 1 leaves the limit.
        var resource = new Resource("Progressives", 50);
        resource.ModifyResource(60);
        Assert.Equal(100, resource.Value);
        Assert.True(resource.IsLimitReached());
        resource.SetResource(-5);
        Assert.Equal(0, resource.Value);
        Assert.True(resource.IsLimitReached());
        resource.ModifyResource(1);
        Assert.False(resource.IsLimitReached());
    }

    [Fact]
    public void NoGameOverCardDuringTheReelectionMonths()
    {
        var play = new Play();
        play.StartGame();
        // At score 43 a faction driven to 0 queues no UnderFlow card. At 47, a ModifyResource of 0
        // is enough to recheck the bottom limit and queue it, so the check runs on every change
        // and not only on a move.
        ScoreModel.Instance.Score = 43;
        Play.Faction("Progressives").SetResource(0);
        Assert.DoesNotContain("UnderFlow Progressives: 1", Play.Save.state.CardQueue);
        ScoreModel.Instance.Score = 47;
        Play.Faction("Progressives").ModifyResource(0);
        Assert.Contains("UnderFlow Progressives: 1", Play.Save.state.CardQueue);
    }

    [Fact]
    public void LockedDecksOpenAtTheirExactCountAndOnlyStayUnlockedWhenMarked()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("Seguranca", "Seguranca: 1");
        play.Do("left");
        // After the left answer on Seguranca, JogosVorazes is still locked; it becomes available
        // only after the Agressivo answer and a 3.5 second wait.
        Assert.True(DeckModel.Instance.IsDeckLocked("JogosVorazes"));
        play.Do("wait 1");
        play.Bring("Agressivo", "Agressivo: 1");
        play.Do("right", "wait 3.5");
        Assert.NotNull(DeckModel.Instance.GetAvailableDeck("JogosVorazes"));
        play.Bring("DividasBrasileiros", "DividasBrasileiros: 1");
        play.Do("left", "wait 3.5", "right", "wait 1");
        // NomeLimpo is the only deck recorded in decksUnlocked; JogosVorazes was opened but not
        // marked, so it is absent.
        Assert.Equal(new[] { "NomeLimpo" }, Play.Save.decksUnlocked);

        play.Do("click MenuBar/Quit Button", "click Top Menu/Quit Menu/Yes Button", "wait 0.5");
        // Clearing Active makes the next start a new game rather than a resume. The unlock must
        // then come from decksUnlocked and the dividas requirement from the save, while
        // JogosVorazes is locked again.
        Play.Save.state.Active = false;
        play.StartGame();
        Assert.NotNull(DeckModel.Instance.GetAvailableDeck("NomeLimpo"));
        Assert.True(DeckModel.Instance.IsRequirementOn("dividas"));
        Assert.True(DeckModel.Instance.IsDeckLocked("JogosVorazes"));
    }

    [Fact]
    public void AClosedOrTerminatedDeckIsNotUnlocked()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("Ursal", "Ursal: 1");
        play.Do("left", "wait 1");
        // The Ursal left answer closes JogosVorazes; two crise increases and an explicit
        // CheckLockedDecks still leave the deck unavailable.
        Assert.True(DeckModel.Instance.IsDeckClosed("JogosVorazes"));
        DeckModel.Instance.IncreaseParameter("crise");
        DeckModel.Instance.IncreaseParameter("crise");
        DeckController.Instance.CheckLockedDecks();
        Assert.Null(DeckModel.Instance.GetAvailableDeck("JogosVorazes"));

        play.Bring("LimpaLento", "LimpaLento: 2");
        play.Do("right", "wait 1");
        // The right answer on LimpaLento: 2 terminates its deck, which is then listed in
        // decksTerminated and no longer available.
        Assert.Contains("LimpaLento", Play.Save.decksTerminated);
        Assert.Null(DeckModel.Instance.GetAvailableDeck("LimpaLento"));
    }

    [Fact]
    public void ALostReelectionEndsTheGame()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("Educacao", "Educacao: 1");
        ScoreModel.Instance.Score = 40;
        play.Do("left", "wait 3", "right", "wait 1");
        // With every faction at 20 before the deciding answer, the values after it, in
        // Scenes.Factions order, lose the reelection.
        foreach (var faction in Scenes.Factions) Play.Faction(faction).SetResource(20);
        // Do slices Output from its length before the call, so said holds only this answer's
        // output and not the earlier log.
        var said = play.Do("right", "wait 0.5");
        Assert.Equal(new[] { 42, 30, 30, 40 }, Scenes.Factions.Select(f => Play.Faction(f).Value));
        Assert.Contains("[analytics] progression Fail Game", said);
        Assert.Equal(Scenes.Main, Engine.ActiveScene);
    }

    [Fact]
    public void ReactionsComeNextAndAddedCardsJoinTheirDeck()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("UberxTaxi", "UberxTaxi: 1");
        // Answering left and then right brings this card's reaction straight to the front.
        play.Do("left", "wait 1", "right", "wait 1");
        Assert.Equal("UberxTaxi: reação", Play.Front.Name);
        play.Bring("Privatizacao", "Privatizacao: 1");
        play.Do("right", "wait 1");
        // The Privatizacao answer adds its card 2b to the deck, where GetCard can find it.
        Assert.NotNull(DeckModel.Instance.GetAvailableDeck("Privatizacao").GetCard("Privatizacao: 2b"));
        play.Bring("FrasesFeitas", "FrasesFeitas: 1");
        play.Do("left", "wait 1");
        // The left answer on FrasesFeitas sets the trend at once, and the next answer shows a card
        // named after it.
        Assert.Equal("Ordem e Tradição", TrendModel.Instance.ActiveTrend.name);
        play.Do("right", "wait 1");
        Assert.Equal("Ordem e Tradição", Play.Front.Name);
    }

    [Fact]
    public void RandomDecksRefillWithAnUnusedCardAndForgetAllButTheLastOnceAllAreUsed()
    {
        var play = new Play();
        play.StartGame();
        var deck = DeckModel.Instance.GetAvailableDeck("RandomSocialist");
        var answered = play.Bring("RandomSocialist", deck.GetFirstCard().Name).Name;
        play.Do("left", "wait 1");
        // RandomUsed holds only the answered card, and the card refilled at the end of the deck is
        // a different one.
        Assert.Equal(new[] { answered }, Play.Save.state.RandomUsed["RandomSocialist"]);
        Assert.NotEqual(answered, Play.Save.state.AvailableDecks["RandomSocialist"].Last.Value);

        var queue = QueueModel.Instance;
        // others holds the two names not yet used. Once others[0] is marked, others[1] is the only
        // new name left; marking it as well uses all three, so the list keeps only that last name.
        var others = new[] { "RandomSocialist: 1", "RandomSocialist: 2", "RandomSocialist: 3" }.Where(n => n != answered).ToList();
        queue.AddToRandomUsed(deck, others[0]);
        Assert.Equal(others[1], queue.GetNewRandomCardName(deck));
        queue.AddToRandomUsed(deck, others[1]);
        Assert.Equal(new[] { others[1] }, Play.Save.state.RandomUsed["RandomSocialist"]);

        // A random deck of one card gives that card again.
        var json = DeckModel.Instance.RetrieveDeckJson("RandomCapitalist");
        json.cards = json.cards.Take(1).ToArray();
        var single = DeckModel.Instance.GetAvailableDeck("RandomCapitalist");
        queue.AddToRandomUsed(single, json.cards[0].name);
        // The draw runs on a task with a 2 second limit, so a draw that never returns fails the
        // test instead of hanging it.
        var draw = Task.Run(() => queue.GetNewRandomCardName(single));
        Assert.True(draw.Wait(2000));
        Assert.Equal(json.cards[0].name, draw.Result);
    }

    [Fact]
    public void AResumedQueueIsRefilledAndTheNewCardIsSaved()
    {
        var play = new Play();
        play.StartGame();
        play.Do("left", "wait 1", "click MenuBar/Quit Button", "click Top Menu/Quit Menu/Yes Button", "wait 0.5");
        // A save with one card short, as one written while an answer was being taken.
        var state = Play.Save.state;
        // The questline count is lowered to match the removed card, so "Ursal: 2" would lower the
        // count under "Ursal".
        state.QuestsPerQuestline[state.CardQueue.Last.Value.Split(':')[0]]--;
        state.CardQueue.RemoveLast();
        play.StartGame();
        // Resuming refills the queue back to three cards, and three more answers must log no
        // errors.
        Assert.Equal(3, state.CardQueue.Count);
        play.Do("left", "wait 1", "left", "wait 1", "left", "wait 1");
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void ACardQueuedNextWhileATrendCardShowsIsSavedInFront()
    {
        var play = new Play();
        Play.Save.timesPlayed = 2;
        play.StartGame();
        play.Bring("UberxTaxi", "UberxTaxi: 1");
        TrendController.Instance.SetTrend("Onda Verde");
        QueueController.Instance.AddTrendCardToQueue();
        play.Do("left", "wait 1", "left", "wait 1");
        // The reaction queued while the trend card shows must lead the saved queue, so that after
        // quitting, the resumed game shows it first.
        Assert.Equal("UberxTaxi: reação", Play.Save.state.CardQueue.First.Value);
        play.Do("click MenuBar/Quit Button", "click Top Menu/Quit Menu/Yes Button", "wait 0.5");
        play.StartGame();
        Assert.Equal("UberxTaxi: reação", Play.Front.Name);
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void AnUnreadableSaveIsReplacedByANewOne()
    {
        var folder = Directory.CreateTempSubdirectory("game-test").FullName;
        // The file is not save data, so loading logs an error and a fresh save with timesPlayed 0
        // is used.
        File.WriteAllText(Path.Combine(folder, "playerInfo.dat"), "not a save");
        var play = new Play(folder);
        Assert.Contains("[error] Resetting save because", play.Output.ToString());
        Assert.Equal(0, Play.Save.timesPlayed);

        // A second Play on the same folder loads with no errors or warnings, so the replacement
        // save was written to the folder.
        var again = new Play(folder);
        Assert.Equal(0, again.ErrorCount);
        Assert.DoesNotContain("[warning]", again.Output.ToString());
    }
}
