/*
 * Checks the screens and helper components one at a time. These are the result screen,
 * CustomAnimator's frame loop and queued one-shot, player animations and skin clamping, SuddenMsg
 * pop-ups and AudioManager. They also include the camera presentation, the card and roster
 * displays, the team layout on a UI field, SafeArea anchors, the dropdown sample and the 2D
 * chaser. Tests that need the match load it through Play, and the others start from Play.Empty and
 * build only the objects under test. Private fields are filled through SceneFile.Set, often while
 * the object is inactive, so its setup code sees them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using States = SoccerPlayer.PlayerStates;

public class ScreenTests
{
    /// <summary>
    /// Builds visuals data from the given animations and skin count, each skin holding 12 sprites
    /// loaded as skin{s}/{i}. Skin 2, frame 11 is therefore named skin2/11, and a test can tell
    /// which skin and frame a renderer shows.
    /// </summary>
    private static PlayerVisualsData Visuals(int skins, params CustomAnimation[] animations) => new PlayerVisualsData
    {
        playerAnimations = animations,
        playerSkins = Enumerable.Range(0, skins).Select(s => new PlayerSkin
        {
            sprites = Enumerable.Range(0, 12).Select(i => Resources.Load<Sprite>($"skin{s}/{i}")).ToArray(),
        }).ToArray(),
    };

    [Fact]
    public void ResultScreenShowsWinDrawAndLoss()
    {
        MatchManager match = Play.LoadGame();
        match.panelReinicio.SetActive(true);
        GameOverUI gameOver = match.panelReinicio.GetComponent<GameOverUI>();
        CustomAnimator[] displays = Enumerable.Range(1, 5).Select(i => GameObject.Find("Display" + i).GetComponent<CustomAnimator>()).ToArray();
        string Title() => GameObject.Find("ResultTitle").GetComponentInChildren<Text>().text;
        string Background() => GameObject.Find("BG").GetComponent<Image>().sprite.name;

        gameOver.SetGameOver(2, 1);
        Assert.Equal(("¡Victoria!", "VictoryBG"), (Title(), Background()));
        Assert.Equal("2-1", GameObject.Find("ResultPoints").GetComponentInChildren<Text>().text);
        Assert.Equal(match.Team1.Select(p => p.character), displays.Select(d => d.character));
        // A 2-1 result is a win: the victory title and background, the score, and the five
        // displays showing Team1's characters playing Idle.
        Assert.All(displays, d => Assert.Equal("Idle", d.currentAnimation.name));

        gameOver.SetGameOver(1, 1);
        Assert.Equal(("Empate", "VictoryBG"), (Title(), Background()));
        // A draw keeps the victory background but plays Stunned.
        Assert.All(displays, d => Assert.Equal("Stunned", d.currentAnimation.name));

        gameOver.SetGameOver(0, 2);
        Assert.Equal(("Derrota...", "DefeatBG"), (Title(), Background()));
        // A loss switches the background and the displays to Team2's characters.
        Assert.Equal(match.Team2.Select(p => p.character), displays.Select(d => d.character));
        Assert.All(displays, d => Assert.Equal("Idle", d.currentAnimation.name));
    }

    [Fact]
    public void CustomAnimatorLoopsBetweenItsFramesAndPlaysTheQueuedOneShotAfterTheTailToItsLastFrame()
    {
        Play.Empty();
        GameObject go = Play.Object("Sprite", typeof(SpriteRenderer), typeof(CustomAnimator));
        CustomAnimator animator = go.GetComponent<CustomAnimator>();
        animator.character = new PlayerCharacter
        {
            playerVisualsData = Visuals(1,
                new CustomAnimation { name = "Loop", initialFrame = 0, duration = 6, fps = 10, loop = true, loopFrom = 2, loopTo = 4 },
                new CustomAnimation { name = "Next", initialFrame = 10, duration = 2, fps = 10 }),
        };
        animator.PlayAnimation("Loop");

        var frames = new List<int>();
        for (int i = 0; i < 90; i++)
        {
            PlayerLoop.RunFrame();
            frames.Add(animator.frame);
        }
        Assert.Equal(new[] { 0, 1, 2, 3 }, frames.Take(30).Distinct());
        // At 60 ticks per second and 10 fps, each frame shows for 6 ticks. The first 30 ticks show
        // 0, 1, 2, 3 and then return to 2, and after that only 2 and 3 alternate, so the loop
        // wraps before frame 4.
        Assert.Equal(new[] { 2, 3 }, frames.Skip(30).Distinct().OrderBy(f => f));

        animator.PlayAnimation("Next");
        // Queuing Next does not switch animations at once.
        Assert.Equal("Loop", animator.currentAnimation.name);
        frames.Clear();
        while (animator.currentAnimation.name == "Loop")
        {
            PlayerLoop.RunFrame();
            frames.Add(animator.frame);
        }
        // Before switching, Loop plays its tail through frames 4 and 5, up to its last frame.
        Assert.Equal(new[] { 4, 5 }, frames.Distinct());
        frames.Clear();
        for (int i = 0; i < 30; i++)
        {
            PlayerLoop.RunFrame();
            frames.Add(animator.frame);
        }
        Assert.Equal(new[] { 10, 11 }, frames.Distinct());
        Assert.Equal(11, frames.Last());
        // Next then plays 10 and 11 and stays on 11 without looping. The renderer shows skin0/11,
        // so the animation frame indexes into the skin's sprites.
        Assert.Equal("skin0/11", go.GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void PlayerAnimationFollowsStateAndMovementAndSkinIsClamped()
    {
        MatchManager match = Play.StartMatch();
        SoccerPlayer striker = match.playerControl;
        CustomAnimator animator = striker.sr.GetComponent<CustomAnimator>();
        // The ball is moved off to one side before the runs.
        Play.PlaceBall(match.ball, new Vector3(-10f, 0.35f, 8f));

        Input.SetAxis("Vertical", 1f);
        Play.Seconds(0.2f);
        Assert.Equal("RunBack", animator.currentAnimation.name);
        Input.SetAxis("Vertical", 0f);
        Input.SetAxis("Horizontal", 1f);
        Play.Seconds(0.2f);
        // After 12 frames each, vertical +1 gives RunBack and horizontal +1 gives Run.
        Assert.Equal("Run", animator.currentAnimation.name);
        Input.SetAxis("Horizontal", 0f);

        foreach ((States state, string animation) in new[] { (States.Tackle, "Tackle"), (States.Stunned, "Stunned"), (States.Shoot, "Shoot"), (States.NoMove, "Idle") })
        {
            Play.SetState(striker, state);
            PlayerLoop.RunFrame();
            // Each state forced on the striker shows its animation after one frame.
            Assert.Equal(animation, animator.currentAnimation.name);
        }

        striker.character.playerVisualsData = Visuals(3, striker.character.playerVisualsData.playerAnimations);
        SoccerPlayerAnimController controller = striker.sr.GetComponent<SoccerPlayerAnimController>();
        controller.selectedSkin = 5;
        controller.SetSkin();
        PlayerLoop.RunFrame();
        // With three skins, selectedSkin 5 is clamped to the last index, 2, so the sprite comes
        // from skin2.
        Assert.StartsWith("skin2/", striker.sr.sprite.name);
    }

    [Fact]
    public void PopUpGrowsFadesAndDestroysItself()
    {
        Play.Empty();
        GameObject go = Play.Object("Msg", typeof(Text), typeof(SuddenMsg));
        go.GetComponent<SuddenMsg>().SetInitialData("3", 1f, 1f, 2f, 1f, 0f);
        Assert.Equal("3", go.GetComponent<Text>().text);

        Play.Seconds(0.5f);
        Assert.Equal(1.5f, go.transform.localScale.x, 1);
        // Over 30 frames the scale rises to 1.5 and alpha falls to 0.5, each checked to one
        // decimal.
        Assert.Equal(0.5f, go.GetComponent<Text>().color.a, 1);
        Time.timeScale = 0f;
        Play.Seconds(0.55f);
        // With timeScale at 0, 33 more frames still destroy the pop-up, so its timing runs on
        // unscaled time.
        Assert.True(go == null);
    }

    [Fact]
    public void AudioManagerPlaysMusicAndEffects()
    {
        MatchManager match = Play.LoadGame();
        AudioManager audio = AudioManager.Instance;
        Assert.Equal("MenuBGM", audio.bgmSource.clip.name);
        Assert.True(audio.bgmSource.isPlaying && audio.bgmSource.loop);

        // Asking again for the current track does not restart it: a one-second clip ends on time.
        AudioClip jingle = AudioClip.Create("Jingle", 44100, 1, 44100, false);
        // The jingle is 44100 samples at 44100 Hz, one second long. It is asked for again by name
        // after 36 frames, and it has stopped 30 frames later, 1.1 seconds in.
        audio.PlayAudio(jingle, false);
        Play.Seconds(0.6f);
        audio.PlayAudioIfNoPlaying(AudioClip.Create("Jingle", 44100, 1, 44100, false), false);
        Play.Seconds(0.5f);
        Assert.False(audio.bgmSource.isPlaying);

        audio.PlayAudioShot(match.kickSFX);
        // The kick effect plays on sfxSource.
        Assert.True(audio.sfxSource.isPlaying);

        audio.PlaySoundFXClip(match.goalSFX, new Vector3(18f, 0f, 0f));
        GameObject effect = GameObject.Find("SoundFXObject(Clone)");
        Assert.Equal(18f, effect.transform.position.x);
        Assert.True(effect.GetComponent<AudioSource>().isPlaying);
        Play.Seconds(1.9f);
        Assert.NotNull(GameObject.Find("SoundFXObject(Clone)"));
        Play.Seconds(0.2f);
        // PlaySoundFXClip spawns a SoundFXObject clone at the given point. The clone is still
        // present after 114 frames and gone by 126.
        Assert.Null(GameObject.Find("SoundFXObject(Clone)"));

        match.PlayMatchBGM();
        Assert.Equal("MatchBGM", audio.bgmSource.clip.name);
        audio.StopAudio();
        Assert.False(audio.bgmSource.isPlaying);
        // PlayMatchBGM switches the track, and StopAudio both stops the source and clears its
        // clip.
        Assert.Null(audio.bgmSource.clip);
    }

    [Fact]
    public void CameraPansLeftThenRightWithCinemachineOff()
    {
        Play.Empty();
        GameObject cinemachine = new GameObject("CinemachineCamera");
        Transform camera = new GameObject("Main Camera").transform;
        CameraController controller = Play.Object("CameraController", typeof(CameraController)).GetComponent<CameraController>();
        controller.cinemachineCameraGO = cinemachine;
        controller.mainCameraTF = camera;
        controller.leftStartPos = new Vector3(-10f, 5f, 0f);
        controller.leftEndPos = new Vector3(-4f, 5f, 0f);
        controller.rightStartPos = new Vector3(10f, 5f, 0f);
        controller.rightEndPos = new Vector3(4f, 5f, 0f);
        controller.moveDuration = 1f;
        // Each side pans 6 units over 1 second, with a 0.5-second pause between the sides.
        controller.pauseDuration = 0.5f;

        controller.StartPresentation();
        Assert.False(cinemachine.activeSelf);
        Play.Seconds(0.5f);
        // StartPresentation turns the Cinemachine object off. After 30 frames, half of
        // moveDuration, the camera is at -7, midway from -10 to -4.
        Assert.Equal(-7f, camera.position.x, 0);
        controller.StartPresentation();
        Play.Seconds(0.9f);
        // The second call does not restart the pan: 84 frames after the first call, the camera
        // rests at -4 during the pause.
        Assert.Equal(-4f, camera.position.x);
        Play.Seconds(0.6f);
        // At 120 frames in total, 0.5 seconds into the right pan, the camera is at 7, midway from
        // 10 to 4.
        Assert.Equal(7f, camera.position.x, 0);
        Play.Seconds(1.1f);
        Assert.True(cinemachine.activeSelf);
        // After 186 frames, the pan has ended at 4 and the Cinemachine object is back on.
        Assert.Equal(4f, camera.position.x);
    }

    /// <summary>
    /// Adds a named child carrying a Text, so the test can find it again by name.
    /// </summary>
    private static Text Label(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go.AddComponent<Text>();
    }

    [Fact]
    public void CardDisplayShowsOneCardAndPutsItIntoTeam1()
    {
        MatchManager match = Play.LoadGame();
        match.PrepareTeams();
        GameObject go = new GameObject("CardDisplay");
        TestCardDisplay display = go.AddComponent<TestCardDisplay>();
        foreach (string field in new[] { "nameText", "descriptionText", "positionText", "statsText", "rarityText" })
            SceneFile.Set(display, field, Label(go, field));
        SceneFile.Set(display, "bg", go.AddComponent<Image>());
        GameObject icons = new GameObject("Icons");
        for (int i = 0; i < 4; i++) new GameObject("Icon" + i).transform.SetParent(icons.transform);
        foreach (Transform icon in icons.transform) icon.gameObject.SetActive(false);
        // The display's text fields, its background image and four inactive icons are wired in by
        // field name.
        SceneFile.Set(display, "icons", icons);
        string Text(string field) => go.transform.Cast<Transform>().First(t => t.name == field).GetComponent<Text>().text;

        // The keeper card lists six stats with an average of 8.0: (6 + 6 + 6 + 6 + 12 + 12) / 6 =
        // 8, so baseDefense 99 is not counted for a keeper.
        var keeper = new PlayerCharacter { name = "Kiko", species = "Koala", position = SoccerPosition.GoalKeeper, rarity = CardRarity.Epic, baseShot = 6, baseSpeed = 6, baseDribble = 6, basePass = 6, baseReflexes = 12, baseReach = 12, baseDefense = 99 };
        display.MostrarCarta(keeper);
        Assert.Equal("Kiko\n[Koala]", Text("nameText"));
        Assert.Equal("Posición: GoalKeeper", Text("positionText"));
        Assert.Equal("Epic", Text("rarityText"));
        // The Epic rarity sets this background color.
        Assert.Equal(new Color(191 / 255f, 17 / 255f, 194 / 255f), go.GetComponent<Image>().color);
        Assert.Equal("TIR: 6/100\nVEL: 6/100\nREG: 6/100\nPAS: 6/100\nREF: 12/100\nALC: 12/100\nPromedio: 8.0/100", Text("statsText"));

        var striker = new PlayerCharacter { name = "Toro", species = "Toro de lidia", position = SoccerPosition.Striker, rarity = CardRarity.Mythic, baseShot = 10, baseDefense = 4, baseStamina = 10 };
        display.MostrarCarta(striker);
        Assert.Equal("Toro\n[Toro]", Text("nameText"));
        // For a striker, the stats end with DEF and RES and average 4.0: (10 + 0 + 0 + 0 + 4 + 10)
        // / 6 = 4. Only the first word of the species is shown.
        Assert.EndsWith("DEF: 4/100\nRES: 10/100\nPromedio: 4.0/100", Text("statsText"));
        // Only the fourth icon is active for a striker.
        Assert.Equal(new[] { false, false, false, true }, icons.transform.Cast<Transform>().Select(t => t.gameObject.activeSelf));

        // The striker takes the team 1 striker's place, laid out again in the formation.
        match.Team1[4].transform.position = new Vector3(5f, 0.5f, 5f);
        display.AgregarCartaAlEquipo();
        Assert.Same(striker, match.Team1[4].character);
        // AgregarCartaAlEquipo puts the card into Team1[4] and moves that player from (5, 0.5, 5)
        // back to its formation spot at x = -3.5.
        Assert.Equal(new Vector3(-3.5f, 0.5f, 0f), match.Team1[4].transform.position);
        // The card keeps its own speed, not the replaced member's.
        PlayerLoop.RunFrame();
        Assert.Equal(0f, striker.baseSpeed);
    }

    [Fact]
    public void RosterBuildsTheDefaultLineupsAndReplacesOrAppendsByPosition()
    {
        Play.Empty();
        GameObject go = new GameObject("TeamManager");
        go.SetActive(false);
        TeamManager team = go.AddComponent<TeamManager>();
        Image strikerSlot = go.AddComponent<Image>();
        SceneFile.Set(team, "delanteroSlot", strikerSlot);
        foreach (string text in new[] { "porteroText", "defensaText", "delanteroText" })
            SceneFile.Set(team, text, Label(go, text));
        var midTexts = new List<Text> { Label(go, "mid1"), Label(go, "mid2") };
        SceneFile.Set(team, "mediocampistaTexts", midTexts);
        SceneFile.Set(team, "mediocampistaSlots", new List<Image> { midTexts[0].gameObject.AddComponent<Image>(), midTexts[1].gameObject.AddComponent<Image>() });
        SceneFile.Set(team, "isteamplayer", true);
        go.SetActive(true);
        // The TeamManager is wired while inactive, with isteamplayer set, then activated and given
        // one frame to build its lineup.
        PlayerLoop.RunFrame();

        Assert.Equal(new[] { "Félix", "Rudo", "Lupo", "Toby", "Leonel" }, team.jugadores.Select(j => j.name));
        Assert.Equal(new[] { "Lupo", "Toby" }, midTexts.Select(t => t.text));
        // The default lineup fills the keeper, defender, two midfielder and striker slots, and the
        // striker slot gets its sprite.
        Assert.Equal("delantero1-small", strikerSlot.sprite.name);

        team.AgregarJugador(new PlayerCharacter { name = "Nuevo", position = SoccerPosition.Midfielder });
        Assert.Equal(new[] { "Nuevo", "Toby" }, midTexts.Select(t => t.text));
        // A new midfielder replaces the first midfielder in place, so the count stays at 5.
        Assert.Equal(5, team.jugadores.Count);

        var console = new StringWriter();
        TextWriter original = Console.Out;
        Console.SetOut(console);
        team.AgregarJugador(null);
        Console.SetOut(original);
        // Console output is captured around a null add to read its message, then restored.
        Assert.Contains("Intentando agregar jugador nulo.", console.ToString());

        team.jugadores.RemoveAll(j => j.position == SoccerPosition.Striker);
        team.AgregarJugador(new PlayerCharacter { name = "Punta", position = SoccerPosition.Striker });
        // Once the striker is removed, an added striker is appended at the end.
        Assert.Equal("Punta", team.jugadores.Last().name);

        GameObject other = new GameObject("Rival");
        TeamManager rival = other.AddComponent<TeamManager>();
        PlayerLoop.RunFrame();
        // A TeamManager without isteamplayer builds the rival lineup.
        Assert.Equal(new[] { "Ulmo", "Coraza", "Raxo", "Rako", "Rayo" }, rival.jugadores.Select(j => j.name));
    }

    [Fact]
    public void TeamDisplayShowsEachPlayerAtItsPlace()
    {
        MatchManager match = Play.LoadGame();
        match.PrepareTeams();
        GameObject field = new GameObject("Field");
        RectTransform fieldRect = field.AddComponent<RectTransform>();
        fieldRect.anchorMin = new Vector2(0f, 0f);
        fieldRect.anchorMax = new Vector2(1f, 1f);
        // Makes a display on the field with an image and a Name label.
        TestPlayerDisplay Display(int i)
        {
            var go = new GameObject("Display" + i);
            go.transform.SetParent(field.transform);
            go.AddComponent<RectTransform>();
            TestPlayerDisplay display = go.AddComponent<TestPlayerDisplay>();
            SceneFile.Set(display, "playerImage", go.AddComponent<Image>());
            SceneFile.Set(display, "playerText", Label(go, "Name"));
            return display;
        }
        TestPlayerDisplay[] team1 = Enumerable.Range(0, 5).Select(Display).ToArray();
        TestPlayerDisplay[] team2 = Enumerable.Range(5, 5).Select(Display).ToArray();
        GameObject manager = new GameObject("TestTeamManager");
        manager.SetActive(false);
        TestTeamManager teams = manager.AddComponent<TestTeamManager>();
        SceneFile.Set(teams, "Team1Displays", team1);
        SceneFile.Set(teams, "Team2Displays", team2);
        manager.SetActive(true);
        // The manager is wired while inactive with both display arrays, then activated and given
        // one frame.
        PlayerLoop.RunFrame();

        Assert.Equal("Félix", team1[0].GetComponentInChildren<Text>().text);
        // The first display shows the team 1 keeper's name and the keeper sprite.
        Assert.Equal("portero1", team1[0].GetComponent<Image>().sprite.name);
        Assert.Equal("Rayo", team2[4].GetComponentInChildren<Text>().text);
        Vector3 keeper = team1[0].transform.localPosition;
        Assert.Equal(0.5f * -17.5f / 22f * 1920f, keeper.x, 2);
        Assert.Equal(0f, keeper.y, 2);
        Vector3 midfielder = team2[3].transform.localPosition;
        Assert.Equal(0.5f * 6f / 22f * 1920f, midfielder.x, 2);
        // Pitch coordinates map to local UI positions as half of 1920 or 1080 times the coordinate
        // over 22 or 11. The keeper at x = -17.5 lands at about -763.64. The team 2 midfielder at
        // (6, 22/6) lands at about 261.82 by 180.
        Assert.Equal(0.5f * (22f / 6f) / 11f * 1080f, midfielder.y, 2);
    }

    [Fact]
    public void SafeAreaAnchorsFollowTheScreensSafeArea()
    {
        Play.Empty();
        Screen.width = 1000;
        Screen.height = 2000;
        Screen.safeArea = new Rect(0f, 100f, 1000f, 1800f);
        GameObject go = new GameObject("SafeArea");
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        go.AddComponent<SafeArea>();
        // On activation, the safe area runs from y = 100 to 1900 on a screen 2000 high.
        go.SetActive(true);
        Screen.width = 1920;
        Screen.height = 1080;
        Screen.safeArea = new Rect(0f, 0f, 1920f, 1080f);

        RectTransform rect = go.GetComponent<RectTransform>();
        Assert.Equal(0.05f, rect.anchorMin.y, 4);
        Assert.Equal(0.95f, rect.anchorMax.y, 4);
        // No frame runs after the screen is reset, so the anchors hold what was read on
        // activation: 100 / 2000 = 0.05 and 1900 / 2000 = 0.95, with full width.
        Assert.Equal(1f, rect.anchorMax.x, 4);
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrAnError()
    {
        Play.Empty();
        GameObject go = new GameObject("Sample");
        DropdownSample sample = go.AddComponent<DropdownSample>();
        TextMeshProUGUI text = go.AddComponent<TextMeshProUGUI>();
        TMP_Dropdown without = new GameObject("Without").AddComponent<TMP_Dropdown>();
        TMP_Dropdown with = new GameObject("With").AddComponent<TMP_Dropdown>();
        SceneFile.Set(sample, "text", text);
        SceneFile.Set(sample, "dropdownWithoutPlaceholder", without);
        SceneFile.Set(sample, "dropdownWithPlaceholder", with);

        without.value = 2;
        with.value = 1;
        sample.OnButtonClick();
        // The values 2 and 1 are reported in that order.
        Assert.Equal("Selected values:\n2 - 1", text.text);
        with.value = -1;
        sample.OnButtonClick();
        // A value of -1 on the dropdown with a placeholder gives the error message instead.
        Assert.Equal("Error: Please make a selection", text.text);
    }

    [Fact]
    public void ChaserMovesTowardTheBallAtItsSpeed()
    {
        Play.Empty();
        Transform ball = new GameObject("Ball").transform;
        ball.position = new Vector3(10f, 0f, 0f);
        GameObject go = new GameObject("Chaser");
        go.SetActive(false);
        go.AddComponent<Rigidbody2D>();
        AIController chaser = go.AddComponent<AIController>();
        SceneFile.Set(chaser, "ballTF", ball);
        SceneFile.Set(chaser, "moveSpeed", 2f);
        // The chaser is wired while inactive, then activated with the ball 10 units along x.
        go.SetActive(true);

        Play.Seconds(1f);
        Assert.Equal(2f, go.transform.position.x, 1);
        // At speed 2, 60 frames move the chaser 2 units toward the ball, with y unchanged.
        Assert.Equal(0f, go.transform.position.y, 3);
    }
}
