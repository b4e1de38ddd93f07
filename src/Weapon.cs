/*
 * Weapon fires hitscan shots and manages the magazine, the spare ammo and the reload state, and
 * draws the third-person gun model. A subclass's Fire first calls GoodToShoot, which checks the
 * fire-rate gap, ammo and reload state, plays the shot sound and stamps the time. It then calls
 * the base Fire once per bullet. Each base Fire builds a ray from the owner's camera, tilts it
 * randomly through AdjustedShot, sends a tracer locally and over the network, and asks the firing
 * pattern which Human was hit. Reload runs Reloading on a separate thread, which moves rounds from
 * reserve into the magazine after a delay.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using System.Threading; // For multithreading

#endregion

namespace ZeroGame
{
    #region Weapon Class

    /// <summary>
    /// The main class that allows a game to have a hitscan weapon.
    /// </summary>
    public class Weapon : IRenderable
    {
        /// <summary>
        /// Fire and AdjustedShot aim through this Human's FirstPersonCamera, and Render
        /// places the model with its World and Orientation, so it must be set before any
        /// of these run.
        /// </summary>
        private Human owner;
        private string weaponName;
        private Model gunModel;
        /// <summary>
        /// Fire hands each adjusted ray to this pattern, and its return value is the hit result, so
        /// it must be assigned before firing.
        /// </summary>
        private IFiringPattern firingPattern;
        private Vector3 fpModelScale;
        private Vector3 fpModelPosition; 
        private Vector3 fpModelRotation;
        private Vector3 scopedPosition;
        private Vector3 tpModelScale;
        private Vector3 tpModelPosition;
        private Vector3 tpModelRotation;
        private ParticleSystems projectileParticles = ParticleSystems.Tracer;
        
        /// <summary>
        /// AdjustedShot reads currentSpread, not baseSpread; the largest random offset it gives is
        /// currentSpread divided by spreadAdjuster.
        /// </summary>
        private float baseSpread; // spread radius
        private float spreadAdjuster; // Bullet normalizer, for spread
        private float currentSpread;
        private int baseDamage;

        private int maxAmmoCapacity;
        private int maxMagazineCapacity;
        private int currentAmmoCapacity;
        private int currentMagazineCapacity;
        
        private int numBulletsPerShot;
        
        /// <summary>
        /// Every AdjustedShot call draws its magnitude and angle from this one generator.
        /// </summary>
        Random rand = new Random();
        /// <summary>
        /// This is set from outside; GoodToShoot compares it with lastShot plus fireRate, so all
        /// three must be in the same units.
        /// </summary>
        private int gameTime; // Used to time the weapon so it can't be fired too frequently
        private int lastShot;
        /// <summary>
        /// This is given straight to Thread.Sleep, so it is in milliseconds.
        /// </summary>
        private int reloadRate;
        private int fireRate;            // Minimum time that must pass between two shots
        /// <summary>
        /// Reload sets this on the calling thread and Reloading clears it on the reload thread, and
        /// GoodToShoot refuses to fire while it is set.
        /// </summary>
        bool reloading;             // Determines if reloading or not
        private bool isAutomatic = true;
        
        public List<Ray> rays = new List<Ray>();                // For respective colliding rays
        public List<Ray> Rays { get { return rays; } } // returns "rays"

        #region Weapon Accessors/Mutators

        public bool IsAutomatic
        {
            get { return isAutomatic; }
            set { isAutomatic = value; }
        }
        public  ParticleSystems ProjectileParticles
        {
            get { return projectileParticles; }
            set { projectileParticles = value; }
        }

        public int GameTime
        {
            get { return gameTime; }
            set { gameTime = value; }
        }

        public Human Owner
        {
            get { return owner; }
            set { owner = value; }
        }

        public int LastShot
        {
            get { return lastShot; }
            set { lastShot = value; }
        }

        public int NumberOfBulletsPerShot
        {
            get { return numBulletsPerShot; }
            set { numBulletsPerShot = value; }
        }

        public float SpreadAdjuster
        {
            get { return spreadAdjuster; }
            set { spreadAdjuster = value; }
        }

        public string WeaponName
        {
            get { return weaponName; }
            set { weaponName = value; }
        }

        public IFiringPattern FiringPattern
        {
            get { return firingPattern; }
            set { firingPattern = value; }
        }

        public Model GunModel
        {
            get { return gunModel; }
            set { gunModel = value; }
        }

        public int ReloadRate
        {
            get { return reloadRate; }
            set { reloadRate = value; }
        }

        public int FireRate
        {
            get { return fireRate; }
            set { fireRate = value; }
        }

        public int BaseDamage
        {
            get { return baseDamage; }
            set { baseDamage = value; }
        }

        public float BaseSpread
        {
            get { return baseSpread; }
            set { baseSpread = value; }
        }
        
        public float CurrentSpread
        {
            get { return currentSpread; }
            set { currentSpread = value; }
        }

        public int MaxAmmoCapacity
        {
            get { return maxAmmoCapacity; }
            set { maxAmmoCapacity = value; }
        }

        public int MaxMagazineCapacity
        {
            get { return maxMagazineCapacity; }
            set { maxMagazineCapacity = value; }
        }

        public int CurrentAmmoCapacity
        {
            get { return currentAmmoCapacity; }
            set { currentAmmoCapacity = value; }
        }

        public int CurrentMagazineCapacity
        {
            get { return currentMagazineCapacity; }
            set { currentMagazineCapacity = value; }
        }

        public Vector3 FPModelScale
        {
            get { return fpModelScale; }
            set { fpModelScale = value; }
        }

        public Vector3 FPModelTranslation
        {
            get { return fpModelPosition; }
            set { fpModelPosition = value; }
        }

        public Vector3 FPModelScoped
        {
            get { return scopedPosition; }
            set { scopedPosition = value; }
        }

        public Vector3 FPModelRotation
        {
            get { return fpModelRotation; }
            set { fpModelRotation = value; }
        }

        public Vector3 TPModelScale
        {
            get { return tpModelScale; }
            set { tpModelScale = value; }
        }

        public Vector3 TPModelTranslation
        {
            get { return tpModelPosition; }
            set { tpModelPosition = value; }
        }

        public bool IsReloading
        {
            get { return reloading; }
            set { reloading = value; }
        }

        public Vector3 TPModelRotation
        {
            get { return tpModelRotation; }
            set { tpModelRotation = value; }
        }
        #endregion

        #region Firing Weapon Methods

        /// <summary>
        /// Fires one bullet and returns the Human hit, or null. It does not check the fire rate or
        /// ammo and does not change the magazine, so callers run GoodToShoot first and count the
        /// rounds themselves.
        /// </summary>
        public virtual Human Fire()
        {
            
            FirstPersonCamera ownerCamera = (FirstPersonCamera)owner.FirstPersonCamera;
            // Both axes are built by cross products so that each is perpendicular to Forward;
            // adding 0.001 to Up keeps the first product from being zero when Forward lines up
            // with Up.
            Vector3 camRight = Vector3.Normalize(Vector3.Cross(ownerCamera.Forward, ownerCamera.Up + new Vector3(.001f)));
            Vector3 camDown = Vector3.Normalize(Vector3.Cross(ownerCamera.Forward, camRight));
            // The shot starts 0.275 ahead of the camera and 0.025 below it, and 0.05 to the right
            // unless the local player is scoped.
            Vector3 bulletOrigin = owner.FirstPersonCamera.Position + (PlayerManager.LocalPlayer.Scoped ? Vector3.Zero : camRight * 0.05f) + camDown * .025f + ownerCamera.Forward * .275f;
            Ray ray = new Ray(bulletOrigin, AdjustedShot(camRight, camDown));

            // The tracer's velocity is the ray direction times the system's ProjectileSpeed, and
            // the same origin and velocity are sent so that other players draw a matching tracer.
            ParticleManager.AddProjectile(projectileParticles, ray.Position, ray.Direction * ParticleManager.GetSettings(projectileParticles).ProjectileSpeed);
            NetworkManager.FireNetworkProjectile(projectileParticles, ray.Position, ray.Direction * ParticleManager.GetSettings(projectileParticles).ProjectileSpeed);
            
            
            // The hit test uses the ray after it has been spread, so a tracer and its hit share
            // the same path.
            return firingPattern.Fire(ray.Position, ray.Direction);
        }

        /// <summary>
        /// Nothing starts when a reload is already running, the magazine is already full or the
        /// reserve is empty. The check and the flag run on the caller's thread before the refill
        /// thread starts, so GoodToShoot is blocked at once.
        /// </summary>
        public virtual void Reload() 
        {
            
            if (!reloading && currentMagazineCapacity < maxMagazineCapacity && currentAmmoCapacity > 0)
            {   
                reloading = true;
                Thread reloadThread = new Thread(new ThreadStart(Reloading));
                reloadThread.Start();
                
            }
        }

        /// <summary>
        /// Sleeps for reloadRate on its own thread, then moves rounds. The refill is computed after
        /// the wait, so it uses the counts as they stand at that moment.
        /// </summary>
        public void Reloading()
        {
            Thread.Sleep(reloadRate);
            int diff = maxMagazineCapacity - currentMagazineCapacity;
            // The move is the smaller of the reserve and the room left in the magazine. For a
            // 30-round magazine holding 0 with 90 in reserve, 30 move, leaving 60 in reserve; with
            // only 10 in reserve, 10 move and the magazine holds 10.
            int ammoDelta = (int)MathHelper.Clamp(currentAmmoCapacity,0, diff);
            currentAmmoCapacity -= ammoDelta;
            currentMagazineCapacity += ammoDelta;
            reloading = false;
        }

        /// <summary>
        /// Returns Forward pushed sideways by a random offset inside a disc whose radius is
        /// currentSpread / spreadAdjuster. The offset is not normalized afterwards.
        /// </summary>
        public Vector3 AdjustedShot(Vector3 camRight, Vector3 camDown)
        {
            FirstPersonCamera ownerCamera = (FirstPersonCamera)owner.FirstPersonCamera;
            // With currentSpread 0.5, spreadAdjuster 10 and a random draw of 0.5, the offset
            // length is 0.025, at an angle drawn evenly from 0 to 2π.
            double maxMagnitude = currentSpread * rand.NextDouble() / spreadAdjuster;
            double randAngle = 2 * Math.PI * rand.NextDouble();
            double rightOffset = maxMagnitude * Math.Cos(randAngle);
            double downOffset = maxMagnitude * Math.Sin(randAngle);
            // A translation matrix applied by Vector3.Transform simply adds the offset to Forward,
            // so the result is Forward plus the two weighted axis vectors.
            return Vector3.Transform(ownerCamera.Forward, Matrix.CreateTranslation((float)downOffset * camDown + (float)rightOffset * camRight));
            
        }
        #endregion

        /// <summary>
        /// Passing the check has side effects: it plays the weapon's sound cue, named after
        /// WeaponName, locally and over the network at the local player's position, and it records
        /// lastShot. Call it once per trigger pull. For example, with fireRate 450 and lastShot
        /// 1000, gameTime must be above 1450.
        /// </summary>
        public bool GoodToShoot()
        {
            if (gameTime > lastShot + fireRate && currentMagazineCapacity > 0 && !reloading)
            {
                SoundManager.PlayCue(WeaponName, PlayerManager.LocalPlayer.Position);
                NetworkManager.PlayNetworkSound(WeaponName, PlayerManager.LocalPlayer.Position);
                lastShot = gameTime;
                return true;
            }
           return false;
        }

        #region Render Method
        /// <summary>
        /// Renders the weapon model at the owner's third-person weapon position.
        /// </summary>
        public void Render()
        {  
            // The offset is rotated by the owner's Orientation and applied after owner.World, so
            // the gun follows the body's turn while its offset keeps the body's frame.
            Matrix translation = owner.World * Matrix.CreateTranslation(Vector3.Transform(tpModelPosition, owner.Orientation));
            Matrix view = CameraManager.ActiveCamera.ViewMatrix;
            Matrix projection = CameraManager.ActiveCamera.ProjectionMatrix;

            // Each mesh effect is cast to BasicEffect, so the model must use BasicEffect only.
            foreach (ModelMesh mesh in gunModel.Meshes)
            {
                foreach (BasicEffect efx in mesh.Effects)
                {

                    efx.EnableDefaultLighting();
                    efx.View = view;
                    efx.Projection = projection;
                    efx.World = translation;
                }
                mesh.Draw();
            }
        }
        #endregion

        /// <summary>
        /// This sets only the first-person position; the scoped and third-person positions are left
        /// unchanged.
        /// </summary>
        public void Pos(float x, float y, float z)
        {
            fpModelPosition = new Vector3(x, y, z);
        }
    }
    #endregion
}
