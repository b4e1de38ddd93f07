/*
 * A game-wide asset cache. Static methods load fonts, models, songs and textures through the
 * game's XNA content manager once per name, then return the stored object on later calls. The
 * first instance built becomes the shared singleton, and every static member reads it, so the
 * component must be constructed before any of them is used. When a model is first loaded, its
 * object-space bounding box is also stored, and BoundingBox later moves it into world space. XML
 * helpers read and write serializable types, and the level and UI loaders fill the cache with the
 * assets they name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Content;
using System.IO;
using System.Xml.Serialization;

namespace ZeroGame
{
    /// <summary>
    /// Inside the ZeroGame namespace this name refers to this class, so XNA's own content manager
    /// is reached only through Game.Content.
    /// </summary>
    public class ContentManager : GameComponent
    {
        /// <summary>
        /// Set by the constructor and null until then, so calling any static property or method
        /// earlier throws a NullReferenceException.
        /// </summary>
        private static ContentManager singleton = null;

        public static string CurrentLevel
        {
            get { return singleton.currentLevel; }
            set { singleton.currentLevel = value; }
        }

        public static string DataDirectory
        {
            get { return singleton.dataDir; }
            set { singleton.dataDir = value; }
        }

        public static string FontDirectory
        {
            get { return singleton.fontDir; }
            set { singleton.fontDir = value; }
        }

        public static string ModelDirectory
        {
            get { return singleton.modelDir; }
            set { singleton.modelDir = value; }
        }

        public static string SoundDirectory
        {
            get { return singleton.soundDir; }
            set { singleton.soundDir = value; }
        }

        public static string TextureDirectory
        {
            get { return singleton.texDir; }
            set { singleton.texDir = value; }
        }

        /// <summary>
        /// Folder names are combined with the requested name only at load time and are not part of
        /// the cache keys, so changing one after an asset is cached does not reload that asset.
        /// </summary>
        private string dataDir = "Data";
        private string fontDir = "Fonts";
        private string modelDir = "Models";
        private string soundDir = "Sounds";
        private string texDir = "Textures";

        /// <summary>
        /// Marked volatile so that a level name written on one thread is read fresh on another
        /// without a lock.
        /// </summary>
        private volatile string currentLevel = null;


        /// <summary>
        /// One cache per asset kind, keyed by the name the caller passed rather than the combined
        /// path; bounding boxes use the same keys as models.
        /// </summary>
        private Dictionary<string, SpriteFont> fonts;
        private Dictionary<string, Model> models;
        private Dictionary<string, Song> songs;
        private Dictionary<string, Texture2D> textures;
        private Dictionary<string, BoundingBox> boundingBoxes;
        private Dictionary<string, BasicEffect> effects;

        public ContentManager(Game game)
            : base(game)
        {
            // A second construction throws, which leaves the first instance as the one the static
            // members use.
            if (singleton != null)
            {
                throw new SingletonException(this.GetType());
            }

            singleton = this;

            fonts = new Dictionary<string, SpriteFont>();
            models = new Dictionary<string, Model>();
            songs = new Dictionary<string, Song>();
            textures = new Dictionary<string, Texture2D>();
            boundingBoxes = new Dictionary<string, BoundingBox>();
            effects = new Dictionary<string, BasicEffect>();
        }

        /// <summary>
        /// Prefixes Content/ and checks that the file exists relative to the working directory
        /// before opening it through TitleContainer; when there is no file it returns default(T),
        /// which is null for reference types such as Level, and throws nothing.
        /// </summary>
        public static T LoadSerializable<T>(string path)
        {
            path = "Content/" + path;

            T returnValue = default(T);

            if (File.Exists(path))
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                using (var stream = TitleContainer.OpenStream(path))
                    returnValue = (T)xmlSerializer.Deserialize(stream);
            }

            return returnValue;
        }

        /// <summary>
        /// Unlike LoadSerializable, the path is used exactly as given with no Content/ prefix, and
        /// File.Create overwrites any existing file.
        /// </summary>
        public static void SaveSerializable<T>(T data, string path)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            using (var stream = File.Create(path))
                xmlSerializer.Serialize(stream, data);
        }

        /// <summary>
        /// Example: the first Font("ArialBold") loads Fonts combined with ArialBold and caches the
        /// result under ArialBold; a second call returns the cached font without touching the
        /// content pipeline.
        /// </summary>
        public static SpriteFont Font(string path)
        {
            if (singleton.fonts.ContainsKey(path))
            {
                return singleton.fonts[path];
            }
            else
            {
                SpriteFont font = singleton.Game.Content.Load<SpriteFont>(
                    Path.Combine(singleton.fontDir, path));

                singleton.fonts.Add(path, font);
                return font;
            }
        }
        /// <summary>
        /// The first time a model is cached, its bounding box is also recorded in object space
        /// using the identity matrix; BoundingBox depends on that entry.
        /// </summary>
        public static Model Model(string path)
        {
            if (singleton.models.ContainsKey(path))
            {
                return singleton.models[path];
            }
            else
            {
                Model model = singleton.Game.Content.Load<Model>(
                    Path.Combine(singleton.modelDir, path));

                singleton.models.Add(path, model);
                if(!singleton.boundingBoxes.ContainsKey(path))
                    singleton.boundingBoxes.Add(path,CalculateBoundingBox(model, Matrix.Identity, path));
                return model;
            }
        }

        /// <summary>
        /// Requires Model(path) to have run first, otherwise it throws. Only the Min and Max
        /// corners are transformed by worldMatrix, each one independently.
        /// </summary>
        public static BoundingBox BoundingBox(string path, Matrix worldMatrix)
        {
            if (singleton.models.ContainsKey(path))
            {
                BoundingBox bb = new BoundingBox();
                Vector3 max = singleton.boundingBoxes[path].Max;
                Vector3 min = singleton.boundingBoxes[path].Min;

                
                // For the soldier key the stored box is stretched before it is transformed: X and
                // Z on both corners are multiplied by 1.5, Max.Y by 6.5, and Min.Y is left alone,
                // so a max of (1, 1, 1) becomes (1.5, 6.5, 1.5). The cached box is not changed,
                // because Vector3 is a value type copied into max and min.
                if (path == "soldier")
                {
                    max.X *= 1.5f;
                    max.Y *= 6.5f;
                    max.Z *= 1.5f;
                    min.X *= 1.5f;
                    min.Z *= 1.5f;
                }


                bb.Min = Vector3.Transform(min, worldMatrix);
                bb.Max = Vector3.Transform(max, worldMatrix);

                return bb;
            }
            else
            {
                throw new ArgumentNullException("Bounding box not calculated for " + path);
            }
        }
        public static Song Song(string path)
        {
            if (singleton.songs.ContainsKey(path))
            {
                return singleton.songs[path];
            }
            else
            {
                Song song = singleton.Game.Content.Load<Song>(
                    Path.Combine(singleton.soundDir, path));

                singleton.songs.Add(path, song);
                return song;
            }
        }
        /// <summary>
        /// Nothing is loaded from disk; the caller supplies the effect. The first call for a name
        /// stores it, and later calls return the stored effect and ignore the argument, unless the
        /// stored value is null, in which case the argument replaces it.
        /// </summary>
        public static BasicEffect Effect(string path, BasicEffect effect)
        {
            if (singleton.effects.ContainsKey(path))
            {
                if (singleton.effects[path] == null)
                {
                    singleton.effects.Remove(path);
                    singleton.effects.Add(path, effect);
                }

                return singleton.effects[path];
            }
            else
            {
                singleton.effects.Add(path, effect);
                return effect;
            }
        }

        public static Texture2D Texture(string path)
        {
            if (singleton.textures.ContainsKey(path))
            {
                return singleton.textures[path];
            }
            else
            {
                Texture2D texture = singleton.Game.Content.Load<Texture2D>(
                    Path.Combine(singleton.texDir, path));

                singleton.textures.Add(path, texture);
                return texture;
            }
        }

        /// <summary>
        /// Reads Content/Levels/ plus the given path as XML, then loads the box model and wall
        /// texture the level names. This puts both in the cache, and computes the box's bounding
        /// box, before gameplay asks for them.
        /// </summary>
        public static Level LoadLevel(string path)
        {
            Level level = LoadSerializable<Level>("Levels/" + path);

            Model(level.BoxAssetName);
            Texture(level.WallAssetName);

            return level;
        }

        public static void UnloadLevel(Level level)
        {
            
        }

        /// <summary>
        /// Caches the texture of each element; elements that share an asset name cost only one
        /// load.
        /// </summary>
        public static void LoadUI(UI ui)
        {
            foreach (UIElement element in ui.UIElements)
            {
                Texture(element.AssetName);
            }
        }

        /// <summary>
        /// Iterates over each mesh part and computes the smallest and largest 
        /// transformed vertex coordinates.
        /// </summary>
        public static BoundingBox CalculateBoundingBox(Model model, Matrix worldTransform, string path)
        {
                // Initialize local extremes
                Vector3 vertexMin = new Vector3(float.MaxValue);
                // If the model has no mesh parts, these starting extremes are returned unchanged,
                // giving a box whose Min lies above its Max.
                Vector3 vertexMax = new Vector3(float.MinValue);

                // Check each ModelMesh in the model
                foreach (ModelMesh mesh in model.Meshes)
                {
                    // Check each ModelMesh part there is
                    foreach (ModelMeshPart meshPart in mesh.MeshParts)
                    {
                        // VertexStride describes the size of each vertex in bytes
                        int vertStride = meshPart.VertexBuffer.VertexDeclaration.VertexStride;

                        // NumVertices tells us the number of verticies a modelpart has
                        // Multiplayed with the vertex stride we get the total number of bytes
                        // used to store that model part.
                        int vertexBufferSize = meshPart.NumVertices * vertStride;

                        // Byte array to store the vertex information of the model
                        // we will store the information as float, therefore we create
                        // a float buffer, wich is 1/4 the size of the vertex buffer.
                        float[] vertexData = new float[vertexBufferSize / sizeof(float)];

                        // Retrieve the vertex information
                        meshPart.VertexBuffer.GetData<float>(meshPart.VertexOffset * vertStride, vertexData, 0, vertexData.Length, sizeof(float));

                        // Iterate over the vertex buffer increasing it by the size of one
                        // vertex (in floats).
                        for (int i = 0; i < vertexBufferSize / sizeof(float);
                            i += vertStride / sizeof(float))
                        {
                            // Extract the vertex 3D position.
                            // we are using the first three floats per vertex since the position
                            // is stored as Vector3 or as float[3]. We can vary the storage order
                            // of the positions in every vertex of our vertex declaration.
                            Vector3 transformedPosition = Vector3.Transform(new Vector3(vertexData[i], vertexData[i + 1], vertexData[i + 2]), worldTransform);
                            // Update our "extremes" so far
                            vertexMin = Vector3.Min(vertexMin, transformedPosition);
                            // Example: with a 32-byte stride the loop reads floats 0-2, 8-10,
                            // 16-18 and so on, so each vertex contributes exactly one position
                            // however many other elements it carries.
                            vertexMax = Vector3.Max(vertexMax, transformedPosition);
                        }


                    }
                }
                // Create and return a new BoundingBox based on the extremes calculated
                return new BoundingBox(vertexMin, vertexMax);
        }
    }
}
