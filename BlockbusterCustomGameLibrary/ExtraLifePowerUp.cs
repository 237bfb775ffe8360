/*
 * A power-up pickup that, when applied, adds one life with no upper limit.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace BlockbusterCustomGameLibrary
{
    public class ExtraLifePowerUp : PowerUp
    {
        public int defaultSpeed = 4;

        public ExtraLifePowerUp(ExtendedGame game, Vector2 Position)
        {
            position = Position;
            sprite = game.Content.Load<Texture2D>("1up");
            speed = defaultSpeed;

            Random rand = new Random();
            float ranNum = rand.Next(200);
            // ranNum is 0 to 199, so the horizontal part runs from 0.5 (at 0) through 0 (at 100)
            // to -0.495 (at 199). The vertical part is always -1.
            direction = new Vector2((ranNum / 200) * -1 + .5f, -1);
            powerUpType = powerUpTypes.extraLife;
        }

        public override void powerUpGame(ExtendedGame game)
        {
            game.lives++;
        }
    }
}
