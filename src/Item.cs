/*
 * A plain Entity subclass that passes every constructor argument unchanged to the base.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{
    public class Item : Entity
    {
        public Item(Game game, Model model, Vector3 modelOffset, Vector3 modelFacing,  Vector3 position, Matrix orientaion, Vector3 scale)
            : base( game,model, modelOffset, modelFacing, position, orientaion, scale)
        {

        }
    }
}
