/*
 * Exercises the game end to end through the Play host. Each test builds a Play, which boots the
 * game over a data folder: its own, or one handed in from an earlier Play to check what was saved.
 * It then feeds the game text commands through Do, such as clicks on canvas paths, waits in
 * seconds, swipes, drags and releases. Do returns what those commands wrote, while Output holds
 * everything written since boot. Assertions read output lines with a bracketed prefix, UI objects
 * found by slash path under Play.Canvas, and model singletons. Play.Save, Play.Front,
 * Play.Faction, Play.Text and Play.Flag are static, so they describe whichever game is running
 * now, not a given Play instance.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Linq;
using ReignsModels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One short test a job of ../shared/JOBS.md, driven through the host as a person would.</summary>
public class JobTests
{
    /// <summary>
    /// Counts lines equal to the given one across everything written since this Play booted, not
    /// just the last command, so a repeat anywhere in the session shows up.
    /// </summary>
    static int Count(Play play, string line) => play.Output.ToString().Split('\n').Count(l => l == line);

    /// <summary>
    /// Leaves a running game for the main menu: the quit button opens a confirm menu and Yes ends
    /// the game. The half-second wait gives the change to the main scene time to happen, which
    /// callers then assert.
    /// </summary>
    static void QuitToMenu(Play play) =>
        play.Do("click MenuBar/Quit Button", "click Top Menu/Quit Menu/Yes Button", "wait 0.5");

    [Fact]
    public void MainMenu()
    {
        var play = new Play();
        // Booting alone is expected to write the save file and both sound preferences, before any
        // command is issued.
        Assert.True(File.Exists(Path.Combine(play.DataPath, "playerInfo.dat")));
        Assert.True(PlayerPrefs.HasKey("music") && PlayerPrefs.HasKey("effects"));
        Assert.StartsWith("v", Play.Text("Version Text"));
        Assert.Equal("Iniciar Mandato", Play.Text("Start Game Button/Text"));
        Assert.Equal(10, Play.Canvas.Find("Background").childCount);
        // Assert.Single over the split output: the theme must start exactly once at boot.
        Assert.Single(play.Output.ToString().Split('\n'), l => l.StartsWith("[audio] play Theme"));

        play.StartGame();
        QuitToMenu(play);
        Assert.Equal(Scenes.Main, Engine.ActiveScene);
        // Returning from a game must not repeat the menu's start-up work: analytics initialize
        // stays at one line for the whole session, and the background still has 10 children rather
        // than a second set.
        Assert.Equal(1, Count(play, "[analytics] initialize"));
        Assert.Equal(10, Play.Canvas.Find("Background").childCount);
        // Exactly one click sound per click, counted only in the output of this command.
        Assert.Single(play.Do("click Start Game Button").Split('\n'), l => l == "[audio] play ButtonClick");
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void NewGame()
    {
        var play = new Play();
        Assert.Contains("[audio] play ButtonClick", play.Do("click Start Game Button"));
        // One second after the click the game is still on the main scene with every background
        // panel at x 0; one more second brings the game scene and the Claps sound.
        play.Do("wait 1");
        Assert.Equal(Scenes.Main, Engine.ActiveScene);
        Assert.All(Enumerable.Range(0, 10), i => Assert.Equal(0, ((RectTransform)Play.Canvas.Find("Background").GetChild(i)).anchoredPosition.x));

        Assert.Contains("[audio] play Claps", play.Do("wait 1"));
        Assert.Equal(Scenes.Game, Engine.ActiveScene);
        Assert.Equal("Tutorial", Play.Front.Name);
        Assert.Equal(3, QueueModel.Instance.GetQueueSize());
        Assert.Equal("Assessor", Play.Text("Queue/Tutorial/Character Name"));
        Assert.Equal("Entendi", Play.Text("Queue/Tutorial/Card Pivot/Card Scaler/Card Image/Tips Pivot/LeftActionTxt"));
        // The tutorial card's background takes its colour from the popup image data the card model
        // keeps for that card.
        Assert.Equal(CardModel.Instance.GetPopupImageData("Tutorial").BackgroundColor,
            Play.Canvas.Find("Queue/Tutorial/Card Pivot/Card Scaler/Card Image/Background").GetComponent<Image>().color);
        // A fresh term starts at month one with Progressives at 50%, and the NomeLimpo deck is
        // locked, so it is not offered as available.
        Assert.Equal("1º mês do Mandato", Play.Text("ScoreBar/Score"));
        Assert.Equal("50%", Play.Text("ResourceBar/Progressives/Percent"));
        Assert.True(DeckModel.Instance.IsDeckLocked("NomeLimpo"));
        Assert.Null(DeckModel.Instance.GetAvailableDeck("NomeLimpo"));
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void SwipeACard()
    {
        var play = new Play();
        play.StartGame();
        play.Do("left", "wait 1");
        var card = Play.Front;
        // A drag of 0.05 followed by a release is too small to answer: the same card object stays
        // in front.
        play.Do("drag 0.05", "release");
        Assert.Same(card, Play.Front);

        // Faction values and the month are read before the right swipe. Afterwards each change
        // must have the sign of the card's right modifier at the same index, so RightModifiers and
        // Scenes.Factions must list factions in the same order. Example: a modifier of -3 at index
        // 1 needs the second faction's value to drop.
        var before = Scenes.Factions.Select(f => Play.Faction(f).Value).ToArray();
        int month = ScoreModel.Instance.Score;
        play.Do("right");
        Assert.NotSame(card, Play.Front);
        for (int i = 0; i < 4; i++)
            Assert.Equal(System.Math.Sign((int)card.RightModifiers[i]), System.Math.Sign(Play.Faction(Scenes.Factions[i]).Value - before[i]));
        // The month goes up by exactly one when the card marks its right answer as raising the
        // score, and otherwise stays put.
        Assert.Equal(month + (card.ScoreIncreaseRight ? 1 : 0), ScoreModel.Instance.Score);

        var next = Play.Front;
        // A left swipe straight after the right one, with no wait between, leaves the newly shown
        // card in place. After a second the queue is back to three cards and the front card's
        // Quote object is active.
        play.Do("left");
        Assert.Same(next, Play.Front);
        play.Do("wait 1");
        Assert.Equal(3, QueueModel.Instance.GetQueueSize());
        Assert.True(Play.Canvas.Find("Queue/" + next.Name + "/Quote").gameObject.activeSelf);
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void AnswerTips()
    {
        var play = new Play();
        play.StartGame();
        // The checks after Bring expect the named card, CasamentoGay: 1, to be the front card.
        play.Bring("CasamentoGay", "CasamentoGay: 1");
        // Dragging right by 0.3 and waiting shows a raised line for each faction the right answer
        // would move, naming the faction, the TipRight side and a size; factions it leaves alone
        // get no line. Back at 0 nothing is raised, and at -0.3 the left answer's tips show.
        var screen = play.Do("drag 0.3", "wait 0.3", "screen");
        Assert.Contains("raised Progressives TipRight big", screen);
        Assert.Contains("raised Conservatives TipRight big", screen);
        Assert.DoesNotContain("raised Capitalists", screen);
        Assert.DoesNotContain("raised", play.Do("drag 0", "wait 0.3", "screen"));
        Assert.Contains("raised Progressives TipLeft small", play.Do("drag -0.3", "wait 0.3", "screen"));
        // Returning to 0 before the release leaves the card unanswered.
        play.Do("drag 0", "release");
        Assert.Equal("CasamentoGay: 1", Play.Front.Name);
    }

    [Fact]
    public void ResourceBars()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("CasamentoGay", "CasamentoGay: 1");
        play.Do("right", "wait 0.1");
        var up = Play.Canvas.Find("ResourceBar/Progressives/Icon/Fill").GetComponent<Image>();
        var down = Play.Canvas.Find("ResourceBar/Conservatives/Icon/Fill").GetComponent<Image>();
        // A tenth of a second after the right answer the bars are still moving: Progressives is
        // rising (green) and Conservatives falling (red). The fill must sit between its 0.5 start
        // and the new value over 100, less 0.005, so a bar that has already arrived fails the
        // check.
        Assert.Equal(Color.green, up.color);
        Assert.Equal(Color.red, down.color);
        Assert.InRange(up.fillAmount, 0.5f, Play.Faction("Progressives").Value / 100f - 0.005f);
        play.Do("wait 2");
        // Two seconds later the fill equals the value over 100 exactly, the percent text matches
        // the value, and the rising colour is gone.
        Assert.Equal(Play.Faction("Progressives").Value / 100f, up.fillAmount);
        Assert.Equal(Play.Faction("Conservatives").Value + "%", Play.Text("ResourceBar/Conservatives/Percent"));
        Assert.NotEqual(Color.green, up.color);
        // Setting 80 and then, 0.2 s into that animation, 30 retargets the bar: after three
        // seconds it rests at 0.3, not at 0.8.
        Play.Faction("Progressives").SetResource(80);
        play.Do("wait 0.2");
        Play.Faction("Progressives").SetResource(30);
        play.Do("wait 3");
        Assert.Equal(0.3f, up.fillAmount);

        // Driving one faction to 100 and another to 0 starts the Chatter sound, gives the full
        // bar's fill a red outline and puts an outline on the empty bar's background. Moving both
        // back to 50 stops Chatter within 11 seconds.
        Play.Faction("Socialists").SetResource(100);
        Play.Faction("Capitalists").SetResource(0);
        play.Do("wait 2");
        Assert.True(play.Said("[audio] play Chatter"));
        Assert.Equal(Color.red, Play.Canvas.Find("ResourceBar/Socialists/Icon/Fill").GetComponent<Outline>().effectColor);
        Assert.NotNull(Play.Canvas.Find("ResourceBar/Capitalists/Icon/Background").GetComponent<Outline>());
        Play.Faction("Socialists").SetResource(50);
        Play.Faction("Capitalists").SetResource(50);
        Assert.Contains("[audio] stop Chatter", play.Do("wait 11"));
    }

    [Fact]
    public void UnlockedDecks()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("DividasBrasileiros", "DividasBrasileiros: 1");
        // Answering DividasBrasileiros: 1 with left unlocks NomeLimpo at once: the deck becomes
        // available, the save lists it, a popup announces it and the NewDecks flag is set.
        play.Do("left");
        Assert.NotNull(DeckModel.Instance.GetAvailableDeck("NomeLimpo"));
        Assert.Contains("NomeLimpo", Play.Save.decksUnlocked);
        Assert.Equal("Novas cartas desbloqueadas!", Play.Text("Top Menu/Popup/Box/Text"));
        Assert.True(Play.Flag("NewDecks"));
        Assert.Equal(14, Play.Canvas.Find("Queue").childCount);
        play.Do("wait 3.5");
        Assert.Equal(1, Play.Canvas.Find("Queue").childCount);
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void GameOver()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("CasamentoGay", "CasamentoGay: 1");
        // With Progressives at 2, the left answer on CasamentoGay: 1 takes it to 0 rather than
        // below, and the next answer brings up the underflow ending card for that faction.
        Play.Faction("Progressives").SetResource(2);
        play.Do("left", "wait 1");
        Assert.Equal(0, Play.Faction("Progressives").Value);
        play.Do("right", "wait 1");
        Assert.Equal("UnderFlow Progressives: 1", Play.Front.Name);

        // Answering the ending card logs a failed game with the month reached and returns to the
        // main menu. A second Play over the same folder then finds the ending recorded in the save
        // and the game state no longer active.
        var said = play.Do("left", "wait 0.5");
        Assert.Contains("[analytics] progression Fail Game score " + ScoreModel.Instance.Score, said);
        Assert.Equal(Scenes.Main, Engine.ActiveScene);
        var saved = new Play(play.DataPath);
        Assert.Contains("UnderFlow Progressives: 1", Play.Save.endingsSeen);
        Assert.False(Play.Save.state.Active);
        Assert.Equal(0, play.ErrorCount + saved.ErrorCount);
    }

    [Fact]
    public void Reelection()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("Educacao", "Educacao: 1");
        // With the month set by hand to 40, the next answer turns on the reelection requirement
        // and a popup announces it; no trend is active, so the trend name is null.
        ScoreModel.Instance.Score = 40;
        play.Do("left");
        Assert.True(DeckModel.Instance.IsRequirementOn("reelection"));
        Assert.Equal("Chegou o momento da Reeleição!", Play.Text("Top Menu/Popup/Box/Text"));
        Assert.Null(TrendModel.Instance.ActiveTrend.name);
        play.Do("wait 3", "right", "wait 1");
        Assert.Equal("Reeleição", Play.Front.Name);

        // With every faction reset to 50, the left answer on the reelection card moves them to 45,
        // 57, 55 and 45 in Scenes.Factions order. It also makes the Segundo Mandato Conservador
        // deck available and keeps the game scene running.
        foreach (var faction in Scenes.Factions) Play.Faction(faction).SetResource(50);
        play.Do("left", "wait 1");
        Assert.Equal(new[] { 45, 57, 55, 45 }, Scenes.Factions.Select(f => Play.Faction(f).Value));
        Assert.NotNull(DeckModel.Instance.GetAvailableDeck("Segundo Mandato Conservador"));
        Assert.Equal(Scenes.Game, Engine.ActiveScene);
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void TwoTerms()
    {
        var play = new Play();
        play.StartGame();
        QuitToMenu(play);
        play.StartGame();
        play.Bring("Educacao", "Educacao: 1");
        // From month 95, the left answer and then the right one lead to the Dois Mandatos ending
        // card, queued exactly once in the save. Answering it logs a completed game at month 97
        // and records the ending.
        ScoreModel.Instance.Score = 95;
        play.Do("left", "wait 1", "right", "wait 1");
        Assert.Equal("Dois Mandatos", Play.Front.Name);
        Assert.Single(Play.Save.state.CardQueue, "Dois Mandatos");
        var said = play.Do("left", "wait 0.5");
        Assert.Contains("[analytics] progression Complete Game score 97", said);
        Assert.Contains("Dois Mandatos", Play.Save.endingsSeen);
        Assert.Equal(Scenes.Main, Engine.ActiveScene);
    }

    [Fact]
    public void Trends()
    {
        var play = new Play();
        // Raising timesPlayed to 2 before starting is what the test relies on to get an active
        // trend, whose own card then leads the queue.
        Play.Save.timesPlayed = 2;
        play.StartGame();
        var trend = TrendModel.Instance.ActiveTrend;
        Assert.Equal(trend.name, Play.Front.Name);
        Assert.Equal("Você " + trend.verb + "\n" + trend.name, Play.Front.Quote);
        // Each trend is expected to carry exactly one slow and one reveal modifier. The slow
        // faction's bar shows the slow+ icon, and the reveal faction's bar shows reveal+ or
        // reveal- by the sign of the modifier's value.
        var slow = trend.modifiers.Single(m => m.type == "slow");
        var reveal = trend.modifiers.Single(m => m.type == "reveal");
        Assert.Equal("slow+", Play.Canvas.Find("ResourceBar/" + slow.resourceName + "/Trend").GetComponent<Image>().sprite.name);
        Assert.Equal(reveal.value > 0 ? "reveal+" : "reveal-", Play.Canvas.Find("ResourceBar/" + reveal.resourceName + "/Trend").GetComponent<Image>().sprite.name);

        // A month-raising answer that leaves the slow faction neutral nudges it by 1 to value.
        var deck = slow.resourceName == "Capitalists" ? "RandomConservative" : "RandomCapitalist";
        // RandomConservative is used when Capitalists is the slow faction, and RandomCapitalist
        // otherwise. The slow faction's gain must lie between 1 and the modifier value, e.g. from
        // 1 to 3 for a value of 3.
        play.Bring(deck, deck + ": 2");
        int before = Play.Faction(slow.resourceName).Value;
        play.Do("left", "wait 1");
        Assert.InRange(Play.Faction(slow.resourceName).Value - before, 1, slow.value);

        // Maxing Socialists ends the trend: the live trend's name becomes null and the saved trend
        // name an empty string.
        Play.Faction("Socialists").SetResource(100);
        Assert.Null(TrendModel.Instance.ActiveTrend.name);
        Assert.Equal("", Play.Save.state.TrendName);
    }

    [Fact]
    public void SaveAndResume()
    {
        var play = new Play();
        Play.Save.timesPlayed = 2;
        play.StartGame();
        play.Bring("UberxTaxi", "UberxTaxi: 1");
        play.Do("left", "wait 1");
        // Snapshot of the running game before quitting: front card, month, faction values, trend,
        // available deck names and a copy of the per-deck seen counts.
        var front = Play.Front.Name;
        int month = ScoreModel.Instance.Score;
        var factions = Scenes.Factions.Select(f => Play.Faction(f).Value).ToArray();
        var trend = TrendModel.Instance.ActiveTrend.name;
        var decks = new List<string>();
        DeckModel.Instance.ForEachAvailableDeck(d => decks.Add(d.Name));
        var seen = new Dictionary<string, int>(Play.Save.timesSeenDeck);
        QuitToMenu(play);
        // With a game in progress the start button reads Continuar Mandato, and starting resumes
        // that game instead of opening a new term.
        Assert.Equal("Continuar Mandato", Play.Text("Start Game Button/Text"));

        play.StartGame();
        Assert.Equal(front, Play.Front.Name);
        Assert.Equal(month, ScoreModel.Instance.Score);
        Assert.Equal(factions, Scenes.Factions.Select(f => Play.Faction(f).Value));
        Assert.Equal(trend, TrendModel.Instance.ActiveTrend.name);
        Assert.Equal(3, QueueModel.Instance.GetQueueSize());
        Assert.Equal(3, Play.Save.state.CardQueue.Count);
        var live = new List<string>();
        DeckModel.Instance.ForEachAvailableDeck(d => live.Add(d.Name));
        // TrendDeck is left out on both sides, so only the other available decks must match after
        // the resume, in any order.
        Assert.Equal(decks.Where(d => d != "TrendDeck").OrderBy(d => d), live.Where(d => d != "TrendDeck").OrderBy(d => d));
        // Seen counts may have grown on resume but must not fall below the snapshot.
        Assert.All(seen, pair => Assert.True(Play.Save.timesSeenDeck[pair.Key] >= pair.Value));
        // The test expects UberxTaxi: reação to come up once the resumed front card is answered,
        // across the quit and resume.
        play.Do("right", "wait 1");
        Assert.Equal("UberxTaxi: reação", Play.Front.Name);
        play.Do("left", "wait 1", "right", "wait 1");
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void LegacySave()
    {
        // Writes an old-format save: a PlayerSave serialized with BinaryFormatter straight into
        // playerInfo.dat in a new temporary folder.
        var folder = Directory.CreateTempSubdirectory("game-test").FullName;
        var legacy = new PlayerSave { timesPlayed = 3, highestScore = 12 };
        legacy.timesSeenDeck["Ursal"] = 25;
        legacy.decksUnlocked.Add("NomeLimpo");
        legacy.decksTerminated.Add("LimpaLento");
        legacy.endingsSeen.Add("Dois Mandatos");
        using (var file = File.Create(Path.Combine(folder, "playerInfo.dat")))
            new BinaryFormatter().Serialize(file, legacy);

        // Loading it logs the convert warning and keeps the lists and timesPlayed; the Ursal seen
        // count of 25 is expected back as 5.
        var play = new Play(folder);
        Assert.Contains("[warning] Try convert Save", play.Output.ToString());
        Assert.Equal(new[] { "LimpaLento" }, Play.Save.decksTerminated);
        Assert.Equal(new[] { "NomeLimpo" }, Play.Save.decksUnlocked);
        Assert.Equal(5, Play.Save.timesSeenDeck["Ursal"]);
        Assert.Equal(3, Play.Save.timesPlayed);
        Assert.Equal(new[] { "Dois Mandatos" }, Play.Save.endingsSeen);
        Assert.Equal(0, play.ErrorCount);

        // A legacy save from before the endings: two terms played unlock that ending.
        legacy.endingsSeen = null;
        // A highestScore of 96 with no endings list is expected to yield the Dois Mandatos ending,
        // which the gallery then shows first.
        legacy.highestScore = 96;
        using (var file = File.Create(Path.Combine(folder, "playerInfo.dat")))
            new BinaryFormatter().Serialize(file, legacy);
        var older = new Play(folder);
        Assert.Equal(3, Play.Save.timesPlayed);
        Assert.Equal(new[] { "Dois Mandatos" }, Play.Save.endingsSeen);
        older.Do("click Gallery Button");
        Assert.Equal("Dois Mandatos", Play.Canvas.Find("Top Menu/Gallery View/Viewport/Content").GetChild(0).Find("Text").GetComponent<Text>().text);
        Assert.Equal(0, older.ErrorCount);
    }

    [Fact]
    public void QuitMenu()
    {
        var play = new Play();
        // No on the quit menu only closes it. From a game, Yes returns to the main menu; from the
        // main menu, Yes logs an app quit and sets Engine.QuitRequested.
        play.Do("click MenuBar/Quit Button");
        Assert.True(Play.Flag("Quit Menu"));
        play.Do("click Top Menu/Quit Menu/No Button");
        Assert.False(Play.Flag("Quit Menu"));

        play.StartGame();
        QuitToMenu(play);
        Assert.Equal(Scenes.Main, Engine.ActiveScene);
        play.Do("click MenuBar/Quit Button", "click Top Menu/Quit Menu/Yes Button");
        Assert.True(play.Said("[app] quit"));
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void Options()
    {
        var play = new Play();
        play.Do("click MenuBar/Menu Button");
        Assert.True(Play.Flag("Options Menu"));
        // The options card shows the highest score and reads it again each time the menu opens:
        // the new save gives the singular 1 mês, and setting highestScore to 7 gives 7 meses.
        Assert.Equal("Maior Mandato\n1 mês", Play.Text("Top Menu/Options Menu/Card Cover/Text"));
        play.Do("click Top Menu/Options Menu/Back Button");
        Assert.False(Play.Flag("Options Menu"));
        Play.Save.highestScore = 7;
        play.Do("click MenuBar/Menu Button");
        Assert.Equal("Maior Mandato\n7 meses", Play.Text("Top Menu/Options Menu/Card Cover/Text"));
    }

    [Fact]
    public void SoundControls()
    {
        var play = new Play();
        play.Do("click MenuBar/Menu Button", "click Top Menu/Options Menu/Options Button");
        Assert.True(Play.Flag("Control Menu"));
        // Music off stops the theme within five seconds and flips the button to its enable label
        // with the sound-off icon showing. With effects off, the back click plays no click sound.
        Assert.Contains("[audio] stop Theme", play.Do("click Top Menu/Control Options/Music Button", "wait 5"));
        Assert.Equal("Ativar Música", Play.Text("Top Menu/Control Options/Music Button/Text"));
        Assert.True(Play.Canvas.Find("Top Menu/Control Options/Music Button/Sound-Off").gameObject.activeSelf);
        Assert.False(Play.Canvas.Find("Top Menu/Control Options/Music Button/Sound-On").gameObject.activeSelf);
        play.Do("click Top Menu/Control Options/Effects Button");
        Assert.Equal("Ativar Som", Play.Text("Top Menu/Control Options/Effects Button/Text"));
        Assert.DoesNotContain("ButtonClick", play.Do("click Top Menu/Control Options/Back Button"));
        Assert.False(Play.Flag("Control Menu"));

        // A second Play over the same folder keeps both settings: the theme does not start at boot
        // and effects stay off. Turning music on plays the theme and stores 1 under the music key.
        var again = new Play(play.DataPath);
        Assert.DoesNotContain("[audio] play Theme", again.Output.ToString());
        Assert.Equal("Ativar Som", Play.Text("Top Menu/Control Options/Effects Button/Text"));
        Assert.Contains("[audio] play Theme", again.Do("click Top Menu/Control Options/Music Button"));
        Assert.Equal("Desativar Música", Play.Text("Top Menu/Control Options/Music Button/Text"));
        Assert.Equal(1, PlayerPrefs.GetInt("music"));

        // After a game and a return to the menu, the music button still toggles, now back to off.
        again.StartGame();
        QuitToMenu(again);
        again.Do("click Top Menu/Control Options/Music Button");
        Assert.Equal("Ativar Música", Play.Text("Top Menu/Control Options/Music Button/Text"));
    }

    [Fact]
    public void ResourceTutorial()
    {
        var play = new Play();
        play.StartGame();
        // Info opens the resource tutorial and closes the options menu opened just before it.
        // While the tutorial is open a left swipe is ignored and the front card stays.
        play.Do("left", "wait 1", "click MenuBar/Menu Button", "click MenuBar/Info Button");
        Assert.True(Play.Flag("Resource Tutorial"));
        Assert.False(Play.Flag("Options Menu"));
        var card = Play.Front;
        play.Do("left");
        Assert.Same(card, Play.Front);
        play.Do("click Resource Tutorial");
        Assert.False(Play.Flag("Resource Tutorial"));
        // Clicks on the resource bar or on the population score do not reopen it; a click on the
        // political score does.
        play.Do("click ResourceBar", "click ScoreBar/Population");
        Assert.False(Play.Flag("Resource Tutorial"));
        play.Do("click ScoreBar/Political");
        Assert.True(Play.Flag("Resource Tutorial"));
        // Once the tutorial is closed, swiping works again; from the main menu the info button
        // opens it too.
        play.Do("click Resource Tutorial", "left");
        Assert.NotSame(card, Play.Front);

        QuitToMenu(play);
        play.Do("click MenuBar/Info Button");
        Assert.True(Play.Flag("Resource Tutorial"));
    }

    [Fact]
    public void Gallery()
    {
        var first = new Play();
        // Endings are added to the first host's save and written with
        // PlayerController.Instance.Save, so the second Play reads them from disk.
        Play.Save.endingsSeen.AddRange(new[] { "UnderFlow Socialists: 1", "Dois Mandatos" });
        PlayerController.Instance.Save();

        var play = new Play(first.DataPath);
        play.Do("click Gallery Button");
        Assert.True(Play.Flag("Gallery"));
        var content = Play.Canvas.Find("Top Menu/Gallery View/Viewport/Content");
        var endings = Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i)).ToList();
        // The gallery lists nine slots: the two seen endings first, with Dois Mandatos ahead of
        // UnderFlow Socialists: 1 though it was added after it, then seven question marks. Slots
        // alternate between x -220 and 220, so the third starts a new row at y -700.
        Assert.Equal(new[] { "Dois Mandatos", "UnderFlow Socialists: 1" }.Concat(Enumerable.Repeat("?", 7)),
            endings.Select(e => e.Find("Text").GetComponent<Text>().text));
        Assert.Equal(new[] { -220f, 220f, -220f }, endings.Take(3).Select(e => ((RectTransform)e).anchoredPosition.x));
        Assert.Equal(-700f, ((RectTransform)endings[2]).anchoredPosition.y);
        play.Do("click Top Menu/Gallery View/Close Button");
        Assert.False(Play.Flag("Gallery"));
        play.Do("click MenuBar/Menu Button", "click Top Menu/Options Menu/Gallery Button");
        Assert.True(Play.Flag("Gallery"));
    }

    [Fact]
    public void Credits()
    {
        var play = new Play();
        play.Do("click Credits Button");
        Assert.True(Play.Flag("Credits"));
        play.Do("click Top Menu/Credits View/Close Button");
        Assert.False(Play.Flag("Credits"));
    }

    [Fact]
    public void FacebookAndPrivacyLinks()
    {
        var play = new Play();
        // Clicking the page button first opens the app link alone, with no web address in that
        // command's output; the web page follows one second later.
        var said = play.Do("click Facebook/Button");
        Assert.Contains("[url] fb://page/000000000000000", said);
        Assert.DoesNotContain("https://", said);
        Assert.Contains("[url] https://www.facebook.com/examplegamepage", play.Do("wait 1"));
        play.Do("click Privacy Policy Button", "wait 1");
        // Count runs over the whole session's output, where the privacy policy address must appear
        // twice after one click and a one-second wait.
        Assert.Equal(2, Count(play, "[url] https://studio.example/privacypolicy/index.html"));
    }

    [Fact]
    public void Ads()
    {
        var play = new Play();
        play.StartGame();
        play.Bring("FrasesFeitas", "FrasesFeitas: 1");
        // Path prefix of the answer tips on the front card. The ad icon shows only beside the
        // right answer, and taking that answer logs an ad video.
        const string tips = "Queue/FrasesFeitas: 1/Card Pivot/Card Scaler/Card Image/Tips Pivot/";
        Assert.True(Play.Canvas.Find(tips + "RightActionTxt/AdIcon").gameObject.activeSelf);
        Assert.False(Play.Canvas.Find(tips + "LeftActionTxt/AdIcon").gameObject.activeSelf);
        Assert.Contains("[ads] show video", play.Do("right"));
        Assert.Equal(0, play.ErrorCount);
    }

    [Fact]
    public void Analytics()
    {
        var play = new Play();
        // Starting a game logs the progression start. Each answer logs a design event named after
        // the card and the side, with RandomKleber-2: 1 reported as RandomKleber-2--1.
        Assert.Contains("[analytics] progression Start Game", play.Do("click Start Game Button", "wait 2.5"));
        Assert.Contains("[analytics] design Tutorial:Action:Left", play.Do("left", "wait 1"));
        play.Bring("RandomKleber-2", "RandomKleber-2: 1", "left");
        Assert.Contains("[analytics] design RandomKleber-2--1:Action:Right", play.Do("right"));
    }

    [Fact]
    public void PoliticianProfiles()
    {
        // Old .txt profiles in the Development folder, relative to the working directory, are
        // deleted first, so the checks see only files written by this boot of the profiling scene.
        // Two of the written profiles are checked: one for a given line followed by its card name
        // in parentheses, the other for its line count.
        foreach (var file in Directory.GetFiles("Development", "*.txt")) File.Delete(file);
        var play = new Play(scene: Scenes.Profiler);
        Assert.Contains("Presidente, vender a estatal de energia traria caixa imediato. (Privatizacao: 1)",
            File.ReadAllText("Development/Ministro da Economia.txt"));
        Assert.Equal(2, File.ReadAllLines("Development/Juiz Eleitoral.txt").Length);
        Assert.True(play.Said("[log] Politician Profiles made with success. Proceed to Development folder to check it."));
    }

    [Fact]
    public void QuestlineGraph()
    {
        File.Delete("Development/Quest-Profile.dgml");
        var play = new Play(scene: Scenes.Profiler);
        XNamespace dgml = "http://schemas.microsoft.com/vs/2009/dgml";
        var graph = XDocument.Load("Development/Quest-Profile.dgml");
        // Booting the profiling scene rewrites the graph file deleted above as DGML, which is
        // expected to hold 71 nodes.
        Assert.Equal(71, graph.Descendants(dgml + "Node").Count());
        // Each link is flattened to Source, " > ", Target, a space, then Label and Category with
        // no separator between them. A missing attribute casts to a null string and so adds
        // nothing to the text.
        var links = graph.Descendants(dgml + "Link").Select(l => (string)l.Attribute("Source") + " > " + (string)l.Attribute("Target") + " " + (string)l.Attribute("Label") + (string)l.Attribute("Category")).ToList();
        Assert.Contains("CasamentoGay: 1 > CasamentoGay: 2 (1/1)Sancionar/Vetar", links);
        Assert.Contains("Privatizacao: 1 > Privatizacao: 2b (1)(Add) Privatizar", links);
        Assert.Contains("UberxTaxi: 1 > UberxTaxi: reação (1)(React) Regular os aplicativos", links);
        Assert.Contains("DividasBrasileiros: 1 > NomeLimpo: 1 (Parameter) dividas", links);
        Assert.Contains("LimpaLento: 2 > LimpaLento: 1 (Terminate) LimpaLento", links);
        Assert.Contains("Agressivo: 2 > JogosVorazes: 1 (Terminate) JogosVorazes / (Terminate) JogosVorazes", links);
        Assert.Contains("Ursal: 1 > JogosVorazes: 1 (Close) JogosVorazes", links);
        Assert.Contains("Reeleição > Segundo Mandato Progressista: 1 (Parameter) reeleito-progressista", links);
        Assert.Contains("Reelection > Reeleição reelection", links);
        Assert.Equal(0, play.ErrorCount);
    }
}
