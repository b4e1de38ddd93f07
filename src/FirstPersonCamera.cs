/*
 * A camera bound to a Human. Each Update places it at the human's position plus an offset turned
 * by the human's orientation, and hands its look direction back to the human. Look input yaws both
 * camera and human about the human's up axis; pitch is clamped while the human is attached and
 * free otherwise. While attached, the camera's up eases toward the human's up in limited steps.
 * Update then rebuilds Orientation from the current up and forward.
 */
using System;
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    public class FirstPersonCamera : MoveableCamera
    {
        private Human human;
        private Vector3 offset;
        private Vector3 targetUp;
        private Matrix orientation;

        private float cLookSpeed = 1.0f;
        /// <summary>
        /// Largest turn of Up per Update, in radians.
        /// </summary>
        private float cInterpSpeed = MathHelper.ToRadians(5.625f);

        public Matrix Orientation
        {
            get { return orientation; }
            set { orientation = value; }
        }

        public float LookSpeed
        {
            get { return cLookSpeed; }
            set { cLookSpeed = value; }
        }

        public float InterpolationSpeed
        {
            get { return cInterpSpeed; }
            set { cInterpSpeed = value; }
        }

        public FirstPersonCamera(Game game, Human human, Vector3 offset) 
            : base(game, human.Position, human.Forward, human.Up)
        {
            this.human = human;
            this.offset = offset;

            targetUp = Up;
            // Registers itself as the human's camera.
            human.FirstPersonCamera = this;
        }

        #region GameComponent Methods
       
        public override void Initialize()
        {
            // Handlers are added here and removed in Deinitialize; each extra Initialize without a
            // matching Deinitialize adds them again, so input would be applied twice.
            InputManager.LookXEvent += InputManager_LookXEvent;
            InputManager.LookYEvent += InputManager_LookYEvent;
            base.Initialize();
        }

        public override void Deinitialize()
        {
            InputManager.LookXEvent -= InputManager_LookXEvent;
            InputManager.LookYEvent -= InputManager_LookYEvent;
            base.Deinitialize();
        }

        public override void Update(GameTime gameTime)
        {
            Position = human.Position + Vector3.Transform(offset, human.Orientation);
            human.LookForward = Forward;
            if (human.Attached)
            {
                targetUp = human.Up;
            }
            else
            {
                Up = human.Up;
            }
            // If float error pushes the dot product past 1, Acos gives NaN. The comparison below
            // is then false, and Up snaps to targetUp.
            double angle = Math.Acos(Vector3.Dot(targetUp, Up));
            // Past 4° it rotates by at most InterpolationSpeed each update (5.625° by default).
            // Below that it snaps to the target. At 180° the cross product is zero, so it turns
            // about Forward instead.
            Vector3 axis = Vector3.Cross(Up, targetUp);
            if (axis == Vector3.Zero)
                axis = Forward;
            if (angle > MathHelper.Pi / 45.0) // 4 degrees
                Up = Vector3.Transform(Up, Matrix.CreateFromAxisAngle(Vector3.Normalize(axis), MathHelper.Clamp((float)angle, 0, InterpolationSpeed)));
            else
                Up = targetUp;
            
            orientation = Matrix.Identity;
            orientation.Up = Up;
            orientation.Forward = Forward;
            // Cross(Up, Forward) gives (-1,0,0) for Up (0,1,0) and Forward (0,0,-1), matching the
            // Left row. The result is orthonormal only when Up and Forward are perpendicular.
            orientation.Left = Vector3.Cross(Up, Forward);

            base.Update(gameTime);
        }

        #endregion

        #region Input Methods
       
        public void InputManager_LookXEvent(object sender, InputEventArgs e)
        {
            Matrix y = Matrix.CreateFromAxisAngle(human.Up, cLookSpeed * -e.Magnitude);
            Forward = Vector3.TransformNormal(Forward, y);
            // Post-multiplying turns the human by the same yaw, so body and view stay aligned.
            human.Orientation *= y;
        }

        public void InputManager_LookYEvent(object sender, InputEventArgs e)
        {
            if (human.Attached)
            {
                // Measures the view's angle from the human's up and adds the input. Clamping to
                // 1°..179° keeps Forward from lining up with Up. Subtracting 90° then turns it
                // into a pitch from the human's forward, within ±89°.
                float angle = (float)Math.Acos(Vector3.Dot(human.Up, Forward));
                angle = MathHelper.Clamp(angle + cLookSpeed * e.Magnitude, MathHelper.ToRadians(1.0f), MathHelper.ToRadians(179f));
                angle -= MathHelper.PiOver2;
                Forward = Vector3.Transform(human.Forward, Matrix.CreateFromAxisAngle(human.Orientation.Right, angle));
            }
            else
            {
                // No clamp here: the pitch also turns Up and the human, so the view can roll over
                // freely.
                Matrix pitch = Matrix.CreateFromAxisAngle(human.Orientation.Right, cLookSpeed * e.Magnitude);
                Forward = Vector3.Transform(Forward, pitch);
                Up = Vector3.Transform(Up, pitch);
                human.Orientation *= pitch;
            }
        }
        #endregion

    }
}
