/*
 * Keeps an icon over one team's active player. For team 1 this is the controlled player when there
 * is one, and otherwise the ball owner. The icon follows that player's x and z and shows their
 * stamina on a slider.
 */
using UnityEngine;
using UnityEngine.UI;
public class iconojugador : MonoBehaviour
{
    public bool isTeam1;
    public GameObject iconoCirculo;
    public GameObject iconoTriangulo;
    SoccerPlayer player;
    public Slider slider;

    private void Update()
    {
        var input = MatchManager.Instance.playerControl != null && isTeam1? MatchManager.Instance.playerControl : MatchManager.Instance.GetBallOwner();
        if (input != null && input.isTeam1 == isTeam1)
        {
            player = input;
            iconoCirculo.SetActive(true);
            iconoTriangulo.SetActive(true);
            slider.gameObject.SetActive(player.controlPlayer);
        }
        // The last matching player is kept, so the icon stays on them while no player qualifies.
        if(player != null)
        {
            slider.value = player.GetStaminaRatio();
            transform.position = new Vector3(player.transform.position.x, transform.position.y, player.transform.position.z);
        }
    }
}
