/*
 * Measures milliseconds of total game time since construction or the last reset, and reports
 * whether a set duration has passed.
 */
using System;
using Microsoft.Xna.Framework;

namespace BlockbusterCustomGameLibrary
{
    public class Timer
    {
        float elapsedTime;
        float startTime;
        public float timerDuration;

        public Timer(float timerLength, GameTime gameTime)
        {
            timerDuration = timerLength;
            startTime = (float)gameTime.TotalGameTime.TotalMilliseconds;
            elapsedTime = 0;
        }

        public Boolean expired(GameTime gameTime)
        {
            // The comparison is strictly greater. Started at 1000 ms with a duration of 100, the
            // timer is not expired at 1100 but is at 1101, and it stays expired until reset.
            elapsedTime = (float)gameTime.TotalGameTime.TotalMilliseconds - startTime;
            if (elapsedTime > timerDuration)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public void reset(GameTime gameTime)
        {
            elapsedTime = 0;
            startTime = (float)gameTime.TotalGameTime.TotalMilliseconds;
        }
    }
}
