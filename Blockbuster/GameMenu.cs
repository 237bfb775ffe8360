/*
 * Draws a menu layer of a dimmed black texture, blinking "Press Start" and tip text, plus a
 * last-level banner with the high score, over whatever the game's spriteBatch already holds.
 * LoadContent must run before Draw, because Draw uses the texture and font it loads. Each Draw
 * call also steps a shared counter that drives the text colors.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Blockbuster
{
    class GameMenu
    {
        private Game1 game;
        static Texture2D blackBackgroundMask;
        public SpriteFont gameFont;
        /// <summary>
        /// Bounces between 0 and 255. It climbs until it reaches 255, where the direction flips,
        /// then falls to 0 and flips again, so one full cycle takes 510 Draw calls.
        /// </summary>
        private int colorCounterForGameMenuTextEffect = 0;
        private bool textEffectCounterAdd = true;

        public GameMenu(Game1 game)
        {
            this.game = game;
        }

        public void LoadContent()
        {
            blackBackgroundMask = game.Content.Load<Texture2D>("Black");
            gameFont = game.Content.Load<SpriteFont>("gameFont");
        }
        public void Draw()
        {
            // Placed at the origin with a grey tint of alpha 155, so the texture appears dimmed
            // and partly see-through.
            game.spriteBatch.Draw(blackBackgroundMask,
                new Vector2(), new Color(155,155,155,155));

            if(game.LastLevelCleared)//used to congratulate the user that the last level has been passed
            {
                game.spriteBatch.DrawString(gameFont, "LAST LEVEL CLEARED!",
                new Vector2(game.safeBounds.Left + 20, game.safeBounds.Top+20), Color.AliceBlue);
                game.spriteBatch.DrawString(gameFont, "High Score: "+game.highScore,
                new Vector2(game.safeBounds.Left + 20, game.safeBounds.Top+50), Color.AliceBlue);
            }

            game.spriteBatch.DrawString(gameFont, "Press Start",
                new Vector2(game.safeBounds.Right/2-50, game.safeBounds.Bottom/2-60),
                new Color(colorCounterForGameMenuTextEffect, (colorCounterForGameMenuTextEffect * 2 + 85) % 255, (colorCounterForGameMenuTextEffect*2+170)%255));

            game.spriteBatch.DrawString(gameFont, "Keep three balls on the screen for a progressive score multiplier!",
                new Vector2(game.safeBounds.Right / 2 - 320, game.safeBounds.Bottom / 2 - 30),
                new Color(colorCounterForGameMenuTextEffect +50, (colorCounterForGameMenuTextEffect + 95) % 255, (colorCounterForGameMenuTextEffect + 190) % 255));
            // Stepped after drawing, so the next frame shows the new colors.
            HandleTextSintlitationCounting();
        }
        protected void HandleTextSintlitationCounting()
        {
            if (textEffectCounterAdd)
            {
                colorCounterForGameMenuTextEffect++;
                if (colorCounterForGameMenuTextEffect > 254)
                {
                    textEffectCounterAdd = false;
                }
            }
            else if (!textEffectCounterAdd)
            {
                colorCounterForGameMenuTextEffect--;
                // Compared with below 1 rather than 0, so the counter turns at 0 and never goes
                // negative.
                if (colorCounterForGameMenuTextEffect < 1)
                {
                    textEffectCounterAdd = true;
                }
            }
        }
    }
}
