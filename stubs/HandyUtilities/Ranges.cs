// Stand-in for HandyUtilities (an outside utility package, not in this repo): the inspector ranges
// RandomFloatRange and RandomIntRange, which draw a random value between their min and max.
using UnityEngine;

namespace HandyUtilities
{
    [System.Serializable]
    public class RandomFloatRange
    {
        public float min;
        public float max;

        public RandomFloatRange() { }

        public RandomFloatRange(float min, float max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>A random value in [min, max].</summary>
        public float Get()
        {
            return UnityEngine.Random.Range(min, max);
        }
    }

    [System.Serializable]
    public class RandomIntRange
    {
        public int min;
        public int max;

        public RandomIntRange() { }

        public RandomIntRange(int min, int max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>A random value in [min, max], both ends included.</summary>
        public int Get()
        {
            return UnityEngine.Random.Range(min, max + 1);
        }
    }
}
