/*
 * Builds a minimal scene by hand and checks the keyboard flow of Player. The scene holds a ball,
 * two team 1 players, one rival, a MatchController and a TeamController. The test moves the
 * selected player, takes a loose ball onto its control point, shoots with J and passes with K to
 * the teammate. It then checks that the previously selected player walks back to its start spot.
 * Each object is created inactive and only enabled after its references are set, so its components
 * see them when they wake.
 */
using UnityEngine;
using Xunit;

public class KeyboardPlayerTests
{
    /// <summary>
    /// Makes an inactive player with a Rigidbody, a capsule collider, a Body child, and a
    /// BallControlPoint child 0.6 along local x. Private fields are filled through SceneFile.Set
    /// before activation.
    /// </summary>
    private static Player NewPlayer(string name, bool isTeam1)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        go.AddComponent<Rigidbody>();
        go.AddComponent<CapsuleCollider>();
        var body = new GameObject("Body");
        body.transform.SetParent(go.transform, false);
        var controlPoint = new GameObject("BallControlPoint");
        controlPoint.transform.SetParent(go.transform, false);
        controlPoint.transform.localPosition = new Vector3(0.6f, 0f, 0f);

        Player player = go.AddComponent<Player>();
        player.character = new PlayerCharacter { baseShot = 50, maxShot = 90, baseSpeed = 5, maxSpeed = 9, basePass = 50, maxPass = 90 };
        player.isTeam1 = isTeam1;
        player.ballControlPointTF = controlPoint.transform;
        SceneFile.Set(player, "body", body);
        SceneFile.Set(player, "initialLevel", 1);
        SceneFile.Set(player, "acceleration", 1f);
        SceneFile.Set(player, "deceleration", 0.9f);
        return player;
    }

    [Fact]
    public void SelectedPlayerMovesTakesTheBallShootsAndPassesAndTheOthersWalkBack()
    {
        Play.Empty();
        var ballGO = new GameObject("Ball");
        ballGO.SetActive(false);
        ballGO.tag = "Ball";
        ballGO.AddComponent<Rigidbody>();
        SphereCollider ballCollider = ballGO.AddComponent<SphereCollider>();
        ballCollider.isTrigger = true;
        ballCollider.radius = 0.35f;
        Ball ball = ballGO.AddComponent<Ball>();
        Player first = NewPlayer("First", true), second = NewPlayer("Second", true), rival = NewPlayer("Rival", false);
        var managers = new GameObject("Managers");
        managers.SetActive(false);
        MatchController match = managers.AddComponent<MatchController>();
        match.ball = ball;
        TeamController teams = managers.AddComponent<TeamController>();
        teams.team1 = new[] { first, second };
        teams.team2 = new[] { rival };
        // All objects are activated together only after every reference is wired.
        foreach (GameObject go in new[] { ballGO, first.gameObject, second.gameObject, rival.gameObject, managers }) go.SetActive(true);
        Vector3 spot = new Vector3(0f, 0.5f, 0f);
        first.StartSetPosition(spot);
        second.StartSetPosition(new Vector3(6f, 0.5f, 4f));
        rival.StartSetPosition(new Vector3(-8f, 0.5f, 0f));
        ball.transform.position = new Vector3(0f, 0.35f, -6f);
        // The first player's start spot is kept in spot for the final check, and the ball starts 6
        // units away so nobody holds it.
        match.currentPlayer = first;

        Input.SetAxis("Horizontal", 1f);
        Play.Seconds(0.5f);
        Assert.True(first.transform.position.x > 2f);
        Input.SetAxis("Horizontal", 0f);

        ball.transform.position = first.transform.position + new Vector3(0.5f, -0.15f, 0f);
        Play.Seconds(0.2f);
        Assert.True(ball.isControlled);
        // The ball placed 0.5 in front of and 0.15 below the player is taken within 12 frames and
        // held within 0.05 of the control point.
        Assert.True(Vector3.Distance(first.ballControlPointTF.position, ball.transform.position) < 0.05f);

        Input.PressKey(KeyCode.J);
        Play.Seconds(0.05f);
        Assert.False(ball.isControlled);
        // Three frames after J, the ball is free and moving along +x faster than 15.
        Assert.True(ball.GetComponent<Rigidbody>().linearVelocity.x > 15f);

        Play.Seconds(0.5f);
        ball.transform.position = first.transform.position + new Vector3(0.5f, -0.15f, 0f);
        // The ball is set down at rest in front of the player again, ready for the pass.
        ball.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
        Play.Seconds(0.2f);
        Assert.True(ball.isControlled);
        Input.PressKey(KeyCode.K);
        Play.Seconds(0.05f);
        Assert.Same(second, match.currentPlayer);
        Assert.False(ball.isControlled);
        Vector3 pass = ball.GetComponent<Rigidbody>().linearVelocity;
        // The second player sits at +x and +z from the first, so a pass to it has both velocity
        // components positive, and selection moves to it.
        Assert.True(pass.z > 0f && pass.x > 0f, $"passed at {pass}");

        // No longer selected, the first player walks back to its spot.
        Play.Seconds(2f);
        Vector3 away = first.transform.position - spot;
        away.y = 0f;
        // After 120 frames, the first player is within 1 unit of its spot in the ground plane.
        Assert.True(away.magnitude <= 1f, $"still {away.magnitude} away");
    }
}
