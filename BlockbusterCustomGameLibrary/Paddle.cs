/*
 * The player's paddle, placed at the left edge at the bottom of the safe bounds. It tracks how
 * many times it has been enlarged and exposes a deflection point derived from its position.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;


namespace BlockbusterCustomGameLibrary
{
    public class Paddle : Sprite
    {
        public int deflectionCircleCenterPointDistance = 45;
        public int numberOfEnlargings;

        public Paddle(ExtendedGame game)
        {
            sprite = game.Content.Load<Texture2D>("paddle");
            position.X = 0;
            position.Y = game.safeBounds.Height-sprite.Height;
        }

        /// <summary>
        /// The point is centred horizontally and deflectionCircleCenterPointDistance below the top
        /// edge. A paddle at (100, 550) with an 80 pixel sprite gives (140, 595).
        /// </summary>
        public Vector2 deflectionCircleCenterPoint
        {
            get {return new Vector2(position.X+(sprite.Width/2), position.Y+deflectionCircleCenterPointDistance);}
        }

        /// <summary>
        /// Restores the default texture, distance and enlargement count, and leaves the position
        /// unchanged.
        /// </summary>
        public void Reset(ExtendedGame game)
        {
            sprite = game.Content.Load<Texture2D>("paddle");
            deflectionCircleCenterPointDistance = 45;
            numberOfEnlargings = 0;
        }
    }
}
