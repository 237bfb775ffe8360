/*
 * Checks the rules beneath the player-facing features by setting up balls, blocks and power-ups
 * directly and running fixture frames. Many checks are timing ones: the fixture's frames are 1/60
 * s each, a block ignores repeat contacts for about 100 ms, SetBlocks runs 7 frames and Hit runs
 * 8, so each starts with the guard expired. Scores are read back through ClearLevel, which records
 * and returns the level score. A spare block at 200, 100 or 900, 300 keeps the level from clearing
 * early.
 */
using System.Linq;
using BlockbusterCustomGameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Blockbuster.Tests
{
    /// <summary>
    /// The rules that the jobs rest on, through Game1's frames.
    /// </summary>
    [Collection("Game")]
    public class RuleTests
    {
        private readonly GameFixture fixture;

        public RuleTests(GameFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Mouse_MovesThePaddleByItsMovementSinceTheLastFrame()
        {
            fixture.Run(game =>
            {
                MouseState start = Mouse.GetState();
                Mouse.SetPosition(start.X - 40, start.Y);

                fixture.Frame(2);

                // Run put the paddle at 580; moving the mouse 40 pixels left gives 580 − 40 = 540
                // after two frames.
                Assert.Equal(540, game.paddle.position.X);
            });
        }

        [Fact]
        public void Paddle_CentreIsKeptOnTheScreen()
        {
            fixture.Run(game =>
            {
                game.paddle.position.X = 1500;
                fixture.Frame();
                // The expected values keep a point 60 pixels right of position.X inside 0 to 1280,
                // so position.X runs from -60 to 1220.
                Assert.Equal(1280 - 60, game.paddle.position.X);

                game.paddle.position.X = -300;
                fixture.Frame();
                Assert.Equal(-60, game.paddle.position.X);
            });
        }

        [Fact]
        public void PaddleBounce_AimsTheBallAwayFromTheContactPoint()
        {
            fixture.Run(game =>
            {
                // With the paddle at 580 its centre is at 640; the left ball is 50 pixels left of
                // it and the right ball 40 pixels right, both falling onto it.
                Ball left = new Ball(game, new Vector2(590, 632), new Vector2(0, 1));
                Ball right = new Ball(game, new Vector2(680, 632), new Vector2(0, 1));
                game.balls.Clear();
                game.balls.AddRange(new[] { left, right });

                fixture.Frame();

                // Each ball goes back up and sideways, toward the side of the centre it touched.
                Assert.True(left.direction.X < 0 && left.direction.Y < 0);
                Assert.True(right.direction.X > 0 && right.direction.Y < 0);
            });
        }

        [Fact]
        public void LostBall_CostsALifeOnlyWhenItIsTheLastOrPersistent()
        {
            fixture.Run(game =>
            {
                Ball extra = new Ball(game, new Vector2(300, 715), new Vector2(0, 1));
                // An extra ball that is not the last one in play is lost at no cost.
                game.balls.Add(extra);
                fixture.Frame();
                Assert.DoesNotContain(extra, game.balls);
                Assert.Equal(5, game.lives);

                // The persistent ball is lost with another still in play, yet it costs a life (5
                // to 4), stays in the list and goes back to unlaunched.
                Ball persistent = new Ball(game, true);
                persistent.position = new Vector2(300, 715);
                persistent.hasBeenLaunched = true;
                game.balls.Add(persistent);
                fixture.Frame();
                Assert.Equal(2, game.balls.Count);
                Assert.Equal(4, game.lives);
                Assert.False(persistent.hasBeenLaunched);

                game.balls.Remove(persistent);
                Ball last = game.balls[0];
                last.position = new Vector2(300, 715);
                last.hasBeenLaunched = true;
                fixture.Frame();
                // The last ball is kept and reset rather than removed, and costs a life (4 to 3).
                Assert.Same(last, Assert.Single(game.balls));
                Assert.Equal(3, game.lives);
                Assert.False(last.hasBeenLaunched);
            });
        }

        [Fact]
        public void DoubleHitGuard_CountsOneHitPerBlockIn100Milliseconds()
        {
            fixture.Run(game =>
            {
                Block brick = fixture.NewBlock(600, 300, Block.blockTypes.strudyThreeHit);
                // A three-hit brick alone, so the ball keeps hitting it without the level
                // clearing.
                fixture.SetBlocks(brick);

                fixture.AimAt(brick);
                fixture.Frame();
                Assert.Equal(2, brick.hitsBeforeDestruction);

                fixture.AimAt(brick);
                // Two frames are about 33 ms, inside the guard window, so this contact is not
                // counted.
                fixture.Frame(2);
                Assert.Equal(2, brick.hitsBeforeDestruction);

                // Six more frames make eight since the counted hit, about 133 ms, so the next
                // contact counts.
                fixture.Frame(6);
                fixture.AimAt(brick);
                fixture.Frame();
                Assert.Equal(1, brick.hitsBeforeDestruction);
            });
        }

        [Fact]
        public void BrickBlock_BreaksOnTheThirdHitThroughTwoDamageTextures()
        {
            fixture.Run(game =>
            {
                Block brick = fixture.NewBlock(600, 300, Block.blockTypes.strudyThreeHit);
                fixture.SetBlocks(brick, fixture.NewBlock(200, 100, Block.blockTypes.normal));
                string look = brick.sprite.Name;

                // Each counted hit swaps the sprite to the next damage texture, named after the
                // starting one plus 2 and then 3.
                fixture.Hit(brick);
                Assert.Equal(look + "2", brick.sprite.Name);
                fixture.Hit(brick);
                Assert.Equal(look + "3", brick.sprite.Name);
                Assert.Contains(brick, game.blocks);
                // The third counted hit removes it.
                fixture.Hit(brick);
                Assert.DoesNotContain(brick, game.blocks);
            });
        }

        [Fact]
        public void TransparentBlock_IsHiddenUntilHitAndBreaksOnTheSecondHit()
        {
            fixture.Run(game =>
            {
                Block glass = fixture.NewBlock(600, 300, Block.blockTypes.invisible);
                fixture.SetBlocks(glass, fixture.NewBlock(200, 100, Block.blockTypes.normal));
                Assert.False(glass.visible);

                fixture.Hit(glass);
                // The first hit reveals it but does not break it.
                Assert.True(glass.visible);
                Assert.Contains(glass, game.blocks);
                fixture.Hit(glass);
                Assert.DoesNotContain(glass, game.blocks);
            });
        }

        [Fact]
        public void NoVisibleBlock_RevealsEveryBlockToBreakInOneHit()
        {
            fixture.Run(game =>
            {
                fixture.SetBlocks(fixture.NewBlock(600, 300, Block.blockTypes.invisible),
                    fixture.NewBlock(200, 100, Block.blockTypes.invisible));

                // Once no block is visible, during SetBlocks' frames every hidden block is shown
                // and set to break in one hit.
                Assert.All(game.blocks, block => Assert.True(block.visible));
                Assert.All(game.blocks, block => Assert.Equal(1, block.hitsBeforeDestruction));
            });
        }

        [Fact]
        public void CornerHit_SendsTheBallAwayFromTheBlockCentre()
        {
            fixture.Run(game =>
            {
                Block block = fixture.NewBlock(600, 300, Block.blockTypes.normal);
                fixture.SetBlocks(block, fixture.NewBlock(200, 100, Block.blockTypes.normal));
                Ball ball = game.balls[0];
                // The ball starts just up and left of the block's top-left corner, heading
                // down-right into it.
                ball.position = new Vector2(590, 290);
                ball.direction = new Vector2(1, 1);
                // Speed 0 keeps the ball in place, so the centres compared below are those at the
                // moment of contact.
                ball.speed = 0;
                ball.hasBeenLaunched = true;

                fixture.Frame();

                Vector2 away = Vector2.Normalize(ball.centerPosition - block.centerPosition);
                // The new direction must match the unit vector from the block centre to the ball
                // centre, to three decimal places.
                Assert.Equal(away.X, ball.direction.X, 3);
                Assert.Equal(away.Y, ball.direction.Y, 3);
                Assert.DoesNotContain(block, game.blocks);
            });
        }

        [Fact]
        public void Multiplier_GrowsWithEachHitAndResetsOnThePaddleUnlessThreeBallsPlay()
        {
            fixture.Run(game =>
            {
                Block[] blocks = { fixture.NewBlock(300, 300, Block.blockTypes.normal),
                    fixture.NewBlock(600, 300, Block.blockTypes.normal), fixture.NewBlock(900, 300, Block.blockTypes.normal) };
                fixture.SetBlocks(blocks.Append(fixture.NewBlock(200, 100, Block.blockTypes.normal)).ToArray());
                foreach (var block in blocks)
                {
                    fixture.Hit(block);
                }
                // Three hits at multiplier 1, 2 and 3 give 6.
                Assert.Equal(1 + 2 + 3, fixture.ClearLevel());

                // With one ball, the paddle touch resets the multiplier, so the two hits score 1 +
                // 1.
                Assert.Equal(1 + 1, ScoreAroundAPaddleTouch(game, 1));
                // With three balls in play the touch keeps the multiplier, so the second hit
                // scores 2.
                Assert.Equal(1 + 2, ScoreAroundAPaddleTouch(game, 3));
            });
        }

        /// <summary>
        /// Hits a block, touches the paddle, hits another block, with this many balls in play. Starts
        /// right after a cleared level, which left one ball on the paddle and the multiplier at 1.
        /// </summary>
        private int ScoreAroundAPaddleTouch(Game1 game, int ballCount)
        {
            while (game.balls.Count < ballCount)
            {
                // Extra balls have no direction, so they sit still and take no part in the hits.
                game.balls.Add(new Ball(game, new Vector2(100, 400), Vector2.Zero));
            }
            Block first = fixture.NewBlock(300, 300, Block.blockTypes.normal);
            Block second = fixture.NewBlock(600, 300, Block.blockTypes.normal);
            // The third block keeps the level open until ClearLevel reads the score.
            fixture.SetBlocks(first, second, fixture.NewBlock(900, 300, Block.blockTypes.normal));
            fixture.Hit(first);
            Ball ball = game.balls[0];
            // Placed just above the paddle's middle and falling, so the next frame is a paddle
            // touch.
            ball.position = new Vector2(620, 632);
            ball.direction = new Vector2(0, 1);
            fixture.Frame();
            Assert.True(ball.direction.Y < 0);
            fixture.Hit(second);
            return fixture.ClearLevel();
        }

        [Fact]
        public void PowerUp_DropsOnlyOnTheLastHit()
        {
            fixture.Run(game =>
            {
                Block brick = fixture.NewBlock(600, 300, Block.blockTypes.strudyThreeHit);
                brick.powerUpType = PowerUp.powerUpTypes.threeBall;
                fixture.SetBlocks(brick, fixture.NewBlock(200, 100, Block.blockTypes.normal));

                fixture.Hit(brick);
                // Hit left the guard expired, so this contact counts and takes the brick from 2
                // hits to 1.
                fixture.AimAt(brick);
                fixture.Frame();
                Assert.Equal(1, brick.hitsBeforeDestruction);

                // A contact inside the double-hit window is not a hit and drops nothing.
                fixture.AimAt(brick);
                fixture.Frame(2);
                Assert.Empty(game.powerUps);

                // Six frames let the guard run out before the breaking hit.
                fixture.Frame(6);
                fixture.Hit(brick);
                // Only the breaking hit drops the threeBall power-up.
                Assert.IsType<ThreeBallPowerUp>(Assert.Single(game.powerUps));
            });
        }

        [Fact]
        public void PowerUp_BouncesOffTheTopAndTheSides()
        {
            fixture.Run(game =>
            {
                // Each power-up starts a couple of pixels inside an edge, or 1245 on the right,
                // heading out.
                PowerUp top = new SpeedUpPowerUp(game, new Vector2(400, 2)) { direction = new Vector2(0, -1) };
                PowerUp left = new SpeedUpPowerUp(game, new Vector2(2, 300)) { direction = new Vector2(-1, 0) };
                PowerUp right = new SpeedUpPowerUp(game, new Vector2(1245, 300)) { direction = new Vector2(1, 0) };
                game.powerUps.AddRange(new[] { top, left, right });

                fixture.Frame();

                Assert.True(top.direction.Y > 0);
                Assert.True(left.direction.X > 0);
                Assert.True(right.direction.X < 0);
            });
        }

        [Fact]
        public void MultiBallPowerUps_AddBallsForEveryBallUntil50()
        {
            fixture.Run(game =>
            {
                fixture.Catch(new EightBallPowerUp(game, Vector2.Zero));
                // An eight-ball catch adds eight balls for each ball: 1 becomes 9.
                Assert.Equal(9, game.balls.Count);
                fixture.Catch(new ThreeBallPowerUp(game, Vector2.Zero));
                // A three-ball catch triples the count: 9 becomes 27.
                Assert.Equal(27, game.balls.Count);

                while (game.balls.Count < 50)
                {
                    game.balls.Add(new Ball(game, new Vector2(100, 400), Vector2.Zero));
                }
                fixture.Catch(new EightBallPowerUp(game, Vector2.Zero));
                fixture.Catch(new ThreeBallPowerUp(game, Vector2.Zero));
                // At 50 balls, neither catch adds more.
                Assert.Equal(50, game.balls.Count);
            });
        }

        [Fact]
        public void PaddleExpand_WidensThePaddleLargeThenXLargeThenXXLarge()
        {
            fixture.Run(game =>
            {
                // The fourth catch repeats the last size, so XXLarge is the widest.
                foreach (var size in new[] { "paddleLarge", "paddleXLarge", "paddleXXLarge", "paddleXXLarge" })
                {
                    fixture.Catch(new PaddleExpandPowerUp(game, Vector2.Zero));
                    Assert.Equal(size, game.paddle.sprite.Name);
                }
            });
        }

        [Fact]
        public void SpeedUp_AddsFourToEveryBall()
        {
            fixture.Run(game =>
            {
                // A second ball shows the speed-up reaches every ball, not just the first.
                game.balls.Add(new Ball(game, new Vector2(100, 400), Vector2.Zero));

                fixture.Catch(new SpeedUpPowerUp(game, Vector2.Zero));

                Assert.All(game.balls, ball => Assert.Equal(Ball.defaultSpeed + 4, ball.speed));
            });
        }

        [Fact]
        public void Unstopaball_PassesThroughAndDestroysABlockInOneHit()
        {
            fixture.Run(game =>
            {
                fixture.Catch(new UnstopaballPowerUp(game, Vector2.Zero));
                Assert.True(game.balls[0].isUnstopaball);

                Block brick = fixture.NewBlock(600, 300, Block.blockTypes.strudyThreeHit);
                fixture.SetBlocks(brick, fixture.NewBlock(200, 100, Block.blockTypes.normal));
                Ball ball = fixture.AimAt(brick);
                // A single frame of contact destroys the three-hit brick.
                fixture.Frame();

                Assert.DoesNotContain(brick, game.blocks);
                // The ball keeps going straight up through the block instead of bouncing.
                Assert.Equal(new Vector2(0, -1), ball.direction);
            });
        }

        [Fact]
        public void LastLevel_ClearedReturnsToTheMenuAndTheNextGameStartsOnLevelOne()
        {
            fixture.Run(game =>
            {
                // Level 6 is the last level in this test.
                game.level = 6;
                int finalScore = game.highScore + 7;
                // Seven over the high score, so clearing the last level must record it as the new
                // high score.
                fixture.Score = finalScore;
                game.blocks.Clear();
                fixture.Frame();

                // Clearing the last level goes to the menu and moves the score into the high
                // score.
                Assert.True(game.LastLevelCleared);
                Assert.False(game.GameStarted);
                Assert.Equal(finalScore, game.highScore);
                Assert.Equal(0, fixture.Score);

                // The next frame loads level 1 and its 12 blocks for the next game.
                fixture.Frame();
                Assert.Equal(1, game.level);
                Assert.Equal(12, game.blocks.Count);
            });
        }
    }
}
