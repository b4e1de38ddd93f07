/*
 * Fires from a position along a direction and is tuned through named float values.
 */
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    public interface IFiringPattern
    {
        Human Fire(Vector3 position, Vector3 direction);

        void ChangeValue(string name, float value);
    }
}
