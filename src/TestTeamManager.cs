using UnityEngine;

/// <summary>
/// Fills one display per team member from MatchManager; each display array must be at least as long
/// as its team.
/// </summary>
public class TestTeamManager : MonoBehaviour
{

    [SerializeField]
    TestPlayerDisplay[] Team1Displays;
    [SerializeField]
    TestPlayerDisplay[] Team2Displays;
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        ActualizarUI();
    }
    public void ActualizarUI()
    {
        var Team1 = MatchManager.Instance.Team1;
        var Team2 = MatchManager.Instance.Team2;

        for (int i = 0; i < Team1.Length; i++)
        {
            Team1Displays[i].MostrarCarta(Team1[i].character);
            var startPosition = Team1[i].startPosition;
            // Scales x by 22 and z by 11, so e.g. x = 11 becomes 0.5, the display's place.
            startPosition.x /= 22f;
            startPosition.y = 0;
            startPosition.z /= 11f;
            Team1Displays[i].ActualizarPosicion(startPosition);
        }
        for (int i = 0; i < Team2.Length; i++)
        {
            Team2Displays[i].MostrarCarta(Team2[i].character);
            var startPosition = Team2[i].startPosition;
            startPosition.x /= 22f;
            startPosition.y = 0;
            startPosition.z /= 11f;
            Team2Displays[i].ActualizarPosicion(startPosition);
            Debug.Log($"{i} {startPosition}");
        }
    }
}
