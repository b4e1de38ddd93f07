/*
 * Defines the sniper rifle: a single-shot hitscan weapon with a 5-round magazine, 15 rounds of
 * reserve ammo and 100 base damage. Fire reports any hit to the server, spends one round and
 * reloads by itself when the magazine runs empty. Reload plays its sound locally and over the
 * network.
 */
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    class Sniper : Weapon
    {
        public Sniper()
        {
            this.WeaponName = "Sniper";
            this.GunModel = ContentManager.Model("sniper");
            this.FiringPattern = new HitscanPattern();
            this.ReloadRate = 2400;
            this.IsAutomatic = false;
            this.FireRate = 1000;
            this.BaseDamage = 100;
            this.BaseSpread = 0.25f;
            this.MaxAmmoCapacity = 15;
            this.MaxMagazineCapacity = 5;
            // Both ammo counts start full, which the HUD shows as "05/015".
            this.CurrentAmmoCapacity = this.MaxAmmoCapacity;
            this.CurrentMagazineCapacity = this.MaxMagazineCapacity;
            this.NumberOfBulletsPerShot = 1;

            this.SpreadAdjuster = 30;

            this.FPModelScale = new Vector3(0.015f, 0.015f, 0.015f);
            this.FPModelTranslation = new Vector3(0.008f, -4.3f / 1000f, -4f / 1000f);

            this.TPModelTranslation = new Vector3(-0.045f, 0.18f, 0.09f);
            this.TPModelScale = new Vector3(1f/10, 1f/10, 1f/10);
        }

        public override Human Fire()
        {
            if (this.GoodToShoot())
            {
                Human hitHuman = base.Fire();
                // Only a confirmed hit is sent to the server, and it carries the flat BaseDamage.
                if (hitHuman != null)
                    NetworkManager.Hit(hitHuman, this.BaseDamage);
                this.CurrentMagazineCapacity -= 1;
                // The automatic reload is skipped when the reserve is empty, so the gun then stays
                // at 0/000.
                if (this.CurrentMagazineCapacity == 0 && this.CurrentAmmoCapacity != 0)
                    this.Reload();
                return hitHuman;
            }
            return null;
        }

        public override void Reload()
        {
            // The sound is played locally first. The network copy carries this client's id, so its
            // echo is skipped by the Sound case in NetworkManager.Update.
            SoundManager.PlayCue("SniperReload", PlayerManager.LocalPlayer.Position);
            NetworkManager.PlayNetworkSound("SniperReload", PlayerManager.LocalPlayer.Position);
            base.Reload();
        }
    }
}
