/*
 * Runs one match: places both teams, counts the clock down to a final whistle, keeps the score and
 * plays match sounds. Each frame Update redraws the clock and checks for the end of the match,
 * recomputes each team's furthest x position, picks which player of each team should chase a loose
 * ball, and hands the human player control of whichever team-1 player holds the ball. Other
 * scripts reach it through the static Instance. They use its lookups for ball owner, nearest
 * players and players by role. StartMatch starts the timer and Acabo stops it and pauses time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;


public class MatchManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so the last MatchManager to wake wins.
    /// </summary>
    public static MatchManager Instance;

    /// <summary>
    /// The team-1 player the touch controls act on; stays unchanged when nobody on team 1 holds the
    /// ball, and is cleared each frame while playerCanControl is false.
    /// </summary>
    public SoccerPlayer playerControl;
    public bool playerCanControl = true;
    public TestBall ball;

    [SerializeField] private GameObject inGameUI;
    [SerializeField] private TiempoCancha tiempoCancha;

    /// <summary>
    /// Remaining match time in seconds, decreased only while activeTimer is true.
    /// </summary>
    private float matchTime = 60;

    private bool activeTimer;
    /// <summary>
    /// Highest countdown number not yet announced; 3 means none of 3, 2, 1 has played.
    /// </summary>
    private int countDown = 3;

    public TextMeshProUGUI matchTimeText;
    [SerializeField] private SuddenMsg suddenMsg;
    [SerializeField] private Canvas msgCanvas;

    [SerializeField] private CharInfoUIElement charInfo;

    [Header("Team 1 Parameters")]
    public SoccerPlayer[] Team1;
    /// <summary>
    /// Number of players per SoccerPosition value, filled by PrepareTeams.
    /// </summary>
    public int Team1Points = 0;
    public TextMeshProUGUI Team1PointsText;
    public int[] Team1Comp;
    public Transform Team1Goal;
    /// <summary>
    /// Largest x reached by any team-1 player, never less than the team-1 goal's x; recomputed
    /// every frame.
    /// </summary>
    public float Team1MaxReach;
    /// <summary>
    /// Closest team-1 non-goalkeeper to a loose ball, cleared once team 1 holds it.
    /// </summary>
    public SoccerPlayer player1ShouldGetBall;

    [Header("Team 2 Parameters")]
    public SoccerPlayer[] Team2;
    public int Team2Points = 0;
    public TextMeshProUGUI Team2PointsText;
    public int[] Team2Comp;
    public Transform Team2Goal;
    /// <summary>
    /// Smallest x reached by any team-2 player, never more than the team-2 goal's x.
    /// </summary>
    public float Team2MaxReach;
    public SoccerPlayer player2ShouldGetBall;

    [Header("Reinicio")]
    public GameObject panelReinicio;
    public GameObject panelInicio;
    public GameObject jostic;
    public GameObject buttons;

    [Header("BGM")]
    public AudioClip matchBGM;

    [Header("SFX")]
    public AudioClip kickSFX;
    public AudioClip goalSFX;
    public AudioClip startWhistleSFX;
    public AudioClip whistleSFX;
    public AudioClip countDownSFX;

    private void Awake()
    {
        ComprobarPaneles();
        Instance = this;

    }
    /// <summary>
    /// Gives every player a start position: x is fixed per role and z spreads the players of that
    /// role evenly over a 22-unit band centred on 0. The z formula subtracts the counts of earlier
    /// roles from the array index, so it assumes each team array is ordered goalkeepers, defenders,
    /// midfielders, strikers. Example with one goalkeeper then two defenders: the goalkeeper gets
    /// 22*(1/2-0.5)=0; defenders i=1 and i=2 get 22*(1/3-0.5)≈-3.67 and 22*(2/3-0.5)≈+3.67.
    /// </summary>
    public void PrepareTeams()
    {
        Team1Comp = new int[4] { 0, 0, 0, 0 };
        // Uses the enum value as the index; slot 0 is read as goalkeepers, 1 defenders, 2
        // midfielders, 3 strikers.
        foreach (SoccerPlayer p in Team1) { Team1Comp[(int)p.character.position]++; }
        for (int i = 0; i < Team1.Length; i++)
        {
            Team1[i].startPosition = Vector3.zero;
            switch (Team1[i].character.position)
            {
                case SoccerPosition.GoalKeeper:
                    Team1[i].startPosition.x = -17.5f;
                    Team1[i].startPosition.z = 22 * ((((float)i + 1) / (Team1Comp[0] + 1)) - 0.5f);
                    break;
                case SoccerPosition.Defender:
                    Team1[i].startPosition.x = -12.5f;
                    Team1[i].startPosition.z = 22 * ((((float)i + 1 - Team1Comp[0]) / (Team1Comp[1] + 1)) - 0.5f);
                    break;
                case SoccerPosition.Midfielder:
                    Team1[i].startPosition.x = -8.5f;
                    Team1[i].startPosition.z = 22 * ((((float)i + 1 - Team1Comp[0] - Team1Comp[1]) / (Team1Comp[2] + 1)) - 0.5f);
                    break;
                case SoccerPosition.Striker:
                    Team1[i].startPosition.x = -3.5f;
                    Team1[i].startPosition.z = 22 * ((((float)i + 1 - Team1Comp[0] - Team1Comp[1] - Team1Comp[2]) / (Team1Comp[3] + 1)) - 0.5f);
                    break;
            }
            // Keeps the player's current height and only moves it in x and z.
            Team1[i].transform.position = new Vector3(Team1[i].startPosition.x, Team1[i].transform.position.y, Team1[i].startPosition.z);
        }

        Team2Comp = new int[4] { 0, 0, 0, 0 };
        foreach (SoccerPlayer p in Team2) { Team2Comp[(int)p.character.position]++; }
        for (int i = 0; i < Team2.Length; i++)
        {
            Team2[i].startPosition = Vector3.zero;
            switch (Team2[i].character.position)
            {
                case SoccerPosition.GoalKeeper:
                    Team2[i].startPosition.x = 17;
                    Team2[i].startPosition.z = 22 * ((((float)i + 1) / (Team2Comp[0] + 1)) - 0.5f);
                    break;
                case SoccerPosition.Defender:
                    Team2[i].startPosition.x = 12;
                    Team2[i].startPosition.z = 22 * ((((float)i + 1 - Team2Comp[0]) / (Team2Comp[1] + 1)) - 0.5f);
                    break;
                case SoccerPosition.Midfielder:
                    Team2[i].startPosition.x = 6;
                    Team2[i].startPosition.z = 22 * ((((float)i + 1 - Team2Comp[0] - Team2Comp[1]) / (Team2Comp[2] + 1)) - 0.5f);
                    break;
                case SoccerPosition.Striker:
                    Team2[i].startPosition.x = 3.5f;
                    Team2[i].startPosition.z = 22 * ((((float)i + 1 - Team2Comp[0] - Team2Comp[1] - Team2Comp[2]) / (Team2Comp[3] + 1)) - 0.5f);
                    break;
            }
            Team2[i].transform.position = new Vector3(Team2[i].startPosition.x, Team2[i].transform.position.y, Team2[i].startPosition.z);
        }
    }

    /// <summary>
    /// Order matters: ball ownership is checked by UpdateShouldGetBall before UpdatePlayerControl
    /// switches control within the same frame.
    /// </summary>
    private void Update()
    {
        Acabo();
        CalcTeamsMaxReach();
        UpdateShouldGetBall();
        UpdatePlayerControl();
    }

    /// <summary>
    /// Control moves only to a team-1 ball holder; when team 2 holds the ball or it is loose the
    /// previously controlled player keeps control.
    /// </summary>
    private void UpdatePlayerControl()
    {
        if (playerCanControl)
        {
            SoccerPlayer player = GetBallOwner();
            if (player != null && player.isTeam1)
            {
                playerControl = player;
            }
        }
        else
        {
            playerControl = null;
        }
        charInfo.SetInfo(playerControl);
    }

    /// <summary>
    /// toTeam1Goal tells which goal the ball entered, so the other team scores. The sound plays at
    /// that goal. Control then goes to a random team-1 striker, or a random midfielder if there are
    /// no strikers, else it stays as it was.
    /// </summary>
    public void Goal(bool toTeam1Goal)
    {
        Debug.Log("GOAL!");

        if (!toTeam1Goal)
        {
            Team1Points++;
            Team1PointsText.text = Team1Points.ToString();
        }
        else
        {
            Team2Points++;
            Team2PointsText.text = Team2Points.ToString();
        }
        foreach (SoccerPlayer soccerPlayer in Team1)
        {
            soccerPlayer.StartGoalBehavior();
        }
        foreach (SoccerPlayer soccerPlayer in Team2)
        {
            soccerPlayer.StartGoalBehavior();
        }

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlaySoundFXClip(goalSFX, toTeam1Goal ? Team1Goal.position : Team2Goal.position);
        }
        List<SoccerPlayer> strikers = Team1.ToList().FindAll(x => x.character.position == SoccerPosition.Striker);
        if (strikers.Count > 0)
        {
            // Random.Range with ints excludes the upper bound, so every index in the list can be
            // picked.
            playerControl = strikers[UnityEngine.Random.Range(0, strikers.Count)];
        }
        else
        {
            List<SoccerPlayer> midFielders = Team1.ToList().FindAll(x => x.character.position == SoccerPosition.Midfielder);
            if (midFielders.Count > 0)
            {
                playerControl = midFielders[UnityEngine.Random.Range(0, midFielders.Count)];
            }
        }
        ball.ResetBall(6f);
    }

    /// <summary>
    /// Puts all players back at their start positions, shows the match UI and starts the clock. If
    /// nobody is controlled yet, control goes to the last entry of Team1.
    /// </summary>
    public void StartMatch()
    {
        foreach (SoccerPlayer soccerPlayer in Team1)
        {
            soccerPlayer.SetToInitialPosition(0f);
        }
        foreach (SoccerPlayer soccerPlayer in Team2)
        {
            soccerPlayer.SetToInitialPosition(0f);
        }
        inGameUI.SetActive(true);
        if (playerCanControl && playerControl == null)
        {
            playerControl = Team1[Team1.Length - 1];
        }
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.PlayAudioShot(startWhistleSFX);
        }
        if (tiempoCancha != null)
           tiempoCancha.jugando = true; 
        activeTimer = true;
    }

    public void PlayMatchBGM()
    {
        if (AudioManager.Instance != null && matchBGM != null)
        {
            AudioManager.Instance.PlayAudio(matchBGM, true);
        }
    }

    /// <summary>
    /// The ball counts as held when its transform is parented to an object carrying a SoccerPlayer;
    /// null otherwise.
    /// </summary>
    public SoccerPlayer GetBallOwner()
    {
        if (ball.transform.parent != null && ball.transform.parent.TryGetComponent<SoccerPlayer>(out SoccerPlayer owner))
        {
            return owner;
        }
        return null;
    }

    /// <summary>
    /// Each accepted player shrinks range to its own distance, so the result is the nearest
    /// non-blacklisted player within the starting range. Ties go to the later array entry because
    /// of &lt;=. Returns null when none is in range.
    /// </summary>
    public SoccerPlayer GetClosestPlayer(Vector3 position, bool fromTeam1, List<SoccerPlayer> blackList, float range = float.MaxValue)
    {
        SoccerPlayer closePlayer = null;
        SoccerPlayer[] team = fromTeam1 ? Team1 : Team2;
        foreach (SoccerPlayer p in team)
        {
            if (!blackList.Contains(p))
            {
                float dist = Vector3.Distance(p.transform.position, position);
                if (dist <= range)
                {
                    closePlayer = p;
                    range = dist;
                }
            }
        }
        return closePlayer;
    }

    /// <summary>
    /// Among players closer than range, picks the one whose flat direction from position is nearest
    /// to direction within 60 degrees. closeAngle shrinks with each pick, so range only filters and
    /// a farther player with a smaller angle wins.
    /// </summary>
    public SoccerPlayer GetClosestPlayerInDirection(Vector3 position, Vector3 direction, bool fromTeam1, List<SoccerPlayer> blackList, float range = float.MaxValue)
    {
        SoccerPlayer closePlayer = null;
        SoccerPlayer[] team = fromTeam1 ? Team1 : Team2;
        float closeAngle = 60f;
        // Normalising before dropping y leaves a non-unit vector, which does not matter because
        // Vector3.Angle ignores length.
        direction = direction.normalized;
        direction.y = 0f;
        foreach (SoccerPlayer p in team)
        {
            if (!blackList.Contains(p))
            {
                float dist = Vector3.Distance(p.transform.position, position);
                Vector3 pDir = (p.transform.position - position).normalized;
                pDir.y = 0f;
                float angle = Math.Abs(Vector3.Angle(pDir, direction));
                if (angle > 180)
                {
                    angle = 360 - angle;
                }
                if (dist < range && angle <= closeAngle)
                {
                    closePlayer = p;
                    closeAngle = angle;
                }
            }

        }
        return closePlayer;
    }

    public SoccerPlayer[] GetClosePlayers(Vector3 position, bool fromTeam1, List<SoccerPlayer> blackList, float range = float.MaxValue)
    {
        List<SoccerPlayer> closePlayers = new List<SoccerPlayer>();
        SoccerPlayer[] team = fromTeam1 ? Team1 : Team2;
        foreach (SoccerPlayer p in team)
        {
            if (!blackList.Contains(p))
            {
                float dist = Vector3.Distance(p.transform.position, position);
                if (dist <= range)
                {
                    closePlayers.Add(p);
                }
            }
        }
        // Every player within range, farthest first.
        return closePlayers.OrderByDescending(x => Vector3.Distance(x.transform.position, position)).ToArray();
    }

    /// <summary>
    /// Starts each team's value at its own goal's x. Team 1 keeps the largest player x and team 2
    /// the smallest. Example: team-1 goal at x=-18 and players at -12 and -3 give -3.
    /// </summary>
    private void CalcTeamsMaxReach()
    {
        Team1MaxReach = Team1Goal.position.x;
        foreach (SoccerPlayer t1 in Team1)
        {
            if (t1.transform.position.x > Team1MaxReach)
            {
                Team1MaxReach = t1.transform.position.x;
            }
        }
        Team2MaxReach = Team2Goal.position.x;
        foreach (SoccerPlayer t2 in Team2)
        {
            if (t2.transform.position.x < Team2MaxReach)
            {
                Team2MaxReach = t2.transform.position.x;
            }
        }
    }

    /// <summary>
    /// Same scan as CalcTeamsMaxReach, done on demand with current positions and skipping the given
    /// player; returns the goal's x if no other player passes it.
    /// </summary>
    public float GetMaxReachExceptPlayer(SoccerPlayer player)
    {
        bool fromTeam1 = player.isTeam1;
        float maxReach = fromTeam1 ? Team1Goal.position.x : Team2Goal.position.x;
        if (fromTeam1)
        {
            foreach (SoccerPlayer p in Team1)
            {
                if (p.transform.position.x >= maxReach && p != player)
                {
                    maxReach = p.transform.position.x;
                }
            }
        }
        else
        {
            foreach (SoccerPlayer p in Team2)
            {
                if (p.transform.position.x <= maxReach && p != player)
                {
                    maxReach = p.transform.position.x;
                }
            }
        }
        return maxReach;
    }

    /// <summary>
    /// While a team holds the ball, only that team's chaser is cleared; the other team's chaser is
    /// kept. While the ball is loose both chasers are recomputed every frame from all players
    /// except the goalkeeper. With no goalkeeper, Find gives null and nobody is excluded.
    /// </summary>
    private void UpdateShouldGetBall()
    {
        SoccerPlayer owner = GetBallOwner();
        if (owner != null)
        {
            if (player1ShouldGetBall != null && player1ShouldGetBall.isTeam1 == owner.isTeam1)
            {
                player1ShouldGetBall = null;
            }
            if (player2ShouldGetBall != null && player2ShouldGetBall.isTeam1 == owner.isTeam1)
            {
                player2ShouldGetBall = null;
            }
        }
        else
        {
            player1ShouldGetBall = GetClosestPlayer(ball.transform.position, true, new List<SoccerPlayer> { Team1.ToList().Find(x => x.character.position == SoccerPosition.GoalKeeper) }, float.MaxValue);
            player2ShouldGetBall = GetClosestPlayer(ball.transform.position, false, new List<SoccerPlayer> { Team2.ToList().Find(x => x.character.position == SoccerPosition.GoalKeeper) }, float.MaxValue);
        }
    }

    /// <summary>
    /// Returns the first goalkeeper in the array, or null if the team has none.
    /// </summary>
    public SoccerPlayer GetTeamGoalKeeper(bool fromTeam1)
    {
        if (fromTeam1) return Team1.ToList().Find(x => x.character.position == SoccerPosition.GoalKeeper);
        else return Team2.ToList().Find(x => x.character.position == SoccerPosition.GoalKeeper);
    }

    /// <summary>
    /// FindAll builds a new list each call, empty when the team has no players in that role.
    /// </summary>
    public List<SoccerPlayer> GetTeamDefenders(bool fromTeam1)
    {
        if (fromTeam1) return Team1.ToList().FindAll(x => x.character.position == SoccerPosition.Defender);
        else return Team2.ToList().FindAll(x => x.character.position == SoccerPosition.Defender);
    }

    public List<SoccerPlayer> GetTeamMidfielders(bool fromTeam1)
    {
        if (fromTeam1) return Team1.ToList().FindAll(x => x.character.position == SoccerPosition.Midfielder);
        else return Team2.ToList().FindAll(x => x.character.position == SoccerPosition.Midfielder);
    }

    public List<SoccerPlayer> GetTeamForwards(bool fromTeam1)
    {
        if (fromTeam1) return Team1.ToList().FindAll(x => x.character.position == SoccerPosition.Striker);
        else return Team2.ToList().FindAll(x => x.character.position == SoccerPosition.Striker);
    }

    /// <summary>
    /// Only in play mode, marks the controlled player with a yellow wire sphere of radius 5.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (!Application.isPlaying) return;
        if (playerControl != null)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(playerControl.transform.position, 5);
        }
    }

    /// <summary>
    /// Only logs which UI references were left unassigned in the Inspector; it runs in Awake before
    /// Instance is set.
    /// </summary>
    private void ComprobarPaneles()
    {
        if (panelReinicio == null)
            print("falta asignar el panel reinicio");

        if (panelInicio == null)
            print("falta asignar el panel inicio");

        if (jostic == null)
            print("falta asignar el panel de los joystics");

        if (buttons == null)
            print("falta asignar el panel donde estan los botones");

    }

    /// <summary>
    /// Time.timeScale is global and Acabo sets it to 0, so it is restored before the scene named
    /// "Game" loads.
    /// </summary>
    public void CargarScena()
    {
        Time.timeScale = 1;
        SceneManager.LoadScene("Game");
    }
    /// <summary>
    /// Takes one point from each side that has any, then resumes time and re-shows the joystick and
    /// buttons that Acabo hid.
    /// </summary>
    public void Revancha()
    {
        if (Team1Points > 0)
        {
            Team1Points--;
            Team1PointsText.text = Team1Points.ToString();
        }

        if (Team2Points > 0)
        {
            Team2Points--;
            Team2PointsText.text = Team2Points.ToString();
        }

        // The clock restarts at a full minute and the final 3-2-1 plays again.
        matchTime = 60;
        countDown = 3;

        Time.timeScale = 1;
        jostic.SetActive(true);
        buttons.SetActive(true);
    }

    /// <summary>
    /// Runs every frame from Update. The clock is shown as minutes and seconds from the truncated
    /// time, for example 75.4 gives "01:15". The end block fires once: it pauses time, sets
    /// matchTime to 0 and shows panelReinicio, whose activeSelf then blocks it until the panel is
    /// hidden. The decrement comes after the check, so time reaching zero is handled on the next
    /// frame.
    /// </summary>
    public void Acabo()
    {
        matchTimeText.text = ((int)matchTime / 60).ToString("00") + ":" + ((int)matchTime % 60).ToString("00");
        CountDown();
        if (matchTime <= 0 && !panelReinicio.activeSelf)
        {
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayAudioShot(whistleSFX);
            }
            matchTime = 0;
            activeTimer = false;
            Time.timeScale = 0;
            inGameUI.SetActive(true);
            panelInicio.SetActive(false);
            panelReinicio.SetActive(true);
            if (panelReinicio.TryGetComponent<GameOverUI>(out GameOverUI gameOverUI))
            {
                gameOverUI.SetGameOver(Team1Points, Team2Points);
            }
            jostic.SetActive(false);
            buttons.SetActive(false);
        }

        if (activeTimer)
        {
            matchTime -= Time.deltaTime;
        }
    }

    private void CountDown()
    {
        bool play = false;
        // Announces each of 3, 2 and 1 once, as soon as matchTime falls to that number. Example:
        // matchTime 2.9 with countDown 3 sets countDown to 2 and shows "3"; at 1.95 only i=2
        // passes, countDown becomes 1 and "2" shows. If one frame skips past two marks, countDown
        // drops past both but only one number shows.
        for (int i = 3; i > 0; i--)
        {
            if (matchTime <= i && countDown >= i)
            {
                play = true;
                countDown = i - 1;
            }
        }
        if (play)
        {
            if (suddenMsg != null)
            {
                Instantiate(suddenMsg, msgCanvas.transform)
                    .SetInitialData(string.Format("{0}", countDown + 1), 1f, 1f, 2f, 1f, 0f);
            }
            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.PlayAudioShot(countDownSFX);
            }
        }
    }

}
