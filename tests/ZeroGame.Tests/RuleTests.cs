/*
 * Checks the rules play rests on by calling the managers and a weapon directly on the game thread
 * in the loaded Grave level, between B03b and the multiplayer tests. The spawn list and the
 * players added are put back before each test ends.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Xunit;
using static ZeroGame.Tests.GameHost;

namespace ZeroGame.Tests
{
    /// <summary>The rules that play rests on, checked in the loaded level.</summary>
    public partial class GameTests
    {
        [Fact]
        public void B13_CollisionCellsAndRayMarching()
        {
            Run(() =>
            {
                bool hit;
                // A point just under y 1 above the cube at (16, 0.5, 8) lies inside it; open air
                // gives null and false, while below the floor gives null but hit true.
                Cube top = Assert.IsType<Cube>(CollisionManager.PointCollideStandable(new Vector3(16, 0.99f, 8), out hit));
                Assert.True(hit);
                Assert.Equal(new Vector3(16, 0.5f, 8), top.Position);
                Assert.Null(CollisionManager.PointCollideStandable(new Vector3(12, 4, 12), out hit));
                Assert.False(hit);
                Assert.Null(CollisionManager.PointCollideStandable(new Vector3(12, -1, 12), out hit));
                Assert.True(hit);

                float dist;
                // From x 12 the ray meets the cube's face near x 15.5, so the distance is about
                // 3.5.
                IStandable box = CollisionManager.RayCollideStandable(new Ray(new Vector3(12, 0.5f, 8), Vector3.UnitX), out dist);
                Assert.Equal(new Vector3(16, 0.5f, 8), Assert.IsType<Cube>(box).Position);
                Assert.InRange(dist, 3.4f, 3.6f);
                // Straight up from y 4 the first thing met is a wall facing down, about 4 units
                // away.
                IStandable ceiling = CollisionManager.RayCollideStandable(new Ray(new Vector3(12, 4, 12), Vector3.Up), out dist);
                Assert.Equal(new Vector3(0, -1, 0), Assert.IsType<Wall>(ceiling).Normal);
                Assert.InRange(dist, 3.9f, 4.1f);

                // A ray that meets nothing ends, and its tracer flies on.
                Assert.Null(CollisionManager.RayCollideStandable(new Ray(new Vector3(12, 9, 12), Vector3.Up), out dist));
                // A miss leaves dist at float.MaxValue, and a tracer is still added along that
                // ray.
                Assert.Equal(float.MaxValue, dist);
                ParticleManager.AddProjectile(ParticleSystems.Tracer, new Vector3(12, 9, 12), Vector3.Up);

                Human player = new Human(TheGame, ContentManager.Model("soldier"), new Vector3(0, 0.05f, 0), new Vector3(0, 0, 1),
                    new Vector3(12, 1, 12), Matrix.Identity, new Vector3(0.4f));
                CollisionManager.Register(player);
                // Remove returning true shows Register added the player to AllPlayers, and takes
                // it out again.
                Assert.True(CollisionManager.AllPlayers.Remove(player));
            });
        }

        [Fact]
        public void B14_FireRateMagazineAndReloadArithmetic()
        {
            Run(() =>
            {
                Weapon gun = WeaponManager.GetWeapon("assault rifle", Me);
                // With LastShot 1000, a shot is refused at 1450 and allowed at 1451, which also
                // moves LastShot to 1451; an empty magazine blocks even a long-ready shot.
                gun.LastShot = 1000;
                gun.GameTime = 1450;
                Assert.False(gun.GoodToShoot());
                gun.GameTime = 1451;
                Assert.True(gun.GoodToShoot());
                Assert.Equal(1451, gun.LastShot);
                gun.GameTime = 5000;
                gun.CurrentMagazineCapacity = 0;
                Assert.False(gun.GoodToShoot());

                // With ReloadRate 0 one Reloading call completes: 10 spare rounds fill an empty
                // magazine to 10, and with 12 loaded and 90 spare, 18 move, leaving 30 and 72.
                gun.ReloadRate = 0;
                gun.CurrentAmmoCapacity = 10;
                gun.Reloading();
                Assert.Equal(10, gun.CurrentMagazineCapacity);
                Assert.Equal(0, gun.CurrentAmmoCapacity);
                gun.CurrentAmmoCapacity = 90;
                gun.CurrentMagazineCapacity = 12;
                gun.Reloading();
                Assert.Equal(30, gun.CurrentMagazineCapacity);
                Assert.Equal(72, gun.CurrentAmmoCapacity);

                gun.IsReloading = true;
                Assert.False(gun.GoodToShoot());
            });
        }

        [Fact]
        public void B15_SpreadFollowsMovementAndScope()
        {
            // Standing still, scoping divides the base spread by 1.5, compared to four decimals,
            // and unscoping restores it, each after two frames.
            float baseSpread = Run(() => Me.CurrentGun.BaseSpread);
            Run(() => Me.Scoped = true);
            Frames(2);
            Assert.Equal(baseSpread / 1.5f, Run(() => Me.CurrentGun.CurrentSpread), 4);
            Run(() => Me.Scoped = false);
            Frames(2);
            Assert.Equal(baseSpread, Run(() => Me.CurrentGun.CurrentSpread));
        }

        [Fact]
        public void B16_SpawnPicksALevelPointAndFallsBack()
        {
            Run(() =>
            {
                List<SpawnPoint> points = SpawnManager.Points;
                for (int i = 0; i < 20; i++)
                    Assert.Contains(SpawnManager.GetSpawn(), points);

                // SpawnPlayer puts the player on a level point, detached and falling at 0.15 along
                // its own down.
                PlayerManager.SpawnPlayer(Me);
                Assert.Contains(points, p => p.Location == Me.Position);
                Assert.False(Me.Attached);
                Assert.Equal(-Me.Orientation.Up * 0.15f, Me.Velocity);

                SpawnManager.Points = new List<SpawnPoint>();
                // With no points GetSpawn falls back to (0.5, 0.5, 0.5) with Vector3.Up, and the
                // level's points are restored within the same step.
                Assert.Equal(new SpawnPoint(new Vector3(0.5f), Vector3.Up), SpawnManager.GetSpawn());
                SpawnManager.Points = points;
            });
            // Landing is waited for outside Run, since WaitFor needs frames to pass.
            Assert.True(WaitFor(() => Me.Attached));
        }
    

        [Fact]
        public void B17_ABoxStopsAShotAtAPlayerBehindIt()
        {
            Run(() =>
            {
                Human target = AddOtherPlayer(new Vector3(18, 0.335f, 8), Matrix.Identity, 98);
                HitscanPattern pattern = new HitscanPattern();
                // Seen from x 12 the target at x 18 is behind the cube at x 16, so that shot is
                // stopped, while the one from x 22 has a clear line.
                Assert.Null(pattern.Fire(new Vector3(12, 0.5f, 8), Vector3.UnitX));
                Assert.Same(target, pattern.Fire(new Vector3(22, 0.5f, 8), -Vector3.UnitX));
                PlayerManager.RemovePlayer(target);
            });
        }
    }
}
