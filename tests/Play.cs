using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The stand-in engine is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the stand-in's player loop for the tests, on the example's "Game" scene or on a fresh,
/// empty one.
/// </summary>
static class Play
{
    public static MatchManager LoadGame()
    {
        UnityEngine.Random.InitState(1);
        SceneManager.Register("Game", GameScene.Build);
        SceneManager.LoadScene("Game");
        PlayerLoop.RunFrame();
        return MatchManager.Instance;
    }

    /// <summary>Loads the game and presses its start button.</summary>
    public static MatchManager StartMatch()
    {
        MatchManager match = LoadGame();
        EventSystem.Click(GameObject.Find("StartButton"));
        PlayerLoop.RunFrame();
        return match;
    }

    public static void Empty() => PlayerLoop.Reset();

    public static void Seconds(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds * 60); i++) PlayerLoop.RunFrame();
    }

    public static void Until(Func<bool> done, float maxSeconds = 90f)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < maxSeconds * 60, "timed out");
            PlayerLoop.RunFrame();
        }
    }

    /// <summary>Sets a loose ball down at rest.</summary>
    public static void PlaceBall(TestBall ball, Vector3 position)
    {
        ball.transform.SetParent(null);
        ball.transform.position = position;
        ball.GetComponent<Rigidbody>().linearVelocity = Vector3.zero;
    }

    public static void SetState(SoccerPlayer player, SoccerPlayer.PlayerStates state) => player.playerState = (int)state;

    /// <summary>Lets the person steer this one player while everyone else stands still.</summary>
    public static void Control(SoccerPlayer player)
    {
        SetState(player, SoccerPlayer.PlayerStates.Move);
        MatchManager.Instance.playerControl = player;
    }

    public static GameObject Object(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }
}
