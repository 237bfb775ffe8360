using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using BlockbusterCustomGameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Blockbuster.Tests
{
    /// <summary>
    /// One Game1 for every test: a process can hold only one game, and a game stays on the thread
    /// that made it, so the tests hand their steps to that thread.
    /// </summary>
    public class GameFixture : IDisposable
    {
        private readonly BlockingCollection<Action> steps = new BlockingCollection<Action>();
        private readonly Thread thread;
        // The list that MonoGame's keyboard state is read from, filled here in place of key events.
        private List<Keys> keys;

        public Game1 Game { get; private set; }

        /// <summary>
        /// The game's running score, which only the HUD shows.
        /// </summary>
        public int Score
        {
            get { return (int)ScoreField.GetValue(Game); }
            set { ScoreField.SetValue(Game, value); }
        }

        private static readonly FieldInfo ScoreField = typeof(Game1).GetField("score", BindingFlags.NonPublic | BindingFlags.Instance);

        public GameFixture()
        {
            thread = new Thread(() =>
            {
                foreach (var step in steps.GetConsumingEnumerable())
                {
                    step();
                }
            });
            thread.Start();
            OnGameThread(() =>
            {
                Game = new Game1();
                keys = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
                Frame();
                // The first frame of play moves the paddle by the mouse's distance from 0; after
                // it the mouse stays still.
                Game.GameStarted = true;
                Frame();
            });
        }

        /// <summary>
        /// Runs a test on the game thread from a new game on level 1 with five lives, playing.
        /// </summary>
        public void Run(Action<Game1> test)
        {
            OnGameThread(() =>
            {
                keys.Clear();
                Game.lives = Game.initialPlayerOneLives;
                // Clearing a level zeroes the level score that tests read.
                ClearLevel();
                Game.level = 1;
                Game.LastLevelCleared = false;
                Game.loadLevel(Game, 1);
                Game.GameStarted = true;
                Game.paddle.position.X = 580;
                Frame();
                test(Game);
            });
        }

        /// <summary>
        /// One Update and Draw, 1/60 s of game time later.
        /// </summary>
        public void Frame(int count = 1)
        {
            for (int i = 0; i < count; i++)
            {
                Game.ResetElapsedTime();
                Game.RunOneFrame();
            }
        }

        /// <summary>
        /// Holds these keys down, and no others, until the next call.
        /// </summary>
        public void Press(params Keys[] pressed)
        {
            keys.Clear();
            keys.AddRange(pressed);
        }

        /// <summary>
        /// Makes the level these blocks alone, then lets their double-hit guard run out.
        /// </summary>
        public void SetBlocks(params Block[] blocks)
        {
            Game.blocks = blocks.ToList();
            Frame(7);
        }

        public Block NewBlock(float x, float y, Block.blockTypes type)
        {
            return new Block(Game, new Vector2(x, y), type);
        }

        /// <summary>
        /// Sends the first ball straight up from below the block, in flight.
        /// </summary>
        public Ball AimAt(Block block)
        {
            Ball ball = Game.balls[0];
            ball.position = new Vector2(block.position.X + 20, block.position.Y + block.sprite.Height + 4);
            ball.direction = new Vector2(0, -1);
            ball.hasBeenLaunched = true;
            return ball;
        }

        /// <summary>
        /// One counted hit from below, then time for the double-hit guard to run out.
        /// </summary>
        public void Hit(Block block)
        {
            AimAt(block);
            Frame(8);
        }

        /// <summary>
        /// Drops the power-up onto the paddle.
        /// </summary>
        public void Catch(PowerUp powerUp)
        {
            powerUp.position = Game.paddle.position + new Vector2(40, 0);
            Game.powerUps.Add(powerUp);
            Frame();
        }

        /// <summary>
        /// Clears level 1 and returns the level score that the game records for it.
        /// </summary>
        public int ClearLevel()
        {
            Game.level = 1;
            Game.blocks.Clear();
            Frame();
            return Game.levelScores.Last().score;
        }

        private void OnGameThread(Action action)
        {
            ExceptionDispatchInfo failure = null;
            using (var done = new ManualResetEventSlim())
            {
                steps.Add(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            failure?.Throw();
        }

        public void Dispose()
        {
            OnGameThread(() => Game.Dispose());
            steps.CompleteAdding();
            thread.Join();
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }
}
