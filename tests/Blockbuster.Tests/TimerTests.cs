/*
 * Checks that the game's Timer expires only once strictly more than its duration has passed since
 * its start or its last reset.
 */
using System;
using BlockbusterCustomGameLibrary;
using Microsoft.Xna.Framework;
using Xunit;

namespace Blockbuster.Tests
{
    public class TimerTests
    {
        [Fact]
        public void Expired_OnlyOnceMoreThanTheDurationHasPassed()
        {
            // Started at 50 ms total game time with a 100 ms duration.
            var timer = new Timer(100, new GameTime(TimeSpan.FromMilliseconds(50), TimeSpan.Zero));

            // At exactly 150 ms only 100 ms have passed, which is not more than the duration.
            Assert.False(timer.expired(new GameTime(TimeSpan.FromMilliseconds(150), TimeSpan.Zero)));
            Assert.True(timer.expired(new GameTime(TimeSpan.FromMilliseconds(151), TimeSpan.Zero)));

            timer.reset(new GameTime(TimeSpan.FromMilliseconds(151), TimeSpan.Zero));
            // Reset at 151 ms, so at 200 ms only 49 ms have passed.
            Assert.False(timer.expired(new GameTime(TimeSpan.FromMilliseconds(200), TimeSpan.Zero)));
        }
    }
}
