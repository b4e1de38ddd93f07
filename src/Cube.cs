/*
 * A box-shaped entity that registers itself for collision and works out which of its faces a point
 * lies beyond. Construction builds a bounding box from the world matrix the Entity base computed,
 * so the box reflects the starting position, orientation and scale. GetRelativeUp picks the face
 * axis along which the point lies farthest from the centre. It stores that axis in CollidedNormal
 * and the matching face point in PointOnPlane, which callers read afterwards.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{
    public class Cube : Entity, IStandable
    {
        private BoundingBox boundingBox;
        private Vector3 collidedNormal;
        private Vector3 pointOnPlane;
        /// <summary>
        /// Set to None here and not changed by this class; the property below returns this field,
        /// not the one in Entity.
        /// </summary>
        private ParticleSystems onHitParticles = ParticleSystems.None;
       
        private BasicEffect effect;
        private Texture2D texture;

        public ParticleSystems OnHitParticles
        {
            get
            {
                return onHitParticles;
            }
        }
        public Vector3 CollidedNormal
        {
            get { return collidedNormal; }
            set { collidedNormal = value; }
        }
        public Vector3 PointOnPlane
        {
            get { return pointOnPlane; }
            set { pointOnPlane = value; }
        }
        public BoundingBox BoundingBox
        {
            get { return boundingBox; }
            set { boundingBox = value; }
        }

      

        public Cube(Game game, Model model, Vector3 position, Matrix orientation, Vector3 scale)
            : base(game, model, Vector3.Zero, Vector3.Forward, position, orientation, scale)
        {
            CollisionManager.Register(this);
            // Uses World as the base constructor computed it; later moves do not refresh the box
            // unless BoundingBox is set again.
            boundingBox = ContentManager.BoundingBox("box2", World);
            texture = ContentManager.Texture("cube");
        }


        /// <summary>
        /// Defaults to no rotation and unit scale.
        /// </summary>
        public Cube(Game game, Model model, Vector3 position) : this(game, model, position, Matrix.Identity, Vector3.One)
        {

        }

        /// <summary>
        /// Also writes CollidedNormal and pointOnPlane as a side effect. If checkPosition equals
        /// Position, every axis ties at zero and the X branch wins. X is then not positive, so the
        /// result is (-1,0,0).
        /// </summary>
        public Vector3 GetRelativeUp(Vector3 checkPosition)
        {
            Vector3 checkDirection = (checkPosition - Position);

            // Picks the axis with the largest distance to the centre as the face normal. Ties go
            // to the earlier axis; for example, with (2,2,1) the result is ±X.
            if (Math.Abs(checkDirection.X) >= Math.Abs(checkDirection.Y) && 
                Math.Abs(checkDirection.X) >= Math.Abs(checkDirection.Z))
            {
                if (checkDirection.X > 0)
                {
                    CollidedNormal = new Vector3(1, 0, 0);
                }
                else
                {
                    CollidedNormal = new Vector3(-1, 0, 0);
                }
            }
            else if (Math.Abs(checkDirection.Y) > Math.Abs(checkDirection.X) &&
                     Math.Abs(checkDirection.Y) >= Math.Abs(checkDirection.Z))
            {
                if (checkDirection.Y > 0)
                {
                    CollidedNormal = new Vector3(0, 1, 0);
                }
                else
                {
                    CollidedNormal = new Vector3(0, -1, 0);
                }
            }
            else
            {
                if (checkDirection.Z > 0)
                {
                    CollidedNormal = new Vector3(0, 0, 1);
                }
                else
                {
                    CollidedNormal = new Vector3(0, 0, -1);
                }
            }

            //point on plane is point on plane that normal is perpendicular to
            pointOnPlane = Vector3.Transform( Position, Matrix.CreateTranslation( collidedNormal * 0.5f));
            // pointOnPlane, set just above, is Position plus half the normal, a fixed 0.5 whatever
            // the Scale; for example, centre (0,0,0) and check point (0.2,0.9,0.1) give normal
            // (0,1,0) and point (0,0.5,0).
            return CollidedNormal;
        }
    }
}
