/*
 * Asset holding the animation and skin arrays that describe how players look.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewPlayerVisualsData", menuName = "Game Data/Player Visuals Data")]
public class PlayerVisualsData : ScriptableObject
{
    public CustomAnimation[] playerAnimations;
    public PlayerSkin[] playerSkins;
}
