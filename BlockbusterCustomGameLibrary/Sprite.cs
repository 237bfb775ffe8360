/*
 * Base for every on-screen object: a position plus texture, speed and direction. Bounds and centre
 * are computed from the texture size, so sprite must be set before either is read. Of these
 * fields, only position is left for the XML and content serializers.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace BlockbusterCustomGameLibrary
{
    public class Sprite
    {
        public Vector2 position;
        //Excluded from load and save
        [XmlIgnoreAttribute, ContentSerializerIgnore]
        public Texture2D sprite;
        [XmlIgnoreAttribute, ContentSerializerIgnore]
        public Boolean collision;

        [ContentSerializerIgnore, XmlIgnoreAttribute]
        public int speed = 0;

        [XmlIgnoreAttribute, ContentSerializerIgnore]
        public Vector2 direction;

        #region Properties
        /// <summary>
        /// Position is cast to int, dropping the fraction: (10.6, 20) with a 15 by 10 texture gives
        /// (10, 20, 15, 10).
        /// </summary>
        [ContentSerializerIgnore, XmlIgnoreAttribute]
        public Rectangle rectangle
        {
            get
            {
                int width = sprite.Width;


                return new Rectangle((int)position.X, (int)position.Y, width, sprite.Height);
            }
        }

        [ContentSerializerIgnore, XmlIgnoreAttribute]
        public Vector2 centerPosition
        {
            // Half sizes use integer division, so the same sprite's centre is (10.6 + 7, 20 + 5) =
            // (17.6, 25).
            get { return new Vector2(position.X + (sprite.Width/2), position.Y + (sprite.Height/2)); }
        }

        #endregion

        public void Draw(ExtendedGame game)
        {
            game.spriteBatch.Draw(sprite, position, Color.White);
        }
    }
}
