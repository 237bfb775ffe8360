/*
 * Defines the power-up base type and two pickups. Each subclass builds itself at a position with a
 * random sideways drift and a vertical component of -1, and overrides powerUpGame to change the
 * game when applied. UnstopaballPowerUp flags every current ball as unstoppable. EightBallPowerUp
 * adds eight balls around each existing one while fewer than 50 are in play, and spreads the
 * unstoppable flag to all balls if any original ball had it.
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
    public class PowerUp : Sprite
    {
        /// <summary>
        /// powerUpType records which kind each subclass is, so code holding a PowerUp reference can
        /// tell them apart.
        /// </summary>
        public enum powerUpTypes { none, eightball, threeBall, PaddleExpand, extraLife, speedUp, unstopaball };
        public powerUpTypes powerUpType;

        //Placeholder That should never be called
        public virtual void powerUpGame(ExtendedGame game) { }
    }

    public class UnstopaballPowerUp : PowerUp
    {
        public int defaultSpeed = 4;

        public UnstopaballPowerUp(ExtendedGame game, Vector2 Position)
        {
            position = Position;
            sprite = game.Content.Load<Texture2D>("metelSphere");
            speed = defaultSpeed;

            Random rand = new Random();
            float ranNum = rand.Next(200);
            direction = new Vector2((ranNum / 200) * -1 + .5f, -1);
            powerUpType = powerUpTypes.unstopaball;
        }

        public override void powerUpGame(ExtendedGame game)
        {
            // Only balls present now are changed. Balls created later by the Ball constructors
            // start without the flag.
            foreach (Ball ballIter in game.balls)
            {
                ballIter.isUnstopaball = true;
                ballIter.sprite = game.Content.Load<Texture2D>("metelSphereSmall");
            }
        }
    }

    public class EightBallPowerUp : PowerUp
    {
        public int defaultSpeed = 6;

        public EightBallPowerUp(ExtendedGame game, Vector2 Position)
        {
            position = Position;
            sprite = game.Content.Load<Texture2D>("8Ball");
            speed = defaultSpeed;

            Random rand = new Random();
            float ranNum = rand.Next(200);
            direction = new Vector2((ranNum / 200) * -1 + .5f, -1);
            powerUpType = powerUpTypes.eightball;
        }

        /// <summary>
        /// Takes the heading as given instead of choosing a random drift.
        /// </summary>
        public EightBallPowerUp(ExtendedGame game, Vector2 Position, Vector2 Direction)
        {
            sprite = game.Content.Load<Texture2D>("8Ball");
            position = Position;
            speed = defaultSpeed;
            direction = Direction;
            powerUpType = powerUpTypes.eightball;
        }

        public override void powerUpGame(ExtendedGame game)
        {
            Boolean isUnstopaball = false;
            // The limit is checked once, before spawning, so 49 balls still become 49 + 8 × 49 =
            // 441.
            if (game.balls.Count < 50)
            {
                // Iterates over a copy because adding to game.balls while enumerating it would
                // throw InvalidOperationException.
                List<Ball> ballsToIterateThrough = new List<Ball>(game.balls);
                foreach (Ball ballIter in ballsToIterateThrough)
                {
                    if (ballIter.isUnstopaball) { isUnstopaball = true; }
                    // Each original stays in play and gets eight new balls at its position heading
                    // in eight directions, so 3 balls become 27. The new ones start launched with
                    // the plain texture.
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(-1, -1)));
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(0, -1)));
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(1, -1)));
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(-1, -.1f)));
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(1, .1f)));
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(-1, 1)));
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(0, 1)));
                    game.balls.Add(new Ball(game, ballIter.position, new Vector2(1, 1)));
                }
                // you should be done with this list.  This way, we can accurately determine if an unstoppaball is in game.balls
                ballsToIterateThrough.Clear();
                
                //if Unstopaball is on screen, make every ball an Unstopaball
                if (isUnstopaball)
                {
                    // Runs over the grown list, so the new balls also switch to the metal texture.
                    foreach(Ball ballIter in game.balls)
                    {
                        ballIter.isUnstopaball = true;
                    }
                }

            }
        }
    }
}
