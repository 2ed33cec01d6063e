using UnityEngine;

/// <summary>
/// The keyboard Player's two teams.
/// </summary>
public class TeamController : MonoBehaviour
{
    public static TeamController Instance;

    public Player[] team1;
    public Player[] team2;

    private void Awake()
    {
        Instance = this;
    }
}
