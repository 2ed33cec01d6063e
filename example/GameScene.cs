using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

/// <summary>
/// Builds the "Game" scene in code, as its scene file would: the match manager and its UI, audio,
/// touch controls, ability button, camera, ball, goals, markers and the ten players of the two
/// default lineups.
/// </summary>
public static class GameScene
{
    private static readonly List<GameObject> roots = new List<GameObject>();

    public static void Build()
    {
        roots.Clear();

        // Audio
        GameObject audioGO = Root("AudioManager");
        AudioManager audio = audioGO.AddComponent<AudioManager>();
        audio.bgmSource = audioGO.AddComponent<AudioSource>();
        audio.sfxSource = audioGO.AddComponent<AudioSource>();
        audio.startMusicClip = Clip("MenuBGM", 30f);
        GameObject soundFX = SceneFile.Prefab("SoundFXObject");
        SceneFile.Set(audio, "soundFXObject", soundFX.AddComponent<AudioSource>());

        // UI
        GameObject canvasGO = Root("Canvas");
        Canvas canvas = canvasGO.AddComponent<Canvas>();

        GameObject inGameUI = Child("InGameUI", canvasGO);
        inGameUI.SetActive(false);
        TextMeshProUGUI matchTimeText = Child("MatchTime", inGameUI).AddComponent<TextMeshProUGUI>();
        TextMeshProUGUI team1PointsText = Child("Team1Points", inGameUI).AddComponent<TextMeshProUGUI>();
        TextMeshProUGUI team2PointsText = Child("Team2Points", inGameUI).AddComponent<TextMeshProUGUI>();

        CharInfoUIElement charInfo = Child("CharInfo", inGameUI).AddComponent<CharInfoUIElement>();
        SceneFile.Set(charInfo, "charName", Child("CharName", charInfo.gameObject).AddComponent<Text>());
        SceneFile.Set(charInfo, "charImage", Child("CharImage", charInfo.gameObject).AddComponent<Image>());
        SceneFile.Set(charInfo, "charIcon", Child("CharIcon", charInfo.gameObject).AddComponent<Image>());
        SceneFile.Set(charInfo, "charIcons", Sprites("icons/position", 4));

        GameObject panelInicio = Child("PanelInicio", canvasGO);
        Button startButton = Child("StartButton", panelInicio).AddComponent<Button>();

        GameObject panelReinicio = Child("PanelReinicio", canvasGO);
        panelReinicio.SetActive(false);
        GameOverUI gameOver = panelReinicio.AddComponent<GameOverUI>();
        GameObject title = Child("ResultTitle", panelReinicio);
        Child("Text", title).AddComponent<Text>();
        GameObject points = Child("ResultPoints", panelReinicio);
        Child("Text", points).AddComponent<Text>();
        SceneFile.Set(gameOver, "titleText", title);
        SceneFile.Set(gameOver, "pointsText", points);
        SceneFile.Set(gameOver, "BG", Child("BG", panelReinicio).AddComponent<Image>());
        SceneFile.Set(gameOver, "VictoryBG", Resources.Load<Sprite>("VictoryBG"));
        SceneFile.Set(gameOver, "DefeatBG", Resources.Load<Sprite>("DefeatBG"));
        var displays = new CustomAnimator[5];
        for (int i = 0; i < displays.Length; i++)
        {
            GameObject display = Child("Display" + (i + 1), panelReinicio);
            display.AddComponent<Image>();
            displays[i] = display.AddComponent<CustomAnimator>();
        }
        SceneFile.Set(gameOver, "Team", displays);

        GameObject jostic = Child("Jostic", canvasGO);
        GameObject buttons = Child("Buttons", canvasGO);
        PlayerTouchButtons touch = Root("PlayerTouchButtons").AddComponent<PlayerTouchButtons>();
        touch.joystickPlayer = Child("FixedJoystick", jostic).AddComponent<FixedJoystick>();
        touch.ShootBtn = Child("ShootBtn", buttons).AddComponent<Button>();
        touch.SwitchBtn = Child("SwitchBtn", buttons).AddComponent<Button>();
        touch.RunBtn = Child("RunBtn", buttons).AddComponent<Button>();

        GameObject specialBtn = Child("SpecialBtn", buttons);
        specialBtn.AddComponent<Button>();
        specialBtn.AddComponent<Habilidad>();
        Child("PanelHabilidad", canvasGO).SetActive(false);
        Root("CinemachineCamera").AddComponent<PlayableDirector>().duration = 3;

        GameObject suddenMsg = SceneFile.Prefab("SuddenMsg");
        suddenMsg.AddComponent<Text>();

        TiempoCancha tiempoCancha = Root("TiempoCancha").AddComponent<TiempoCancha>();

        // Ball and goals
        GameObject ballGO = Root("Ball", new Vector3(0f, 0.35f, 0f));
        ballGO.tag = "Ball";
        ballGO.AddComponent<Rigidbody>();
        SphereCollider ballCollider = ballGO.AddComponent<SphereCollider>();
        ballCollider.isTrigger = true;
        ballCollider.radius = 0.35f;
        ballGO.AddComponent<TrailRenderer>();
        TestBall ball = ballGO.AddComponent<TestBall>();
        ball.bounceSFX = Clip("Bounce", 0.3f);
        SceneFile.Set(ball, "FieldMarker", Root("BallMarker").transform);

        Transform team1Goal = Goal("Team1Goal", -18f);
        Transform team2Goal = Goal("Team2Goal", 18f);

        // Players: the two default lineups of TeamManager, one look for all.
        PlayerVisualsData visuals = Visuals();
        SoccerPlayer[] team1 = Team(true, visuals);
        SoccerPlayer[] team2 = Team(false, visuals);
        Marker("IconoJugador1", true);
        Marker("IconoJugador2", false);

        // Match manager
        MatchManager match = Root("MatchManager").AddComponent<MatchManager>();
        match.ball = ball;
        match.matchTimeText = matchTimeText;
        match.Team1 = team1;
        match.Team1PointsText = team1PointsText;
        match.Team1Goal = team1Goal;
        match.Team2 = team2;
        match.Team2PointsText = team2PointsText;
        match.Team2Goal = team2Goal;
        match.panelReinicio = panelReinicio;
        match.panelInicio = panelInicio;
        match.jostic = jostic;
        match.buttons = buttons;
        match.matchBGM = Clip("MatchBGM", 90f);
        match.kickSFX = Clip("Kick", 0.2f);
        match.goalSFX = Clip("Goal", 2f);
        match.startWhistleSFX = Clip("StartWhistle", 1f);
        match.whistleSFX = Clip("Whistle", 1.5f);
        match.countDownSFX = Clip("CountDown", 0.5f);
        SceneFile.Set(match, "inGameUI", inGameUI);
        SceneFile.Set(match, "tiempoCancha", tiempoCancha);
        SceneFile.Set(match, "suddenMsg", suddenMsg.AddComponent<SuddenMsg>());
        SceneFile.Set(match, "msgCanvas", canvas);
        SceneFile.Set(match, "charInfo", charInfo);

        startButton.onClick.AddListener(match.PrepareTeams);
        startButton.onClick.AddListener(match.PlayMatchBGM);
        startButton.onClick.AddListener(match.StartMatch);

        // As a loaded scene, every object wakes once all its values are in.
        foreach (GameObject root in roots) root.SetActive(true);
    }

