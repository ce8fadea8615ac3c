/*
 * Static helpers used across the game. They pack four-character tags into 32-bit values and back,
 * split a float second count into time parts and format them, reorder lists at random, pick a
 * colour or name from any integer, and convert angles and rotation speeds. All the time formatters
 * go through TimeToHMSC, so its truncation applies to each of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework;

namespace velralix
{
    public class fgGenerics
    {
        // Creates a literal value from a string of four chars.
        public static UInt32 CreateLiteral( string str )
        {
            // Each char fills one byte, with the first char lowest, so "ABCD" gives 0x44434241.
            // Chars past the fourth are ignored, and a shorter string throws
            // IndexOutOfRangeException.
            return Convert.ToUInt32( str[ 0 ] ) + ( Convert.ToUInt32( str[ 1 ] ) << 8 ) + ( Convert.ToUInt32( str[ 2 ] ) << 16 ) + ( Convert.ToUInt32( str[ 3 ] ) << 24 );
        }

        // Creates a string of the four chars of a 32-bit uint literal.
        public static string LiteralToString( UInt32 ltr )
        {
            string res = "";
            // Inverse of CreateLiteral: the low byte becomes the first char. The top byte needs no
            // mask because the 24-bit shift leaves only 8 bits.
            res += Convert.ToChar( ltr & 0xFF );
            res += Convert.ToChar( ( ltr >> 8 ) & 0xFF );
            res += Convert.ToChar( ( ltr >> 16 ) & 0xFF );
            res += Convert.ToChar( ltr >> 24 );

            return res;
        }

        // Splits time in seconds into hour, minutes, seconds and centiseconds
        public static void TimeToHMSC( float time, ref int hours, ref int min, ref int sec, ref int centi )
        {
            // Whole seconds are truncated first. For 3725.47, hours is 1, min is 62 - 60 = 2 and
            // sec is 3725 - 3720 = 5. Centi comes from the 0.47 remainder times 100, truncated.
            hours = (int)( time ) / 3600;
            min = (int)( time ) / 60 - hours * 60;
            sec = (int)( time ) - 60 * ( min + hours * 60 );
            centi = (int)( ( time - ( sec + 60 * ( min + 60 * hours ) ) ) * 100 );
        }

        public static string TimePrettyPrintSC( float time )
        {
            int hours = 0, min = 0, sec = 0, centi = 0;
            TimeToHMSC( time, ref hours, ref min, ref sec, ref centi );

            // Minutes and hours are dropped, so 65.5 prints as 5:50.
            return String.Format( "{0:0}:{1:00}", sec, centi );
        }

        // Splits time in seconds into minutes and seconds
        public static void TimePrettyPrintMS( StringBuilder sb, float time, bool two_digits_min )
        {
            // Clears the builder first so it holds only this time. Hours fold into minutes, so
            // 3725 prints as 62:05.
            sb.Length = 0;
            int hours = 0, min = 0, sec = 0, centi = 0;
            TimeToHMSC( time, ref hours, ref min, ref sec, ref centi );

            string format_str = two_digits_min ? "{0:00}:{1:00}" : "{0:0}:{1:00}";
            sb.ConcatFormat( format_str, ( min + hours * 60 ), sec );
        }

        // Splits time in seconds into minutes, seconds and centiseconds
        public static void TimePrettyPrintMSC( StringBuilder sb, float time, bool two_digits_min )
        {
            sb.Length = 0;
            int hours = 0, min = 0, sec = 0, centi = 0;
            TimeToHMSC( time, ref hours, ref min, ref sec, ref centi );
            
            string format_str = two_digits_min ? "{0:00}:{1:00}:{2:00}" : "{0:0}:{1:00}:{2:00}";
            // Uses the same folding with centiseconds last, so 3725.47 prints as 62:05:47, subject
            // to float truncation.
            sb.ConcatFormat( format_str, ( min + hours * 60 ), sec, centi );
        }

        // Splits time in seconds into minutes and seconds
        public static string TimePrettyPrintMS( float time, bool two_digits_min )
        {
            int hours = 0, min = 0, sec = 0, centi = 0;
            TimeToHMSC( time, ref hours, ref min, ref sec, ref centi );

            string format_str = two_digits_min ? "{0:00}:{1:00}" : "{0:0}:{1:00}";
            return String.Format( format_str, ( min + hours * 60 ), sec );
        }

        public static string TimePrettyPrintHMS( float time )
        {
            int hours = 0, min = 0, sec = 0, centi = 0;
            TimeToHMSC( time, ref hours, ref min, ref sec, ref centi );

            // The format comes from the game's string lookup under HMSFormat and receives hours,
            // minutes and seconds as arguments 0, 1 and 2.
            string format_str = fgGame.Get.GetString( "HMSFormat" );
            return String.Format( format_str, hours, min, sec );
        }

        public static List<E> ShuffleList<E>( List<E> inputList )
        {
            List<E> randomList = new List<E>();

            int randomIndex = 0;
            // Drains the input: each pass moves one random remaining element to the result, so the
            // caller's list is empty afterwards.
            while ( inputList.Count > 0 )
            {
                randomIndex = Random.Next( 0, inputList.Count );
                randomList.Add( inputList[ randomIndex ] );
                inputList.RemoveAt( randomIndex );
            }

            return randomList;
        }

        /// <summary>
        /// One generator for the class, used by ShuffleList and exposed through Random.
        /// </summary>
        private static System.Random _random = new Random();
        public static System.Random Random { get { return _random; } }

        public static string StringBuilderToString( StringBuilder sb )
        {
            return sb.ToString();
        }

        private static Color[] color_list =
        {
                Color.Blue, Color.BlueViolet, Color.Brown, Color.DarkGoldenrod, 
                Color.DarkGreen, Color.DarkKhaki, Color.DarkOrange, Color.DeepPink, 
                Color.DimGray, Color.Firebrick, Color.Fuchsia, Color.Green, 
                Color.HotPink, Color.Indigo, Color.LawnGreen, Color.LightBlue, 
                Color.LightGreen, Color.Lime, Color.Magenta, Color.Maroon, 
                Color.MidnightBlue, Color.Navy, Color.Orange, Color.Pink, 
                Color.PowderBlue, Color.Purple, Color.Red, Color.RoyalBlue, 
                Color.SandyBrown, Color.Silver, Color.SkyBlue, Color.SlateGray, 
                Color.Snow, Color.Tan, Color.Tomato, Color.Turquoise, 
                Color.Violet, Color.Yellow
            };

        public static Color GetColor( int i )
        {
            // Any integer maps to one of the 38 colours, and negatives use their absolute value,
            // so -40 and 40 both give index 2.
            return color_list[ Math.Abs( i ) % color_list.Length ];
        }

        private static string[] name_list =
            {
                "Albert", "Baby", "Cadeaux", "Edouard", 
                "Fernand", "Games", "Hector", "Isidor", 
                "Jean", "Kevin", "Laurel", "Marcel", 
                "Nono", "Olalal", "Pat", "Quick", 
                "Restau", "Super", "Tulavu", "Ulamouche", 
                "Viktor", "Wagon", "Xylo", "Yoyo", "Zimbabwe"
            };

        public static string GetString( int i )
        {
            // Wraps over the 25 names in the same way, so 27 gives index 2.
            return name_list[ Math.Abs( i ) % name_list.Length ];
        }

        /// <summary>
        /// 2π rad/s is one turn per second, which is 60 RPM; DegToRad maps 180 to π.
        /// </summary>
        public static float ConvertRadsPerSecToRPM( float rads_per_sec ) { return rads_per_sec * 60 / MathHelper.TwoPi; }
        public static float ConvertRPMToRadsPerSec( float rpm ) { return rpm / 60 * MathHelper.TwoPi; }
        public static float DegToRad( float deg ){ return deg * MathHelper.Pi / 180; }
    };
}
