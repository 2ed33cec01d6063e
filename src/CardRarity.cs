/// <summary>
/// A card's rarity, from 1 to 5.
/// </summary>
public enum CardRarity
{
    Common = 1,
    Rare,
    Epic,
    Legendary,
    Mythic,
}
