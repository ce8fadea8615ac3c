using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace velralix
{
    /// <summary>
    /// Set of utlity math functions for math needed by fgGameLib
    /// </summary>
    public class fgMath
    {
        public const float PI = (float)Math.PI;
        public const float TWO_PI = (float)(Math.PI * 2.0);

        // Given a 2 dimensional point (relative to a unit scaled circle) return an angle from (0 to 2PI)
        public static float ComputeAngleWithVector100(Vector2 p)
        {
            // angle is arccos(p.x)
            // if p.y<0 then angle = 2PI - angle
            float ang = (float)Math.Acos(p.X);
            // Math.Acos only covers 0..PI, so points below the x axis are mirrored into PI..2PI.
            // Example: (0,-1) gives PI/2, then 3PI/2. p.X must lie in [-1,1] or Math.Acos returns
            // NaN.
            if (p.Y < 0)
            {
                ang = (float)((Math.PI * 2.0) - ang);
            }

            return ang;
        }

        // wraps value to min,max
        public static float Wrap(float x, float min, float max)
        {
            if (x < min)
            {
                return x - min + max;
            }
            if (x > max)
            {
                // Shifts by a single span only, so with min 0 and max 10, -3 becomes 7 but -13
                // becomes -3.
                return x - max + min;
            }
            return x;
        }

        // ensures x is in between v1,v2
        public static float SetInBetween(float x, float v1, float v2)
        {
            // Orders the bounds so Clamp always gets min <= max.
            if (v1 < v2)
                return fgMath.Clamp(x, v1, v2);
            else
                return fgMath.Clamp(x, v2, v1);
        }

        // value of x clamped between min,max
        public static float Clamp(float x, float min, float max)
        {
            if (x < min)
                return min;

            if (x > max)
                return max;

            return x;
        }

        public static int Clamp(int x, int min, int max)
        {
            if (x < min)
                return min;

            if (x > max)
                return max;

            return x;
        }

        // like lerp, but set the result to src_start or src_end when the value is outside the range
        // value of X clamped between src_start,src_end
        public static float LerpClamp(float val, float src_start, float src_end, float dst_start, float dst_end)
        {
            return Lerp(fgMath.Clamp(val, src_start, src_end), src_start, src_end, dst_start, dst_end);
        }

        public static Color LerpClamp(float val, float src_start, float src_end, Color dst_start, Color dst_end)
        {
            float alpha_val = LerpClamp(val, src_start, src_end, 0, 1.0f);

            Color final_color = new Color();
            // alpha_val is already in [0,1], so each channel stays between its two end bytes. The
            // cast truncates: 0 to 255 at 0.5 gives 127.
            final_color.R = (byte)Lerp(alpha_val, 0, 1.0f, dst_start.R, dst_end.R);
            final_color.G = (byte)Lerp(alpha_val, 0, 1.0f, dst_start.G, dst_end.G);
            final_color.B = (byte)Lerp(alpha_val, 0, 1.0f, dst_start.B, dst_end.B);
            final_color.A = (byte)Lerp(alpha_val, 0, 1.0f, dst_start.A, dst_end.A);

            return final_color;
        }

        /// <summary>
        /// src_start and src_end must differ, or the float division yields infinity or NaN. val
        /// outside the source range extrapolates past dst.
        /// </summary>
        public static float Lerp(float val, float src_start, float src_end, float dst_start, float dst_end)
        {
            return ((dst_end - dst_start) * (val - src_start) / (src_end - src_start) + dst_start);
        }
        public static float UnitLerp(float val, float dst_start, float dst_end)
        {
            return ((dst_end - dst_start) * val + dst_start);
        }

        //Performs a lerp, but uses an smooth interpolation
        //Smooth interpolation has slow start, rapid change through the middle, and slow finish
        public static float LerpSmooth(float val, float src_start, float src_end, float dst_start, float dst_end)
        {
            float smoothAmount = MathHelper.SmoothStep(dst_start, dst_end, Lerp(val, src_start, src_end, 0, 1.0f));
            return smoothAmount;
        }

        //Similar to LerpSmooth, but also takes into account the src_start-src_end of the input
        //Ex:       Normal lerp assumes an input of be something like "0-5"
        //          LerpSmooth assumes an input of something like "0-1" because it interpolates between [0,1]
        //          LerpSine can take in anything like "0-5" but the input produces an output according to sin
        public static float LerpSine(float val, float src_start, float src_end, float dst_start, float dst_end)
        {
            float inTheta = fgMath.Lerp(val, src_start, src_end, 0, PI);
            // Cosine over 0..PI falls from 1 to -1, slow at both ends and fast in the middle.
            // Example: val halfway through the source range gives theta PI/2, cos 0, which maps to
            // the midpoint of dst.
            float cosTheta = (float)Math.Cos(inTheta);
            float newValue = fgMath.Lerp(cosTheta, 1, -1, dst_start, dst_end);
            return newValue;
        }

        /// <summary>
        /// Unlike the float overload, this one returns the end vectors outside the range, which
        /// assumes src_start &lt; src_end.
        /// </summary>
        public static Vector2 Lerp(float val, float src_start, float src_end, Vector2 dst_start, Vector2 dst_end)
        {
            if (val <= src_start)
                return dst_start;

            if (val >= src_end)
                return dst_end;

            return (((dst_end - dst_start) * (val - src_start) / (src_end - src_start)) + dst_start);
        }

        //Produces a vector that rotates at ang radians
        public static Vector2 GenerateRotationVector(float ang)
        {
            return new Vector2((float)Math.Cos(ang), (float)Math.Sin(ang));
        }

        #region Rand functions
        // produces a random integer in an inclusive range
        public static int RangeRand(int src, int dst)
        {
            // Random.Next excludes its upper bound, hence dst + 1 to make dst reachable.
            return fgGenerics.Random.Next(src, dst + 1);
        }
        public static int RangeRand(int src, int dst, Random rgen)
        {
            return (rgen.Next(src, dst + 1));
        }

        // produces a random float between [0,1)
        public static float RangeRand()
        {
            return RangeRand(0f, 1f);
        }
        public static float RangeRand(float src, float dst)
        {
            // NextDouble is in [0,1), so the result is in [src, dst).
            return ((float)fgGenerics.Random.NextDouble() * (dst - src) + src);
        }
        public static float RangeRand(float src, float dst, Random rgen)
        {
            return ((float)(rgen).NextDouble() * (dst - src) + src);
        }
        #endregion

        // measures the distance between a 2D point and a segment of the same dimensions
        // takes two vecotrs and creates a segment between them
        public static float DistancePointSegment(Vector2 point, Vector2 segment_start, Vector2 segment_end, bool ignore_dist_to_extremities)
        {
            // Only the returned distance is used; the flag written into this local is discarded.
            bool dist_to_segment = true;

            return DistancePointSegment(point, segment_start, segment_end, ref dist_to_segment, ignore_dist_to_extremities);
        }

        /// <summary>
        /// Measures the distance from a 2D point segment, but returns a minus one if the closest point to the segment is an end point
        /// </summary>
        /// <param name="point"></param>
        /// <param name="segment_start"></param>
        /// <param name="segment_end"></param>
        /// <param name="dist_to_segment">will get set to false if the projection to the point across the segment is not between the segment_start/end</param>
        /// <returns>the distance from the point to the segment</returns>
        public static float DistancePointSegment(Vector2 point, Vector2 segment_start, Vector2 segment_end, ref bool dist_to_segment, bool ignore_dist_to_extremities)
        {
            // t is the projection of point onto the segment line: 0 at segment_start, 1 at
            // segment_end.
            Vector2 v_dir = segment_end - segment_start;

            // first find the projection of the vector onto the segment
            float t = ((point.X - segment_start.X) * v_dir.X + (point.Y - segment_start.Y) * v_dir.Y) / Vector2.Dot(v_dir, v_dir);

            // the vertex was not between the two end points
            // the shortest point to the shape is from the point to the starting point of the segment
            if (t < 0.0f)
            {
                dist_to_segment = false;

                // -1 is the signal that the closest point is an end point, not a distance.
                if (ignore_dist_to_extremities)
                    return -1;

                Vector2 v1 = segment_start - point;

                return v1.Length();
            }
            if (t > 1.0f)
            {
                dist_to_segment = false;

                if (ignore_dist_to_extremities)
                    return -1;

                Vector2 v1 = segment_end - point;

                return v1.Length();
            }

            // otherwise the vertex does project to a point on the segment line
            dist_to_segment = true;
            Vector2 v_proj = Vector2.Lerp(segment_start, segment_end, t);

            return ((v_proj - point).Length());
        }

        /// <summary>
        /// Gives a rectangle in the shape of a square with top left coord at c1 and bottom right coord at c2
        /// </summary>
        /// <param name="c1"></param>
        /// <param name="c2"></param>
        /// <returns></returns>
        public static Rectangle FindRectangleFromTwoCorners(Vector2 c1, Vector2 c2)
        {
            // The corners may be given in any order; the smaller coordinate becomes the top left.
            int left_x = (c1.X < c2.X) ? (int)c1.X : (int)c2.X;
            int top_y = (c1.Y < c2.Y) ? (int)c1.Y : (int)c2.Y;

            return new Rectangle(left_x, top_y,
                                    (int)Math.Abs(c2.X - c1.X), (int)Math.Abs(c2.Y - c1.Y));
        }

        /// <summary>
        /// Take a value from and slowly moves it towards to at a given speed per frame
        /// </summary>
        /// <param name="from"></param>
        /// <param name="to"></param>
        /// <param name="speed"></param>
        public static float FromToWithSpeed(float from, float to, float speed)
        {
            // speed is in units per second and is scaled by the frame's elapsed time. Example:
            // from 0 to 10 at speed 60 over 1/60 s gives 1.
            if (from < to)
            {
                from += speed * (float)fgGame.Get.GameTime.ElapsedGameTime.TotalSeconds;
                // Overshooting this frame snaps to the target instead of passing it.
                if (from > to)
                {
                    from = to;
                }
            }
            else
            {
                // from == to also lands here and is clamped straight back to to.
                from -= speed * (float)fgGame.Get.GameTime.ElapsedGameTime.TotalSeconds;
                if (from < to)
                {
                    from = to;
                }
            }

            return from;
        }

        /// <summary>
        /// Compute the angle between two vectors, works best if vectors are normalized first
        /// </summary>
        /// <param name="vector_1"></param>
        /// <param name="vector_2"></param>
        /// <returns>The angle between the two vectors</returns>
        public static float AngleBetweenVectors(Vector2 v1, Vector2 v2)
        {
            float a = v1.Length();
            float b = v2.Length();
            float c = (v1 - v2).Length();

            // Law of cosines: the cosine of the angle comes from the three side lengths, and the
            // result is unsigned, from 0 to PI. Neither vector may have zero length, since a * b
            // is the divisor.
            float t = (a * a + b * b - c * c) / (2 * a * b);
            // Rounding can push t slightly past -1 or 1, and Math.Acos returns NaN outside that
            // range, so t is clamped first.
            if (t < -1.0f)
                t = -1.0f;
            else if (t > 1.0f)
                t = 1.0f;
            return (float)Math.Acos(t);
        }

        /// <summary>
        /// Aims to replicate the c++ sign function
        /// </summary>
        /// <param name="number"></param>
        /// <returns>if number is positive, then +1, otherwise negative</returns>
        public static float Sign(float number)
        {
            // Zero divides by 1 and returns 0; any other value returns 1 or -1.
            return (number) / ((number != 0) ? Math.Abs(number) : (1));
        }

        /// <summary>
        /// Rotates an angle around the origin
        /// </summary>
        /// <param name="point"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Vector2 RotatePoint(Vector2 point, float angle)
        {
            // taken from http://gamedev.stackexchange.com/questions/86755/how-to-calculate-corner-positions-marking-a-polygon-around-a-sprite
            float sin = (float)Math.Sin(angle);
            float cos = (float)Math.Cos(angle);

            //assumes point is normalized
            return new Vector2(point.X * cos - point.Y * sin,   // X coordinate
                               point.Y * cos + point.X * sin);  // Y coordinate
        }

        /// <summary>
        /// Assumes point needs to be normalized first
        /// </summary>
        /// <param name="point"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        public static Vector2 RotatePointNotNormalized(Vector2 point, float angle)
        {
            float length = point.Length();
            // A zero-length point divides by zero here and yields NaN.
            point /= length; //normalize point
            return RotatePoint(point,angle) * length;
        }

        /// <summary>
        /// Computes a perpindicular vector from a source vector
        /// </summary>
        /// <param name="src"></param>
        /// <param name="direction"></param>
        /// <returns>A vector with the dimensions of the src but is perpindicular to src</returns>
        public static Vector2 PerpVector(Vector2 src,int direction)
        {
            direction = -direction;

            // direction was negated above, so a positive direction gives (-Y, X) and zero or
            // negative gives (Y, -X). Example: src (1,0) with direction 1 gives (0,1).
            if(direction >= 0)
                return new Vector2(src.Y, -src.X);
            else
                return new Vector2(-src.Y, src.X);
        }

        /// <summary>
        /// Utilitiy finction that produces a sin curve
        /// </summary>
        /// <param name="time">time elapsed</param>
        /// <param name="period">period of the sin wave</param>
        /// <param name="range_min">result range min</param>
        /// <param name="range_max">result range max</param>
        /// <returns></returns>
        public static float SineCurve(float time, float period, float range_min, float range_max)
        {
            // time / period counts full cycles: time 0 gives the middle of the range and period /
            // 4 gives range_max.
            return Lerp((float)Math.Sin(((time * 2.0f * fgMath.PI) / period)), -1.0f, 1.0f, range_min, range_max);
        }

        /// <summary>
        /// Utilitiy functions that returns an index of an array of frequencies from the given random value
        /// freq_array must range between [0,1]
        /// to normalize it, use FindWeighedRandomIndexOfXTimes or NormalizeFrequencies
        /// </summary>
        /// <param name="rnd"></param>
        /// <param name="freq_array"></param>
        /// <returns></returns>
        public static int GetIndexFromRandomValueAndFrequencyArray(float rnd, float[] freq_array)
        {
            float accum = 0;
            for (int i = 0; i < freq_array.Length; ++i)
            {
                accum += freq_array[i];

                // Returns the first index whose running total reaches rnd. Example: [0.2, 0.5,
                // 0.3] with rnd 0.6 gives totals 0.2 then 0.7, so index 1.
                if (rnd <= accum)
                    return i;
            }

            // Reached when rnd is above the sum of all entries or the array is empty.
            return 0;
        }

        /// <summary>
        /// Normalize a frequency array to a range of [0,1]
        /// </summary>
        /// <param name="freq"></param>
        public static void NormalizeFrequencies(float[] freq)
        {
            float total = 0;
            int non_zeros = 0;
            for (int i = 0; i < freq.Length; ++i)
            {
                total += freq[i];
                if (freq[i] != 0)
                    non_zeros++;
            }

            // With every weight zero, each entry gets the same share, 1 / Length. An empty array
            // is left as it is because the loop never runs.
            if (non_zeros == 0)
            {
                float freq_val = 1.0f / freq.Length;
                for (int i = 0; i < freq.Length; ++i)
                {
                    freq[i] = freq_val;
                }
            }
            else
            {
                float div_amnt = 1.0f;

                div_amnt = total;

                // Dividing by the total makes the entries sum to 1. Example: [2, 0, 6] becomes
                // [0.25, 0, 0.75].
                for (int i = 0; i < freq.Length; ++i)
                {
                    freq[i] /= div_amnt;
                }
            }
        }
    }
}
