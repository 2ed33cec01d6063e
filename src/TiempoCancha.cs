using UnityEngine;

/// <summary>
/// Marks whether a match is being played on the pitch; MatchManager sets it when the match starts.
/// </summary>
public class TiempoCancha : MonoBehaviour
{
    public bool jugando;
}
