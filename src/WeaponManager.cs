/*
 * Game component, allowed only once, that fills a table with one weapon per name and hands each
 * caller a fresh weapon by name.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace ZeroGame {
    class WeaponManager : DrawableGameComponent {
        private static WeaponManager singleton = null;
        private static Dictionary<string, Weapon> weapons;

        public WeaponManager(Game game)
            : base(game) {
            if (singleton != null) {
                throw new SingletonException(GetType());
            }
            singleton = this;

            weapons = new Dictionary<string, Weapon>();
            weapons.Add("sniper", new Sniper());
            weapons.Add("shotgun", new Shotgun());
            weapons.Add("assault rifle", new AssaultRifle());

            game.Components.Add(this);
        }

        /// <summary>
        /// Each call returns a new instance, so owners never share a weapon. The name must match
        /// exactly, case included; any other name gives a plain Weapon, still with its owner set.
        /// </summary>
        public static Weapon GetWeapon(string name, Human owner) {
            Weapon w = new Weapon();
            

            switch (name) {
                  case "sniper":
                      w = new Sniper();
                      break;
                  case "shotgun":
                      w = new Shotgun();
                      break;
                  case "assault rifle":
                      w = new AssaultRifle();
                      break;
            }

            w.Owner = owner;

            return w;
        }
        
    }
}
