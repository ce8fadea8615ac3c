/*
 * Adds an in-place Fisher–Yates shuffle to any IList, swapping each position from the end with a
 * random index at or below it.
 */
using System.Collections.Generic;
using System;

namespace velralix
{
    public static class fgExtensions
    {
        public static void Shuffle<T>( this IList<T> list )
        {
            Random rng = new Random();
            int n = list.Count;
            while ( n > 1 )
            {
                n--;
                int k = rng.Next( n + 1 );
                T value = list[ k ];
                list[ k ] = list[ n ];
                list[ n ] = value;
            }
        }
    }
}
