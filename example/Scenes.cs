using System.Collections.Generic;
using System.Reflection;
using PixelBattleText;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The two scenes, built in code as Unity would load them from scene files: each script placed once and
/// its fields set as Unity's loader sets them; prefabs are kept out of the scene until instantiated.
/// </summary>
public static class Scenes
{
    /// <summary>The leaderboard server's address, set in LevelSelectScene as a scene would.</summary>
    public static string ServerUrl;

    public static void Register()
    {
        EngineHost.Layers.Add("Word");
        EngineHost.RegisterScene("LevelSelectScene", LevelSelect);
        EngineHost.RegisterScene("SampleScene", Sample);
    }

    private static void LevelSelect()
    {
        CameraObject("Main Camera", 0, "MainCamera");
        RectTransform canvas = Ui("Canvas", null, 0, 0, 1080, 1920);
        canvas.gameObject.AddComponent<Canvas>();
        RectTransform rotating = Ui("Rotating Background", canvas, 0, 0, 1500, 1500);
        rotating.gameObject.AddComponent<Image>();
        bgmove mover = rotating.gameObject.AddComponent<bgmove>();
        mover.speed = 10;
        mover.BG = rotating.gameObject;
        Ui("Black Background", canvas, 0, 0, 0, 0).gameObject.AddComponent<InfiniteBlackBackground>();

        LevelSelectManager levels = new GameObject("Level Select").AddComponent<LevelSelectManager>();
        RectTransform list = Ui("LevelList", canvas, 0, 300, 800, 200);
        ScrollRect scroll = list.gameObject.AddComponent<ScrollRect>();
        scroll.viewport = Stretch(Ui("Viewport", list, 0, 0, 0, 0));
        scroll.content = Ui("Content", scroll.viewport, 0, 0, 800, 0);
        scroll.content.anchorMin = scroll.content.anchorMax = scroll.content.pivot = new Vector2(0.5f, 1f);
        Set(list.gameObject.AddComponent<WavyVerticalLayoutGroup>(), "waveCurve", AnimationCurve.EaseInOut(0, 0, 1, 1));
        list.gameObject.AddComponent<ScrollSnapHelper>().contentPanel = scroll.content;

        LeaderboardManager board = Ui("Leaderboard", canvas, 0, -500, 1000, 600).gameObject.AddComponent<LeaderboardManager>();
        Set(board, "ServerUrl", ServerUrl);
        RectTransform namePanel = Ui("Name Panel", board.transform, 0, 0, 1000, 600);
        Set(board, "nameInputPanel", namePanel.gameObject);
        Set(board, "nameInputField", Ui("NameInput", namePanel, 0, 100, 600, 80).gameObject.AddComponent<TMP_InputField>());
        Set(board, "submitNameButton", Btn("Save Name", namePanel, 0, 0, "Save", null));
        Set(board, "nameErrorText", Text("Name Error", namePanel, 0, -100, ""));
        RectTransform boardPanel = Ui("Leaderboard Panel", board.transform, 0, 0, 1000, 600);
        Set(board, "leaderboardPanel", boardPanel.gameObject);
        Set(board, "submitScoreButton", Btn("Submit Score", boardPanel, -250, 250, "Submit", null));
        Set(board, "refreshButton", Btn("Refresh", boardPanel, 250, 250, "Refresh", null));
        Set(board, "statusText", Text("Status", boardPanel, 0, 170, ""));
        RectTransform entries = Ui("Entries", boardPanel, 0, -80, 1000, 400);
        ScrollRect entryScroll = entries.gameObject.AddComponent<ScrollRect>();
        entryScroll.viewport = Stretch(Ui("Viewport", entries, 0, 0, 0, 0));
        entryScroll.content = Ui("Entry List", entryScroll.viewport, 0, 0, 0, 400);
        GridLayoutGroup grid = entryScroll.content.gameObject.AddComponent<GridLayoutGroup>();
        grid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
        grid.constraintCount = 2;
        grid.cellSize = new Vector2(300, 60);
        grid.spacing = new Vector2(10, 10);
        grid.padding = new RectOffset { left = 10, right = 10, top = 10, bottom = 10 };
        entryScroll.content.gameObject.AddComponent<GridContentAutoWidth>().grid = grid;
        entries.gameObject.AddComponent<DisableGridWhileDragging>().grid = grid;
        Set(board, "scoreEntryContainer", entryScroll.content);
        RectTransform entry = Ui("Entry", null, 0, 0, 300, 60);
        Text("Text", entry, 0, 0, "");
        Set(board, "scoreEntryPrefab", EngineHost.Prefab(entry.gameObject));
        RectTransform errorPanel = Ui("Error Panel", board.transform, 0, 0, 1000, 600);
        Set(board, "errorPanel", errorPanel.gameObject);
        Set(board, "errorText", Text("Error Text", errorPanel, 0, 100, ""));
        Set(board, "closeErrorButton", Btn("Close", errorPanel, 0, -100, "Close", null));

        link links = new GameObject("Links").AddComponent<link>();
        Btn("Link", canvas, -300, -880, "Visit", links.OpenLink);
        Btn("Quit", canvas, 300, -880, "Quit", links.Close);

        Image fade = Stretch(Ui("Fade", canvas, 0, 0, 0, 0)).gameObject.AddComponent<Image>();
        fade.color = Color.black;
        fade.gameObject.AddComponent<Fadeout>();

        RectTransform button = Ui("Level Button", null, 0, 0, 600, 150);
        button.gameObject.AddComponent<Image>();
        LevelButton levelButton = button.gameObject.AddComponent<LevelButton>();
        Set(levelButton, "button", button.gameObject.AddComponent<Button>());
        Set(levelButton, "levelText", Text("Label", button, 0, 0, ""));
        Set(levelButton, "lockIcon", Ui("Lock", button, 250, 0, 60, 60).gameObject);
        Set(levelButton, "fadeImage", fade);
        Set(levels, "levelButtonPrefab", EngineHost.Prefab(button.gameObject));
        Set(levels, "contentContainer", scroll.content);
    }

