/*
 * Converts ship component lists between managed List and NativeList forms, snaps vectors to a grid
 * step, and spaces out capitalized words. The converters copy element by element, so neither
 * result shares storage with its source.
 */
using System.Text;
using Unity.Collections;
using UnityEngine;

namespace Utilities
{
    public static class Utilities
    {
        /// <summary>
        /// Sizes the managed list to the native length up front, so adding elements never regrows
        /// it. An empty native list yields an empty list.
        /// </summary>
        public static System.Collections.Generic.List<ShipComponentObjectSerializable> NativeToList<T>(
            NativeList<ShipComponentObjectSerializable> nativeList)
        {
            var list = new System.Collections.Generic.List<ShipComponentObjectSerializable>(nativeList.Length);
            for (int i = 0; i < nativeList.Length; i++)
            {
                list.Add(nativeList[i]);
            }

            return list;
        }

        public static NativeList<ShipComponentObjectSerializable> ListToNative(
            System.Collections.Generic.List<ShipComponentObjectSerializable> list, Allocator allocator)
        {
            // The caller owns the returned NativeList and must dispose it with the same allocator.
            var nativeList = new NativeList<ShipComponentObjectSerializable>(allocator);
            for (int i = 0; i < list.Count; i++)
            {
                ShipComponentObjectSerializable temp = list[i];
                // Add takes its argument by ref, so each element is first copied into a local.
                nativeList.Add(ref temp);
            }

            return nativeList;
        }
        /// <summary>
        /// Rounds each axis to the nearest multiple of step. For example, x = 1.3 with step 0.5
        /// gives 2.6, which rounds to 3, so x becomes 1.5. Mathf.Round sends halves to even, so
        /// 1.25 gives 2.5, which rounds to 2, so x becomes 1.0.
        /// </summary>
        public static Vector3 SnapToStep(this Vector3 v, float step)
        {
            return new Vector3(
                Mathf.Round(v.x / step) * step,
                Mathf.Round(v.y / step) * step,
                Mathf.Round(v.z / step) * step
            );
        }
        /// <summary>
        /// Puts a space before every uppercase letter except a leading one, so "ShipBody" becomes
        /// "Ship Body" and "AI" becomes "A I".
        /// </summary>
        public static string AddSpaceBeforeUppercase(string input)
        {
            // A null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(input)) return input;

            StringBuilder result = new StringBuilder();

            foreach (char c in input)
            {
                if (char.IsUpper(c) && result.Length > 0)
                {
                    result.Append(' ');
                }

                result.Append(c);
            }

            return result.ToString();
        }
    }
}
