/*
 * Models a ball as a Sprite with launch flags, a reset position, the kind of object it last struck
 * and an unstoppable mode that swaps its texture. Two constructors place it centred horizontally
 * 200 pixels above the bottom of the viewport, heading (0, 1). The third spawns an already
 * launched ball at a given position and direction. Every constructor keeps the game reference, and
 * the isUnstopaball setter uses it to load the texture.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace BlockbusterCustomGameLibrary
{
    public class Ball : Sprite
    {
        public Boolean hasBeenLaunched;
        public Boolean wasJustLaunched;
        public Boolean persistant;

        public Vector2 defaultPosition;
        public enum lastHit { block, Paddle }
        public lastHit ballLastHit;
        public Boolean ballWasRefelctedLastGameCycle = false;

        ExtendedGame gameObj;

        /// <summary>
        /// Setting the flag reloads the sprite so the texture matches the mode: true gives the
        /// metal sphere and false the plain small ball.
        /// </summary>
        public Boolean isUnstopaball { get { return _isUnstopaball; }
            set
            {
                _isUnstopaball = value;
                if (_isUnstopaball == true)
                {
                    sprite = gameObj.Content.Load<Texture2D>("metelSphereSmall");
                }
                if (_isUnstopaball == false)
                {
                    sprite = gameObj.Content.Load<Texture2D>("smallBall");
                }
            }
        }
            

        Boolean _isUnstopaball;

        public Ball(ExtendedGame game)
        {
            gameObj = game;
            sprite = game.Content.Load<Texture2D>("smallBall");
            // Integer arithmetic: with an 800 by 600 viewport and a 16 by 16 sprite this gives X =
            // 392 and Y = 584 - 200 = 384, and an odd remainder from the halving is dropped.
            position = new Vector2((game.viewport.Width - sprite.Width) / 2, (game.viewport.Height - sprite.Height) - 200);
            defaultPosition = new Vector2((game.viewport.Width - sprite.Width) / 2, (game.viewport.Height - sprite.Height) - 200);
            speed = defaultSpeed;
            direction = new Vector2(0, 1);
        }

        /// <summary>
        /// Static initializers run before any constructor, so every ball starts at 8 even though
        /// this is declared below the first constructor. Changing it affects only balls built
        /// afterwards.
        /// </summary>
        public static int defaultSpeed = 8;

        public Ball(ExtendedGame game, Boolean Persistant)
        {
            gameObj = game;
            sprite = game.Content.Load<Texture2D>("smallBall");
            position = new Vector2((game.viewport.Width - sprite.Width) / 2, (game.viewport.Height - sprite.Height) - 200);
            defaultPosition = new Vector2((game.viewport.Width - sprite.Width) / 2, (game.viewport.Height - sprite.Height) - 200);
            speed = defaultSpeed;
            direction = new Vector2(0, 1);
            persistant = Persistant;
        }

        public Ball(ExtendedGame game, Vector2 Position, Vector2 Direction)
        {
            gameObj = game;
            sprite = game.Content.Load<Texture2D>("smallBall");
            position = Position;
            defaultPosition = new Vector2((game.viewport.Width - sprite.Width) / 2, (game.viewport.Height - sprite.Height) - 200);
            speed = defaultSpeed;
            direction = Direction;
            // Only this constructor sets the flag, so its balls start in flight while the other
            // two start with hasBeenLaunched false.
            hasBeenLaunched = true;
        }
    }
}
