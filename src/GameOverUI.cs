/*
 * Fills the game-over screen from two scores: it writes the score and a title into the Text
 * children of the given objects, picks a background, and copies character data and skins from one
 * team onto the display animators. A draw and a win both use the victory background and team 1; a
 * draw plays the Stunned animation and a win plays Idle. A loss shows team 2 on the defeat
 * background.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOverUI : MonoBehaviour
{
    [SerializeField] private GameObject titleText;
    [SerializeField] private GameObject pointsText;

    [SerializeField] private Image BG;
    [SerializeField] private Sprite VictoryBG;
    [SerializeField] private Sprite DefeatBG;

    [SerializeField] private CustomAnimator[] Team;

    public void SetGameOver(int points1, int points2)
    {
        SetTextToChildren(pointsText, $"{points1}-{points2}");

        if (points1 == points2)
        {
            BG.sprite = VictoryBG;
            SetTextToChildren(titleText, "Empate");

            // Only as many animators as both arrays allow are filled, so extra display slots or
            // extra players are left untouched.
            for (int i = 0; i < Math.Min(Team.Length, MatchManager.Instance.Team1.Length); i++)
            {
                Team[i].character = MatchManager.Instance.Team1[i].character;
                Team[i].SetSkin(MatchManager.Instance.Team1[i].sr.GetComponent<SoccerPlayerAnimController>().selectedSkin);
                Team[i].PlayAnimation("Stunned");
            }
        }
        else if (points1 > points2)
        {
            BG.sprite = VictoryBG;
            SetTextToChildren(titleText, "¡Victoria!");

            for (int i = 0; i < Math.Min(Team.Length, MatchManager.Instance.Team1.Length); i++)
            {
                Team[i].character = MatchManager.Instance.Team1[i].character;
                Team[i].SetSkin(MatchManager.Instance.Team1[i].sr.GetComponent<SoccerPlayerAnimController>().selectedSkin);
                Team[i].PlayAnimation("Idle");
            }
        }
        else
        {
            BG.sprite = DefeatBG;
            SetTextToChildren(titleText, "Derrota...");

            for (int i = 0; i < Math.Min(Team.Length, MatchManager.Instance.Team2.Length); i++)
            {
                Team[i].character = MatchManager.Instance.Team2[i].character;
                Team[i].SetSkin(MatchManager.Instance.Team2[i].sr.GetComponent<SoccerPlayerAnimController>().selectedSkin);
                Team[i].PlayAnimation("Idle");
            }
        }
    }

    /// <summary>
    /// Only direct children are checked, not deeper descendants, and each child that has a Text
    /// gets the same string.
    /// </summary>
    private void SetTextToChildren(GameObject parent, string text)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.TryGetComponent(out Text txt))
            {
                txt.text = text;
            }
        }
    }
}
