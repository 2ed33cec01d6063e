/// <summary>
/// A card's place on the pitch; the values index MatchManager's Team1Comp/Team2Comp and the card
/// display's icons.
/// </summary>
public enum SoccerPosition
{
    GoalKeeper = 0, // POR
    Defender = 1, // DEF
    Midfielder = 2, // MED
    Striker = 3, // DEL
}
