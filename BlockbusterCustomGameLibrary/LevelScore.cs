/*
 * Holds one score entry: the player's name, the level reached and the score, all set by the
 * constructor.
 */
using System;

namespace BlockbusterCustomGameLibrary
{
    public class LevelScore
    {
        public LevelScore(String player, int level, int score)
        {
            this.player = player;
            this.level = level;
            this.score = score;
        }

        public String player;
        public int level;
        public int score;
    }
}
