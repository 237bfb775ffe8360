/*
 * Runs a block-breaking game on the XNA-style framework. Update reads input, advances or resets
 * the level, moves the balls and power-ups, resolves collisions, and then reveals hidden blocks if
 * none are visible. Draw renders the background, sprites and HUD, or the menu when no game is
 * running. Blocks, balls, power-ups, score and lives live in shared fields that nearly every
 * method reads and writes. loadLevel swaps in a level's block array from content, and restartGame
 * uses it to reset a lost game.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using BlockbusterCustomGameLibrary;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;


namespace Blockbuster
{
    public class Game1 : ExtendedGame
    {
        /// <summary>
        /// Block list loaded once in LoadContent for the current level; its blocks are copied into
        /// blocks there.
        /// </summary>
        List<Block> BlocksForLevel1;
        AudioEngine audioEngine;
        SoundBank soundBank;
        WaveBank waveBank;
        SoundEffect BrickHit1, BrickHit2, BrickHit3;
        public bool GameStarted = false;
        public bool LastLevelCleared = false;
        public bool RunInFullScreen = false;
        /// <summary>
        /// When true, the paddle also follows the mouse's horizontal movement each frame while a
        /// game runs.
        /// </summary>
        private bool useMouseInput = true;

        /// <summary>
        /// restartGame copies initialPlayerOneLives into lives; highScore is raised only when a
        /// game ends and score beats it.
        /// </summary>
        public int initialPlayerOneLives = 5, highScore = 0;
        /// <summary>
        /// score totals a whole game, levelScore only the current level; each counted block hit
        /// adds scoreMultiplier and then raises it by one.
        /// </summary>
        private int score = 0, levelScore = 0, scoreMultiplier = 1;
        /// <summary>
        /// Entries of name, level and level score; HandleLevelsAndGameOver appends one each time a
        /// level is cleared.
        /// </summary>
        public List<LevelScore> levelScores = new List<LevelScore>();

        public List<Block> blocks = new List<Block>();
        public List<PowerUp> powerUps = new List<PowerUp>();

        /// <summary>
        /// previousMouseState is stored only when the mouse moves the paddle, so the paddle shifts
        /// by the X change between those updates.
        /// </summary>
        private MouseState mouseState, previousMouseState;

        private Texture2D debugDot;
        public SpriteFont gameFont;
        private Texture2D backgroundOne, backgroundTwo, backgroundThree, backgroundFour, backgroundFive, backgroundSix, SideBar, topBar;

        /// <summary>
        /// Added to every power-up's direction each frame, so falling power-ups speed up downward.
        /// </summary>
        private Vector2 gravity;
        private GameMenu gameMenu;
        GamePadState gamePad;
        /// <summary>
        /// 0 means no pad chosen yet; 1 to 4 select which player's pad InputHandleing polls once a
        /// Start press picks it.
        /// </summary>
        int SelectedGamePad = 0;


        /// <summary>
        /// Resets the paddle, the ball list (one new ball), power-ups and the multiplier, then
        /// loads the level's block array. If loading throws, the game is treated as finished: the
        /// high score is updated, score is cleared, the menu returns, and the method calls itself
        /// for level 1.
        /// </summary>
        public void loadLevel(Game1 game, int level)
        {
            paddle.Reset(this);
            balls.Clear();
            balls.Add(new Ball(this));
            powerUps.Clear();
            scoreMultiplier = 1;
            try
            {
                // The level number is appended to the asset name, so level 3 loads
                // "Levels\Pack1\Blocks3"; a level with no asset lands in the catch.
                game.blocks = new List<Block>(Content.Load<Block[]>("Levels\\Pack1\\Blocks" + level));
                foreach (var block in blocks)
                {
                    block.initialise(game);
                }
            }
            catch (Exception)
            {
                if (highScore < score)
                {
                    highScore = score;
                }
                score = 0;
                LastLevelCleared = true;
                game.GameStarted = false;
                game.level = 1;
                loadLevel(game, game.level);
            }
        }

        /// <summary>
        /// Reads a block list for the given level from an XML file at a path relative to the
        /// working directory, e.g. level 2 reads "blocks2.xml" under Levels/Pack1.
        /// </summary>
        public List<Block> DeserializeFromXML(int level)
        {
            XmlSerializer deserializer = new XmlSerializer(typeof(List<Block>));
            using TextReader textReader = new StreamReader("../../../../Blockbuster/Levels/Pack1/blocks" + level + ".xml");
            List<Block> loadedBlocks = (List<Block>)deserializer.Deserialize(textReader);
            textReader.Close();
            return loadedBlocks;
        }

        /// <summary>
        /// Writes a block list to an XML file named after the level, four directories above the
        /// working directory.
        /// </summary>
        public void SerializeToXML(List<Block> blocksToSerialise, int level)
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<Block>));
                using TextWriter textWriter = new StreamWriter("../../../../blocks" + level + ".xml");
                serializer.Serialize(textWriter, blocksToSerialise);
                textWriter.Close();
            }
            catch (Exception e)
            {
                // On failure it prints the inner exception and pauses the thread for eight seconds
                // so the message can be read.
                Console.WriteLine(e.InnerException);
                Thread.Sleep(8000);
            }
        }

        /// <summary>
        /// Sets a 1280 by 720 back buffer, builds the menu and seeds levelScores with eight sample
        /// entries.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // Field initialisers run before the constructor body, so this reads the declared value
            // of RunInFullScreen, false here.
            graphics.IsFullScreen = RunInFullScreen;
            gameMenu = new GameMenu(this);
            levelScores.Add(new LevelScore("Joe Blow", 1, 12345));
            levelScores.Add(new LevelScore("Crazy Gamer",2, 12345));
            levelScores.Add(new LevelScore("Joe B", 3, 12345));
            levelScores.Add(new LevelScore("No Blow", 4, 12345));
            levelScores.Add(new LevelScore("Some Know", 5, 12345));
            levelScores.Add(new LevelScore("Oh No", 5, 12346));
            levelScores.Add(new LevelScore("Jack Sprack", 6, 12345));
            levelScores.Add(new LevelScore("Joe Blow", 1, 13000));

        }

        protected override void Initialize()
        {

            // XACT audio setup: the engine's settings file must load first, since the sound and
            // wave banks are built against it.
            audioEngine = new AudioEngine(@"Content\Audio\BlockbusterAudio.xgs");
            soundBank = new SoundBank(audioEngine, @"Content\Audio\Sound Bank.xsb");
            waveBank = new WaveBank(audioEngine, @"Content\Audio\Wave Bank.xwb");

            // A downward pull of 0.03 per frame on the Y direction; after 10 frames a power-up
            // that started with Y direction 0 has Y direction 0.3.
            gravity = new Vector2(0, 0.03f);
            base.Initialize();
        }


        /// <summary>
        /// Loads textures, fonts and the starting level, creates the paddle and first ball, and
        /// takes an initial pad reading.
        /// </summary>
        protected override void LoadContent()
        {
            gameTime1 = new GameTime();
            viewport = graphics.GraphicsDevice.Viewport;
            // The play area starts at SafeAreaPortion of the viewport and spans 92.4 percent of
            // it; at 1280 by 720 that is 1182 by 665 pixels after truncation.
            safeBounds = new Rectangle((int)((viewport.Width) * SafeAreaPortion), (int)((viewport.Height) * SafeAreaPortion), (int)(viewport.Width * 0.924f), (int)(viewport.Height * 0.924f));
            spriteBatch = new SpriteBatch(GraphicsDevice);
            gameMenu.LoadContent();

            debugDot = Content.Load<Texture2D>("DebugDot");
            gameFont = Content.Load<SpriteFont>("gameFont");
            backgroundOne = Content.Load<Texture2D>("levelOneBackground");
            backgroundTwo = Content.Load<Texture2D>("levelTwoBackground");
            backgroundThree = Content.Load<Texture2D>("levelThreeBackground");
            backgroundFour = Content.Load<Texture2D>("levelFourBackground");
            backgroundFive = Content.Load<Texture2D>("levelFiveBackground");
            backgroundSix = Content.Load<Texture2D>("levelSixBackground");
            SideBar = Content.Load<Texture2D>("SideBar");
            topBar = Content.Load<Texture2D>("TopBar");
            // Block textures load before any block is initialised with this game.
            Block.LoadTextures(this);

            BlocksForLevel1 = new List<Block>(Content.Load<Block[]>("Levels\\Pack1\\Blocks" + level));

            foreach (var block in BlocksForLevel1)
            {
                block.initialise(this);
            }

            // The live block list is a new list holding the same Block objects as BlocksForLevel1.
            blocks = new List<Block>(BlocksForLevel1);

            foreach (var block in blocks)
            {
                block.initialise(this);
            }

            BrickHit1 = Content.Load<SoundEffect>("Audio\\BrickHit");

            // The paddle exists before the first ball so the ball can sit on it while unlaunched.
            paddle = new Paddle(this);
            balls.Add(new Ball(this));

            gamePad = GamePad.GetState(PlayerIndex.One);
        }

        protected override void UnloadContent()
        {

        }


        /// <summary>
        /// The order matters: level changes and game over are handled before movement, and
        /// collisions run after movement so they react to the new positions.
        /// </summary>
        protected override void Update(GameTime gameTime)
        {
            gameTime1 = gameTime;
            if (gamePad.Buttons.Back == ButtonState.Pressed)
                Exit();

            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Escape))
                Exit();

            // Input runs first so paddle movement and launches take effect in this same frame.
            InputHandleing();
            HandleLevelsAndGameOver();
            UpdateSpritePositions();
            HandleCollisions();
            checkForAllInvisible();

            base.Update(gameTime);
        }


        protected override void Draw(GameTime gameTime)
        {
            graphics.GraphicsDevice.Clear(Color.Black);

            spriteBatch.Begin();


            // Only levels 1 to 6 have a background; each is drawn with its own tint and alpha, and
            // higher levels draw none.
            if (level == 1)
                spriteBatch.Draw(backgroundOne, new Vector2(0, 0), new Color(45, 45, 45, 45));
            if (level == 2)
                spriteBatch.Draw(backgroundTwo, new Vector2(0, 0), new Color(100, 100, 100, 100));
            if (level == 3)
                spriteBatch.Draw(backgroundThree, new Vector2(0, 0), new Color(105, 105, 105, 105));
            if (level == 4)
                spriteBatch.Draw(backgroundFour, new Vector2(0, 0), new Color(105, 105, 105, 105));
            if (level == 5)
                spriteBatch.Draw(backgroundFive, new Vector2(0, 0), new Color(105, 105, 105, 105));
            if (level == 6)
                spriteBatch.Draw(backgroundSix, new Vector2(0, 0), new Color(105, 105, 105, 105));
     

       

            spriteBatch.Draw(paddle.sprite, paddle.position, Color.White);

            foreach (var block in blocks)
            {
                // Blocks are drawn only while visible; invisible-type blocks show semi-transparent
                // (alpha 175) once a hit has revealed them.
                if (block.visible && block.blockType == Block.blockTypes.invisible)
                    spriteBatch.Draw(block.sprite, block.position, new Color(255, 255, 255, 175));
                if (block.visible && block.blockType == Block.blockTypes.normal)
                    spriteBatch.Draw(block.sprite, block.position, Color.White);
                if (block.visible && block.blockType == Block.blockTypes.strudyThreeHit)
                    spriteBatch.Draw(block.sprite, block.position, Color.White);

            }
            // The top bar sits just above the play area and the side bars just outside its left
            // and right edges.
            spriteBatch.Draw(topBar, new Vector2(0, safeBounds.Top - topBar.Height), Color.Blue);
            spriteBatch.Draw(SideBar, new Vector2(safeBounds.Left - SideBar.Width, 0), Color.Blue);
            spriteBatch.Draw(SideBar, new Vector2(safeBounds.Right, 0), Color.Blue);

            foreach (var ball in balls)
            {
                ball.Draw(this);
            }

            foreach (var powerUp in powerUps)
            {
                spriteBatch.Draw(powerUp.sprite, powerUp.position, Color.White);
            }
            if (GameStarted)
            {
                spriteBatch.DrawString(gameFont, "Lives: " + lives, new Vector2(safeBounds.Left + 20, safeBounds.Top), Color.AliceBlue);
                spriteBatch.DrawString(gameFont, "Score: " + score, new Vector2(safeBounds.Left + 20, safeBounds.Top + 20), Color.AliceBlue);
                spriteBatch.DrawString(gameFont, "Level Score: " + levelScore, new Vector2(safeBounds.Left + 20, safeBounds.Top + 40), Color.AliceBlue);
                spriteBatch.DrawString(gameFont, "Multiplier: " + scoreMultiplier, new Vector2(safeBounds.Left + 20, safeBounds.Top + 60), Color.AliceBlue);
            }
            else if (!GameStarted)
            {
                gameMenu.Draw();
            }

            // base.Draw runs before End, while the sprite batch is still open.
            base.Draw(gameTime);
            spriteBatch.End();
        }

        /// <summary>
        /// While a game runs, moves the paddle and launches balls; otherwise waits for a Start
        /// press on any pad, or the A key, to begin.
        /// </summary>
        private void InputHandleing()
        {

            // Only the chosen pad is polled; with SelectedGamePad at 0 the stored state is left as
            // it was.
            if (SelectedGamePad == 1)
                gamePad = GamePad.GetState(PlayerIndex.One);
            if (SelectedGamePad == 2)
                gamePad = GamePad.GetState(PlayerIndex.Two);
            if (SelectedGamePad == 3)
                gamePad = GamePad.GetState(PlayerIndex.Three);
            if (SelectedGamePad == 4)
                gamePad = GamePad.GetState(PlayerIndex.Four);

            mouseState = Mouse.GetState();
            KeyboardState keys = Keyboard.GetState();


            if (GameStarted)
            {
                // Thumbstick X ranges from -1 to 1, so each stick moves the paddle up to 15 pixels
                // per frame and both together up to 30.
                int speedModifier = 15;
                paddle.position.X += gamePad.ThumbSticks.Right.X * speedModifier;
                paddle.position.X += gamePad.ThumbSticks.Left.X * speedModifier;


                // Any launch input marks every ball launched, including balls already in flight.
                if (gamePad.Buttons.A == ButtonState.Pressed || mouseState.LeftButton == ButtonState.Pressed || keys.IsKeyDown(Keys.Space))
                {
                    foreach (var ball in balls)
                    {
                        ball.hasBeenLaunched = true;
                        ball.wasJustLaunched = true;
                    }
                }

                if (keys.IsKeyDown(Keys.Right))
                {
                    paddle.position.X += speedModifier;
                }

                if (keys.IsKeyDown(Keys.Left))
                {
                    paddle.position.X -= speedModifier;
                }

                // Adds the mouse's horizontal change since the stored state, so a 40 pixel mouse
                // move shifts the paddle 40 pixels.
                if (useMouseInput)
                {
                    paddle.position.X += mouseState.X - previousMouseState.X;
                    previousMouseState = mouseState;
                }
            }
            else
            {
                // Each pad is checked in turn, so if several press Start in one frame the
                // highest-numbered pad is the one kept.
                if (GamePad.GetState(PlayerIndex.One).Buttons.Start == ButtonState.Pressed)
                {
                    SelectedGamePad = 1;
                    GameStarted = true;

                }

            
                if (GamePad.GetState(PlayerIndex.Two).Buttons.Start == ButtonState.Pressed)
                {
                    SelectedGamePad = 2;
                    GameStarted = true;

                }

                if (GamePad.GetState(PlayerIndex.Three).Buttons.Start == ButtonState.Pressed)
                {
                    SelectedGamePad = 3;
                    GameStarted = true;

                }


                if (GamePad.GetState(PlayerIndex.Four).Buttons.Start == ButtonState.Pressed)
                {
                    SelectedGamePad = 4;
                    GameStarted = true;

                }

                // Keyboard fallback
                if (keys.IsKeyDown(Keys.A))
                {
                    // Starting from the keyboard leaves SelectedGamePad unchanged, so no pad
                    // reading is refreshed afterward.
                    GameStarted = true;

                }

            }
        }

        /// <summary>
        /// Ends a lost game: keeps the best score, clears scores, restores lives and the starting
        /// level, reloads it, then blocks the thread for half a second.
        /// </summary>
        private void restartGame()
        {
            if (highScore < score)
            {
                highScore = score;
            }
            score = 0;
            levelScore = 0;
            lives = initialPlayerOneLives;
            level = startingLevel;
            loadLevel(this, level);
            Thread.Sleep(500);
        }

        /// <summary>
        /// Launched balls move by speed times direction; unlaunched balls are pinned just above the
        /// paddle's centre. Power-ups first gain gravity, then move.
        /// </summary>
        private void UpdateSpritePositions()
        {
            foreach (var ball in balls)
            {
                if (ball.hasBeenLaunched)
                {
                    ball.position += ball.speed * ball.direction;
                }

                else if (!ball.hasBeenLaunched)
                {
                    // Keeps the ball on the paddle so it launches from wherever the paddle is when
                    // the launch input arrives.
                    ball.position.X = paddle.centerPosition.X;
                    ball.position.Y = paddle.position.Y - ball.sprite.Height;
                }
            }

            foreach (var powerUp in powerUps)
            {
                powerUp.direction += gravity;

                powerUp.position += powerUp.speed * powerUp.direction;
            }


        }


        /// <summary>
        /// Returns at the first visible block; if none are visible, every block is revealed and
        /// left needing one hit. An empty list changes nothing.
        /// </summary>
        private void checkForAllInvisible()
        {
            foreach (var block in blocks)
            {
                if (block.visible)
                    return;
            }
            foreach (var block in blocks)
            {
                block.visible = true;
                block.hitsBeforeDestruction = 1;
            }
        }

        /// <summary>
        /// Resolves wall, floor, paddle, block and power-up contacts for this frame, removes
        /// destroyed blocks, and keeps the paddle on screen.
        /// </summary>
        private void HandleCollisions()
        {
            // Balls that touched a block only at a corner, to be settled by per-pixel testing
            // after the face checks.
            List<Ball> cornerHitBalls = new List<Ball>();
            foreach (var ball in balls)
            {
                // Top and side walls clamp the ball inside the play area and mirror its direction
                // across the wall's normal.
                if (ball.position.Y < safeBounds.Top)
                {
                    ball.ballWasRefelctedLastGameCycle = true;
                    ball.position.Y = safeBounds.Top;
                    ball.direction = Vector2.Reflect(ball.direction, new Vector2(0, 1));
                }
                if (ball.position.X < safeBounds.Left)
                {
                    ball.ballWasRefelctedLastGameCycle = true;
                    ball.position.X = safeBounds.Left;
                    ball.direction = Vector2.Reflect(ball.direction, new Vector2(1, 0));
                }

                if (ball.position.X > safeBounds.Right - ball.sprite.Width - 1)
                {
                    ball.ballWasRefelctedLastGameCycle = true;
                    ball.position.X = safeBounds.Right - ball.sprite.Width - 1;
                    ball.direction = Vector2.Reflect(ball.direction, new Vector2(1, 0));
                }

                // Past the bottom of the viewport: a persistent ball or the last ball costs a life
                // and returns to the paddle; any other ball is removed.
                if (ball.position.Y > viewport.Height - 1)
                {
                    if (ball.persistant)
                    {
                        lives--;
                        ball.position.X = paddle.centerPosition.X;
                        ball.position.Y = paddle.position.Y - ball.sprite.Height;
                        ball.hasBeenLaunched = false;
                    }
                    else if (!ball.persistant)
                    {
                        if (balls.Count == 1)
                        {
                            lives--;
                            ball.position.X = paddle.centerPosition.X;
                            ball.position.Y = paddle.position.Y - ball.sprite.Height;
                            ball.hasBeenLaunched = false;
                            ball.isUnstopaball = false;
                            ball.speed = Ball.defaultSpeed;
                        }
                        else
                        {
                            // Removing changes the list being enumerated, so the loop must stop
                            // here; the remaining balls are handled next frame.
                            balls.Remove(ball);
                            break;
                        }
                    }

                }

                if (ball.rectangle.Intersects(paddle.rectangle))
                {
                    soundBank.PlayCue("paddleBump");
                    // The new direction points from the paddle's deflection point to the ball's
                    // centre, so where the ball strikes the paddle sets its angle.
                    ball.direction = findDirection(ball.centerPosition, paddle.deflectionCircleCenterPoint);
                    ball.ballLastHit = Ball.lastHit.Paddle;
                    // A paddle hit resets the multiplier unless three or more balls are in play.
                    if (balls.Count < 3) scoreMultiplier = 1;
                }

                // A ball reflected last frame skips block tests this frame and has its flag
                // cleared, so it cannot strike the same block twice in a row.
                if (!ball.ballWasRefelctedLastGameCycle)
                {

                    foreach (var block in blocks)
                    {
                        if (ball.rectangle.Intersects(block.rectangle))
                        {
                            // Checked before blockHitOperations, which resets the timer and lowers
                            // the hit count; in the other order no power-up would ever drop.
                            if (block.powerUpType != PowerUp.powerUpTypes.none && block.guardAginstDoubleHitTimer.expired(gameTime1))
                            {

                                // Power-ups sound and drop only on a counted hit that leaves the
                                // block at its last point, not on earlier hits to a durable block
                                // or on contacts inside the double-hit window.
                                if (block.hitsBeforeDestruction == 1)
                                { soundBank.PlayCue("powerUp"); }


                                if (block.powerUpType == PowerUp.powerUpTypes.eightball && block.hitsBeforeDestruction == 1)
                                {
                                    powerUps.Add(new EightBallPowerUp(this, block.position));
                                }

                                if (block.powerUpType == PowerUp.powerUpTypes.threeBall && block.hitsBeforeDestruction == 1)
                                {
                                    powerUps.Add(new ThreeBallPowerUp(this, block.position));
                                }

                                if (block.powerUpType == PowerUp.powerUpTypes.PaddleExpand && block.hitsBeforeDestruction == 1)
                                {
                                    powerUps.Add(new PaddleExpandPowerUp(this, block.position));
                                }

                                if (block.powerUpType == PowerUp.powerUpTypes.extraLife && block.hitsBeforeDestruction == 1)
                                {
                                    powerUps.Add(new ExtraLifePowerUp(this, block.position));
                                }

                                if (block.powerUpType == PowerUp.powerUpTypes.speedUp && block.hitsBeforeDestruction == 1)
                                {
                                    powerUps.Add(new SpeedUpPowerUp(this, block.position));
                                }

                                if (block.powerUpType == PowerUp.powerUpTypes.unstopaball && block.hitsBeforeDestruction == 1)
                                {
                                    powerUps.Add(new UnstopaballPowerUp(this, block.position));
                                }
                            }

                            // Ball centre within the block's horizontal span means a top or bottom
                            // face hit, so only Y flips; within the vertical span means a side
                            // hit, so X flips; otherwise it counts as a corner. Unstopaball balls
                            // pass through without flipping but still damage the block.
                            if ((ball.centerPosition.X > block.position.X && ball.centerPosition.X < block.position.X + block.sprite.Width))
                            {

                                if (!ball.isUnstopaball)
                                {
                                    ball.ballWasRefelctedLastGameCycle = true;
                                    // A face hit on one block overrides a corner entry this ball
                                    // got from an earlier block in the same loop.
                                    cornerHitBalls.Remove(ball);
                                    ball.direction.Y *= -1;
                                }
                                blockHitOperations(block, ball);
                            }
                            else if (ball.centerPosition.Y > block.position.Y && ball.centerPosition.Y < block.position.Y + block.sprite.Height)
                            {

                                if (!ball.isUnstopaball)
                                    {
                                        ball.ballWasRefelctedLastGameCycle = true;
                                        cornerHitBalls.Remove(ball);
                                        ball.direction.X *= -1;
                                    

                                }
                                blockHitOperations(block, ball);
 
                            }

                            else cornerHitBalls.Add(ball);
        
                        }
                    }
                }
                else ball.ballWasRefelctedLastGameCycle = false;
            }

            // Removing while enumerating throws, so each pass removes at most one destroyed block
            // and then breaks; the two passes here and one after the corner step clear up to three
            // per frame, and any others on later frames.
            foreach (var block in blocks)
            {
                if (block.hitsBeforeDestruction < 1)
                {
                    blocks.Remove(block);
                    break;
                }
            }

            foreach (var block in blocks)
            {
                if (block.hitsBeforeDestruction < 1)
                {
                    blocks.Remove(block);
                    break;
                }
            }

            // For each corner ball, blocks are tested until the ball reflects; only real pixel
            // overlap counts as a hit.
            foreach (var cornerHitBall in cornerHitBalls)
            {
                foreach (var block in blocks)
                {
                    if (!cornerHitBall.ballWasRefelctedLastGameCycle)
                    {
                        if (block.rectangle.Intersects(cornerHitBall.rectangle))
                        {
                            if ((perPixleCollisionDetection(cornerHitBall, block) == true) && (cornerHitBall.isUnstopaball == false))
                            {
                                // The ball is sent straight away from the block's centre, e.g. a
                                // centre 10 right of and 20 above it gives a direction of about
                                // (0.447, -0.894).
                                cornerHitBall.direction = findDirection(cornerHitBall.centerPosition, block.centerPosition);

                                blockHitOperations(block, cornerHitBall);

                                cornerHitBall.ballWasRefelctedLastGameCycle = true;
                            }
                        }
                        else cornerHitBall.ballWasRefelctedLastGameCycle = false;
                    }
                    else break;
                }
            }



            foreach (var block in blocks)
            {
                if (block.hitsBeforeDestruction < 1)
                {
                    blocks.Remove(block);
                    break;
                }
            }

            // A power-up caught by the paddle is applied and removed, at most one per frame;
            // others bounce off the top and side edges but not the bottom.
            foreach (var powerUp in powerUps)
            {
                if (powerUp.rectangle.Intersects(paddle.rectangle))
                {
                    powerUp.powerUpGame(this);
                    powerUps.Remove(powerUp);
                    break;
                }

                if (powerUp.position.Y < 1)
                {
                    powerUp.direction.Y *= -1;
                }

                if (powerUp.position.X < 1)
                {
                    powerUp.direction.X *= -1;
                }

                if (powerUp.position.X > viewport.Width - powerUp.sprite.Width - 1)
                {
                    powerUp.direction.X *= -1;
                }
            }



            // If the paddle's centre leaves the viewport, the paddle is moved so its left edge is
            // half a sprite width inside that edge.
            if (paddle.centerPosition.X > viewport.Width)
            {
                paddle.position.X = viewport.Width - (paddle.sprite.Width / 2);
            }

            if (paddle.centerPosition.X < 0)
            {
                paddle.position.X = -(paddle.sprite.Width / 2);
            }
        }

        /// <summary>
        /// Reveals the block and, outside the double-hit window, plays the hit sound, restarts the
        /// window, takes one hit (all of them for an unstopaball), scores and sets the last-hit
        /// marker. The sprite is refreshed in every case.
        /// </summary>
        private void blockHitOperations(Block block, Ball ball)
        {
            block.visible = true;
            if (block.guardAginstDoubleHitTimer.expired(gameTime1))
            {
                soundBank.PlayCue("BrickHit");
                block.guardAginstDoubleHitTimer.reset(gameTime1);
                block.hitsBeforeDestruction--;
                if (ball.isUnstopaball) { block.hitsBeforeDestruction = 0; }
                score += scoreMultiplier;
                levelScore += scoreMultiplier;
                // The multiplier grows with each counted hit, so three hits without a reset score
                // 1 + 2 + 3 = 6.
                scoreMultiplier++;
                ball.ballLastHit = Ball.lastHit.block;
                float width = viewport.Width;
                // Maps the ball's X to stereo pan: 0 gives -1 (left), half the viewport width
                // gives 0, and the full width gives 1; at 1280 wide, X = 320 gives -0.5.
                float leftRightPan = (((ball.position.X) / width) * 2.0f) - 1.0f;
                BrickHit1.Play(0.8f, 0.0f, leftRightPan);
            }

            block.updateSpriteBasedOnHits(this);
        }

        /// <summary>
        /// Lives below zero end the game and restart it; an empty block list records the level
        /// score and loads the next level.
        /// </summary>
        private void HandleLevelsAndGameOver()
        {
            if (lives < 0)
            {
                GameStarted = false;
                restartGame();
            }

            if (blocks.Count == 0)
            {
                levelScores.Add(new LevelScore("player 1", level, levelScore));
                level++;
                levelScore = 0;
                loadLevel(this, level);
            }
        }



        /// <summary>
        /// Returns the unit vector from the second point toward the first, whatever the parameter
        /// names say: from (100, 620) to (110, 600) gives about (0.447, -0.894). Equal points give
        /// a zero-length vector to normalise.
        /// </summary>
        Vector2 findDirection(Vector2 destinatoinPoint, Vector2 originPoint)
        {
            float yChange = destinatoinPoint.Y - originPoint.Y;
            float xChange = destinatoinPoint.X - originPoint.X;
            Vector2 direction = new Vector2(xChange, yChange);
            direction.Normalize();
            return direction;
        }

        /// <summary>
        /// Returns true if any pixel in the two sprites' rectangle overlap is non-transparent in
        /// both textures. Indexing assumes each sprite's rectangle is the same size as its texture.
        /// </summary>
        private bool perPixleCollisionDetection(Sprite sprite1, Sprite sprite2)
        {
            Color[] textureData1 = new Color[sprite1.sprite.Width * sprite1.sprite.Height];
            sprite1.sprite.GetData<Color>(textureData1);

            Color[] textureData2 = new Color[sprite2.sprite.Width * sprite2.sprite.Height];
            sprite2.sprite.GetData<Color>(textureData2);

            Rectangle rectangle1 = sprite1.rectangle;
            Rectangle rectangle2 = sprite2.rectangle;

            // The overlap rectangle; if the sprites do not overlap, top is not below bottom or
            // left is not below right, and the loops run zero times.
            int top = Math.Max(rectangle1.Top, rectangle2.Top);
            int bottom = Math.Min(rectangle1.Bottom, rectangle2.Bottom);
            int left = Math.Max(rectangle1.Left, rectangle2.Left);
            int right = Math.Min(rectangle1.Right, rectangle2.Right);

            for (int y = top; y < bottom; y++)
            {
                for (int x = left; x < right; x++)
                {
                    // Converts screen coordinates to each texture's row-major index, e.g. x - left
                    // + (y - top) * width.
                    Color colorA = textureData1[
                        (x - rectangle1.Left) +
                        (y - rectangle1.Top) * rectangle1.Width];

                    Color colorB = textureData2[
                        (x - rectangle2.Left) +
                        (y - rectangle2.Top) * rectangle2.Width];

                    if (colorA.A != 0 && colorB.A != 0)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

    }
}
