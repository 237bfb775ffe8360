/*
 * Represents a brick whose kind decides how many hits it takes and how it is drawn, and whose
 * texture kind decides which shared image it shows. All images are static fields filled by
 * LoadTextures, which has to run before any constructor or initialise, because those only copy the
 * static references. Sturdy and some decorated bricks pick between image variants with a random
 * number kept in ranDecider. updateSpriteBasedOnHits reuses that number to show damage from the
 * same image family. Each constructor, and initialise, also starts a 100 ms timer from the game's
 * shared GameTime.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using System.Xml.Serialization;

namespace BlockbusterCustomGameLibrary
{
    public class Block : Sprite
    {

        /// <summary>
        /// Shared by all blocks and incremented at each draw, so every Random gets a new seed. The
        /// seeds run 1, 2, 3 and onward, so the same sequence of block creations gives the same
        /// picks on every run.
        /// </summary>
        static int seedForRanDecider = 1;
        /// <summary>
        /// Holds a value from 0 to 99 drawn when the block picks a variant. It is kept so later
        /// damage stages choose the matching image family.
        /// </summary>
        int ranDecider;
        /// <summary>
        /// Draw skips the block while this is false, and invisible bricks start false.
        /// </summary>
        public Boolean visible = true;
        public enum blockTypes { normal, invisible, strudyThreeHit }
        public blockTypes blockType;
        public PowerUp.powerUpTypes powerUpType;
        /// <summary>
        /// Holds the hits left: 2 for invisible bricks, 3 for sturdy ones and 1 otherwise.
        /// </summary>
        public int hitsBeforeDestruction = 1;

        /// <summary>
        /// Every value here is handled by loadSpriteTextureBasedOntextureTypes. The field holds
        /// fractalBrick, the first value, when it is never set.
        /// </summary>
        public enum textureTypes
        {
            fractalBrick, transparentBrick, brickBrick, WWUnderwhere, GlowStickBrick,
            CoasterGreen, ChanceBrick, FishBrick, UraniumYellow, BlueEggBrick, OrangeMoonBrick,
	        BluePoolBrick, EmeraldGreenPlush, BluePowder, FrogEggBrick,greyBrick,IxChillBrick
        };
        public textureTypes textureType;

        /// <summary>
        /// Both serializers ignore this, so a loaded block has no timer until initialise creates
        /// one.
        /// </summary>
        [ContentSerializerIgnore, XmlIgnoreAttribute]
        public Timer guardAginstDoubleHitTimer;
        
        [ContentSerializerIgnore, XmlIgnoreAttribute]
        int guardAginstDoubleHitTimerLength = 100;

        [ContentSerializerIgnore, XmlIgnoreAttribute]
        static Texture2D fractalTex;

        static Texture2D wWUnderwhereTex;
        static Texture2D glowStickTex;
        static Texture2D coasterGreenTex;
        static Texture2D chanceBrickTex;
        static Texture2D transparentBrickTex;
        static Texture2D brickBrickTwoTex;
        static Texture2D brickBrickTex;
        static Texture2D fractalBrick2Tex;
        static Texture2D fishBrickTex;
        static Texture2D yellowBrickUranimum;
        static Texture2D yellowBrickUranimum2;
        static Texture2D yellowBrickUranimum3;
        static Texture2D blueEggBrickTxt;
        static Texture2D blueEggBrickTxt2;
        static Texture2D blueEggBrickTxt3;
        static Texture2D orangeMoonBrick;
        static Texture2D bluePoolBrick;
        static Texture2D emeraldGreenPlush;
        static Texture2D frogEggBrick;
        static Texture2D greyBrick;
        static Texture2D ixChillBrick;
        static Texture2D bluePowder;
        static Texture2D brickBrickTwo2;
        static Texture2D brickBrick2;
        static Texture2D brickBrickTwo3;
        static Texture2D brickBrick3;


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor. A block built this way has no
        /// sprite and no timer until initialise runs, and hitsBeforeDestruction stays at 1.
        /// </summary>
        public Block() { }

        public Block(ExtendedGame game)
        {
            sprite = fractalTex;
            // Reads sprite.Width, so this throws if LoadTextures has not yet filled fractalTex.
            position.X = (game.viewport.Width - sprite.Width) / 2; //center it
            position.Y = 50; //near the top
            blockType = blockTypes.normal;
            guardAginstDoubleHitTimer = new Timer(guardAginstDoubleHitTimerLength, game.gameTime1);
        }
        
        /// <summary>
        /// Loads every image once into the static fields shared by all blocks. Call it before
        /// creating or initialising any block, because the constructors and
        /// loadSpriteTextureBasedOntextureTypes only assign these references.
        /// </summary>
        public static void LoadTextures(ExtendedGame game)
        {
            fractalTex = game.Content.Load<Texture2D>("fractalBrick");
            fractalBrick2Tex = game.Content.Load<Texture2D>("fractalBrick2");
            wWUnderwhereTex = game.Content.Load<Texture2D>("WWUnderwhere");
            glowStickTex = game.Content.Load<Texture2D>("GlowStickBrick");
            coasterGreenTex = game.Content.Load<Texture2D>("CoasterGreen");
            chanceBrickTex = game.Content.Load<Texture2D>("ChanceBrick");
            transparentBrickTex = game.Content.Load<Texture2D>("transparentBrick");
            brickBrickTwoTex = game.Content.Load<Texture2D>("brickBrickTwo");
            brickBrickTex = game.Content.Load<Texture2D>("brickBrick");
            fishBrickTex = game.Content.Load<Texture2D>("FishBrick");
            yellowBrickUranimum = game.Content.Load<Texture2D>("YellowBrickUranimum");
            yellowBrickUranimum2 = game.Content.Load<Texture2D>("YellowBrickUranimumTwo");
            yellowBrickUranimum3 = game.Content.Load<Texture2D>("YellowBrickUranimumThree");
            blueEggBrickTxt = game.Content.Load<Texture2D>("BlueEggBrick");
            blueEggBrickTxt2 = game.Content.Load<Texture2D>("BlueEggBrickTwo");
            blueEggBrickTxt3 = game.Content.Load<Texture2D>("BlueEggBrickThree");
            orangeMoonBrick = game.Content.Load<Texture2D>("OrangeMoonBrick");
            bluePoolBrick = game.Content.Load<Texture2D>("BluePoolBrick");
            emeraldGreenPlush = game.Content.Load<Texture2D>("EmeraldGreenPlush");
            frogEggBrick = game.Content.Load<Texture2D>("FrogEggBrick");
            greyBrick = game.Content.Load<Texture2D>("greyBrick");
            ixChillBrick = game.Content.Load<Texture2D>("IxChillBrick");
            bluePowder = game.Content.Load<Texture2D>("BluePowder");
            brickBrickTwo2 = game.Content.Load<Texture2D>("brickBrickTwo2");
            brickBrick2 = game.Content.Load<Texture2D>("brickBrick2");
            brickBrickTwo3 = game.Content.Load<Texture2D>("brickBrickTwo3");
            brickBrick3 = game.Content.Load<Texture2D>("brickBrick3");
        }

       

        /// <summary>
        /// The three checks are exclusive. An invisible brick also records transparentBrick as its
        /// texture kind and a sturdy one records brickBrick, while a normal brick keeps the default
        /// texture kind.
        /// </summary>
        public Block(ExtendedGame game, Vector2 Position, blockTypes BlockType)
        {
            if (BlockType == blockTypes.invisible)
            {
                sprite = transparentBrickTex;
                visible = false;
                hitsBeforeDestruction = 2;
                blockType = blockTypes.invisible;
                textureType = textureTypes.transparentBrick;
            }

            if (BlockType == blockTypes.strudyThreeHit)
            {
                Random randomSeeder = new Random(seedForRanDecider++);
                ranDecider = randomSeeder.Next(100);
                // Next(100) returns 0 to 99, so 51 to 99 (49 values) give the second brick image
                // and 0 to 50 (51 values) give the first.
                if (ranDecider > 50)
                {
                    sprite = brickBrickTwoTex;
                }
                else
                {
                    sprite = brickBrickTex;
                }
                textureType = textureTypes.brickBrick;
                blockType = blockTypes.strudyThreeHit;
                hitsBeforeDestruction = 3;
            }

            if (BlockType == blockTypes.normal)
            {
                sprite = fractalTex;
                blockType = blockTypes.normal;

            }

            position = Position;

            guardAginstDoubleHitTimer = new Timer(guardAginstDoubleHitTimerLength, game.gameTime1);
        }

        public Block(ExtendedGame game, Vector2 Position)
        {
            sprite = fractalTex;
            position = Position;
            blockType = blockTypes.normal;
            guardAginstDoubleHitTimer = new Timer(guardAginstDoubleHitTimerLength, game.gameTime1);
        }

        /// <summary>
        /// blockType is set to normal first because loadSpriteTextureBasedOntextureTypes overrides
        /// it only for brickBrick and transparentBrick.
        /// </summary>
        public Block(ExtendedGame game, Vector2 Position, textureTypes TextureType)
        {
            textureType = TextureType;
            blockType = blockTypes.normal;
            loadSpriteTextureBasedOntextureTypes(game);
            position = Position;
            guardAginstDoubleHitTimer = new Timer(guardAginstDoubleHitTimerLength, game.gameTime1);
        }

        /// <summary>
        /// Sprite.Draw is not virtual, so this version runs only when called through a Block
        /// reference. Through a Sprite reference the base method draws every block in plain white,
        /// hidden or not.
        /// </summary>
        public void Draw(ExtendedGame game)
        {
            if (visible == true && blockType == blockTypes.invisible)
            {
                // Alpha 175 of 255 draws a revealed invisible brick partly see-through.
                game.spriteBatch.Draw(sprite, position, new Color(255, 255, 255, 175));
            }

            if (visible == true && blockType == blockTypes.normal)
            {
                game.spriteBatch.Draw(sprite, position, Color.White);
            }

            if (visible == true && blockType == blockTypes.strudyThreeHit)
            {
                game.spriteBatch.Draw(sprite, position, Color.White);
            }
        }

        /// <summary>
        /// Uses the current hitsBeforeDestruction and the ranDecider chosen at creation. For a
        /// sturdy brick, 2 shows the second-stage image and 1 the third of the same family; for
        /// example, ranDecider 70 leads to brickBrickTwo2 and then brickBrickTwo3. Other counts and
        /// other block kinds keep the current sprite.
        /// </summary>
        public void updateSpriteBasedOnHits(ExtendedGame game)
        {
            if(hitsBeforeDestruction == 2 && blockType == blockTypes.strudyThreeHit)
            {
                if (ranDecider > 50)
                {
                    sprite = brickBrickTwo2;
                }
                else
                {
                    sprite = brickBrick2;
                }
            }

            if(hitsBeforeDestruction == 1 && blockType == blockTypes.strudyThreeHit)
            {
                if (ranDecider > 50)
                {
                    sprite = brickBrickTwo3;
                }
                else
                {
                    sprite = brickBrick3;
                }
            }
        }

        /// <summary>
        /// Checks every texture kind in turn, and exactly one branch matches. Only brickBrick and
        /// transparentBrick also change blockType, hitsBeforeDestruction or visible.
        /// </summary>
        public void loadSpriteTextureBasedOntextureTypes(ExtendedGame game)
        {
            if (textureType == textureTypes.WWUnderwhere)
            {
                sprite = wWUnderwhereTex;
            }

            if (textureType == textureTypes.GlowStickBrick)
            {
                sprite = glowStickTex;
            }

            if (textureType == textureTypes.CoasterGreen)
            {
                sprite = coasterGreenTex;
            }

            if (textureType == textureTypes.ChanceBrick)
            {
                sprite = chanceBrickTex;
            }

            if (textureType == textureTypes.fractalBrick)
            {
                // Same split as the sturdy brick: 51 to 99 keep fractalTex, and 0 to 50 use the
                // second fractal image.
                Random randomSeeder = new Random(seedForRanDecider++);
                ranDecider = randomSeeder.Next(100);
                if (ranDecider > 50)
                {
                    sprite = fractalTex;
                }
                else
                {
                    sprite = fractalBrick2Tex;
                }
            }

            if (textureType == textureTypes.brickBrick)
            {
                Random randomSeeder = new Random(seedForRanDecider++);
                ranDecider = randomSeeder.Next(100);
                if (ranDecider > 50)
                {
                    sprite = brickBrickTwoTex;
                }
                else
                {
                    sprite = brickBrickTex;
                }
                // Choosing the brickBrick texture turns the block into a three-hit sturdy brick.
                // This overrides any hit count set before, including the 1 set in initialise.
                blockType = blockTypes.strudyThreeHit;
                hitsBeforeDestruction = 3;
            }

            if (textureType == textureTypes.transparentBrick)
            {
                sprite = transparentBrickTex;
                visible = false;
                hitsBeforeDestruction = 2;
                blockType = blockTypes.invisible;
            }
            if (textureType == textureTypes.FishBrick)
            {
                sprite = fishBrickTex;
            }
            if (textureType == textureTypes.UraniumYellow)
            {
                Random randomSeeder = new Random(seedForRanDecider++);
                ranDecider = randomSeeder.Next(100);
                // 100 / 3 is integer division giving 33, so the bounds are 66 and 33: 67 to 99
                // pick the first image, 0 to 32 the second and 33 to 66 the third.
                if (ranDecider > (100 / 3) * 2)
                {
                    sprite = yellowBrickUranimum;
                }
                else if (ranDecider < (100 / 3))
                {
                    sprite = yellowBrickUranimum2;
                }
                else
                {
                    sprite = yellowBrickUranimum3;
                }
            }
            if (textureType == textureTypes.BlueEggBrick)
            {
                System.Threading.Thread.Sleep(2);
                Random randomSeeder = new Random(seedForRanDecider++);
                ranDecider = randomSeeder.Next(100);
                // Same three-way split as the uranium brick.
                if (ranDecider > (100 / 3) * 2)
                {
                    sprite = blueEggBrickTxt;
                }
                else if (ranDecider < (100 / 3))
                {
                    sprite = blueEggBrickTxt2;
                }
                else
                {
                    sprite = blueEggBrickTxt3;
                }
            }
            if (textureType == textureTypes.OrangeMoonBrick)
            {
                sprite = orangeMoonBrick;
            }
            if (textureType == textureTypes.BluePoolBrick)
            {
                sprite = bluePoolBrick;
            }
            if (textureType == textureTypes.EmeraldGreenPlush)
            {
                sprite = emeraldGreenPlush;
            }
            if (textureType == textureTypes.FrogEggBrick)
            {
                sprite = frogEggBrick;
            }
            if (textureType == textureTypes.greyBrick)
            {
                sprite = greyBrick;
            }
            if (textureType == textureTypes.IxChillBrick)
            {
                sprite = ixChillBrick;
            }
            if (textureType == textureTypes.BluePowder)
            {
                sprite = bluePowder;
            }
        }

        //Used for Buttons for level loading
        public void initialise(ExtendedGame game)
        {
            // Restores what serialization skips. The block becomes visible with one hit, then the
            // texture pass may raise the hits to 2 or 3 and hide invisible bricks again, and a
            // fresh guard timer starts.
            visible = true;
            hitsBeforeDestruction = 1;
            loadSpriteTextureBasedOntextureTypes(game);
            guardAginstDoubleHitTimer = new Timer(guardAginstDoubleHitTimerLength, game.gameTime1);
        }
    }
}
