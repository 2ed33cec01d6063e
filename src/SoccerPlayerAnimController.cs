/*
 * Drives a player's CustomAnimator from its SoccerPlayer. Start caches the components and applies
 * the selected skin, and each frame Update maps the player's state to an animation name. NoMove,
 * Tackle, Stunned and Shoot each play their own animation. Every other state plays Run or RunBack
 * while moving and Idle otherwise. If the object has no CustomAnimator, both the skin and
 * animation updates do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.U2D.Animation;

public class SoccerPlayerAnimController : MonoBehaviour
{
    [SerializeField] private SoccerPlayer player;

    public int selectedSkin;

    private Animator anim;
    private SpriteRenderer sr;
    private SpriteLibrary spriteLibrary;
    private SpriteResolver spriteResolver;

    private CustomAnimator cAnim;

    void Start()
    {
        anim = GetComponent<Animator>();
        sr = GetComponent<SpriteRenderer>();
        spriteLibrary = GetComponent<SpriteLibrary>();
        spriteResolver = GetComponent<SpriteResolver>();

        if (TryGetComponent(out CustomAnimator customAnimator))
        {
            cAnim = customAnimator;
        }

        SetSkin();
    }

    void Update()
    {
        SetAnimatorValues();
    }

    public void SetSkin()
    {
        // Guards against a missing CustomAnimator, missing character data or an empty skin list.
        if (cAnim != null && player.character != null && player.character.playerVisualsData != null &&
        player.character.playerVisualsData.playerSkins.Length > 0)
        {
            // selectedSkin is capped at the last skin index, so a value of 5 with three skins
            // selects 2, and a negative value is passed through unchanged.
            cAnim.SetSkin(Math.Min(selectedSkin, player.character.playerVisualsData.playerSkins.Length - 1));
        }
    }

    private void SetAnimatorValues()
    {
        if (cAnim != null)
        {
            float speed = player.moveVector.magnitude;
            // True when the sprite is flipped and moving left, or unflipped and moving right or
            // not moving sideways; any other combination is false and picks RunBack.
            bool facingForward = player.sr.flipX == player.moveVector.x < 0;
            switch ((SoccerPlayer.PlayerStates)player.playerState)
            {
                case SoccerPlayer.PlayerStates.NoMove:
                    cAnim.PlayAnimation("Idle");
                    break;
                case SoccerPlayer.PlayerStates.Tackle:
                    cAnim.PlayAnimation("Tackle");
                    break;
                case SoccerPlayer.PlayerStates.Stunned:
                    cAnim.PlayAnimation("Stunned");
                    break;
                case SoccerPlayer.PlayerStates.Shoot:
                    cAnim.PlayAnimation("Shoot");
                    break;
                default:
                    if (speed > 0f)
                    {
                        cAnim.PlayAnimation(facingForward ? "Run" : "RunBack");
                    }
                    else
                    {
                        cAnim.PlayAnimation("Idle");
                    }
                    break;
            }

        }
    }
}
