/*
 * Maps player experience to levels through a table of 32 rising thresholds, built once by the
 * static constructor. getExp adds fixed bonuses to the stored experience, and getCurrentLevel
 * returns how many thresholds that total has reached. getInfoForLevel gives a level's experience
 * range, and needsLevelUp reports when the level exceeds the points spent on the four attributes.
 */
using System;

namespace TordeNo
{
    static class ExperienceManager
    {
        static int[] expLevels;

        static ExperienceManager()
        {
            // The first thresholds are 2000, 6000 and 11000. The gaps start at 4000 and grow by
            // 1000 per level up to index 9, by 1500 up to index 19, and by 2000 after that.
            expLevels = new int[32];
            int expForLevel = 2000;
            int deltaExp = 3000;

            for (int i = 0; i < 32; i++)
            {
                expLevels[i] = expForLevel;

                if (i < 10)
                {
                    deltaExp += 1000;
                }
                else
                {
                    if( i < 20 )
                    {
                        deltaExp += 1500;
                    }
                    else
                    {
                        deltaExp += 2000;
                    }
                }

                expForLevel += deltaExp;
            }
        }

        public static int getExp()
        {
            int experience = g.progress.__currentExperience;
            if (g.cfg.ratedUs)
            {
                // Bonuses stack. A stored 1000 plus the 10000 rating bonus gives 11000, which
                // reaches 2000, 6000 and 11000 but not 17000, so getCurrentLevel returns 3.
                experience += 10000;
            }
            if (g.cfg.crossPlatformBonus)
            {
                experience += 100000;
            }
            if (g.cfg.androidWiFiBonus)
            {
                experience += 50000;
            }

            return experience;
        }

        // returns the numeric level, given it's experience. Level starts at 0.
        public static int getCurrentLevel(int experience = -1)
        {
            // -1 means "use getExp", so -1 itself cannot be looked up.
            if (experience == -1)
            {
                experience = getExp();
            }

            for (int i = 0; i < 32; i++)
            {
                if (experience < expLevels[i])
                {
                    return i;
                }
            }

            // Returns 32 once experience reaches the last threshold.
            return 32;
        }

        public static void getInfoForLevel(int nLevel, out int minExp, out int maxExp)
        {
            // From level 32 up, the top is open, capped at 2^30.
            if (nLevel >= 32)
            {
                minExp = expLevels[31];
                maxExp = 1073741824;
                return;
            }

            // Level 0 spans from 0 up to the first threshold, 2000; every other level spans from
            // the previous threshold up to its own.
            if (nLevel == 0)
            {
                minExp = 0;
                maxExp = expLevels[0];
                return;
            }

            minExp = expLevels[nLevel - 1];
            maxExp = expLevels[nLevel];
        }

        public static Boolean needsLevelUp()
        {
            int attributesLevel = 0;
            for( int i = 0; i < 4; i++) 
            {
                attributesLevel += g.progress.attributeLevel[i];                                                
            }

            // A level-up is pending while the level exceeds the total of the four attribute
            // levels.
            if (getCurrentLevel() > attributesLevel) 
            {
                return true;
            }

            return false;
        }
    }
}
