/*
 * A power-up pickup that raises the speed of every ball in play.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace BlockbusterCustomGameLibrary
{
    public class SpeedUpPowerUp : PowerUp
    {
        public int defaultSpeed = 4;
        public int speedAdd = 4;

        /// <summary>
        /// Sets only the type, and leaves sprite, position and direction unset.
        /// </summary>
        public SpeedUpPowerUp()
        {
             powerUpType = powerUpTypes.speedUp;


        }

        public SpeedUpPowerUp(ExtendedGame game, Vector2 Position)
        {
            position = Position;
            sprite = game.Content.Load<Texture2D>("speed");
            speed = defaultSpeed;

            Random rand = new Random();
            float ranNum = rand.Next(200);
            direction = new Vector2((ranNum / 200) * -1 + .5f, -1);
            powerUpType = powerUpTypes.speedUp;
        }

        public override void powerUpGame(ExtendedGame game)
        {
            foreach (Ball ballIter in game.balls)
            {
                // Adds 4 to each current ball, so a ball at the default 8 goes to 12, then 16 on a
                // second pickup. Balls created later start again at Ball.defaultSpeed.
                ballIter.speed = ballIter.speed + speedAdd;
            }
        }
    }
}
