/*
 * Message kinds with fixed explicit values 0 through 11, covering players, movement, chat, combat,
 * sound and levels.
 */
namespace ZeroGame
{
    public enum ZeroMessageTypes
    {
        AddPlayer = 0,
        AddExistingPlayer = 1,
        RemovePlayer = 2,
        MoveUpdate = 3,
        Chat = 4,
        Hit = 5,
        Killed = 6,
        Respawned = 7,
        NameChanged = 8,
        Sound = 9,
        Projectile = 10,
        ChangeLevel = 11
    }
}
