/// <summary>
/// Names three kinds of player: user, ai and simulation.
/// </summary>
public enum PlayerType
{
    user,
    ai,
    simulation
}
