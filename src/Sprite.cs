/*
 * A textured rectangle drawn through a shared SpriteBatch. Its fields hold the arguments
 * SpriteBatch.Draw takes, and Render passes them through unchanged. Width, Height and
 * DestinationRectangle work out the on-screen size and bounds from the source rectangle or texture
 * and the scale, which callers use for layout and hit tests. The shorter constructors all pass
 * into the full one with a zero origin and position, no rotation, a scale of One and a White tint.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ZeroGame
{
    #region Sprite Class
    /// <summary>
    /// A 2D textured rectangle.
    /// </summary>
    public class Sprite : IRenderable
    {
        #region Private Fields

        /// <summary>
        /// 2D texture used by this sprite.
        /// </summary>
        private Texture2D texture;

        /// <summary>
        /// Origin for scaling / rotating the sprite.
        /// </summary>
        private Vector2 origin;

        /// <summary>
        /// Position for drawing the sprite at.
        /// </summary>
        private Vector2 position;

        /// <summary>
        /// Angle to rotate the sprite at.
        /// </summary>
        private float rotation;

        /// <summary>
        /// Raw scale of the sprite.
        /// </summary>
        private Vector2 scale;

        /// <summary>
        /// Area of the source texture to draw.
        /// </summary>
        private Rectangle? sourceRectangle;

        /// <summary>
        /// Tint to use when rendering the sprite.
        /// </summary>
        private Color tint;

        /// <summary>
        /// The sprite batcher to handle sprite sorting / drawing.
        /// </summary>
        private SpriteBatch spriteBatch;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the height of the sprite.
        /// </summary>
        public float Height { get { return (this.sourceRectangle.HasValue ? this.sourceRectangle.Value.Height : this.texture.Height) * this.scale.Y; } }

        /// <summary>
        /// Gets or sets the origin for scaling / rotating the sprite.
        /// </summary>
        public Vector2 Origin { get { return this.origin; } set { this.origin = value; } }

        /// <summary>
        /// Gets or sets the position for drawing the sprite at.
        /// </summary>
        public Vector2 Position { get { return this.position; } set { this.position = value; } }

        /// <summary>
        /// Gets or sets the angle to rotate the sprite at.
        /// </summary>
        public float Rotation { get { return this.rotation; } set { this.rotation = MathHelper.WrapAngle(value); } }

        /// <summary>
        /// Gets or sets the raw scale of the sprite.
        /// </summary>
        public Vector2 Scale { get { return this.scale; } set { this.scale = value; } }

        /// <summary>
        /// Gets or sets the tint to use when rendering the sprite.
        /// </summary>
        public Color Tint { get { return this.tint; } set { this.tint = value; } }

        /// <summary>
        /// Gets the width of the sprite.
        /// </summary>
        public float Width { get { return (this.sourceRectangle.HasValue ? this.sourceRectangle.Value.Width : this.texture.Width) * this.scale.X; } }

        /// <summary>
        /// Gets screen destination of the sprite.
        /// </summary>
        public Rectangle DestinationRectangle
        {
            get
            {
                // The top-left corner is Position minus the scaled origin, truncated to int. For
                // example, Position (100,50), origin (32,16) and scale 0.5 give (84,42), and a
                // 64x32 texture at that scale gives a size of 32x16. Rotation is not applied, so
                // this box matches the drawn area only when Rotation is 0.
                return new Rectangle((int)(this.position.X - this.origin.X * this.scale.X), (int)(this.position.Y - this.origin.Y * this.scale.Y), (int)this.Width, (int)this.Height);
            }
        }

        #endregion

        #region Constructors and Finalizers

        /// <summary>
        /// Initializes a new instance of the sprite class.
        /// </summary>
        /// <param name="spriteBatch">
        /// The sprite batcher to handle sprite sorting and drawing.
        /// </param>
        /// <param name="texture">
        /// 2D texture used by this sprite.
        /// </param>
        /// <param name="origin">
        /// Origin for scaling / rotating the sprite.
        /// </param>
        /// <param name="position">
        /// Position for drawing the sprite at.
        /// </param>
        /// <param name="rotation">
        /// Angle to rotate the sprite at.
        /// </param>
        /// <param name="scale">
        /// Raw scale of the sprite.
        /// </param>
        /// <param name="sourceRectangle">
        /// Area of the texture to draw.
        /// </param>
        /// <param name="tint">
        /// Tint to use when rendering the sprite.
        /// </param>
        public Sprite(SpriteBatch spriteBatch, Texture2D texture, Vector2 origin, Vector2 position, float rotation, Vector2 scale, Rectangle? sourceRectangle, Color tint)
        {
            // Values are stored as given with no checks. The texture is read by every Render, and
            // by Width and Height whenever there is no source rectangle.
            this.spriteBatch = spriteBatch;
            this.texture = texture;
            this.origin = origin;
            this.position = position;
            this.rotation = rotation;
            this.scale = scale;
            this.sourceRectangle = sourceRectangle;
            this.tint = tint;
        }

        /// <summary>
        /// Initializes a new instance of the sprite class.
        /// </summary>
        /// <param name="spriteBatch">The sprite batcher to handle sprite sorting and drawing.</param>
        /// <param name="texture">2D texture used by this sprite.</param>
        /// <param name="sourceRectangle">Area of the texture to draw.</param>
        public Sprite(SpriteBatch spriteBatch, Texture2D texture, Rectangle? sourceRectangle)
            : this(spriteBatch, texture, Vector2.Zero, Vector2.Zero, 0f, Vector2.One, sourceRectangle, Color.White)
        {
        }

        /// <summary>
        /// Initializes a new instance of the sprite class.
        /// </summary>
        /// <param name="spriteBatch">The sprite batcher to handle sprite sorting and drawing.</param>
        /// <param name="texture">2D texture used by this sprite.</param>
        public Sprite(SpriteBatch spriteBatch, Texture2D texture)
            : this(spriteBatch, texture, null)
        {
        }

        /// <summary>
        /// When centeredOrigin is true, CenterOrigin runs after the default scale of One is in
        /// place, so the origin is half the texture's pixel size.
        /// </summary>
        public Sprite(SpriteBatch spriteBatch, Texture2D texture, bool centeredOrigin)
            : this(spriteBatch, texture, null)
        {
            if (centeredOrigin)
                CenterOrigin();
        }

        public Sprite(SpriteBatch spriteBatch, Texture2D texture, bool centeredOrigin, Vector2 scale)
            : this(spriteBatch, texture, null)
        {
            if (centeredOrigin)
                CenterOrigin();

            // Scale is stored after CenterOrigin, so a centered origin comes from the unscaled
            // size: a 64x32 texture gets (32,16) whatever scale is passed.
            this.Scale = scale;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Renders the sprite.
        /// </summary>
        public void Render()
        {
            // Must be called between Begin and End on the shared SpriteBatch. The origin is
            // measured in source pixels; it is the point placed at Position and the point about
            // which rotation and scale are applied.
            this.spriteBatch.Draw(this.texture, this.position, this.sourceRectangle, this.tint, this.rotation, this.origin, this.scale, SpriteEffects.None, 0f);
        }

        public void CenterOrigin()
        {
            // The origin is in source pixels, so the scale is taken back out of Width and Height.
            // For example, a 64x32 texture gets the origin (32,16) at any scale.
            this.origin = new Vector2(Width / this.scale.X / 2, Height / this.scale.Y / 2);
        }

        #endregion
    }
    #endregion
}
