// The host's part: what the engine's scene files and prefabs would hold. It builds the scenes
// (objects, components, inspector values, prefabs) and registers them with the engine stand-in.
using System;
using System.IO;
using System.Reflection;
using GameAnalyticsSDK;
using ReignsModels;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// These names are the keys the builders are registered under and that Engine.LoadScene and
    /// SceneManager.LoadScene look up.
    /// </summary>
    public const string Main = "Main Scene", Game = "Game Scene", Profiler = "Profiler Scene";
    /// <summary>
    /// The order and spelling give the child names under ResourceBar, which the views, the markers
    /// and the host's screen print all look up.
    /// </summary>
    public static readonly string[] Factions = { "Progressives", "Conservatives", "Capitalists", "Socialists" };

    /// <summary>
    /// This must run before the first LoadScene, since a name with no builder throws there. The
    /// Host constructor calls it first.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene(Main, BuildMain);
        Engine.RegisterScene(Game, BuildGame);
        // The profiler scene holds only the two tool views and no canvas, so the host's screen
        // print stops after the scene name.
        Engine.RegisterScene(Profiler, () =>
        {
            var tools = new GameObject("Development Tools");
            tools.AddComponent<ProfilerView>();
            tools.AddComponent<QuestProfilerView>();
        });
    }

    /// <summary>
    /// The engine calls Awake on the objects made here only after this builder returns, so every
    /// field filled below is already in place when the scripts first run, whatever the order of
    /// creation.
    /// </summary>
    static void BuildMain()
    {
        new GameObject("PlayerModel").AddComponent<PlayerModel>();
        new GameObject("PlayerController").AddComponent<PlayerController>();
        new GameObject("ScoreModel").AddComponent<ScoreModel>();
        var sound = new GameObject("SoundView").AddComponent<SoundView>();
        sound.musics = new[] { Sound("Theme1", true), Sound("Theme2", true), Sound("Theme3", true), Sound("Theme4", true) };
        sound.effects = new[] { Sound("ButtonClick", false), Sound("Claps", false), Sound("Chatter", true) };
        // The prefab leaves the scene at once and its component is added afterwards. That
        // component gets no Awake until a copy is made.
        var analyticsPrefab = Engine.Asset(new GameObject("GameAnalytics"));
        analyticsPrefab.AddComponent<GameAnalytics>();
        // Reflection lets a private inspector field be filled, as the engine would from the scene
        // file.
        Set(new GameObject("AnalyticsController").AddComponent<AnalyticsController>(), "GameAnalyticsPrefab", analyticsPrefab);
        Set(new GameObject("MainMenuView").AddComponent<MainMenuView>(), "CardCover", CardCoverPrefab());
        new GameObject("TopMenuView").AddComponent<TopMenuView>();
        new GameObject("ScoreView").AddComponent<ScoreView>();
        new GameObject("ResourceTutorialView").AddComponent<ResourceTutorialView>();
        var gallery = new GameObject("Gallery");
        // In this scene the gallery components are added enabled, on one object of their own.
        Gallery(gallery, c => gallery.AddComponent(c));

        // The canvas is built after the views; this is safe because Awake waits for the whole
        // scene.
        var canvas = Canvas();
        Add<Text>(canvas, "Version Text");
        Add<Button>(canvas, "Facebook/Button");
        Add<Button>(canvas, "Start Game Button");
        // The host prints this as "Start Game Button/Text: Iniciar Mandato" once the scene is up.
        Add<Text>(canvas, "Start Game Button/Text").text = "Iniciar Mandato";
        Add<Button>(canvas, "Gallery Button");
        Add<Button>(canvas, "Credits Button");
        Add<Button>(canvas, "Privacy Policy Button");
    }

    /// <summary>The StartController enables the disabled behaviours one a frame, in this order.</summary>
    static void BuildGame()
    {
        var canvas = Canvas();
        var game = new GameObject("Game");
        game.AddComponent<StartController>();
        // A disabled behaviour still gets Awake at load, but the engine gives it no Start or
        // Update until something enables it.
        T Later<T>() where T : Behaviour
        {
            var behaviour = game.AddComponent<T>();
            behaviour.enabled = false;
            return behaviour;
        }

        Later<QueueModel>();
        Later<DeckModel>();
        Later<ResourceModel>();
        Later<TrendModel>();
        var cards = Later<CardModel>();
        // Each data set is read from Assets/CardData/<name>.json under the working directory; a
        // missing file throws while the scene builds.
        cards.PoliticianData = CardData("PoliticianData");
        cards.TrendData = CardData("TrendData");
        cards.EndData = CardData("EndData");
        cards.PopupData = CardData("PopupData");
        // Here the gallery components share the Game object and start disabled like the others, so
        // they wait their turn in the StartController's order.
        Gallery(game, type => { var b = (Behaviour)game.AddComponent(type); b.enabled = false; return b; });
        Later<DeckController>();

        var queue = Later<QueueView>();
        Set(queue, "CardCover", CardCoverPrefab());
        Set(queue, "CardPrefab", CardPrefab());
        // The cards are placed under this canvas node, whose last child the host reports as the
        // front card.
        Set(queue, "QueueGameObject", canvas.Find("Queue").gameObject);
        // The sprite names are what the host prints on "raised" lines, telling small dots from big
        // ones.
        Set(queue, "ResourceDotSmall", new Sprite { name = "small" });
        Set(queue, "ResourceDotBig", new Sprite { name = "big" });
        // This fills eight fields; for example "ProgressivesTipLeft" gets canvas
        // ResourceBar/Progressives/TipLeft.
        foreach (var faction in Factions)
            foreach (var side in new[] { "Left", "Right" })
                Set(queue, faction + "Tip" + side, canvas.Find("ResourceBar/" + faction + "/Tip" + side));

        var trend = Later<TrendView>();
        trend.ResourceBar = canvas.Find("ResourceBar");
        trend.SlowTrendPositiveIcon = new Sprite { name = "slow+" };
        trend.SlowTrendNegativeIcon = new Sprite { name = "slow-" };
        trend.RevealTrendPositiveIcon = new Sprite { name = "reveal+" };
        trend.RevealTrendNegativeIcon = new Sprite { name = "reveal-" };

        var resources = Later<ResourceView>();
        resources.progressivesRect = (RectTransform)canvas.Find("ResourceBar/Progressives");
        resources.conservativesRect = (RectTransform)canvas.Find("ResourceBar/Conservatives");
        resources.capitalistsRect = (RectTransform)canvas.Find("ResourceBar/Capitalists");
        resources.socialistsRect = (RectTransform)canvas.Find("ResourceBar/Socialists");
        resources.populationRect = (RectTransform)canvas.Find("ScoreBar/Population");
        resources.politicalRect = (RectTransform)canvas.Find("ScoreBar/Political");

        Later<ResourceController>();
        Later<AdView>();
        Later<TrendController>();
        Later<QueueController>();
        Later<ScoreController>();
    }

    /// <summary>
    /// Shared by both scenes; the add callback decides the owner object and whether the components
    /// start enabled. The Ending prefab carries an Image and a child Text for each copy.
    /// </summary>
    static void Gallery(GameObject owner, Func<Type, Component> add)
    {
        // GalleryController reads its own copy of EndData, separate from the one CardModel gets.
        add(typeof(GalleryModel));
        ((GalleryController)add(typeof(GalleryController))).endings = CardData("EndData");
        var ending = Engine.Asset(new GameObject("Ending"));
        ending.AddComponent<Image>();
        Add<Text>(ending.transform, "Text");
        ((GalleryView)add(typeof(GalleryView))).EndingPrefab = ending;
    }

    /// <summary>The canvas both scenes share, so the persistent views find what they look for in either.</summary>
    static Transform Canvas()
    {
        // The host's screen print lists the flags this Animator has set.
        var canvas = new GameObject("Canvas").transform;
        canvas.gameObject.AddComponent<Animator>();
        Node(canvas, "Background");
        Node(canvas, "Queue");
        // Node creates each missing parent, so "ResourceBar" and "ScoreBar/Population" get a
        // Button on the same object that later holds the bar parts.
        foreach (var button in new[] { "MenuBar/Quit Button", "MenuBar/Menu Button", "MenuBar/Info Button",
            "Top Menu/Quit Menu/Yes Button", "Top Menu/Quit Menu/No Button", "Top Menu/Options Menu/Back Button",
            "Top Menu/Options Menu/Options Button", "Top Menu/Options Menu/Gallery Button", "Top Menu/Control Options/Music Button",
            "Top Menu/Control Options/Effects Button", "Top Menu/Control Options/Back Button", "Top Menu/Gallery View/Close Button",
            "Top Menu/Credits View/Close Button", "ResourceBar", "ScoreBar/Population", "ScoreBar/Political", "Resource Tutorial" })
            Add<Button>(canvas, button);
        Add<Text>(canvas, "Top Menu/Options Menu/Card Cover/Text");
        // Each sound toggle gets both an on and an off image plus a label, for the options view to
        // switch between.
        foreach (var control in new[] { "Music Button", "Effects Button" })
        {
            Add<Image>(canvas, "Top Menu/Control Options/" + control + "/Sound-On");
            Add<Image>(canvas, "Top Menu/Control Options/" + control + "/Sound-Off");
            Add<Text>(canvas, "Top Menu/Control Options/" + control + "/Text");
        }
        Node(canvas, "Top Menu/Gallery View/Viewport/Content");
        Add<Text>(canvas, "Top Menu/Popup/Box/Text");
        Add<Text>(canvas, "ScoreBar/Score");
        foreach (var bar in new[] { "ResourceBar/Progressives", "ResourceBar/Conservatives", "ResourceBar/Capitalists",
            "ResourceBar/Socialists", "ScoreBar/Population", "ScoreBar/Political" })
        {
            // Each percent label starts at "50%" but inactive, so neither screen listing shows it
            // until a script activates it. The fill starts at the matching 0.5.
            var percent = Add<Text>(canvas, bar + "/Percent");
            percent.text = "50%";
            percent.gameObject.SetActive(false);
            Add<Image>(canvas, bar + "/Icon/Fill").fillAmount = 0.5f;
            Add<Image>(canvas, bar + "/Icon/Background");
            // Only the four faction bars get the trend and tip markers; the score bars have none.
            if (!bar.StartsWith("ResourceBar")) continue;
            // All three markers start at y 181, which the host's screen print counts as not
            // raised.
            foreach (var marker in new[] { "Trend", "TipLeft", "TipRight" })
                ((RectTransform)Add<Image>(canvas, bar + "/" + marker).transform).anchoredPosition = new Vector2(0, 181);
        }
        return canvas;
    }

    /// <summary>
    /// Each call makes a separate prefab, so MainMenuView and QueueView do not share one cover.
    /// </summary>
    static GameObject CardCoverPrefab()
    {
        var cover = Engine.Asset(new GameObject("Card Cover"));
        cover.AddComponent<Image>();
        return cover;
    }

    /// <summary>The card prefab; its Animator's clip events call EndFlip after "Flip" and Destroy after "Discard".</summary>
    static GameObject CardPrefab()
    {
        var card = Engine.Asset(new GameObject("Card"));
        var root = card.transform;
        var pivot = Node(root, "Card Pivot");
        var animator = pivot.gameObject.AddComponent<Animator>();
        // Setting the "Flip" trigger calls EndFlip 0.1 s later on every component of the pivot
        // object; "Discard" calls Destroy 0.5 s later.
        animator.AddClipEvent("Flip", 0.1f, "EndFlip");
        animator.AddClipEvent("Discard", 0.5f, "Destroy");
        // The reference points at the prefab root. Cloning remaps references into the copied tree,
        // so each card copy points at itself.
        pivot.gameObject.AddComponent<CardAnimationFunctions>().card = card;
        const string image = "Card Pivot/Card Scaler/Card Image/";
        Add<Image>(root, image + "Background");
        ((RectTransform)Add<Image>(root, image + "Politician").transform).sizeDelta = new Vector2(600, 700);
        Add<Text>(root, image + "Tips Pivot/LeftActionTxt");
        Add<Image>(root, image + "Tips Pivot/LeftActionTxt/AdIcon");
        Add<Text>(root, image + "Tips Pivot/RightActionTxt");
        Add<Image>(root, image + "Tips Pivot/RightActionTxt/AdIcon");
        Add<Image>(root, image + "Tips Pivot/ActionHelper");
        Add<Text>(root, "Character Name");
        Add<Text>(root, "Quote");
        return card;
    }

    /// <summary>
    /// The path is relative to the working directory, so the host must run from the folder holding
    /// Assets.
    /// </summary>
    static CardData CardData(string name) =>
        JsonUtility.FromJson<CardData>(File.ReadAllText(Path.Combine("Assets", "CardData", name + ".json")));

    static SoundView.Sound Sound(string name, bool loop) =>
        new SoundView.Sound { name = name, clip = new AudioClip { name = name }, loop = loop };

    /// <summary>The object at the path under root, made with its missing parents.</summary>
    static Transform Node(Transform root, string path)
    {
        // Existing children are reused and only missing ones are made, so many paths can share a
        // parent. "A/B/C" makes at most A, B and C once each.
        foreach (var part in path.Split('/'))
        {
            var child = root.Find(part);
            if (child == null)
            {
                child = new GameObject(part).transform;
                child.parent = root;
            }
            root = child;
        }
        return root;
    }

    /// <summary>
    /// On a path that already exists this adds another component to the same object instead of a
    /// new object.
    /// </summary>
    static T Add<T>(Transform root, string path) where T : Component => Node(root, path).gameObject.AddComponent<T>();

    /// <summary>Fills an inspector field, private [SerializeField] ones too.</summary>
    static void Set(object behaviour, string field, object value) =>
        behaviour.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(behaviour, value);
}
