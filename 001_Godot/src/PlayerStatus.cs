/// <summary>
/// The player's states, from idle and running through jumping, climbing, hurt and dead.
/// </summary>
public enum PlayerStatus
{
    IDLE,
    RUN,
    JUMP,
    CLIMB,
    HURT,
    DEAD
}
