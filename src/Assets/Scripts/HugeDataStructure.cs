/*
 * Implements a signed big integer as a struct. The magnitude is held in base 1000, one group of
 * three decimal digits per short, lowest group first, and the sign is a separate flag. Addition
 * and subtraction go group by group, with SetDigit and SetCarry carrying or borrowing into the
 * next group and growing the array when a carry passes the top. Multiplying by a double scales
 * each group and spreads its fraction into the two groups below it; division multiplies by the
 * reciprocal. Repr gives short text such as "1.23 m" and ToString gives every digit, while
 * GetBaseValue and GetExponent give a mantissa and a decimal exponent.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace TankMerger
{
    [Serializable]
    public struct HInt : IEquatable<HInt>
    {
        /// <summary>
        /// Each group holds 0 to 999; reaching this value carries into the next group.
        /// </summary>
        private const int DigitBound = 1000;
        private const int MaxDigits = 3;
        /// <summary>
        /// Group counts from FirstGeneratedSuffix up to just below LastGeneratedSuffix get
        /// two-letter suffixes. Since 682 - 6 = 676 = 26 * 26, each pair from aa to zz is used
        /// once.
        /// </summary>
        private const int FirstGeneratedSuffix = 6;
        private const int LastGeneratedSuffix = 682;
        private const int AlphabetLength = 26;
        /// <summary>
        /// ASCII code of lowercase a, the base for generated suffix letters.
        /// </summary>
        private const int LetterACode = 97;

        private bool isPositive;
        /// <summary>
        /// values[0] is the lowest group. Only indexes below maxIndex count, and the array can be
        /// longer than that after trimming or shifting.
        /// </summary>
        private short[] values;
        private int maxIndex;

        /// <summary>
        /// Copies only the groups in use into a new array. Plain assignment of an HInt shares the
        /// array, so SubstractValues and ReduceByMagnitudeOrder copy this way before changing any
        /// group.
        /// </summary>
        public HInt(HInt original)
        {
            isPositive = original.isPositive;
            maxIndex = original.maxIndex;
            values = new short[maxIndex];
            Array.Copy(original.values, 0, this.values, 0, maxIndex);
        }

        /// <summary>
        /// E.g. 1234567 gives maxIndex 3 and groups [567, 234, 1]. Math.Abs throws
        /// OverflowException for int.MinValue.
        /// </summary>
        public HInt(int value)
        {
            isPositive = value >= 0;
            value = Math.Abs(value);
            maxIndex = CalculateMaxIndex((ulong)value);

            values = new short[maxIndex];
            values[0] = (short)(value % DigitBound);

            int i = 1;
            while (value >= DigitBound)
            {
                value /= DigitBound;
                values[i] = (short)(value % DigitBound);
                i++;
            }
        }

        public HInt(ulong value)
        {
            // A ulong can't be negative, so this is always true.
            isPositive = value >= 0;
            maxIndex = CalculateMaxIndex(value);

            values = new short[maxIndex];
            values[0] = (short)(value % (ulong)DigitBound);

            int i = 1;
            while (value >= (ulong)DigitBound)
            {
                value /= (ulong)DigitBound;
                values[i] = (short)(value % (ulong)DigitBound);
                i++;
            }
        }

        /// <summary>
        /// Starts from a one-group zero, so an empty string still leaves a usable value; FromString
        /// rejects it with a logged error.
        /// </summary>
        public HInt(string value)
        {
            isPositive = true;
            maxIndex = 1;
            values = new short[maxIndex];

            FromString(value);
        }

        #region Implicit operators

        public static implicit operator HInt(ulong value)
        {
            return new HInt(value);
        }

        public static implicit operator HInt(int value)
        {
            // Unlike the int constructor, this takes the absolute value, so -5 becomes +5.
            value = Math.Abs(value);
            return new HInt((ulong)value);
        }

        public static implicit operator HInt(float value)
        {
            // The sign is dropped and the cast to ulong truncates the fraction, so -2.9f becomes
            // 2.
            value = Math.Abs(value);
            return new HInt((ulong)value);
        }

        public static implicit operator HInt(string value)
        {
            HInt result = new HInt(0);
            result.FromString(value);
            return result;
        }

        #endregion

        #region Equality

        /// <summary>
        /// Mixes the sign, each group in use and the group count, the same fields Equals compares,
        /// so equal values hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int result = isPositive.GetHashCode();
                for (int i = 0; i < maxIndex; i++)
                    result = (result * 397) ^ values[i];
                result = (result * 397) ^ maxIndex;
                return result;
            }
        }

        public bool Equals(HInt other)
        {
            // Two values are equal only when the sign, the group count and every group in use all
            // match.
            if (this.isPositive != other.isPositive || this.maxIndex != other.maxIndex)
                return false;
            for (int i = 0; i < this.maxIndex; i++)
            {
                if (this.values[i] != other.values[i])
                {
                    return false;
                }
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is HInt && Equals((HInt)obj);
        }

        public static bool operator ==(HInt first, HInt second)
        {
            return first.Equals(second);
        }

        public static bool operator !=(HInt first, HInt second)
        {
            return !(first == second);
        }

        /// <summary>
        /// For two positives, more groups means larger, which relies on top groups being nonzero;
        /// equal lengths are compared from the top group down. E.g. [500, 0, 1] beats [999, 999] on
        /// length alone. For two negatives every test is inverted, since the larger magnitude is
        /// the smaller number.
        /// </summary>
        public static bool operator >(HInt left, HInt right)
        {
            if (left.isPositive)
            {
                if (!right.isPositive)
                    return true;
                if (left.maxIndex > right.maxIndex)
                    return true;
                if (left.maxIndex < right.maxIndex)
                    return false;
                for (int i = left.maxIndex - 1; i >= 0; i--)
                {
                    if (left.values[i] > right.values[i])
                        return true;
                    if (left.values[i] < right.values[i])
                        return false;
                }
                return false;
            }
            else
            {
                if (right.isPositive)
                    return false;
                if (left.maxIndex < right.maxIndex)
                    return true;
                if (left.maxIndex > right.maxIndex)
                    return false;
                for (int i = left.maxIndex - 1; i >= 0; i--)
                {
                    if (left.values[i] > right.values[i])
                        return false;
                    if (left.values[i] < right.values[i])
                        return true;
                }
                return false;
            }
        }

        public static bool operator >=(HInt left, HInt right)
        {
            return left == right || left > right;
        }

        /// <summary>
        /// &lt;= is the negation of &gt;, and &lt; also excludes equality, so all four comparisons
        /// build on the same == and &gt;.
        /// </summary>
        public static bool operator <=(HInt left, HInt right)
        {
            return !(left > right);
        }

        public static bool operator <(HInt left, HInt right)
        {
            return left != right && !(left > right);
        }

        #endregion

        #region Aritmetics

        public static HInt operator +(HInt first, HInt second)
        {
            HInt result = new HInt(0);
            // The result starts as zeros sized to the longer operand; carries can still add a
            // group.
            result.maxIndex = first.maxIndex >= second.maxIndex ? first.maxIndex : second.maxIndex;
            result.values = new short[result.maxIndex];
            // Same signs: the magnitudes add and the sign is kept. E.g. 999 + 1 puts 1000 in group
            // 0, which leaves 0 there and carries 1 into a new group 1, giving 1,000.
            if (first.isPositive == second.isPositive)
            {
                result.isPositive = first.isPositive;
                AddValues(first, second, ref result);
            }
            else//perform substraction
            {
                // Different signs: the larger magnitude gives the sign, and the smaller is
                // subtracted from it. The larger is found by group count first, then from the top
                // group down.
                if (first.maxIndex > second.maxIndex)
                {
                    result.isPositive = first.isPositive;
                    SubstractValues(first, second, ref result);
                }
                else if (first.maxIndex < second.maxIndex)
                {
                    result.isPositive = second.isPositive;
                    SubstractValues(second, first, ref result);
                }
                else
                {
                    // If every group matches, neither branch runs. The result stays the zeroed
                    // array with the positive sign from new HInt(0), and Trim cuts it to one
                    // group, so 5 + (-5) is 0.
                    for (int i = result.maxIndex - 1; i >= 0; i--)
                    {
                        if (first.values[i] > second.values[i])
                        {
                            result.isPositive = first.isPositive;
                            SubstractValues(first, second, ref result);
                            break;
                        }
                        if (first.values[i] < second.values[i])
                        {
                            result.isPositive = second.isPositive;
                            SubstractValues(second, first, ref result);
                            break;
                        }
                    }
                    result.Trim();
                }
            }
            return result;
        }

        public static HInt operator -(HInt first, HInt second)
        {
            // second is a by-value copy, so flipping its sign leaves the caller's value alone.
            second.isPositive = !second.isPositive;
            return first + second;
        }

        public static HInt operator *(HInt first, double second)
        {
            HInt result = new HInt(0);
            // A factor within 1000 * double.Epsilon of zero gives zero outright.
            if (Math.Abs(second) < double.Epsilon * 1000)
            {
                return result;
            }
            result.isPositive = second > 0 ? first.isPositive : !first.isPositive;
            second = Math.Abs(second);
            result.maxIndex = first.maxIndex;
            result.values = new short[result.maxIndex];
            // Each group is multiplied by the factor. The integer part is added in place with
            // carries upward, and the fraction, scaled by 1000 twice, is added to the two groups
            // below; anything finer, or below group 0, is dropped. E.g. 1,500 ([500, 1]) * 1.5:
            // group 0 becomes 750. Group 1 gives 1, and its fraction adds 500 to group 0, making
            // 1250, so group 0 ends at 250 and carries 1, giving 2,250.
            for (int i = 0; i < first.maxIndex; i++)
            {
                double unflooredResult = first.GetValueAt(i) * second;
                result.SetDigit(i, unflooredResult);

                unflooredResult = GetNext3DecimalPlaces(unflooredResult);
                result.SetDigitWithCheck(i - 1, unflooredResult);
                unflooredResult = GetNext3DecimalPlaces(unflooredResult);
                result.SetDigitWithCheck(i - 2, unflooredResult);
            }
            result.Trim();
            return result;
        }
        public static HInt operator /(HInt first, double second)
        {
            if (Math.Abs(second) < 1e-5)
            {
                throw new DivideByZeroException();
            }
            // A divisor with magnitude under 1e-5 throws. Otherwise this multiplies by the
            // reciprocal, so results are truncated the same way as in multiplication.
            return (first) * (1.0f / second);
        }

        /// <summary>
        /// Drops the same number of low groups from both: one less than the shorter one's group
        /// count. The shorter is left with one group, and the ratio between the two is roughly kept
        /// at a size float can hold. E.g. with 5 and 3 groups, two groups go, leaving 3 and 1.
        /// </summary>
        public static void Reduce(ref HInt first, ref HInt second)
        {
            int magnitude = Mathf.Max(Math.Min(first.maxIndex, second.maxIndex) - 1, 0);
            ReduceByMagnitudeOrder(ref first, magnitude);
            ReduceByMagnitudeOrder(ref second, magnitude);
        }

        private static void ReduceByMagnitudeOrder(ref HInt value, int magnitude)
        {
            // Copies first so the shift doesn't write into an array other HInts may share. The
            // array keeps its old length, but only the first maxIndex groups count.
            value = new HInt(value);
            value.maxIndex -= magnitude;
            for (int i = 0; i < value.maxIndex; i++)
            {
                value.values[i] = value.values[i + magnitude];
            }
        }
        #endregion

        public string Repr()
        {
            // Drops at most one zero top group.
            FixMaxIndex();

            var sb = new StringBuilder();
            // The top group is written alone first because AppendDecimalPlaces uses the text
            // length to tell how many digits it has.
            sb.Append(values[maxIndex - 1]);
            if (maxIndex > 1)
            {
                AppendDecimalPlaces(sb);
                AppendSuffix(sb);
            }

            // The sign goes in last, at the front, so it doesn't count in that length. E.g.
            // 1,234,567 becomes "1", then "1.23", then "1.23 m"; 12,345 becomes "12.3 k".
            AddSign(sb);

            return sb.ToString();
        }

        public float ToFloat()//for doing transform with values and such
        {
            float result = 0;
            if (values.Length == 0)
            {
                return 0;
            }
            // Sums group i times 1000^i in float, so only about seven significant digits survive
            // and very large values overflow to infinity.
            for (int i = 0; i < maxIndex; i++)
            {
                if (i > 0)
                {
                    result += values[i] * Mathf.Pow(DigitBound, i);
                }
                else
                {
                    result += values[i];
                }
            }
            return isPositive ? result : -result;
        }

        public override string ToString()
        {
            var sb = new StringBuilder();
            AddSign(sb);
            // The top group is unpadded and lower groups are padded to three digits: [5, 1] gives
            // "1005".
            sb.Append(values[maxIndex - 1]);
            for (int i = maxIndex - 2; i >= 0; i--)
            {
                sb.AppendFormat("{0:D3}", values[i]);
            }
            return sb.ToString();
        }
        public void FromString(string value)
        {
            if (value.Length < 1)
            {
                Debug.LogError("Trying to convert an empty string to a number, are we?");
                return;
            }
            // Only a leading '-' is read as a sign, and it is removed before the digits are split.
            isPositive = value[0] != '-';
            if (!isPositive)
                value = value.Substring(1);
            // Number of three-digit groups, the length divided by 3 and rounded up.
            maxIndex = (int)(Math.Ceiling((double)value.Length / MaxDigits) + 0.5);
            values = new short[maxIndex];
            int j = 0;

            // Cuts three characters at a time from the right end. E.g. "1234567" gives maxIndex 3
            // and reads "567", "234", then "1". For "123456", the break after the second group
            // stops the loop before i reaches 0, where the chunk would be empty.
            for (int i = value.Length; i >= 0; i -= MaxDigits)
            {
                int startPos = Math.Max(i - MaxDigits, 0);
                int endPos = i;
                string digits = value.Substring(startPos, endPos - startPos);
                // A non-numeric chunk is logged and its FormatException is rethrown, so a bad
                // string doesn't quietly become a number.
                try
                {
                    values[j] = short.Parse(digits);
                }
                catch (FormatException e)
                {
                    Debug.Log("FormatException for string " + digits);
                    Debug.LogError(e);
                    throw;
                }
                j++;
                if (j >= maxIndex)
                    break;
            }
        }

        public float GetBaseValue()
        {
            // Round-trips through the string to get a copy with its own array before dividing.
            var copy = new HInt(this.ToString());

            // Each division by 1000 drops the lowest group, so after maxIndex - 1 steps about the
            // top group is left.
            for (int i = 0; i < maxIndex - 1; i++)
            {
                copy = copy / DigitBound;
            }

            float f = copy.ToFloat();
            // Scales that group into 1 to below 10 and truncates to two decimals, e.g. a top group
            // of 123 gives 1.23.
            if (f >= 1000)
                f /= 1000;
            else if (f >= 100)
                f /= 100;
            else if (f >= 10)
                f /= 10;

             f = (float)(Math.Truncate(f * 100d) / 100d);

            return f;
        }

        public int GetExponent()
        {
            if (maxIndex < 1)
                return 0;

            // Power of ten of the leading digit: three per lower group, plus one or two for a two-
            // or three-digit top group. E.g. 123,456 gives 5, matching a base value of 1.23.
            int exponent = (maxIndex - 1) * MaxDigits;
            if (values[maxIndex - 1] >= 10)
                exponent += 1;
            if (values[maxIndex - 1] >= 100)
                exponent += 1;

            return exponent;
        }

        private void FixMaxIndex()
        {
            // Unlike Trim, this removes only a single zero top group.
            if (maxIndex > 1 && values[maxIndex - 1] == 0)
            {
                maxIndex--;
            }
        }

        private static int CalculateMaxIndex(ulong value)
        {
            // Groups needed for the value: 0 still needs one, and 1,000,000 needs 3.
            int result = 1;
            while (value >= DigitBound)
            {
                value /= DigitBound;
                result++;
            }
            return result;
        }

        private static void AddValues(HInt first, HInt second, ref HInt result)
        {
            // GetValueAt reads 0 beyond a number's groups, so operands of different lengths add
            // cleanly; SetDigit carries each overflow upward.
            for (int i = 0; i < result.maxIndex; i++)
            {
                result.SetDigit(i, (short)(first.GetValueAt(i) + second.GetValueAt(i)));
            }
        }

        /// <summary>
        /// bigger's magnitude must be at least smaller's.
        /// </summary>
        private static void SubstractValues(HInt bigger, HInt smaller, ref HInt result)
        {
            // Borrows are taken from this copy, so bigger's own array, which other values may
            // share, keeps its groups.
            HInt copyOfBigger = new HInt(bigger);
            for (int i = 0; i < result.maxIndex; i++)
            {
                short newValue = (short)(copyOfBigger.GetValueAt(i) - smaller.GetValueAt(i));
                // A group difference is at least -999, so one pass adds 1000 and borrows 1 from
                // the next group, which can borrow further. E.g. 1,000 - 1: group 0 gives -1 and
                // becomes 999, group 1 drops to 0, and Trim leaves 999.
                while (newValue < 0)
                {
                    newValue += DigitBound;
                    copyOfBigger.SetCarry(-1, i + 1);
                }
                result.SetDigit(i, newValue);
            }
            result.Trim();
        }

        /// <summary>
        /// Removes zero groups from the top, always keeping at least one.
        /// </summary>
        private void Trim()
        {
            int i = maxIndex - 1;
            while (maxIndex > 1)
            {
                if (values[i] != 0)
                    break;
                maxIndex--;
                i--;
            }
        }

        /// <summary>
        /// Adds to the existing group rather than replacing it. On overflow it keeps the remainder
        /// and passes the unrounded quotient up as a double carry; a negative group wraps up by
        /// 1000 and borrows 1 from the next group.
        /// </summary>
        private void SetDigit(int i, double value)
        {
            value += values[i];
            if (value >= DigitBound)
            {
                double newValue = value % DigitBound;
                double carry = value / DigitBound;
                values[i] = (short)newValue;
                SetCarry(carry, i + 1);
            }
            else
            {
                values[i] = (short)value;
            }
            while (values[i] < 0)
            {
                values[i] += DigitBound;
                SetCarry(-1, i + 1);
            }
        }

        /// <summary>
        /// Integer twin of the double overload, used for sums, borrows and the spread fractions.
        /// </summary>
        private void SetDigit(int i, short value)
        {
            values[i] += value;
            if (values[i] >= DigitBound)
            {
                short newValue = (short)(values[i] % DigitBound);
                short carry = (short)(values[i] / DigitBound);
                values[i] = newValue;
                SetCarry(carry, i + 1);
            }
            while (values[i] < 0)
            {
                values[i] += DigitBound;
                SetCarry(-1, i + 1);
            }
        }

        /// <summary>
        /// Ignores indexes outside the groups in use, which drops fractions that would fall below
        /// group 0.
        /// </summary>
        private void SetDigitWithCheck(int i, double value)
        {
            if (i >= 0 && i < maxIndex)
                SetDigit(i, (short)value);
        }

        private static double GetNext3DecimalPlaces(double value)
        {
            // Fraction times 1000, e.g. 1.5 gives 500, the next group's worth of digits.
            return (value - (int)value) * DigitBound;
        }

        private void SetCarry(int carry, int index)
        {

            // A carry past the top group first grows the array by one group.
            if (index >= maxIndex)
            {
                maxIndex++;
                short[] newArray = new short[maxIndex];
                values.CopyTo(newArray, 0);
                values = newArray;
            }
            SetDigit(index, (short)carry);
        }

        private void SetCarry(double carry, int index)
        {
            if (index >= maxIndex)
            {
                maxIndex++;
                short[] newArray = new short[maxIndex];
                values.CopyTo(newArray, 0);
                values = newArray;
                SetDigit(index, carry);
            }
            else
            {
                SetDigit(index, carry);
            }
        }

        private short GetValueAt(int i)
        {
            // Groups past maxIndex read as zero.
            return maxIndex > i ? values[i] : (short)0;
        }

        private void AddSign(StringBuilder result)
        {
            if (!isPositive)
                result.Insert(0, "-");
        }

        private void AppendSuffix(StringBuilder result)
        {
            result.Append(" ");
            // Group counts 2 to 5 use the enum names k, m, b and t. Repr never calls this for a
            // single group.
            if (maxIndex < (int)Suffix.Last)
            {
                result.Append((Suffix)maxIndex);
                return;
            }
            if (maxIndex < LastGeneratedSuffix)
            {
                var builder = new StringBuilder();
                // Builds two letters from temp in base 26: a group count of 6 gives "aa", 7 gives
                // "ab" and 32 gives "ba".
                int temp = maxIndex - FirstGeneratedSuffix;
                builder.Append((char)(LetterACode + temp % AlphabetLength));
                temp = temp / AlphabetLength;
                builder.Insert(0, (char)(LetterACode + temp % AlphabetLength));
                result.Append(builder);
                return;
            }
            // 681 groups is the highest count with a suffix; anything beyond throws.
            throw new ArithmeticException("Number is too big to get represantation");
        }

        private void AppendDecimalPlaces(StringBuilder result)
        {
            // diff is 1 for a two-digit top group and 2 for a one-digit one, and that many digits
            // are taken from the next group by integer division. A three-digit top group gets
            // none, and all-zero decimals are left out.
            int diff = MaxDigits - result.Length;
            if (diff == 1)
            {
                string sufix = string.Format(".{0:0}", values[maxIndex - 2] / 100);
                if (sufix != ".0")
                    result.Append(sufix);
            }
            else if (diff == 2)
            {
                string sufix = string.Format(".{0:00}", values[maxIndex - 2] / 10);
                if (sufix != ".00")
                    result.Append(sufix);
            }
        }

        /// <summary>
        /// Each value equals the group count it names, so 2 groups are thousands. Last marks where
        /// generated suffixes begin.
        /// </summary>
        enum Suffix
        {
            k = 2, m, b, t, Last
        }



        #region Static Functions

        public static HInt Min(HInt a, HInt b)
        {
            // Returns a when they are equal.
            return a > b ? b : a;
        }

        /// <summary>
        /// Returns 1 at once when current is at or above max. Otherwise it steps up by step while
        /// current exceeds max times the percentage, so the result is the first step at or above
        /// the true ratio; e.g. 30 of 100 with step 0.1 gives about 0.3.
        /// </summary>
        public static float GetPercentage(HInt current, HInt max, float step = 0.1f)
        {
            if (current >= max)
                return 1;

            float percentage = 0;

            // Starting at 0.5 when current is over half skips the lower steps.
            if (current > max * 0.5)
                percentage = 0.5f;

            while (true)
            {
                if (current > max * percentage)
                {
                    percentage += step;
                }
                else
                    return percentage;

                // Stops once the percentage reaches 1. This can end above 1 when step doesn't
                // divide 1 evenly; e.g. step 0.3 past 0.9 ends at 1.2.
                if (percentage >= 1)
                    break;
            }

            return percentage;
        }

        #endregion
    }
}
