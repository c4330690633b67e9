/*
 * Random helpers for the rds code. Most draws use UnityEngine.Random, and only IsPercentHit uses
 * the System.Random held in rnd. SetRandomizer therefore affects only percent hits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace rds
{
    public static class RDSRandom
    {
        static System.Random rnd;
        static RDSRandom()
        {
            // Runs once, before first use, so rnd is never null.
            SetRandomizer(null);
        }

        public static void SetRandomizer(System.Random randomizer)
        {
            if (randomizer == null)
            {
                rnd = new System.Random();
            }
            else
            {
                rnd = randomizer;
            }
        }

        public static double GetDoubleValue(double max)
        {
            // UnityEngine.Random.value includes both 0 and 1, so max itself can be returned.
            return UnityEngine.Random.value * max;
        }

        public static double GetDoubleValue(double min, double max)
        {
            return min + UnityEngine.Random.value * (max - min);
        }

        public static int GetIntValue(int max)
        {
            // Unity's integer Range excludes the upper bound, so this returns values from 0 to max
            // - 1.
            return UnityEngine.Random.Range(0, max);
        }

        public static int GetIntValue(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }



        public static IEnumerable<int> RollDice(int dicecount, int sidesperdice)
        { 
            List<int> rolls = new List<int>();
            for (int i = 0; i < dicecount; i++ )
            {
                // sidesperdice + 1 is used because the upper bound is exclusive, so each roll is
                // from 1 to sidesperdice.
                rolls.Add(GetIntValue(1, sidesperdice+1));
            }

            // The total goes at index 0, ahead of the individual rolls. For example, two six-sided
            // dice showing 3 and 5 give [8, 3, 5].
            rolls.Insert(0, rolls.Sum());
            return rolls;
        }

        public static bool IsPercentHit(double percent)
        { 
            // percent is a fraction, not a number out of 100. For example, 0.25 hits about a
            // quarter of the time, 1 or more always hits, and 0 or less never hits.
            return rnd.NextDouble() < percent;
        }

    }
}
