using UnityEngine;

/// <summary>
/// The keyboard Player's match: its ball, the selected player and whether a goal is being
/// celebrated.
/// </summary>
public class MatchController : MonoBehaviour
{
    public static MatchController Instance;

    public Ball ball;
    public Player currentPlayer; // Jugador seleccionado
    public bool isGoal;

    private void Awake()
    {
        Instance = this;
    }
}
