/*
 * Turns input events into free movement and turning of a first-person camera. Initialize
 * subscribes four handlers to InputManager and Deinitialize removes them, so the camera responds
 * only between those calls, which CameraManager makes when it is made active or replaced. Each
 * handler changes Position or Forward directly, using the event's Magnitude scaled by MoveSpeed or
 * LookSpeed. The constructor passes Vector3.Up as the up vector.
 */
using System;
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    #region DebugCamera Class
    /// <summary>
    /// DebugCamera is a moveable first-person camera.
    /// </summary>
    public class DebugCamera : MoveableCamera
    {
        /// <summary>
        /// The speed at which the camera will turn.
        /// </summary>
        private float lookSpeed = 1f;

        /// <summary>
        /// The speed at which the camera will move.
        /// </summary>
        private float moveSpeed = 1f;

        /// <summary>
        /// Gets or sets the speed at which the camera will turn.
        /// </summary>
        public float LookSpeed { get { return this.lookSpeed; } set { this.lookSpeed = value; } }

        /// <summary>
        /// Gets or sets the speed at which the camera will move.
        /// </summary>
        public float MoveSpeed { get { return this.moveSpeed; } set { this.moveSpeed = value; } }

        /// <summary>
        /// Initializes a new instance of the DebugCamera class.
        /// </summary>
        public DebugCamera(Game game, Vector3 position, Vector3 orientation)
            : base(game, position, orientation, Vector3.Up)
        {
        }

        /// <summary>
        /// Initializes this camera.
        /// </summary>
        public override void Initialize()
        {
            // Each handler added here is removed in Deinitialize. Calling Initialize twice without
            // a Deinitialize in between would run every handler twice per event.
            InputManager.AltMoveEvent += new EventHandler<InputEventArgs>(this.InputManager_AltMoveEvent);
            InputManager.AltStrafeEvent += new EventHandler<InputEventArgs>(this.InputManager_AltStrafeEvent);
            InputManager.LookXEvent += new EventHandler<InputEventArgs>(this.InputManager_LookXEvent);
            InputManager.LookYEvent += new EventHandler<InputEventArgs>(this.InputManager_LookYEvent);
            base.Initialize();
        }

        /// <summary>
        /// Deinitializes this camera.
        /// </summary>
        public override void Deinitialize()
        {
            // A newly created delegate removes the earlier subscription because delegates compare
            // equal when they wrap the same method on the same instance.
            InputManager.AltMoveEvent -= new EventHandler<InputEventArgs>(this.InputManager_AltMoveEvent);
            InputManager.AltStrafeEvent -= new EventHandler<InputEventArgs>(this.InputManager_AltStrafeEvent);
            InputManager.LookXEvent -= new EventHandler<InputEventArgs>(this.InputManager_LookXEvent);
            InputManager.LookYEvent -= new EventHandler<InputEventArgs>(this.InputManager_LookYEvent);
            base.Deinitialize();
        }

        /// <summary>
        /// Occurs when the camera absorbs an AltMove input event.
        /// </summary>
        public void InputManager_AltMoveEvent(object sender, InputEventArgs e)
        {
            // Moves along Forward by MoveSpeed times Magnitude. For example, MoveSpeed 1,
            // Magnitude 0.5 and Forward (0,0,-1) shift Position by (0,0,-0.5), and a negative
            // magnitude moves backwards.
            this.Position = this.Position + this.moveSpeed * e.Magnitude * this.Forward;
        }

        /// <summary>
        /// Occurs when the camera absorbs an AltStrafe input event.
        /// </summary>
        public void InputManager_AltStrafeEvent(object sender, InputEventArgs e)
        {
            // Cross(Forward, Up) points to the camera's right but is not normalized, so the step
            // grows with the sine of the angle between Forward and Up. The factor 3 makes a strafe
            // step three times a forward step for the same magnitude.
            this.Position = this.Position + 3f * this.moveSpeed * e.Magnitude * Vector3.Cross(this.Forward, this.Up);
        }

        /// <summary>
        /// Occurs when the camera absorbs a LookX input event.
        /// </summary>
        public void InputManager_LookXEvent(object sender, InputEventArgs e)
        {
            // Rotates Forward about Up by -LookSpeed*Magnitude radians. The minus sign makes a
            // positive magnitude turn right: Forward (0,0,-1) rotated by -pi/2 becomes (1,0,0).
            this.Forward = Vector3.TransformNormal(this.Forward, Matrix.CreateFromAxisAngle(this.Up, this.lookSpeed * -e.Magnitude));
        }

        /// <summary>
        /// Occurs when the camera absorbs a LookY input event.
        /// </summary>
        public void InputManager_LookYEvent(object sender, InputEventArgs e)
        {
            // Find the right axis normal to the forward and up vector.
            Vector3 right = Vector3.Cross(this.Forward, this.Up);
            // CreateFromAxisAngle needs a unit axis, and the raw cross product has the length of
            // the sine of the Forward-Up angle, so it is normalized first.
            right.Normalize();

            // Find the new forward vector.
            Vector3 newForward = Vector3.TransformNormal(this.Forward, Matrix.CreateFromAxisAngle(right, this.lookSpeed * -e.Magnitude));

            /* Find the angle between the new forward vector and the up vector and verify that we are not allowing over the head or 
             * under the foot view directions.*/
            if (Math.Acos(Vector3.Dot(newForward, this.Up)) > MathHelper.ToRadians(5f) && Math.Acos(Vector3.Dot(newForward, this.Up)) < MathHelper.ToRadians(175f))
            {
                // Accepted only when the arccosine of Dot(newForward, Up) is strictly between 5
                // and 175 degrees, which keeps the view away from straight up and straight down.
                // Otherwise this rotation is dropped.
                this.Forward = newForward;
            }
        }
    }
    #endregion
}
