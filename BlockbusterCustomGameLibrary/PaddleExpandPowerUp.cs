/*
 * A power-up pickup that grows the paddle by one size per collection, up to a largest size, and
 * counts each pickup on the paddle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace BlockbusterCustomGameLibrary
{
    public class PaddleExpandPowerUp : PowerUp
    {
        public int defaultSpeed = 4;

        public PaddleExpandPowerUp(ExtendedGame game, Vector2 Position)
        {
            position = Position;
            sprite = game.Content.Load<Texture2D>("PaddleExpand");
            speed = defaultSpeed;

            Random rand = new Random();
            float ranNum = rand.Next(200);
            direction = new Vector2((ranNum / 200) * -1 + .5f, -1);
            powerUpType = powerUpTypes.PaddleExpand;
        }

        public override void powerUpGame(ExtendedGame game)
        {
            // The checks run before the increment, so exactly one matches: count 0 gives the large
            // paddle, 1 the extra-large one, and 2 or more keep the largest. Paddle.Reset sets the
            // count back to 0.
            if (game.paddle.numberOfEnlargings == 0)
            {
                // Swapping the sprite changes the paddle's width, which its rectangle and
                // deflection point both read.
                game.paddle.sprite = game.Content.Load<Texture2D>("paddleLarge");
            }
            if (game.paddle.numberOfEnlargings == 1)
            {
                game.paddle.sprite = game.Content.Load<Texture2D>("paddleXLarge");
            }
            if (game.paddle.numberOfEnlargings >= 2)
            {
                game.paddle.sprite = game.Content.Load<Texture2D>("paddleXXLarge");
            }
            game.paddle.numberOfEnlargings++;
        }
    }
}
