using UnityEngine;

namespace Utility
{
    public class NumberUtility
    {
        /// <summary>
        /// Get the reversed version of the number within range (E.g Inside range of (1, 5) the reversed number for 2 is 4) 
        /// </summary>
        /// <param name="number">Number to be reversed</param>
        /// <param name="min">Minimum value of the range including this</param>
        /// <param name="max">Maximum value of the range including this</param>
        /// <returns>Reverserd number</returns>
        public static float ReverseNumberWithinRange(float number, float min, float max)
        {
            float reversed = number;
            if (number >= min && number <= max)
            {
                reversed = (min + max) - number;
            }
            else
            {
                Debug.LogError("Number exceed expected range of [" + min + "-" + max + "].");
            }
            return reversed;
        }
    }
}