    private static void Sample()
    {
        GameObject mainCamera = CameraObject("Main Camera", 0, "MainCamera");
        GameObject followCamera = CameraObject("Follow Camera", 3, "Untagged");
        followCamera.AddComponent<CameraController>().targetToFollow = mainCamera.transform;
        TowerCameraController towerCamera = mainCamera.AddComponent<TowerCameraController>();
        CameraShaker shaker = mainCamera.AddComponent<CameraShaker>();

        RectTransform canvas = Ui("Canvas", null, 0, 0, 1080, 1920);
        canvas.gameObject.AddComponent<Canvas>();
        RectTransform background = Ui("Background", canvas, 0, 0, 1080, 4000);
        background.gameObject.AddComponent<Image>();
        Image overlay = Stretch(Ui("Darkness Overlay", canvas, 0, 0, 0, 0)).gameObject.AddComponent<Image>();
        overlay.color = Color.black;
        TextMeshProUGUI levelText = Text("Level Text", canvas, 0, 850, "");
        TextMeshProUGUI wordText = Text("Current Word Text", canvas, 0, 750, "");
        Button pauseButton = Btn("Pause Button", canvas, 450, 850, "Pause", null);
        RectTransform pausePanel = Ui("Pause Panel", canvas, 0, 0, 800, 600);
        Button resume = Btn("Resume", pausePanel, 0, 0, "Resume", null);
        Button menu = Btn("Menu", canvas, -450, 850, "Menu", null);
        RectTransform loadingPanel = Ui("Loading Panel", canvas, 0, 0, 800, 200);
        Slider progress = Ui("Progress", loadingPanel, 0, 0, 600, 40).gameObject.AddComponent<Slider>();
        loadingPanel.gameObject.SetActive(false);
        RectTransform endingPanel = Ui("Ending Panel", canvas, 0, 0, 1000, 1600);
        TextMeshProUGUI storyText = Text("Story Text", endingPanel, 0, 300, "");
        TextMeshProUGUI revealText = Text("Reveal Text", endingPanel, 0, -300, "");
        Button restart = Btn("Restart", endingPanel, 0, -600, "Restart", null);
        restart.gameObject.SetActive(false);

        Transform tower = new GameObject("Tower").transform;
        GameObject ground = World("Ground", 0, -0.25f);
        ground.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.5f);
        GameObject voidFloor = World("Void", 0, -10f);
        voidFloor.AddComponent<BoxCollider2D>().size = new Vector2(40f, 1f);
        voidFloor.tag = "Void";
        SpriteRenderer backdrop = World("Scenery", 0, 0).AddComponent<SpriteRenderer>();

