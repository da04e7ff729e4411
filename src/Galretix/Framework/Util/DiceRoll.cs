using System.Collections.Generic;
using UnityEngine;

namespace Galretix.Framework.Util
{
    /// <summary>
    /// Weighted random pick over a list of (key, weight) pairs; returns the chosen index.
    /// </summary>
    public static class DiceRoll
    {
        public static int Dice(List<KeyValuePair<string, float>> weights)
        {
            float total = 0;
            foreach (KeyValuePair<string, float> pair in weights)
            {
                total += pair.Value;
            }
            return Dice(weights, total);
        }

        /// <summary>
        /// total is the range rolled in, normally the sum of the weights.
        /// </summary>
        public static int Dice(List<KeyValuePair<string, float>> weights, float total)
        {
            // UnityEngine.Random, so Random.seed applies.
            float roll = Random.Range(0f, total);

            for (int i = 0; i < weights.Count; i++)
            {
                roll -= weights[i].Value;
                if (roll < 0)
                {
                    return i;
                }
            }
            return weights.Count - 1;
        }
    }
}
