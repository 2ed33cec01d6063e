/*
 * Holds a five-card team and shows it in UI slots picked by soccer position. On Start it fills the
 * list with one of two fixed rosters chosen by isteamplayer and draws it, and AgregarJugador swaps
 * in a card by position and redraws. Drawing clears the slot texts before placing cards, because
 * an empty text is what marks a midfielder slot as free.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TeamManager : MonoBehaviour
{
    [Header("Configuración del equipo")]
    public string teamName = "Equipo del Jugador";
    /// <summary>
    /// Rebuilt on Start, so any entries set in the Inspector are discarded.
    /// </summary>
    public List<PlayerCharacter> jugadores = new List<PlayerCharacter>();

    [Header("Referencias UI")]
    [SerializeField] private Image porteroSlot;
    [SerializeField] private Image defensaSlot;
    /// <summary>
    /// Midfielder slots and texts are paired by index, so each slot needs an assigned Text at the
    /// same index in mediocampistaTexts.
    /// </summary>
    [SerializeField] private List<Image> mediocampistaSlots = new List<Image>();
    [SerializeField] private Image delanteroSlot;

    [SerializeField] private Text porteroText;
    [SerializeField] private Text defensaText;
    [SerializeField] private List<Text> mediocampistaTexts = new List<Text>();
    [SerializeField] private Text delanteroText;

    [SerializeField]
    private bool isteamplayer = false;
    private void Start()
    {
        InicializarEquipoPorDefecto();
        ActualizarUI();
    }
    void InicializarEquipoPorDefecto()
    {
        // Clearing first makes a repeated call rebuild the roster instead of appending a second
        // copy.
        jugadores.Clear();
        if (isteamplayer)
        {
            // Each roster holds one goalkeeper, one defender, two midfielders and one striker;
            // goalkeepers set baseReflexes and baseReach where the other cards set baseDefense and
            // baseStamina.
            jugadores.Add(new PlayerCharacter()
            {
                id = "1", //id de la carta
                name = "Félix",
                species = "Gato doméstico atigrado",
                rarity = CardRarity.Common,
                position = SoccerPosition.GoalKeeper,
                description = "Nacido en los tejados de la ciudad, aprendió a sobrevivir entre sombras y luces de neón. Su agilidad es su mayor virtud y su instinto lo guía hacia cada balón con precisión felina.",
                baseShot = 6,
                baseSpeed = 7,
                baseDribble = 7,
                basePass = 5,
                baseReflexes = 14,
                baseReach = 12,
                portrait = Resources.Load<Sprite>("portero1"),
                cardImage = Resources.Load<Sprite>("portero1-small"),
            }
            );

            // Resources.Load returns null when no sprite of that name exists under a Resources
            // folder, so a missing asset leaves the card without artwork instead of failing.
            jugadores.Add(new PlayerCharacter
            {
                id = "4",
                name = "Rudo",
                species = "Oso pardo",
                rarity = CardRarity.Common,
                position = SoccerPosition.Defender,
                description = "Creció en los bosques más fríos, entre montañas y ríos donde aprendió a sobrevivir por instinto...",
                baseShot = 7,
                baseSpeed = 6,
                baseDribble = 5,
                basePass = 7,
                baseDefense = 14,
                baseStamina = 12,
                portrait = Resources.Load<Sprite>("defensa1"),
                cardImage = Resources.Load<Sprite>("defensa1-small"),
            });



            // Having two midfielders per roster is why ActualizarUI places midfielders in the
            // first free slot rather than a fixed one.
            jugadores.Add(new PlayerCharacter
            {
                id = "8",
                name = "Lupo",
                species = "Lobo gris",
                rarity = CardRarity.Common,
                position = SoccerPosition.Midfielder,
                description = "Criado en manada, entiende el valor del grupo por encima del individuo. Su espíritu competitivo lo empuja a superarse y mejorar el equipo en cada jugada.",
                baseShot = 8,
                baseSpeed = 11,
                baseDribble = 10,
                basePass = 12,
                baseDefense = 6,
                baseStamina = 11,
                portrait = Resources.Load<Sprite>("mediocampo2"),
                cardImage = Resources.Load<Sprite>("mediocampo2-small")
            });



            // Added after Lupo, so Toby takes the second midfielder slot when the UI is drawn.
            jugadores.Add(new PlayerCharacter
            {
                id = "10",
                name = "Toby",
                species = "Perro labrador retriever",
                rarity = CardRarity.Common,
                position = SoccerPosition.Midfielder,
                description = "Creció entre humanos, aprendiendo el valor del compañerismo y la lealtad. Su alegría contagia al equipo, llevando energía positiva al campo con cada desplazamiento.",
                baseShot = 7,
                baseSpeed = 11,
                baseDribble = 13,
                basePass = 10,
                baseDefense = 7,
                baseStamina = 9,
                portrait = Resources.Load<Sprite>("mediocampo4"),
                cardImage = Resources.Load<Sprite>("mediocampo4-small")
            });



            jugadores.Add(new PlayerCharacter
            {
                id = "12",
                name = "Leonel",
                species = "León africano",
                rarity = CardRarity.Common,
                position = SoccerPosition.Striker,
                description = "Nacido en las llanuras doradas, desde joven aprendió lo que significa liderar...",
                baseShot = 14,
                baseSpeed = 11,
                baseDribble = 11,
                basePass = 6,
                baseDefense = 5,
                baseStamina = 10,
                portrait = Resources.Load<Sprite>("delantero1"),
                cardImage = Resources.Load<Sprite>("delantero1-small"),
            });

            // Returning here keeps the player roster from also receiving the default cards below.
            return;
        }
        // Default roster, loaded when isteamplayer is false.
        jugadores.Add(new PlayerCharacter()
            {
                id = "2",
                name = "Ulmo",
                species = "Búho real europeo",
                rarity = CardRarity.Common,
                position = SoccerPosition.GoalKeeper,
                description = "Silencioso como el viento nocturno, pasa sus días oculto entre los árboles y sus noches vigilando. Su serenidad le permite anticipar cada peligro con una precisión casi sobrenatural.",
                baseShot = 5,
                baseSpeed = 8,
                baseDribble = 6,
                basePass = 6,
                baseReflexes = 12,
                baseReach = 13,
                portrait = Resources.Load<Sprite>("portero2"),
                cardImage = Resources.Load<Sprite>("portero2-small"),
            }
            );

        // Defenders set baseDefense and baseStamina; none of these cards set reflexes or reach.
        jugadores.Add(new PlayerCharacter
        {
            id = "5",
            name = "Coraza",
            species = "Tortuga gigante de Aldabra",
            rarity = CardRarity.Common,
            position = SoccerPosition.Defender,
            description = "Nació bajo el sol abrasador de las islas del Índico. Su paso es lento, pero cada movimiento suyo tiene propósito...",
            baseShot = 5,
            baseSpeed = 5,
            baseDribble = 6,
            basePass = 8,
            baseDefense = 13,
            baseStamina = 13,
            portrait = Resources.Load<Sprite>("defensa2"),
            cardImage = Resources.Load<Sprite>("defensa2-small"),
        });



        jugadores.Add(new PlayerCharacter
        {
            id = "7",
            name = "Raxo",
            rarity = CardRarity.Common,
            position = SoccerPosition.Midfielder,
            species = "Zorro rojo",
            description = "Nacido en los campos del norte, aprendió a moverse en silencio y a aprovechar cualquier oportunidad...",
            baseShot = 7,
            baseSpeed = 9,
            baseDribble = 12,
            basePass = 13,
            baseDefense = 6,
            baseStamina = 9,
            portrait = Resources.Load<Sprite>("mediocampo1"),
            cardImage = Resources.Load<Sprite>("mediocampo1-small"),
        });



        // Listed after Raxo, so Rako ends up in midfielder slot 1.
        jugadores.Add(new PlayerCharacter
        {
            id = "9",
            name = "Rako",
            species = "Mapache norteamericano",
            rarity = CardRarity.Common,
            position = SoccerPosition.Midfielder,
            description = "Proveniente de los suburbios y los bosques cercanos, se las ingenia para sobrevivir en cualquier lugar. Su energía y picardía lo vuelven un motor constante en el mediocampo.",
            baseShot = 6,
            baseSpeed = 10,
            baseDribble = 11,
            basePass = 12,
            baseDefense = 8,
            baseStamina = 8,
            portrait = Resources.Load<Sprite>("mediocampo3"),
            cardImage = Resources.Load<Sprite>("mediocampo3-small"),
        });



        jugadores.Add(new PlayerCharacter
        {
            id = "13",
            name = "Rayo",
            species = "Guepardo africano",
            rarity = CardRarity.Common,
            position = SoccerPosition.Striker,
            description = "Criado en las sabanas abiertas, aprendió a vivir con el viento como único rival. Su velocidad es legendaria y cada carrera suya termina en un desafío imposible de igualar.",
            baseShot = 11,
            baseSpeed = 14,
            baseDribble = 12,
            basePass = 8,
            baseDefense = 5,
            baseStamina = 9,
            portrait = Resources.Load<Sprite>("delantero2"),
            cardImage = Resources.Load<Sprite>("delantero2-small"),
        });

    }
    public void AgregarJugador(PlayerCharacter nuevo)
    {
        if (nuevo == null)
        {
            Debug.LogWarning("Intentando agregar jugador nulo.");
            return;
        }

        bool encontrado = false;

        // Si ya existe un jugador con esa posición, reemplazamos
        for (int i = 0; i < jugadores.Count; i++)
        {
            // Only the first card with the same position is replaced, so a new midfielder added to
            // the default roster replaces Raxo and leaves Rako in place.
            if (jugadores[i].position == nuevo.position)
            {
                jugadores[i] = nuevo;
                encontrado = true;
                break;
            }
        }

        if (!encontrado)
        {
            jugadores.Add(nuevo);
        }

        Debug.Log($"Jugador agregado: {nuevo.name} ({nuevo.position})");
        ActualizarUI();
    }
    /// <summary>
    /// Rebuilds the slot texts from the current list; goalkeeper, defender and striker each have a
    /// single slot, so a later card of the same position overwrites an earlier one's text.
    /// </summary>
    void ActualizarUI()
    {
        // Limpiar UI
        LimpiarSlots();

        foreach (var jugador in jugadores)
        {
            switch (jugador.position)
            {
                case SoccerPosition.GoalKeeper:
                    ActualizarSlot(porteroSlot, porteroText, jugador);
                    break;

                case SoccerPosition.Defender:
                    ActualizarSlot(defensaSlot, defensaText, jugador);
                    break;

                case SoccerPosition.Midfielder:
                    for (int i = 0; i < mediocampistaSlots.Count; i++)
                    {
                        // A midfielder takes the first slot whose text is still empty after
                        // LimpiarSlots, so with more midfielders than slots the extra ones are not
                        // shown; the i < jugadores.Count test only bounds i by the team size.
                        if (i < jugadores.Count && mediocampistaTexts[i].text == "")
                        {
                            ActualizarSlot(mediocampistaSlots[i], mediocampistaTexts[i], jugador);
                            break;
                        }
                    }
                    break;

                case SoccerPosition.Striker:
                    ActualizarSlot(delanteroSlot, delanteroText, jugador);
                    break;
            }
        }
    }

    /// <summary>
    /// Only texts are reset; slot images keep their last sprite until a card with artwork replaces
    /// it.
    /// </summary>
    void LimpiarSlots()
    {
        if (porteroText != null) porteroText.text = "";
        if (defensaText != null) defensaText.text = "";
        if (delanteroText != null) delanteroText.text = "";

        foreach (var text in mediocampistaTexts)
            text.text = "";
    }

    /// <summary>
    /// Image and Text are updated independently, so a slot with only one of them assigned still
    /// gets that half.
    /// </summary>
    void ActualizarSlot(Image slot, Text text, PlayerCharacter jugador)
    {
        // A card with no cardImage leaves the slot as it is.
        if (slot != null && jugador.cardImage != null)
        {
            slot.sprite = jugador.cardImage;
        }

        if (text != null)
        {
            text.text = jugador.name;
        }
    }

}
