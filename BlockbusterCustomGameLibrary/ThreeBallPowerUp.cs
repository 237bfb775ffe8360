/*
 * A power-up pickup that adds two balls at each existing ball's position, one heading up-left and
 * one up-right, while fewer than 50 balls are in play.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;


namespace BlockbusterCustomGameLibrary
{
    public class ThreeBallPowerUp : PowerUp
    {
        public int defaultSpeed = 4;

        public ThreeBallPowerUp(ExtendedGame game, Vector2 Position)
        {
            position = Position;
            sprite = game.Content.Load<Texture2D>("whiteSphereThree");
            speed = defaultSpeed;

            Random rand = new Random();
            float ranNum = rand.Next(200);
            direction = new Vector2((ranNum / 200) * -1 + .5f, -1);
            powerUpType = powerUpTypes.threeBall;
        }

        public override void powerUpGame(ExtendedGame game)
        {
             Boolean isUnstopaball = false;
            // Checked once before spawning, so 2 balls become 6 and 49 become 147.
            if (game.balls.Count < 50)
            {
                // Iterates over a copy because adding to game.balls while enumerating it would
                // throw.
                List<Ball> ballsToIterateThrough = new List<Ball>(game.balls);
                foreach (Ball ballIter in ballsToIterateThrough)
                {
                    if (ballIter.isUnstopaball) { isUnstopaball = true; }
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(-1, -1)));
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(1, -1)));
                }
                ballsToIterateThrough.Clear();
                //if Unstopaball is on screen, make every ball an Unstopaball
                if (isUnstopaball)
                {
                    // Covers the new balls too, which the Ball constructor creates without the
                    // flag.
                    foreach (Ball ballIter in game.balls)
                    {
                        ballIter.isUnstopaball = true;
                    }
                }
            }
        }
    }
}
