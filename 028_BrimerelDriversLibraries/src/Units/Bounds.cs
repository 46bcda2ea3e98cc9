namespace Brimerel.Drivers.Libraries.Units
{
    /// <summary>
    /// Types that are usable as bounds type.
    /// </summary>
    /// <typeparam name="T">The type of the values to bound variable to.</typeparam>
    public class Bounds<T> where T : System.IConvertible, System.IComparable
    {
        /// <summary>
        /// Creates a new instance of <see cref="Bounds{T}"/> class.
        /// </summary>
        /// <param name="min">Min boundary of the <see cref="Bounds{T}"/> instance.</param>
        /// <param name="max">Max boundary of the <see cref="Bounds{T}"/> instance.</param>
        public Bounds( T min, T max )
        {
            // min and max are not ordered here. CheckBounds tests Max first, so with min above max
            // a value above both still reports 1.
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Create a copy of another <see cref="Bounds{T}"/> instance.
        /// </summary>
        /// <param name="bounds">Bounds instance to copy.</param>
        public Bounds( Bounds<T> bounds )
        {
            Min = bounds.Min;
            Max = bounds.Max;
        }

        /// <summary>
        /// Min boundary of the bounds instance.
        /// </summary>
        /// <value>Min boundary of the bounds instance.</value>
        public T Min { get; private set; }

        /// <summary>
        /// String representation of Min boundary.
        /// </summary>
        /// <param name="precision">Number of decimals</param>
        /// <returns>String representation of Min boundary.</returns>
        public string MinToString ( int precision )
        {
            double mult = System.Math.Pow (10, precision);
            double minDouble = Min.ToDouble (System.Globalization.CultureInfo.InvariantCulture);
            double nextMin = minDouble * mult;
            // The round-trip test leaves values already exact at this precision untouched. Tiny
            // floating-point excess in the product therefore cannot push them up a whole step; 1.5
            // at precision 2 stays "1.50".
            if ( System.Math.Round (nextMin) / mult != minDouble )
            {
                // Rounds the minimum up so the shown limit stays inside the bounds. For example,
                // 1.234 at precision 2 gives 123.4, and 1.23 != 1.234, so Ceiling gives 124 and
                // "1.24".
                nextMin = System.Math.Ceiling(nextMin);
            }

            // Uses the current culture, so the decimal separator follows the user's locale.
            return Formatting.ValueToString<double>(nextMin / mult, precision);
        }

        /// <summary>
        /// Max boundary of the bounds instance.
        /// </summary>
        /// <value>Max boundary of the bounds instance.</value>
        public T Max { get; private set; }

        /// <summary>
        /// String representation of Max boundary.
        /// </summary>
        /// <param name="precision">Number of decimals</param>
        /// <returns>String representation of Max boundary.</returns>
        public string MaxToString ( int precision )
        {
            double mult = System.Math.Pow (10, precision);
            double maxDouble = Max.ToDouble (System.Globalization.CultureInfo.InvariantCulture);
            double nextMax = maxDouble * mult;
            if ( System.Math.Round (nextMax) / mult != maxDouble )
            {
                // Rounds the maximum down. For example, 9.876 at precision 2 gives 987.6, Floor
                // gives 987, and the result is "9.87".
                nextMax = System.Math.Floor(nextMax);
            }

            return Formatting.ValueToString<double>(nextMax/mult, precision);
        }

        /// <summary>
        /// String representation of Bounds instance.
        /// </summary>
        /// <param name="precision">Number of decimals</param>
        /// <returns>String representation of Bounds instance.</returns>
        public StringBounds ToStringBounds (int precision )
        {
            // Min is rounded up and Max down, so the displayed range never reaches beyond the real
            // one.
            return new StringBounds( MinToString(precision), MaxToString(precision));
        }

        /// <summary>
        /// Check if the passed in value is between the bounds.
        /// </summary>
        /// <param name="value">Value to compare to bounds.</param>
        /// <returns>True if the value is between the bounds.</returns>
        public bool Check( T value )
        {
            return CheckBounds( value ) == 0;
        }

        /// <summary>
        /// Check if the passed in value is between the bounds but return an indicator for the position
        /// of the value
        /// </summary>
        /// <param name="value">Value to compare to bounds.</param>
        /// <returns>0 if the value is between the bounds, 1 if it is above, -1 if it is below</returns>
        public int CheckBounds( T value )
        {
            // Max is tested first. For double, NaN compares below every value, so a NaN returns
            // -1.
            if ( value.CompareTo( Max ) > 0 )
            {
                return 1;
            }

            if ( value.CompareTo( Min ) < 0 )
            {
                return -1;
            }

            // Both ends are inclusive: a value equal to Min or Max returns 0.
            return 0;
        }

        /// <summary>
        /// Equal method.
        /// </summary>
        /// <param name="obj">Object to compare to this instance.</param>
        /// <returns>True if both Bounds instance have the same
        /// Min and Max values.</returns>
        public override bool Equals( object obj )
        {
            Bounds<T> compare = obj as Bounds<T>;
            if ( compare != null )
            {
                // Compared with Equals rather than CompareTo.
                return compare.Min.Equals( Min ) && compare.Max.Equals( Max );
            }
            return false;
        }

        /// <summary>
        /// Hash code method.
        /// </summary>
        /// <returns>The hash code to use for this object.</returns>
        public override int GetHashCode()
        {
            return unchecked( ( ( Min == null ? 0 : Min.GetHashCode() ) * 397 ) ^ ( Max == null ? 0 : Max.GetHashCode() ) );
        }
    }

    /// <summary>
    /// Types that are usable as string bounds class.
    /// </summary>
    public class StringBounds
    {
        /// <summary>
        /// Min Bounds String representation.
        /// </summary>
        /// <value>Min Bounds String representation.</value>
        public string Min { get; set; }

        /// <summary>
        /// Max Bounds String representation.
        /// </summary>
        /// <value>Max Bounds String representation.</value>
        public string Max { get; set; }

        /// <summary>
        /// Create a new instance of <see cref="StringBounds"/> class.
        /// </summary>
        /// <param name="min">Min boundary String representation.</param>
        /// <param name="max">Max boundary String representation.</param>
        public StringBounds( string min, string max )
        {
            Min = min;
            Max = max;
        }

        /// <summary>
        /// Create a new instance of <see cref="StringBounds"/> class.
        /// </summary>
        public StringBounds()
        {
            Min = string.Empty;
            Max = string.Empty;
        }
    }

}
