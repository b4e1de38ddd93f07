/*
 * A singleton game component that exposes weapon tuning values through read-only instance
 * properties: reload rate, fire rate, base damage, spread settings and ammunition capacities. Its
 * constructor rejects a second instance and adds the component to the game's components.
 */
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    class TestWeaponVariables : GameComponent
    {
         private static TestWeaponVariables singleton = null;

         #region changeables
         private float myReloadRate;
         private float myFireRate;
         private float myBaseDamage;
         private float mySpread;
         private float myMaxSpread;
         private float mySpreadDropOff;
         private int myMaxAmmoCapacity;
         private int myMaxMagazineCapacity;

        public TestWeaponVariables(Game game)
            : base(game)
        {
            // The check throws before anything is registered, so a failed second construction
            // leaves the first instance and the component list unchanged.
            if (singleton != null)
            {
                throw new SingletonException(this.GetType());
            }
            singleton = this;

            game.Components.Add(this);
           
        }

        /// <summary>
        /// Each getter simply returns its matching private field; this class has no setters for
        /// these values.
        /// </summary>
        public float reloadRate
        {
            get { return myReloadRate; }
            
        }

        public float fireRate
        {
            get { return myFireRate; }
           
        }


        public float baseDamage
        {
            get { return myBaseDamage; }
           
        }

        public float spread
        {
            get { return mySpread; }
            
        }


        public float maxSpread
        {
            get { return myMaxSpread; }
            
        }

        public float spreadDropOff
        {
            get { return mySpreadDropOff; }
           
        }

        public int maxAmmoCapacity
        {
            get { return myMaxAmmoCapacity; }
            
        }

        public int maxMagazineCapacity
        {
            get { return myMaxMagazineCapacity; }
            
        }
        #endregion changeables
    }
}
