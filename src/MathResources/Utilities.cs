/*
 * Small static helpers for grid snapping, finding an ISelectable component, Roman numerals and
 * dotted version strings. Each method stands alone and keeps no state.
 */
using System;
using System.Text;
using UnityEngine;

namespace MathResources {
    public struct Utilities {
        public static Vector2 RoundToGrid(Vector2 vector2)       {
            return new Vector2(RoundToHalf(vector2.x), RoundToHalf(vector2.y));
        }

        /// <summary>
        /// Rounds to the nearest 0.5: 1.3 doubles to 2.6, rounds to 3 and halves to 1.5.
        /// Mathf.Round sends exact halves to the even integer, so 1.25 doubles to 2.5, rounds to 2
        /// and gives 1.0.
        /// </summary>
        public static float RoundToHalf(float value)    {
            return Mathf.Round(value * 2) * .5f;
        }

        /// <summary>
        /// Returns the first Behaviour on the object, in component order, that implements
        /// ISelectable, or null if none does. Components that are not Behaviours are not checked.
        /// </summary>
        public static ISelectable GetISelectableComponent(GameObject go)  {
            var components = go.GetComponents<Behaviour>();
            for (int i = 0; i < components.Length; i++)  {
                if (components[i] is ISelectable) {
                    return (ISelectable)components[i];
                }   
            }

            return null;
        }

        public static string ToRoman(int number) {
            
            // Negative values and values above 3999 throw, while zero returns an empty string. For
            // example, 1994 takes M, CM, XC and IV to give MCMXCIV.
            if((number < 0) || (number > 3999)) {
                throw new ArgumentOutOfRangeException("insert value betwheen 1 and 3999");
            }
            if (number < 1) return string.Empty;            
            StringBuilder builder = new StringBuilder();

            int numberCopy = number;
			// Each pass takes the largest symbol that fits; the loop repeats for repeats such as
			// MMM.
			while (numberCopy > 0)  {
				if (numberCopy >= 1000)  {
					builder.Append("M");
					numberCopy -= 1000;
				}
				else if (numberCopy >= 900)  {
					builder.Append("CM");
					numberCopy -= 900;
				}
				else if (numberCopy >= 500)  {
					builder.Append("D");
					numberCopy -= 500;
				}
				else if (numberCopy >= 400)  {
					builder.Append("CD");
					numberCopy -= 400;
				}
				else if (numberCopy >= 100)  {
					builder.Append("C");
					numberCopy -= 100;
				}
				else if (numberCopy >= 90) {
					builder.Append("XC");
					numberCopy -= 90;
				}
				else if (numberCopy >= 50) {
					builder.Append("L");
					numberCopy -= 50;
				}
				else if (numberCopy >= 40) {
					builder.Append("XL");
					numberCopy -= 40;
				}
				else if (numberCopy >= 10) {
					builder.Append("X");
					numberCopy -= 10;
				}
				else if (numberCopy >= 9) {
					builder.Append("IX");
					numberCopy -= 9;
				}
				else if (numberCopy >= 5) {
					builder.Append("V");
					numberCopy -= 5;
				}
				else if (numberCopy >= 4) {
					builder.Append("IV");
					numberCopy -= 4;
				}
				else if (numberCopy >= 1) {
					builder.Append("I");
					numberCopy--;
				}
			}
			return builder.ToString();
		}

        /// <summary>
        /// Splits on dots and parses each part. A part that does not parse becomes 0 and is logged,
        /// so "1.2.x" gives [1, 2, 0] and "1..3" gives [1, 0, 3]. A null string throws on Split.
        /// </summary>
        public static int[] ParseVersionString(string versionString) {
            string[] result = versionString.Split('.');
            int[] intResult = new int[result.Length];
            for (int i = 0; i < intResult.Length; i++) {
                if (!Int32.TryParse(result[i], out intResult[i])) {
                    intResult[i] = 0;
                    Debug.LogError("An error occurred trying to parse the version string: " + result[i] + ". The full version string is: " + versionString);
                }
            }

            return intResult;
        }

    }
}   
