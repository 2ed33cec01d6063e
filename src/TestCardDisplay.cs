/*
 * Shows one player card in a detail panel and can push it into the match's first team.
 * MostrarCarta stores the card and redraws portrait, name with shortened species, description,
 * position, stats, rarity colour and position icon. AgregarCartaAlEquipo works from that stored
 * card and only logs a warning before MostrarCarta has run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestCardDisplay : MonoBehaviour
{
    private PlayerCharacter cartaActual; // Variable para almacenar la carta actual

    [Header("UI Referencias")]
    [SerializeField] private Image imageCard;
    [SerializeField] private Text nameText;
    [SerializeField] private Text descriptionText;
    [SerializeField] private Text positionText;
    [SerializeField] private Text statsText;
    [SerializeField] private Text rarityText;
    [SerializeField] private Image bg;
    [SerializeField] private GameObject icons;

    public void MostrarCarta(PlayerCharacter character)
    {
        cartaActual = character;
        ActualizarUI();
    }
    public void AgregarCartaAlEquipo()
    {
        // Agregar la carta al equipo
        if (cartaActual == null)
        {
            Debug.LogWarning("No hay carta seleccionada para agregar.");
            return;
        }
        // Team1 is searched for the first member whose character has the same position; when none
        // matches nothing is replaced, but PrepareTeams still runs.
        int index = MatchManager.Instance.Team1.ToList().FindIndex(x => x.character.position == cartaActual.position);
        if (index >= 0)
        {
            MatchManager.Instance.Team1[index].UpdateCharacter(cartaActual);
            Debug.Log($"Carta agregada al equipo: {cartaActual.name} ({cartaActual.position})");
        }
        MatchManager.Instance.PrepareTeams();
    }
    private void ActualizarUI()
    {
        // With no stored card nothing is redrawn, so the panel keeps its previous contents.
        if (cartaActual == null)
            return;

        if (imageCard != null)
            imageCard.sprite = cartaActual.portrait;

        if (nameText != null)
        {
            string species = cartaActual.species;
            // Only the first word of species is kept, so "Gato doméstico atigrado" becomes "Gato"
            // and the text reads Félix with [Gato] on the next line.
            int index = species.IndexOf(' ');
            if (index >= 0) species = species.Substring(0, index);
            nameText.text = $"{cartaActual.name}\n[{species}]";
        }

        if (descriptionText != null)
            descriptionText.text = $"{cartaActual.description}";

        if (positionText != null)
            positionText.text = $"Posición: {cartaActual.position}";

        if (statsText != null)
            statsText.text = $"{cartaActual.GetStatsText()}";

        if (rarityText != null)
            rarityText.text = cartaActual.rarity.ToString();

        if (bg != null)
        {
            // Gray remains for any rarity not matched below.
            var color = Color.gray;
            switch (cartaActual.rarity)
            {
                case CardRarity.Common:
                    color = new Color(0.5137255f, 1, 0.38039216f);
                    break;
                case CardRarity.Rare:
                    color = new Color(49 / 255f, 96 / 255f, 232 / 255f);
                    break;
                case CardRarity.Epic:
                    color = new Color(191 / 255f, 17 / 255f, 194 / 255f);
                    break;
                case CardRarity.Legendary:
                    color = new Color(245 / 255f, 114 / 255f, 22 / 255f);
                    break;
                case CardRarity.Mythic:
                    color = new Color(1, 56 / 255f, 56 / 255f);
                    break;
            }

            bg.color = color;
        }


        // The icons child order must follow the SoccerPosition enum values; only the current
        // card's icon is shown.
        if (icons != null && icons.transform.childCount > 0)
        {
            for (int i = 0; i < icons.transform.childCount; i++)
            {
                icons.transform.GetChild(i).gameObject.SetActive(i == (int)cartaActual.position);
            }
        }

    }
}
