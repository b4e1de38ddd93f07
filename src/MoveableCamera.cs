/*
 * A camera whose view matrix is recomputed by CreateLookAt whenever position, forward or up is
 * set, looking from the position toward position plus forward. The projection is a 45° perspective
 * with near 0.01 and far 1000, using the viewport's aspect ratio at construction; callers may
 * replace it.
 */
using Microsoft.Xna.Framework;

namespace ZeroGame
{
    public class MoveableCamera : ZeroGameComponent, ICamera, IWorldObject
    {   
        private Matrix view;
        private Matrix projection;
        private Vector3 forward;
        private Vector3 position;
        private Vector3 up;

        public Matrix ViewMatrix
        {
            get { return view; }
        }
        public Matrix ProjectionMatrix
        {
            get { return projection; }
            set { projection = value; }
        }
        public Vector3 Forward
        {
            get { return forward; }
            set {
                forward = value;
                CalcView();
            }
        }
        public Vector3 Position
        {
            get { return position; }
            set
            {
                position = value;
                CalcView();
            }
        }
        public Vector3 Up
        {
            get { return up; }
            set
            {
                up = value;
                CalcView();
            }
        }

        public MoveableCamera(Game game, Vector3 position, Vector3 forward, Vector3 up) : base(game)
        {
            
            // Fields are set directly, so the view is computed only once, after all three are
            // known.
            this.position = position;
            this.forward = forward;
            this.up = up;
            float aspectRatio = game.GraphicsDevice.Viewport.AspectRatio;
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.PiOver4, aspectRatio, .01f, 1000f);
            CalcView();
        }

        private void CalcView()
        {
            // up must not be parallel to forward, or the look-at matrix has no defined sideways
            // axis.
            view = Matrix.CreateLookAt(position, position + forward, up);
        }
    }
}
