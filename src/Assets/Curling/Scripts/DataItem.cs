/*
 * One recorded ball sample, made of world x and y plus a frame index t, with a compact text form
 * and a parser that reads either JSON or that text.
 */
using System.Globalization;
using UnityEngine;

namespace Assets.Curling.Scripts
{
    public class DataItem
    {
        public float x;
        public float y;
        public int t;

        public DataItem(float x, float y, int t)
        {
            this.x = x;
            this.y = y;
            this.t = t;
        }

        /// <summary>
        /// Values within 0.01 of a whole number are written as integers and others with two
        /// decimals, all in invariant culture. For example, x 2.004, y 1.5 and t 7 give 2,1.50,7.
        /// </summary>
        public override string ToString()
        {
            var rx = Mathf.RoundToInt(x);
            var ry = Mathf.RoundToInt(y);

            var result = "";
            result += Mathf.Abs(x - rx).CompareTo(0.01f) < 0
                ? rx.ToString(CultureInfo.InvariantCulture)
                : x.ToString("F2", CultureInfo.InvariantCulture);
            result += ",";
            result += Mathf.Abs(y - ry).CompareTo(0.01f) < 0
                ? ry.ToString(CultureInfo.InvariantCulture)
                : y.ToString("F2", CultureInfo.InvariantCulture);
            result += ",";
            result += t.ToString(CultureInfo.InvariantCulture);

            return result;
        }

        public static DataItem fromString(string payload)
        {
            // JSON is tried first. If that throws, the text is split on commas, and fewer than
            // three parts or a part that is not a number still throws.
            try
            {
                return JsonUtility.FromJson<DataItem>(payload);
            }
            catch (System.Exception)
            {
                var values = payload.Split(',');

                var x = System.Convert.ToSingle(values[0], CultureInfo.InvariantCulture);
                var y = System.Convert.ToSingle(values[1], CultureInfo.InvariantCulture);
                var t = System.Convert.ToInt32(values[2], CultureInfo.InvariantCulture);

                return new DataItem(x, y, t);
            }
        }
    }
}