        GameObject managerObject = new GameObject("Game Manager");
        GloomTowerManager manager = managerObject.AddComponent<GloomTowerManager>();
        SmoothBackgroundScroller scroller = managerObject.AddComponent<SmoothBackgroundScroller>();
        // Each list keeps an empty slot before its target, as the inspector allows.
        Set(scroller, "targetRectTransforms", new List<RectTransform> { null, background });
        Set(scroller, "targetSpriteRenderers", new List<SpriteRenderer> { null, backdrop });
        ExampleTextManager effects = new GameObject("Text Effects").AddComponent<ExampleTextManager>();
        effects.pyro = new[] { Named(new TextAnimation(), "pyro rise"), Named(new TextAnimation(), "pyro burst"), Named(new TextAnimation(), "pyro shake") };
        AtmosphereController atmosphere = new GameObject("Atmosphere").AddComponent<AtmosphereController>();
        atmosphere.darknessOverlay = overlay;
        atmosphere.shadowParticles = World("Shadow Particles", 0, 0).AddComponent<ParticleSystem>();
        EndingScreen ending = new GameObject("Ending Screen").AddComponent<EndingScreen>();
        ending.endingPanel = endingPanel.gameObject;
        ending.storyText = storyText;
        ending.revealText = revealText;
        ending.restartButton = restart;
        restart.onClick.AddListener(ending.OnRestartClicked);
        Pause pause = new GameObject("Pause").AddComponent<Pause>();
        pause.pausePanel = pausePanel.gameObject;
        pause.resumeButton = resume;
        pauseButton.onClick.AddListener(pause.Pausee);
        SceneLoader loader = new GameObject("Scene Loader").AddComponent<SceneLoader>();
        loader.loadingPanel = loadingPanel.gameObject;
        loader.progressBar = progress;
        menu.onClick.AddListener(() => loader.LoadSceneAsyncByName("LevelSelectScene"));

        GameObject word = EngineHost.Prefab(new GameObject("Word Block"));
        word.AddComponent<SpriteRenderer>().sprite = new Sprite();
        word.AddComponent<BoxCollider2D>();
        word.AddComponent<Rigidbody2D>();
        word.AddComponent<WordBlock>().collisionSounds = new List<AudioClip> { Named(new AudioClip(), "hit 1"), Named(new AudioClip(), "hit 2"), Named(new AudioClip(), "hit 3") };
        TextMeshPro wordLabel = World("Text", 0, 0, word.transform).AddComponent<TextMeshPro>();
        wordLabel.fontSize = 0.6f;
        GameObject wordBackdrop = World("Backdrop", 0, 0, word.transform);
        wordBackdrop.AddComponent<SpriteRenderer>().sprite = new Sprite();
        wordBackdrop.AddComponent<SpriteFollowTextSize>().textTarget = wordLabel;

        manager.backgroundScroller = scroller;
        manager.CameraShaker = shaker;
        manager.spawnOffsetAboveTower = 4f;
        manager.levelText = levelText;
        manager.currentWordText = wordText;
        manager.towerContainer = tower;
        manager.wordBlockPrefab = word;
        manager.gameCamera = mainCamera.GetComponent<Camera>();
        Set(towerCamera, "towerContainer", tower);
        Set(towerCamera, "viewportTopPadding", 0.5f);
    }

    private static GameObject CameraObject(string name, float y, string tag)
    {
        GameObject go = World(name, 0, y);
        go.transform.position = new Vector3(0, y, -10);
        go.tag = tag;
        go.AddComponent<Camera>();
        return go;
    }

    private static GameObject World(string name, float x, float y, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    private static RectTransform Ui(string name, Transform parent, float x, float y, float width, float height)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent, false);
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    private static RectTransform Stretch(RectTransform rect)
    {
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = new Vector2(1, 1);
        return rect;
    }

    private static TextMeshProUGUI Text(string name, Transform parent, float x, float y, string text)
    {
        TextMeshProUGUI label = Ui(name, parent, x, y, 600, 80).gameObject.AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    private static Button Btn(string name, Transform parent, float x, float y, string label, UnityAction onClick)
    {
        RectTransform rect = Ui(name, parent, x, y, 300, 100);
        rect.gameObject.AddComponent<Image>();
        Button button = rect.gameObject.AddComponent<Button>();
        Text("Label", rect, 0, 0, label);
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    private static T Named<T>(T asset, string name) where T : Object
    {
        asset.name = name;
        return asset;
    }

    /// <summary>Sets a serialized field, private or public, as Unity's scene loader does.</summary>
    private static void Set(object target, string field, object value)
    {
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(target, value); return; }
        }
        throw new System.MissingFieldException(target.GetType().Name, field);
    }
}