    private static GameObject Root(string name, Vector3 position = default)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.transform.position = position;
        roots.Add(go);
        return go;
    }

    private static GameObject Child(string name, GameObject parent)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    private static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);

    private static Sprite[] Sprites(string path, int count)
    {
        var sprites = new Sprite[count];
        for (int i = 0; i < count; i++) sprites[i] = Resources.Load<Sprite>($"{path}{i}");
        return sprites;
    }

    private static Transform Goal(string name, float x)
    {
        GameObject goal = Root(name, new Vector3(x, 0f, 0f));
        goal.tag = "Goal";
        SphereCollider area = goal.AddComponent<SphereCollider>();
        area.isTrigger = true;
        area.radius = 3f;
        return goal.transform;
    }

    private static PlayerVisualsData Visuals()
    {
        var visuals = new PlayerVisualsData
        {
            playerAnimations = new[]
            {
                new CustomAnimation { name = "Idle", initialFrame = 0, duration = 4, fps = 8, loop = true },
                new CustomAnimation { name = "Run", initialFrame = 4, duration = 6, fps = 12, loop = true },
                new CustomAnimation { name = "RunBack", initialFrame = 10, duration = 6, fps = 12, loop = true },
                new CustomAnimation { name = "Tackle", initialFrame = 16, duration = 4, fps = 8 },
                new CustomAnimation { name = "Stunned", initialFrame = 20, duration = 4, fps = 8, loop = true },
                new CustomAnimation { name = "Shoot", initialFrame = 24, duration = 4, fps = 12 },
            },
            playerSkins = new[] { new PlayerSkin { sprites = Sprites("skins/default/", 28) } },
        };
        return visuals;
    }

    private static SoccerPlayer[] Team(bool isTeam1, PlayerVisualsData visuals)
    {
        GameObject roster = Root("TeamManager");
        SceneFile.Set(roster.AddComponent<TeamManager>(), "isteamplayer", isTeam1);
        roster.SendMessage("InicializarEquipoPorDefecto");
        List<PlayerCharacter> lineup = roster.GetComponent<TeamManager>().jugadores;
        roots.Remove(roster);
        Object.Destroy(roster);

        int players = LayerMask.NameToLayer("Players");
        var team = new SoccerPlayer[lineup.Count];
        for (int i = 0; i < team.Length; i++)
        {
            PlayerCharacter character = lineup[i];
            character.playerVisualsData = visuals;
            GameObject body = Root($"{(isTeam1 ? "Team1" : "Team2")}_{character.name}", new Vector3((isTeam1 ? -3f : 3f) * (i + 1), 0.5f, 0f));
            body.layer = players;
            SoccerPlayer player = body.AddComponent<SoccerPlayer>();
            player.character = character;
            player.isTeam1 = isTeam1;

            GameObject sprite = Child("Sprite", body);
            player.sr = sprite.AddComponent<SpriteRenderer>();
            SceneFile.Set(sprite.AddComponent<SoccerPlayerAnimController>(), "player", player);
            sprite.AddComponent<CustomAnimator>();
            team[i] = player;
        }
        return team;
    }

    private static void Marker(string name, bool isTeam1)
    {
        GameObject marker = Root(name, new Vector3(0f, 0.02f, 0f));
        iconojugador icon = marker.AddComponent<iconojugador>();
        icon.isTeam1 = isTeam1;
        icon.iconoCirculo = Child("Circulo", marker);
        icon.iconoTriangulo = Child("Triangulo", marker);
        icon.slider = Child("Stamina", marker).AddComponent<Slider>();
    }
}
