/*
 * Runs whole matches on the scene loaded by Play. It checks the start button's formation and
 * clock, the countdown pop-ups and the result screen, goals at either end and the restart that
 * follows. It also checks the rematch, the scene reload and the order GetClosePlayers returns.
 * PopUpsToTheEnd and ResultText read the pop-ups and result labels from the live hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class MatchTests
{
    /// <summary>
    /// Reads the first Text found on the named object or its children.
    /// </summary>
    private static string ResultText(string name) => GameObject.Find(name).GetComponentInChildren<Text>().text;

    /// <summary>Records the text of every new pop-up until the result screen opens.</summary>
    private static List<string> PopUpsToTheEnd(MatchManager match)
    {
        var seen = new HashSet<SuddenMsg>();
        var texts = new List<string>();
        Play.Until(() =>
        {
            // Each frame, every active SuddenMsg not seen before adds its text once, and the
            // effects source must be playing when it appears. The loop ends when panelReinicio is
            // active, or fails after Play.Until's default 5400 frames.
            foreach (SuddenMsg msg in Resources.FindObjectsOfTypeAll<SuddenMsg>().Where(m => m.gameObject.activeInHierarchy))
            {
                if (!seen.Add(msg)) continue;
                texts.Add(msg.GetComponent<Text>().text);
                Assert.True(AudioManager.Instance.sfxSource.isPlaying);
            }
            return match.panelReinicio.activeSelf;
        });
        return texts;
    }

    [Fact]
    public void StartButtonLaysOutTheTeamsAndAfterAMinuteTheResultScreenOpens()
    {
        MatchManager match = Play.LoadGame();
        // The clock reads one minute before the start.
        Assert.Equal("01:00", match.matchTimeText.text);

        EventSystem.Click(GameObject.Find("StartButton"));
        Assert.Equal(new Vector3(-17.5f, 0.5f, 0f), match.Team1[0].transform.position);
        Assert.Equal(12f, match.Team2[1].transform.position.x);
        Assert.Equal(-22f / 6, match.Team1[2].startPosition.z, 3);
        // The start places the team 1 keeper at x = -17.5 and the two midfielders at z = -22/6 and
        // 22/6, about ±3.667, compared to three decimals.
        Assert.Equal(22f / 6, match.Team1[3].startPosition.z, 3);
        Assert.NotNull(GameObject.Find("InGameUI"));
        Assert.Same(match.Team1[4], match.playerControl);
        Assert.True(GameObject.Find("TiempoCancha").GetComponent<TiempoCancha>().jugando);

        Play.Seconds(1.5f);
        // After 1.5 seconds, 58.5 seconds remain, shown as 00:58, so the display drops the
        // fraction.
        Assert.Equal("00:58", match.matchTimeText.text);

        // The countdown pop-ups are 3, 2, 1 in that order. The game then stops with timeScale 0,
        // hides the joystick and buttons, and shows the score and one of the three titles.
        Assert.Equal(new[] { "3", "2", "1" }, PopUpsToTheEnd(match));
        Assert.Equal("00:00", match.matchTimeText.text);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(match.jostic.activeSelf);
        Assert.False(match.buttons.activeSelf);
        Assert.Equal($"{match.Team1Points}-{match.Team2Points}", ResultText("ResultPoints"));
        Assert.Contains(ResultText("ResultTitle"), new[] { "¡Victoria!", "Empate", "Derrota..." });
    }

    [Fact]
    public void BallPastAGoalLineScoresForTheOtherSideAndPlayRestarts()
    {
        MatchManager match = Play.StartMatch();
        SoccerPlayer[] everyone = match.Team1.Concat(match.Team2).ToArray();

        Play.PlaceBall(match.ball, new Vector3(18.7f, 0.35f, 0f));
        Play.Seconds(0.1f);
        // x = 18.7 is past team 2's goal line, so team 1 scores within 6 frames.
        Assert.Equal((1, 0), (match.Team1Points, match.Team2Points));
        Assert.Equal("1", match.Team1PointsText.text);
        Assert.All(everyone, p => Assert.Equal((int)SoccerPlayer.PlayerStates.NoMove, p.playerState));
        Assert.True(match.playerControl.isTeam1);
        // Every player freezes in NoMove, and control goes to a team 1 striker.
        Assert.Equal(SoccerPosition.Striker, match.playerControl.character.position);

        Play.Seconds(3.1f);
        Assert.All(everyone, p => Assert.Equal((int)SoccerPlayer.PlayerStates.AutoMove, p.playerState));
        Play.Seconds(3f);
        Assert.All(everyone, p => Assert.Equal((int)SoccerPlayer.PlayerStates.Move, p.playerState));
        // After 186 frames all players are in AutoMove, and 180 frames later in Move, each within
        // 1 unit of its startPosition.
        Assert.All(everyone, p => Assert.True(Vector3.Distance(p.startPosition, p.transform.position) < 1f));
        Assert.Equal(0f, match.ball.transform.position.x, 3);
        // The ball is back at the center in x and z.
        Assert.Equal(0f, match.ball.transform.position.z, 3);

        // A ball in team 1's goal scores for team 2.
        Play.PlaceBall(match.ball, new Vector3(-18.7f, 0.35f, 0f));
        Play.Seconds(0.1f);
        Assert.Equal((1, 1), (match.Team1Points, match.Team2Points));
        Assert.Equal("1", match.Team2PointsText.text);
    }

    [Fact]
    public void RematchTakesAPointOffAndCountsDownAgainAndReloadRebuildsTheGame()
    {
        MatchManager match = Play.StartMatch();
        // Runs the match to its result screen.
        Play.Until(() => match.panelReinicio.activeSelf);
        Play.Seconds(1.1f); // the last pop-up fades in real time
        match.Team1Points = 2;
        match.Team2Points = 0;

        match.Revancha();
        // From a 2-0 score, Revancha takes a point off team 1, leaving 1-0. It also restores
        // timeScale to 1 and shows the joystick and buttons again.
        Assert.Equal((1, 0), (match.Team1Points, match.Team2Points));
        Assert.Equal("1", match.Team1PointsText.text);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(match.jostic.activeSelf && match.buttons.activeSelf);

        // The rematch is played from the start panel again.
        match.panelReinicio.SetActive(false);
        match.panelInicio.SetActive(true);
        EventSystem.Click(GameObject.Find("StartButton"));
        // With the start panel reopened by hand and started again, the countdown must repeat.
        Assert.Equal(new[] { "3", "2", "1" }, PopUpsToTheEnd(match));

        match.CargarScena();
        // CargarScena destroys this MatchManager, so Unity's overloaded equality makes match
        // compare equal to null, and Instance refers to a new one.
        Assert.True(match == null);
        Assert.NotSame(match, MatchManager.Instance);
        Assert.Equal(1f, Time.timeScale);
        PlayerLoop.RunFrame();
        // One frame later, the new instance shows a fresh clock and a score of zero.
        Assert.Equal("01:00", MatchManager.Instance.matchTimeText.text);
        Assert.Equal(0, MatchManager.Instance.Team1Points);
    }

    [Fact]
    public void ClosePlayersAreEveryoneInRangeFarthestFirst()
    {
        MatchManager match = Play.LoadGame();
        SoccerPlayer[] team = match.Team2;
        team[0].transform.position = new Vector3(2f, 0.5f, 0f);
        team[1].transform.position = new Vector3(1f, 0.5f, 0f);
        team[2].transform.position = new Vector3(0f, 0.5f, 2.5f);
        team[3].transform.position = new Vector3(0f, 0.5f, -2.8f);
        team[4].transform.position = new Vector3(5f, 0.5f, 0f);

        // From the origin, with range 3 and team[3] excluded, team[4] at distance 5 is out of
        // range.
        SoccerPlayer[] close = match.GetClosePlayers(new Vector3(0f, 0.5f, 0f), false, new List<SoccerPlayer> { team[3] }, 3f);

        // The rest come farthest first: team[2] at 2.5, team[0] at 2, team[1] at 1.
        Assert.Equal(new[] { team[2], team[0], team[1] }, close);
    }
}
