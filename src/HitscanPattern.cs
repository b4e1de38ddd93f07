/*
 * An instant-hit firing pattern. Fire casts a ray from the given position along the aim direction
 * and reports the player it hits, but only when that player is nearer than the first standable
 * surface on the ray. ChangeValue sets a tuning value chosen by its name.
 */
using Microsoft.Xna.Framework;
using System.Xml;

namespace ZeroGame
{
    class HitscanPattern: IFiringPattern
    {
        /// <summary>
        /// variables to be changed based on desired weapons
        /// </summary>
        private float rate;
        private float spread;
        private float maxSpread;
        private float spreadDropOff;

        public Human Fire(Vector3 position, Vector3 direction)
        {
            Ray bullet = new Ray(position, direction);
            float standableDistance, playerDistance;
            CollisionManager.RayCollideStandable(bullet, out standableDistance);
            Human playerHit = CollisionManager.RayCollidePlayer(bullet, out playerDistance);

            // The player must be strictly nearer: with a player at 10 and a wall at 12 the player
            // is returned, while equal distances or a wall at 8 return null.
            if(playerDistance < standableDistance)
                return playerHit;

            return null;
        }

        public static IFiringPattern LoadFromXml(XmlNode node)
        {
            return null;
        }

        public void ChangeValue(string name, float value)
        {
            // Names are matched exactly and case-sensitively; any other name is ignored without
            // error.
            if (name == "rate")
            {
                rate = value;
            }
            else if (name == "spread")
            {
                spread = value;
            }
            else if (name == "maxSpread")
            {
                maxSpread = value;
            }
            else if (name == "spreadDropOff")
            {
                spreadDropOff = value;
            }
            
        }
    }
}
