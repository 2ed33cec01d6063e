/*
 * Holds one card character's data as an asset created from the editor menu: its identity, rarity,
 * position, images, skins, and a base, current and maximum value for each of eight stats.
 * Player.CalculateStat reads the base and maximum values and interpolates linearly between them by
 * match level. The text and average methods read only base values. When the position is
 * goalkeeper, they use reflexes and reach in place of defense and stamina.
 */
using UnityEngine;
using System.Linq;

[CreateAssetMenu(fileName = "NewPlayerCharacter", menuName = "Game Data/Player Character")]
public class PlayerCharacter : ScriptableObject
{
    [Header("Informacion")]
    public string id; // Identificador único
    public string name; // Nombre del personaje
    public string species; // Especie del personaje
    [TextArea] public string description; // Descripción del personaje
    public CardRarity rarity; // De 1 a 5 Raros
    public SoccerPosition position; // POR, DEF, MED, DEL
    [Header("Imagen")]
    public Sprite portrait; // Retrato para screens del juego
    public Sprite cardImage; // Imagen para la tarjeta
    [Header("Skins")]
    public PlayerVisualsData playerVisualsData;

    /// <summary>
    /// Each stat is a 0 to 100 triple. In Player, level 1 yields the base value and level 13 the
    /// maximum.
    /// </summary>
    [Header("Estadisticas")]
    [Header("Tiro")]
    [Range(0f, 100f)] public float baseShot; // TIR
    [Range(0f, 100f)] public float currentShot;
    [Range(0f, 100f)] public float maxShot;

    [Header("Velocidad")]
    [Range(0f, 100f)] public float baseSpeed; // VEL
    [Range(0f, 100f)] public float currentSpeed;
    [Range(0f, 100f)] public float maxSpeed;

    [Header("Regate")]
    [Range(0f, 100f)] public float baseDribble; // REG
    [Range(0f, 100f)] public float currentDribble;
    [Range(0f, 100f)] public float maxDribble;

    [Header("Pase")]
    [Range(0f, 100f)] public float basePass; // PAS
    [Range(0f, 100f)] public float currentPass;
    [Range(0f, 100f)] public float maxPass;

    [Header("Defensa")]
    [Range(0f, 100f)] public float baseDefense; // DEF
    [Range(0f, 100f)] public float currentDefense;
    [Range(0f, 100f)] public float maxDefense;

    [Header("Aguante")]
    [Range(0f, 100f)] public float baseStamina; // RES
    [Range(0f, 100f)] public float currentStamina;
    [Range(0f, 100f)] public float maxStamina;

    [Header("Reflejos (POR)")]
    [Range(0f, 100f)] public float baseReflexes; // REF
    [Range(0f, 100f)] public float currentReflexes;
    [Range(0f, 100f)] public float maxReflexes;
    [Header("Alcance (POR)")]
    [Range(0f, 100f)] public float baseReach; // ALC
    [Range(0f, 100f)] public float currentReach; 
    [Range(0f, 100f)] public float maxReach;

    /// <summary>
    /// Builds six lines of base values plus their average to one decimal, in the same stat order
    /// that GetAverageStats uses.
    /// </summary>
    public string GetStatsText()
    {
        return $"TIR: {baseShot}/100\n" +
               $"VEL: {baseSpeed}/100\n" +
               $"REG: {baseDribble}/100\n" +
               $"PAS: {basePass}/100\n" +
               (position == SoccerPosition.GoalKeeper ? $"REF: {baseReflexes}/100\n" : $"DEF: {baseDefense}/100\n") +
               (position == SoccerPosition.GoalKeeper ? $"ALC: {baseReach}/100\n" : $"RES: {baseStamina}/100\n") +
               $"Promedio: {GetAverageStats():F1}/100";
    }
    public float GetAverageStats()
    {
        // Averages six base values; for example, 60, 70, 50, 80, 40 and 60 give 360 / 6 = 60.
        return (new float[]
        {
            baseShot,
            baseSpeed,
            baseDribble,
            basePass,
            position == SoccerPosition.GoalKeeper ? baseReflexes : baseDefense,
            position == SoccerPosition.GoalKeeper ? baseReach : baseStamina
        }).Average();
    }

}
