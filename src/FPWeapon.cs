/*
 * Draws the local player's current gun model in first person: scaled, rotated and moved in the
 * camera's frame (the scoped position while scoped), then placed in the world through the active
 * camera.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{
    public class FPWeapon : IRenderable
    {
        public void Render()
        {
            Human player = PlayerManager.LocalPlayer;
            Weapon gun = player.CurrentGun;
            Matrix view = CameraManager.ActiveCamera.ViewMatrix;
            Vector3 rotation = gun.FPModelRotation;

            Matrix world = Matrix.CreateScale(gun.FPModelScale)
                * Matrix.CreateFromYawPitchRoll(rotation.Y, rotation.X, rotation.Z)
                * Matrix.CreateTranslation(player.Scoped ? gun.FPModelScoped : gun.FPModelTranslation)
                * Matrix.Invert(view);

            foreach (ModelMesh mesh in gun.GunModel.Meshes)
            {
                foreach (BasicEffect efx in mesh.Effects)
                {
                    efx.EnableDefaultLighting();
                    efx.View = view;
                    efx.Projection = CameraManager.ActiveCamera.ProjectionMatrix;
                    efx.World = world;
                }
                mesh.Draw();
            }
        }
    }
}
