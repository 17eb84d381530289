/*
 * Small array and string helpers: indexed assignment, a Join that takes the separator first,
 * element-wise equality and an order-sensitive hash over array contents.
 */
using System.Linq;
using System.Runtime.CompilerServices;

public static class ArrayExtensions
{
    private const int FNV_PRIME     = 16777619;
    private const int OFFSET_BASIS  = unchecked((int)2166136261);

    public static void Add<T>( this T[] array, int index, T value )
    {
        array[index] = value;
    }

    public static string Join( this string separator, params string[] toJoin )
    {
        return string.Join( separator, toJoin );
    }

    public static bool MemberwiseCompare<T>( this T[] array, T[] other )
    {
        if( other == null || array == null )
        {
            // When either is null, the result is true only if both are null.
            return other == array;
        }

        if( array.Length != other.Length )
        {
            return false;
        }

        for( int i = 0; i < array.Length; ++i )
        {
            if( array[i].Equals( other[i] ) == false )
            {
                return false;
            }
        }

        return true;
    }

    public static int MemberwiseHash<T>( this T[] array )
    {
        // Starts at 0, so an empty array hashes to 0; for element hash codes a then b it yields
        // a*P + (b ^ a*P), P being FNV_PRIME, so swapping elements changes the result.
        int hash = 0;
        for( int i = 0; i < array.Length; ++i )
        {
            hash = unchecked( hash * FNV_PRIME );

            unchecked
            {
                hash += array[i].GetHashCode() ^ hash;
            }
        }

        return hash;
    }
}
