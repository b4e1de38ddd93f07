/*
 * Defines the shotgun. One trigger pull fires several hitscan pellets, adds up their damage for
 * each human and reports one hit per human. Reloading loads shells one at a time, playing timed
 * sounds on a separate thread. Reload derives its duration from the number of shells, and
 * ShotgunReload recovers that number from ReloadRate.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    class Shotgun : Weapon
    {
        /// <summary>
        /// Durations in milliseconds for each shell and for the final cocking; ShotgunReload sleeps
        /// shellLength once per shell.
        /// </summary>
        private int shellLength = 500, cockLength = 750;
        
        public Shotgun()
        {
            base.WeaponName = "Shotgun";
            base.GunModel = ContentManager.Model("shotgun");
            base.FiringPattern = new HitscanPattern();
            base.FireRate = 1000;
            base.BaseDamage = 6;
            base.BaseSpread = 1f;
            base.MaxAmmoCapacity = 24;
            base.MaxMagazineCapacity = 8;
            base.CurrentAmmoCapacity = base.MaxAmmoCapacity;
            base.CurrentMagazineCapacity = base.MaxMagazineCapacity;
            base.NumberOfBulletsPerShot = 10;
            base.SpreadAdjuster = 5f;

            FPModelScale = new Vector3(0.1f, 0.1f, 0.1f);
            FPModelTranslation = new Vector3(0.04f, -0.04f, 0);
            FPModelScoped = FPModelTranslation;

            TPModelTranslation = new Vector3(-0.045f, 0.18f, 0.15f);
            TPModelScale = new Vector3(0.2f, 0.2f, 0.2f);
        }

        public override Human Fire()
        {
            if (GoodToShoot())
            {
                // Adds up damage per human so that each target gets a single NetworkManager.Hit;
                // for example, 4 of the 10 pellets striking one human send 24.
                Dictionary<Human, int> hitDict = new Dictionary<Human, int>();

                Human hitHuman = null;
                for (int i = 0; i < NumberOfBulletsPerShot; i++)
                {
                    if ((hitHuman = base.Fire()) != null)
                        if (hitDict.ContainsKey(hitHuman))
                            hitDict[hitHuman] += BaseDamage;
                        else
                            hitDict.Add(hitHuman, BaseDamage);
                }
                foreach (Human key in hitDict.Keys)
                    NetworkManager.Hit(key, hitDict[key]);

                // One shell is spent per trigger pull, not per pellet. An empty magazine with
                // reserve ammo left reloads at once.
                CurrentMagazineCapacity -= 1;
                if (CurrentMagazineCapacity == 0 && CurrentAmmoCapacity != 0)
                    Reload();

                // Returns the human struck by the last pellet only, or null if that pellet missed,
                // even when earlier pellets hit.
                return hitHuman;
            }
            else
                return null;
        }

        public override void Reload()
        {
            int diffAmount = this.MaxMagazineCapacity - this.CurrentMagazineCapacity;
            // Loads the missing shells, capped by reserve ammo. For example, 3 in the magazine and
            // 24 in reserve give 5 shells and a ReloadRate of 5*500+750 = 3250.
            int shellsToLoad = (int)MathHelper.Clamp(this.CurrentAmmoCapacity, 0, diffAmount);
            ReloadRate = shellLength * (shellsToLoad) + cockLength;
            base.Reload();

            Thread thread = new Thread(this.ShotgunReload);
            thread.Start();
        }

        private void ShotgunReload()
        {
            // Reverses Reload's formula: (3250-750)/500 = 5 shells, each followed by a 500 ms
            // sleep.
            int numShells = (ReloadRate - cockLength) / shellLength;

            for (int i = 0; i < numShells; i++)
            {
                // Stops early when there is no local player, before any further sound is played.
                if (PlayerManager.LocalPlayer == null)
                {
                    return;
                }
                SoundManager.PlayCue("ShotgunShell", PlayerManager.LocalPlayer.Position);
                NetworkManager.PlayNetworkSound("ShotgunShell", PlayerManager.LocalPlayer.Position);
                Thread.Sleep(shellLength);
            }
            if (PlayerManager.LocalPlayer == null)
            {
                return;
            }
            SoundManager.PlayCue("ShotgunCock", PlayerManager.LocalPlayer.Position);
            NetworkManager.PlayNetworkSound("ShotgunCock", PlayerManager.LocalPlayer.Position);
        }
    }
}
