/*
 * Adds ToRoman to any int by handing the number to Utilities.ToRoman.
 */
namespace MathResources
{
    public static class IntExtensions
    {
        public static string ToRoman(this int number)
        {
            return Utilities.ToRoman(number);
        }
    }
}
