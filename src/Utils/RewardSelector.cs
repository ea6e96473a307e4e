/*
 * Picks one reward at random, with each entry's chance proportional to its weight, by walking the
 * cumulative weight sums until they reach a random point.
 */
using System;
using System.Linq;
using Assets.Scripts.Gameplay.Core;
using UnityEngine;

namespace Assets.Scripts.Utils
{
    [Serializable]
    public class RewardDesc
    {
        public ConsumableType type;
        public int weight = 1;
        public int count = 1;
    }

    public class RewardSelector
    {
        public static RewardDesc SelectReward (RewardDesc[] rewards)
        {
            // Aggregate throws on an empty array. Example: weights 1 and 3 give 4; a random value
            // of 0.5 gives 2, and the second reward is returned.
            var maxWeight = rewards.Select(x => x.weight).Aggregate((x, y) => x + y);
            var randomValue = maxWeight * UnityEngine.Random.value;

            var selectedWeight = 0;
            foreach (var reward in rewards)
            {
                selectedWeight += reward.weight;
                if (selectedWeight >= randomValue)
                    return reward;
            }

            return rewards[rewards.Length - 1];
        }
    }
}
