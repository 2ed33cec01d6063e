/*
 * Drives a loaded match through axis input, key presses, button clicks and frames, and checks how
 * the controlled SoccerPlayer responds. It covers walking and sprinting, shooting or tackling,
 * passing and handing control on, and picking up a loose ball. It also covers tackles against a
 * holder, the computer side scoring, the ability pause, the team markers and the character panel.
 * Each test loads its own scene through Play.LoadGame or Play.StartMatch. Frames advance only when
 * a test calls PlayerLoop.RunFrame or a Play helper, at 60 frames per simulated second, so
 * distances are compared against bounds rather than exact values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using Xunit;
using States = SoccerPlayer.PlayerStates;

public class ControlTests
{
    /// <summary>
    /// Returns how far the player moved over the given time. Play.Seconds runs Math.Round(seconds *
    /// 60) frames, so 0.5 seconds is 30 frames. The result is end minus start, so a negative z
    /// means movement toward -z.
    /// </summary>
    private static Vector3 Moved(SoccerPlayer player, float seconds)
    {
        Vector3 start = player.transform.position;
        Play.Seconds(seconds);
        return player.transform.position - start;
    }

    [Fact]
    public void AxesAndJoystickMoveAndShiftOrTheRunButtonSprintsOnStamina()
    {
        MatchManager match = Play.StartMatch();
        SoccerPlayer striker = match.playerControl;

        // Vertical -1 moves the striker toward -z, so the walk distance is the negated z
        // displacement, which must exceed 1.5 units over 30 frames.
        Input.SetAxis("Vertical", -1f);
        float walk = -Moved(striker, 0.5f).z;
        Assert.True(walk > 1.5f, $"walked {walk}");

        Input.PressKey(KeyCode.LeftShift);
        // One frame is run after the press so the sprint toggle is taken before the measured
        // window starts.
        PlayerLoop.RunFrame();
        float sprint = -Moved(striker, 0.5f).z;
        // Sprinting must cover 1.8 times the walking distance, compared to one decimal place, so a
        // ratio of about 1.75 to 1.85 passes. Sprinting must also draw stamina below full.
        Assert.Equal(1.8f, sprint / walk, 1);
        Assert.True(striker.GetStaminaRatio() < 1f);

        // The run button toggles the sprint off, as the key does.
        EventSystem.Click(GameObject.Find("RunBtn"));
        PlayerLoop.RunFrame();
        // Back at walking speed, the ratio to the walk distance rounds to 1.
        Assert.Equal(1f, -Moved(striker, 0.5f).z / walk, 1);

        Input.SetAxis("Vertical", 0f);
        // With the vertical axis released, the on-screen joystick alone must move the striker more
        // than 1.5 units toward -x in 30 frames.
        PlayerTouchButtons.Instance.joystickPlayer.Horizontal = -1f;
        Assert.True(Moved(striker, 0.5f).x < -1.5f);
    }

    [Fact]
    public void JOrTheShootButtonShootsWithTheBallAndTacklesWithout()
    {
        MatchManager match = Play.StartMatch();
        SoccerPlayer striker = match.playerControl;

        Input.PressKey(KeyCode.J);
        PlayerLoop.RunFrame();
        // With no ball attached, J starts a tackle rather than a shot.
        Assert.Equal((int)States.Tackle, striker.playerState);

        // 36 frames let the tackle run out before the ball is attached, as the Shoot assertion
        // below needs.
        Play.Seconds(0.6f);
        match.ball.SetPlayerParent(striker.transform);
        Input.PressKey(KeyCode.J);
        PlayerLoop.RunFrame();
        Assert.Equal((int)States.Shoot, striker.playerState);
        Assert.Null(match.ball.transform.parent);
        Vector3 velocity = match.ball.GetComponent<Rigidbody>().linearVelocity;
        // A shot detaches the ball and launches it along +x faster than 15 units per second.
        Assert.True(velocity.x > 15f, $"shot at {velocity}");

        Play.Seconds(0.6f);
        match.ball.SetPlayerParent(striker.transform);
        // The on-screen shoot button must act as J does when the ball is held.
        EventSystem.Click(GameObject.Find("ShootBtn"));
        PlayerLoop.RunFrame();
        Assert.Equal((int)States.Shoot, striker.playerState);
        Assert.Null(match.ball.transform.parent);
    }

    [Fact]
    public void KOrTheSwitchButtonPassesAndHandsControlOn()
    {
        MatchManager match = Play.StartMatch();
        SoccerPlayer striker = match.playerControl;
        SoccerPlayer receiver = match.Team1[3];
        // The receiver is put 5 units along +x, the direction the horizontal axis then gives the
        // striker, so it is the teammate the pass should find.
        receiver.transform.position = striker.transform.position + new Vector3(5f, 0f, 0f);
        match.ball.SetPlayerParent(striker.transform);
        Input.SetAxis("Horizontal", 1f);
        // Six frames of input turn the striker toward +x before K is pressed.
        Play.Seconds(0.1f);

        Input.PressKey(KeyCode.K);
        PlayerLoop.RunFrame();
        // Control moves to the receiver in the same frame the pass leaves, while the ball is free
        // and travels along +x faster than 5.
        Assert.Same(receiver, match.playerControl);
        Assert.Null(match.ball.transform.parent);
        Assert.True(match.ball.GetComponent<Rigidbody>().linearVelocity.x > 5f);

        // Without the ball, control goes to the teammate nearest the ball.
        Input.SetAxis("Horizontal", 0f);
        Play.Seconds(0.6f);
        Play.PlaceBall(match.ball, match.Team1[1].transform.position + new Vector3(0f, 0f, 4f));
        // The ball lies 4 units from Team1[1], and control is handed back to the striker, so the
        // button must pick the teammate nearest the ball rather than keep the current one.
        match.playerControl = striker;
        EventSystem.Click(GameObject.Find("SwitchBtn"));
        PlayerLoop.RunFrame();
        Assert.Same(match.Team1[1], match.playerControl);
    }

    [Fact]
    public void LooseBallIsPickedUpAndFollowsItsHolderWithMarkerAndTrail()
    {
        MatchManager match = Play.LoadGame();
        SoccerPlayer striker = match.Team1[4];
        Play.SetState(striker, States.Move);
        // The striker is set to Move so it can take the ball, and the ball is placed 0.5 along x
        // and 0.15 below the player's center, within its reach.
        Play.PlaceBall(match.ball, striker.transform.position + new Vector3(0.5f, -0.15f, 0f));
        Play.Seconds(0.1f);
        Assert.Same(striker, match.GetBallOwner());
        Assert.Same(match.ball, striker.ball);
        // A held ball has its trail turned off.
        Assert.False(match.ball.GetComponent<TrailRenderer>().enabled);

        // Holding a team 1 ball makes it the controlled player.
        Assert.Same(striker, match.playerControl);
        Input.SetAxis("Horizontal", 1f);
        Assert.True(Moved(striker, 1f).x > 1.5f);
        Input.SetAxis("Horizontal", 0f);
        Play.Seconds(0.1f);
        Vector3 offset = match.ball.transform.position - striker.transform.position;
        offset.y = 0f;
        // After a second of running and six frames at rest, the ball sits 0.6 units from the
        // holder in the ground plane, with y dropped, to three decimals.
        Assert.Equal(0.6f, offset.magnitude, 3);
        // A dot product of 1 means the flat offset points along lookDirection, so the ball is kept
        // in front of where the player faces.
        Assert.Equal(1f, Vector3.Dot(offset.normalized, striker.lookDirection), 3);
        Vector3 marker = GameObject.Find("BallMarker").transform.position;
        // The marker takes the ball's x and z at height 0.01, compared exactly.
        Assert.Equal(new Vector3(match.ball.transform.position.x, 0.01f, match.ball.transform.position.z), marker);

        Input.PressKey(KeyCode.J);
        Play.Seconds(0.1f);
        Assert.Null(match.ball.transform.parent);
        // J while holding shoots, which frees the ball and turns its trail back on.
        Assert.True(match.ball.GetComponent<TrailRenderer>().enabled);
    }

    [Fact]
    public void TackleStealsTheBallOrKnocksItLooseAndStunsTheHolder()
    {
        MatchManager match = Play.LoadGame();
        SoccerPlayer tackler = match.Team1[4];
        // Play.Control puts the tackler in Move and makes it the controlled player.
        Play.Control(tackler);

        // From the front the tackle takes the ball.
        SoccerPlayer holder = match.Team2[4];
        holder.transform.position = new Vector3(0f, 0.5f, 5f);
        holder.lookDirection = new Vector3(-1f, 0f, 0f);
        match.ball.SetPlayerParent(holder.transform);
        // The holder faces -x at x = 0, and the tackler starts 2.5 units away on that side, so the
        // tackle comes from the front.
        tackler.transform.position = new Vector3(-2.5f, 0.5f, 5f);
        Input.PressKey(KeyCode.J);
        // Frames run until the holder loses the ball, failing after 60 frames.
        Play.Until(() => match.GetBallOwner() != holder, 1f);
        Assert.Same(tackler, match.GetBallOwner());
        Assert.Equal((int)States.Stunned, holder.playerState);

        // From behind, body contact knocks it loose along the tackler's run.
        Play.Seconds(2.6f);
        holder = match.Team2[3];
        holder.transform.position = new Vector3(0f, 0.5f, -5f);
        holder.lookDirection = new Vector3(1f, 0f, 0f);
        match.ball.SetPlayerParent(holder.transform);
        PlayerLoop.RunFrame();
        // This holder faces +x, away from the tackler at x = -2.5, so the tackle arrives from
        // behind. One frame runs after the ball is attached and before the tackler is placed.
        tackler.transform.position = new Vector3(-2.5f, 0.5f, -5f);
        Input.PressKey(KeyCode.J);
        Play.Until(() => holder.playerState == (int)States.Stunned, 1f);
        Assert.Null(match.GetBallOwner());
        // Here nobody owns the ball afterward, and it travels along +x, the tackler's run, faster
        // than 4.
        Assert.True(match.ball.GetComponent<Rigidbody>().linearVelocity.x > 4f);
    }

    [Fact]
    public void StrikerNearTheGoalShootsAndScoresAndKeeperPasses()
    {
        MatchManager match = Play.LoadGame();
        match.playerCanControl = false;
        // With playerCanControl off and the teams prepared, the team 2 striker acts on its own.
        match.PrepareTeams();
        SoccerPlayer striker = match.Team2[4];
        Play.SetState(striker, States.Move);
        // At x = -11, z = 6, the striker is on the -x side, where a ball past -18.7 scores for
        // team 2.
        striker.transform.position = new Vector3(-11f, 0.5f, 6f);
        match.ball.SetPlayerParent(striker.transform);
        // The shot has up to 180 frames to score.
        Play.Until(() => match.Team2Points == 1, 3f);

        // 390 frames cover the pause and return to positions after a goal, about 6.1 seconds in
        // the restart test, before the keeper is given the ball.
        Play.Seconds(6.5f);
        SoccerPlayer keeper = match.Team1[0];
        SoccerPlayer defender = match.Team1[1];
        match.ball.SetPlayerParent(keeper.transform);
        // The defender may pass on in the frame it receives the ball, so the pass is read as it
        // leaves the keeper.
        Play.Until(() => keeper.playerState == (int)States.Shoot, 3f);
        // The keeper's pass target is read from player1ShouldGetBall and must be the defender
        // Team1[1].
        Assert.Same(defender, match.player1ShouldGetBall);
    }

    [Fact]
    public void AbilityStopsEveryoneForItsTimeAndIsOnlyClickableWithTheBallHeld()
    {
        MatchManager match = Play.StartMatch();
        GameObject special = GameObject.Find("SpecialBtn");
        Habilidad ability = special.GetComponent<Habilidad>();
        PlayableDirector director = GameObject.Find("CinemachineCamera").GetComponent<PlayableDirector>();
        Play.Seconds(0.1f);
        Assert.False(special.GetComponent<Button>().interactable);
        EventSystem.Click(special);
        // Without the ball, the special button is not interactable, and a click leaves
        // habilidadactivo false.
        Assert.False(ability.habilidadactivo);

        SoccerPlayer striker = match.playerControl;
        match.ball.SetPlayerParent(striker.transform);
        PlayerLoop.RunFrame();
        // Once the controlled player holds the ball, one frame makes the button interactable.
        Assert.True(special.GetComponent<Button>().interactable);
        EventSystem.Click(special);
        Assert.NotNull(GameObject.Find("PanelHabilidad"));
        // The click shows PanelHabilidad and starts the camera's PlayableDirector.
        Assert.Equal(PlayState.Playing, director.state);

        Input.SetAxis("Horizontal", 1f);
        // Input is applied and one frame is run before the snapshot, so any movement the ability
        // failed to stop would show.
        PlayerLoop.RunFrame();
        Vector3[] before = match.Team1.Concat(match.Team2).Select(p => p.transform.position).ToArray();
        Play.Seconds(2.5f);
        // After 150 more frames, every player of both teams must be at exactly the same position.
        Assert.Equal(before, match.Team1.Concat(match.Team2).Select(p => p.transform.position).ToArray());

        Play.Seconds(0.6f);
        Assert.Null(GameObject.Find("PanelHabilidad"));
        Assert.False(ability.habilidadactivo);
        // At 187 frames after the click, about 3.1 seconds, the panel is gone, the flag is off,
        // and the striker again moves more than 1 unit in 30 frames.
        Assert.True(Moved(striker, 0.5f).x > 1f);
    }

    [Fact]
    public void MarkersFollowTheirTeamsPlayerAndShowStaminaEmptyForAKeeper()
    {
        MatchManager match = Play.LoadGame();
        SoccerPlayer striker = match.Team1[4];
        Play.Control(striker);
        Input.SetAxis("Vertical", 1f);
        Input.PressKey(KeyCode.LeftShift);
        // A second of sprinting forward gives the marker and the stamina bar something to follow.
        Play.Seconds(1f);

        Transform marker1 = GameObject.Find("IconoJugador1").transform;
        Assert.Equal(striker.transform.position.x, marker1.position.x);
        // Marker 1 matches the controlled player's x and z exactly; its height is not checked.
        Assert.Equal(striker.transform.position.z, marker1.position.z);
        Slider stamina = marker1.GetComponentInChildren<Slider>();
        Assert.Equal(striker.GetStaminaRatio(), stamina.value);
        // The slider shows the stamina ratio, which is below full after sprinting.
        Assert.True(stamina.value < 1f);

        Play.Control(match.Team1[0]);
        PlayerLoop.RunFrame();
        // Once control passes to the keeper Team1[0], the bar reads 0.
        Assert.Equal(0f, stamina.value);

        SoccerPlayer holder = match.Team2[2];
        match.ball.SetPlayerParent(holder.transform);
        Play.Seconds(0.5f);
        Transform marker2 = GameObject.Find("IconoJugador2").transform;
        Assert.Equal(holder.transform.position.x, marker2.position.x);
        // After 30 frames, marker 2 follows the team 2 player holding the ball.
        Assert.Equal(holder.transform.position.z, marker2.position.z);
    }

    [Fact]
    public void CharInfoShowsTheControlledPlayerOrNothingThenThatPlayerAgain()
    {
        MatchManager match = Play.StartMatch();
        Text name = GameObject.Find("CharName").GetComponent<Text>();
        Image icon = GameObject.Find("CharIcon").GetComponent<Image>();
        Assert.Equal("Leonel\n[León]", name.text);
        Assert.Equal("icons/position3", icon.sprite.name);
        // At start, the panel shows the controlled character's name and species on two lines, its
        // position icon and its skin sprite.
        Assert.Equal("skins/default/0", GameObject.Find("CharImage").GetComponent<Image>().sprite.name);

        SoccerPlayer leonel = match.playerControl;
        match.playerCanControl = false;
        PlayerLoop.RunFrame();
        Assert.Equal("", name.text);
        // With playerCanControl off, the name is empty and the icon is fully transparent.
        Assert.Equal(0f, icon.color.a);

        match.playerCanControl = true;
        match.ball.SetPlayerParent(leonel.transform);
        PlayerLoop.RunFrame();
        Assert.Equal("Leonel\n[León]", name.text);
        // Turning control back on and giving the same player the ball brings its info back with an
        // opaque icon.
        Assert.Equal(1f, icon.color.a);
    }
}
