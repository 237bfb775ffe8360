/*
 * Exercises each player-facing feature end to end, mostly inside the shared fixture's game on its
 * own thread, where every Run starts from level 1 with the paddle at X 580 and the test drives
 * frames and held keys directly. Two tests instead launch the built Blockbuster executable as a
 * separate process and drive its window through the xdotool command, so they need an X display and
 * xdotool on the path. Each fixture frame is 1/60 s of game time, so frame counts in the tests
 * stand for time spans. A second block placed away from the target keeps the level from clearing
 * when the target breaks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using BlockbusterCustomGameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Blockbuster.Tests
{
    /// <summary>
    /// One test for each job of the game, as a player meets it.
    /// </summary>
    [Collection("Game")]
    public class JobTests
    {
        /// <summary>
        /// Shared by every class in the "Game" collection, so xUnit runs these tests one at a time
        /// against the same game, and Run resets the state each test relies on.
        /// </summary>
        private readonly GameFixture fixture;

        public JobTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Start_ProgramOpensA1280x720WindowAndKeepsRunning()
        {
            using (Process program = StartProgram())
            {
                try
                {
                    // xdotool prints one window id per line, and WaitForWindow keeps the first.
                    string window = WaitForWindow(program);
                    // getwindowgeometry prints a "Geometry: WxH" line, so the window must be
                    // exactly 1280 by 720.
                    Assert.Contains("Geometry: 1280x720", Xdotool("getwindowgeometry " + window));
                    // Two seconds without exiting shows the game loop keeps running after the
                    // window opens.
                    Thread.Sleep(2000);
                    Assert.False(program.HasExited);
                }
                finally
                {
                    // Killed in finally so a failed assert does not leave the game process
                    // running.
                    program.Kill();
                }
            }
        }

        [Fact]
        public void BeginPlay_AKeyStartsTheGameFromTheMenu()
        {
            fixture.Run(game =>
            {
                // Run leaves the game playing, so the test returns it to the menu first.
                game.GameStarted = false;
                fixture.Frame();
                // Run cleared the keys, so a menu frame with nothing held must not start play.
                Assert.False(game.GameStarted);

                fixture.Press(Keys.A);
                fixture.Frame();
                Assert.True(game.GameStarted);
            });
        }

        [Fact]
        public void MovePaddle_ArrowKeysMoveIt15PixelsAFrame()
        {
            fixture.Run(game =>
            {
                fixture.Press(Keys.Right);
                fixture.Frame(2);
                // Two frames at 15 pixels each from the start at 580: 580 + 30 = 610.
                Assert.Equal(610, game.paddle.position.X);

                fixture.Press(Keys.Left);
                fixture.Frame();
                // One frame to the left: 610 − 15 = 595.
                Assert.Equal(595, game.paddle.position.X);
            });
        }

        [Fact]
        public void Launch_SpaceSendsTheBallOffThePaddle()
        {
            fixture.Run(game =>
            {
                Ball ball = game.balls[0];
                Assert.False(ball.hasBeenLaunched);
                // Before launch the ball rides at the paddle's centre.
                Assert.Equal(game.paddle.centerPosition.X, ball.position.X);

                fixture.Press(Keys.Space);
                fixture.Frame();
                // Space is held for one frame and then released, so the five frames after it are
                // flight alone.
                fixture.Press();
                fixture.Frame(5);

                Assert.True(ball.hasBeenLaunched);
                Assert.True(ball.direction.Y < 0);
                // The ball must be above the paddle's top by more than its own height, not just
                // moving upward.
                Assert.True(ball.position.Y < game.paddle.position.Y - ball.sprite.Height);
            });
        }

        [Fact]
        public void BallFlight_BouncesOffTheTopLeftAndRight()
        {
            fixture.Run(game =>
            {
                // Each ball starts just inside an edge and heads out of it; the right one is 20
                // pixels in, the others 5.
                Ball top = new Ball(game, new Vector2(400, game.safeBounds.Top + 5), new Vector2(0, -1));
                Ball left = new Ball(game, new Vector2(game.safeBounds.Left + 5, 300), new Vector2(-1, 0));
                Ball right = new Ball(game, new Vector2(game.safeBounds.Right - 20, 300), new Vector2(1, 0));
                game.balls.Clear();
                game.balls.AddRange(new[] { top, left, right });

                fixture.Frame(3);

                Assert.True(top.direction.Y > 0);
                Assert.True(top.position.Y >= game.safeBounds.Top);
                Assert.True(left.direction.X > 0);
                Assert.True(right.direction.X < 0);
                // No ball crossed an edge and was lost.
                Assert.Equal(3, game.balls.Count);
            });
        }

        [Fact]
        public void HitBlocks_ABallBreaksANormalBlockAndScores()
        {
            fixture.Run(game =>
            {
                Block target = fixture.NewBlock(600, 300, Block.blockTypes.normal);
                fixture.SetBlocks(target, fixture.NewBlock(200, 100, Block.blockTypes.normal));
                Ball ball = fixture.AimAt(target);

                // The counted hit plays the cue BrickHit and the sound BrickHit; a failing sound
                // call would throw out of the frame.
                fixture.Frame();

                // The target broke on the first counted hit, and the second block kept the level
                // from clearing.
                Assert.DoesNotContain(target, game.blocks);
                Assert.True(ball.direction.Y > 0);
                // ClearLevel returns the recorded level score, and one break scores 1.
                Assert.Equal(1, fixture.ClearLevel());
            });
        }

        [Fact]
        public void PowerUps_ALastHitDropsOneThatFallsAndThePaddleCatches()
        {
            fixture.Run(game =>
            {
                Block target = fixture.NewBlock(600, 300, Block.blockTypes.normal);
                target.powerUpType = PowerUp.powerUpTypes.extraLife;
                fixture.SetBlocks(target, fixture.NewBlock(200, 100, Block.blockTypes.normal));
                fixture.AimAt(target);

                fixture.Frame();
                // The extraLife type on the block turns into exactly one ExtraLifePowerUp.
                PowerUp drop = Assert.IsType<ExtraLifePowerUp>(Assert.Single(game.powerUps));
                float fall = drop.direction.Y;
                fixture.Frame(3);
                // The drop's downward speed grows over three frames.
                Assert.True(drop.direction.Y > fall);

                // Placed 40 pixels right of the paddle's left edge so it overlaps the paddle on
                // the next frame.
                drop.position = game.paddle.position + new Vector2(40, 0);
                fixture.Frame();
                Assert.Empty(game.powerUps);
                // Run's five lives plus one from the catch.
                Assert.Equal(6, game.lives);
            });
        }

        [Fact]
        public void Levels_ClearingLevelOneRecordsItsScoreAndLoadsLevelTwo()
        {
            fixture.Run(game =>
            {
                // An empty block list on a playing frame counts as a cleared level.
                game.blocks.Clear();
                fixture.Frame();

                LevelScore recorded = game.levelScores.Last();
                Assert.Equal("player 1", recorded.player);
                Assert.Equal(1, recorded.level);
                Assert.Equal(2, game.level);
                // Level 2 loads with 12 blocks and play goes on without a return to the menu.
                Assert.Equal(12, game.blocks.Count);
                Assert.True(game.GameStarted);
            });
        }

        [Fact]
        public void GameOver_LosingTheLastBallWithNoLivesLeftReturnsToTheMenu()
        {
            fixture.Run(game =>
            {
                game.lives = 0;
                game.level = 3;
                // Seven over the high score, so the final score must replace it; the score field
                // is private and set through reflection.
                int finalScore = game.highScore + 7;
                fixture.Score = finalScore;
                Ball ball = game.balls[0];
                // y 715 is five pixels above the bottom of the 720-high window, so the ball leaves
                // within the two frames.
                ball.position = new Vector2(640, 715);
                ball.hasBeenLaunched = true;

                fixture.Frame(2);

                Assert.False(game.GameStarted);
                // Lives and level are reset for the next game, while the score moves into the high
                // score and is zeroed.
                Assert.Equal(5, game.lives);
                Assert.Equal(1, game.level);
                Assert.Equal(finalScore, game.highScore);
                Assert.Equal(0, fixture.Score);
            });
        }

        [Fact]
        public void Hud_IsDrawnOnlyWhilePlaying()
        {
            fixture.Run(game =>
            {
                // Run's last frame was drawn while playing.
                Assert.True(HudHasText(game));

                game.GameStarted = false;
                // This frame is drawn on the menu, so the HUD corner must hold no text.
                fixture.Frame();
                Assert.False(HudHasText(game));
            });
        }

        [Fact]
        public void Exit_EscapeClosesTheGame()
        {
            using (Process program = StartProgram())
            {
                try
                {
                    string window = WaitForWindow(program);
                    // A second for the game to finish starting before keys are sent.
                    Thread.Sleep(1000);
                    Xdotool("windowfocus " + window);
                    Xdotool("keydown Escape");
                    // Escape is held for 300 ms, long enough for several frames at 60 per second
                    // to see it down.
                    Thread.Sleep(300);
                    Xdotool("keyup Escape");

                    // Waits up to ten seconds; exit code 0 is a normal shutdown, not a crash.
                    Assert.True(program.WaitForExit(10000));
                    Assert.Equal(0, program.ExitCode);
                }
                finally
                {
                    if (!program.HasExited)
                    {
                        program.Kill();
                    }
                }
            }
        }

        [Fact]
        public void LevelXml_SavedBlocksLoadBackFromTheLevelsFolder()
        {
            fixture.Run(game =>
            {
                // The temporary root holds both the working directory and the levels folder so the
                // test touches nothing outside it.
                string root = Directory.CreateTempSubdirectory().FullName;
                string working = Directory.CreateDirectory(Path.Combine(root, "a", "b", "c", "d")).FullName;
                string levels = Directory.CreateDirectory(Path.Combine(root, "Blockbuster", "Levels", "Pack1")).FullName;
                string previous = Directory.GetCurrentDirectory();
                Directory.SetCurrentDirectory(working);
                try
                {
                    game.SerializeToXML(game.blocks, 4);
                    // The save lands in the root four folders above the working directory, while
                    // the load reads from root/Blockbuster/Levels/Pack1, so the file is moved
                    // across.
                    File.Move(Path.Combine(root, "blocks4.xml"), Path.Combine(levels, "blocks4.xml"));
                    var loaded = game.DeserializeFromXML(4);

                    // Blocks are compared through Describe, so equality means the same values in
                    // the same order rather than the same objects.
                    Assert.Equal(game.blocks.Select(Describe), loaded.Select(Describe));
                }
                finally
                {
                    // The working directory is process-wide, so it is restored before the folder
                    // is deleted.
                    Directory.SetCurrentDirectory(previous);
                    Directory.Delete(root, true);
                }
            });
        }

        /// <summary>
        /// The fields that the level file must carry over, as one comparable string.
        /// </summary>
        private static string Describe(Block block)
        {
            return $"{block.position} {block.blockType} {block.powerUpType} {block.textureType}";
        }

        /// <summary>
        /// Whether the HUD's corner of the last frame holds near-white text.
        /// </summary>
        private static bool HudHasText(Game1 game)
        {
            // A 200 by 80 area at the safe area's top-left, where the HUD text is drawn.
            var hud = new Rectangle(game.safeBounds.Left, game.safeBounds.Top, 200, 80);
            var pixels = new Color[hud.Width * hud.Height];
            game.GraphicsDevice.GetBackBufferData(hud, pixels, 0, pixels.Length);
            // Any pixel with all three channels above 200 counts as text.
            return pixels.Any(pixel => pixel.R > 200 && pixel.G > 200 && pixel.B > 200);
        }

        private static Process StartProgram()
        {
            // Runs the built game from the test output folder, with that folder as its working
            // directory.
            return Process.Start(new ProcessStartInfo(Path.Combine(AppContext.BaseDirectory, "Blockbuster"))
            {
                WorkingDirectory = AppContext.BaseDirectory
            });
        }

        private static string WaitForWindow(Process program)
        {
            // Up to 60 tries 500 ms apart, about 30 seconds, stopping early if the game exits.
            for (int tries = 0; tries < 60 && !program.HasExited; tries++)
            {
                string window = Xdotool("search --onlyvisible --pid " + program.Id);
                // Output is trimmed, so no matching window gives an empty string.
                if (window != "")
                {
                    return window.Split('\n')[0];
                }
                Thread.Sleep(500);
            }
            throw new Exception("The game opened no window.");
        }

        private static string Xdotool(string arguments)
        {
            var start = new ProcessStartInfo("xdotool", arguments) { RedirectStandardOutput = true };
            using (Process xdotool = Process.Start(start))
            {
                // Output is read to the end before waiting, so a full pipe cannot leave both
                // processes waiting on each other.
                string output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                return output.Trim();
            }
        }
    }
}
