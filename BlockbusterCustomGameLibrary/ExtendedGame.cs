using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BlockbusterCustomGameLibrary
{
    public class ExtendedGame : Game
    {
        /// <summary>
        /// This fraction of the screen is held back as the safe border. For example, 0.038 of 1280
        /// pixels is about 49 pixels.
        /// </summary>
        public const float SafeAreaPortion = 0.038f;

        public SpriteBatch spriteBatch;

        //Orgion is top left corner. (Starts from 0,0)
        public Viewport viewport;

        //Only one Game Time needed for game
        public GameTime gameTime1;

        public Paddle paddle;

        public GraphicsDeviceManager graphics;

        public Rectangle safeBounds;

        public int level = 1;
        public int startingLevel = 1;
        public int lives = 5;

        /// <summary>
        /// Power-ups iterate this list directly, so it must not be replaced while an effect is
        /// running.
        /// </summary>
        public List<Ball> balls = new List<Ball>(); 
    }
}
