/*
 * Holds the local player's movement tuning and maximum health as static values. The single allowed
 * instance writes their defaults when it is constructed, and until then they read as zero. Suicide
 * passes straight to PlayerManager.
 */
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    class PlayerVariables : GameComponent
    {
        private static PlayerVariables singleton = null;

        static float speed;
        static float jump;

        static int maxhealth;

        public PlayerVariables(Game game) : base(game)
        {
            if (singleton != null)
                throw new SingletonException(this.GetType());

            singleton = this;

            // The defaults are speed 0.07, jump 0.15 and health 100. The singleton check above
            // means they are written once, so later SetSpeed or SetJump values are not
            // overwritten.
            speed = .07f;
            jump = .15f;

            maxhealth = 100;

            game.Components.Add(this);
        }

        static public float GetSpeed()
        {
            return speed;
        }

        static public void SetSpeed(float inc)
        {
            speed = inc;
        }

        static public float GetJump()
        {
            return jump;
        }

        static public void SetJump(float inc)
        {
            jump = inc;
        }

        static public void Suicide()
        {
            PlayerManager.KillLocalPlayer();
        }
        
        static public float MaxHealth
        {
            // The int field is widened to float on return.
            get{ return maxhealth; }
        }

    }
}
