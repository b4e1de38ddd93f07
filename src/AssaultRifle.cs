/*
 * AssaultRifle is a burst weapon: one trigger pull passes a single fire-rate and sound check, then
 * fires NumberOfBulletsPerShot spread rays through the base Fire. Damage is summed per Human and
 * sent as one network hit each. It takes three rounds from the magazine and starts a reload, with
 * its own reload sound, once the magazine reaches zero while reserve ammo remains.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    class AssaultRifle : Weapon
    {
        public AssaultRifle ()
            : base ()
        {
            WeaponName = "Assault Rifle";
            GunModel = ContentManager.Model("m16");
            FiringPattern = new HitscanPattern();
            // ReloadRate is in milliseconds (2.5 s), and FireRate 450 is in the units of GameTime.
            // A 30-round magazine gives ten three-round bursts, and the 90-round reserve gives
            // three full refills.
            ReloadRate = 2500;
            FireRate = 450;
            BaseDamage = 20;
            BaseSpread = .5f;
            MaxAmmoCapacity = 90;
            MaxMagazineCapacity = 30;
            CurrentAmmoCapacity = MaxAmmoCapacity;
            CurrentMagazineCapacity = MaxMagazineCapacity;
            NumberOfBulletsPerShot = 3;
            // Spread offsets are divided by 10, so a CurrentSpread of 0.5 gives at most a 0.05
            // sideways push on the forward vector.
            SpreadAdjuster = 10;

            // Positions are adjustable/alterable; keeper values for now.
            FPModelScale = new Vector3(.1f, .1f, .1f);
            FPModelTranslation = new Vector3(0.04f, -.04f, 0);
            FPModelScoped = FPModelTranslation;

            TPModelTranslation = new Vector3(-0.045f, 0.18f, 0.12f);
            TPModelScale = new Vector3(.1f, .1f, .1f);
        }

        public override Human Fire()
        {
            if (GoodToShoot())
            {
                // Summing per Human means a Human hit by two of three bullets gets one Hit message
                // for 40 damage, not two messages of 20.
                Dictionary<Human, int> hits = new Dictionary<Human, int>();
                Human curHit = null;
                for (int i = 0; i < NumberOfBulletsPerShot; i++)
                {
                    if ((curHit = base.Fire()) != null)
                    {
                        if (hits.ContainsKey(curHit))
                            hits[curHit] += BaseDamage;
                        else
                            hits.Add(curHit, BaseDamage);
                    }
                }
                // send the network damage messages
                foreach (Human hit in hits.Keys)
                    NetworkManager.Hit(hit, hits[hit]);

                // reduce the clip size
                CurrentMagazineCapacity -= 3;
                if (CurrentMagazineCapacity == 0 && CurrentAmmoCapacity != 0)
                    Reload();

                // This is the result of the last bullet in the burst only, so it can be null even
                // when earlier bullets hit.
                return curHit;
            }

            return null;
        }

        public override void Reload()
        {
            // The reload cue plays here and is sent to other players at the local player's
            // position; base.Reload then starts the timed refill.
            SoundManager.PlayCue("RifleReload", PlayerManager.LocalPlayer.Position);
            NetworkManager.PlayNetworkSound("RifleReload", PlayerManager.LocalPlayer.Position);
            base.Reload();
        }
    }
}
