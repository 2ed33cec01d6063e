/*
 * Connects the on-screen shoot, switch and run buttons to the player MatchManager currently lets
 * the human control, doing nothing while no player is controlled. Other scripts reach the joystick
 * through the static Instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerTouchButtons : MonoBehaviour
{
    public static PlayerTouchButtons Instance;

    public FixedJoystick joystickPlayer;
    public Button ShootBtn;
    public Button SwitchBtn;
    public Button RunBtn;

    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // If any of the three buttons is unassigned, none of them gets a listener.
        if (ShootBtn == null || SwitchBtn == null || RunBtn == null) return;
        ShootBtn.onClick.AddListener(DisparoBalon);
        SwitchBtn.onClick.AddListener(PaseBalon);
        RunBtn.onClick.AddListener(Correr);
    }

    public void PaseBalon()
    {
        SoccerPlayer playerControl = MatchManager.Instance.playerControl;
        if (playerControl != null)
        {
            playerControl.PaseBalon();
        }
    }

    public void DisparoBalon()
    {
        SoccerPlayer playerControl = MatchManager.Instance.playerControl;
        if (playerControl != null)
        {
            playerControl.DisparoBalon();
        }
    }

    public void Correr()
    {
        SoccerPlayer playerControl = MatchManager.Instance.playerControl;
        if (playerControl != null)
        {
            playerControl.Correr();
        }
    }
}
