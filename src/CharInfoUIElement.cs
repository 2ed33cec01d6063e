/*
 * Shows a soccer player's name, species, skin sprite and position icon in a UI panel, and skips
 * the update when the same player, matched by GameObject name, is set again.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class CharInfoUIElement : MonoBehaviour
{
    [SerializeField] private Text charName;
    private string currentPlayerName;

    [SerializeField] private Image charImage;
    [SerializeField] private Image charIcon;

    [SerializeField] private Sprite[] charIcons;

    public void SetInfo(SoccerPlayer player)
    {
        // A null player hides the element by making the images fully transparent; the next player,
        // the same one included, is shown again.
        if (player == null)
        {
            currentPlayerName = null;
            charName.text = "";
            charImage.color = Color.clear;
            charIcon.color = Color.clear;
            return;
        }

        if (currentPlayerName == player.gameObject.name)
        {
            return;
        }
        currentPlayerName = player.gameObject.name;

        charImage.color = Color.white;
        charIcon.color = Color.white;

        string species = player.character.species;
        // Keeps only the text before the first space, so a two-word species shows only its first
        // word, and a species with no space is used whole.
        int index = species.IndexOf(' ');
        if (index >= 0)
        {
            species = species.Substring(0, index);
        }
        charName.text = player.character.name + "\n[" + species + "]";

        charImage.sprite = player.character.playerVisualsData.playerSkins[player.sr.GetComponent<SoccerPlayerAnimController>().selectedSkin].sprites[0];
        // The position value is clamped into the icon array, so an out-of-range position shows the
        // first or the last icon.
        charIcon.sprite = charIcons[Math.Clamp((int)player.character.position, 0, charIcons.Length - 1)];
    }
}
