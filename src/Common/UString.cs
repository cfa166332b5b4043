/*
 * Implements UString, a mutable text buffer whose content is the first Length characters of a
 * backing string. It can append strings, characters, other UStrings and formatted values. Numbers,
 * booleans and boxed objects are written by pointer-based _set overloads, each of which writes
 * characters at an offset and returns how many it wrote. Matching _cnt overloads return the same
 * counts without writing anything. _setObject and _cntObject choose an overload from the exact
 * runtime type of a value. Appends and the + operators go through Set on the same instance and
 * return it, so calls can be chained.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;

namespace Common
{
    public partial class UString
    {
        /// <summary>
        /// Line break that AppendLine appends, set from Environment.NewLine in the static
        /// constructor. The field is public and static, so assigning it changes what every instance
        /// appends from then on.
        /// </summary>
        public static string newLine;

        /// <summary>
        /// Cached Type objects that _setObject and _cntObject compare with ==. A value matches only
        /// if its runtime type is exactly one of these. Any other type, including enums, falls
        /// through to ToString().
        /// </summary>
        private static System.Type T_BOOL;
        private static System.Type T_STRING;
        private static System.Type T_CHAR;
        private static System.Type T_CHARARRAY;
        private static System.Type T_BYTE;
        private static System.Type T_SHORT;
        private static System.Type T_INT;
        private static System.Type T_LONG;
        private static System.Type T_FLOAT;
        private static System.Type T_DOUBLE;
        private static System.Type T_DECIMAL;
        private static System.Type T_USHORT;
        private static System.Type T_UINT;
        private static System.Type T_ULONG;
        private static System.Type T_SBYTE;

        /// <summary>
        /// Count of meaningful characters at the start of the backing string. It is where Append
        /// writes next, and ToString cuts the backing string here.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _length;

        /// <summary>
        /// Backing field for Capacity.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int _capacity;

        /// <summary>
        /// Backing string that holds the content. Only the first _length characters belong to the
        /// text; anything after them is not part of it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _unsafeText;

        /// <summary>
        /// Runs the capacity constructor first, then copies all of src to position 0. This is the
        /// same Set call Append makes, except Append passes Length as the third argument. A null
        /// src throws on src.Length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString(string src, int capacity) : this(capacity)
        {
            Set(src, 0, 0, src.Length);
        }

        /// <summary>
        /// Writes c at index Length through Set and returns this, so calls can chain, e.g.
        /// s.Append('a').Append('b').
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString Append(char c)
        {
            Set(c, Length);
            return this;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString Append(string c)
        {
            Set(c, 0, Length, c.Length);
            return this;
        }

        /// <summary>
        /// Copies only the first c.Length characters of c's backing string, so characters past the
        /// other buffer's Length are not brought over.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString Append(UString c)
        {
            Set(c.UnsafeText, 0, Length, c.Length);
            return this;
        }

        /// <summary>
        /// Appends whatever newLine holds at the time of the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendLine()
        {
            Append(newLine);
            return this;
        }

        /// <summary>
        /// With no arguments the text is appended as is; this overload does not process
        /// placeholders or braces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText)
        {
            return Append(fmtText);
        }

        /// <summary>
        /// Packs the arguments into a fixed ten-slot StructArray. The first constructor argument is
        /// the number of real arguments, and unused slots are filled with null. The overloads up to
        /// ten arguments all forward to the same ref overload.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0)
        {
            var args = new StructArray<System.Object>(1, a0, null, null, null, null, null, null, null, null, null);
            return AppendFormat(fmtText, ref args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1)
        {
            var args = new StructArray<System.Object>(2, a0, a1, null, null, null, null, null, null, null, null);
            return AppendFormat(fmtText, ref args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1, System.Object a2)
        {
            var args = new StructArray<System.Object>(3, a0, a1, a2, null, null, null, null, null, null, null);
            return AppendFormat(fmtText, ref args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1, System.Object a2, System.Object a3)
        {
            var args = new StructArray<System.Object>(4, a0, a1, a2, a3, null, null, null, null, null, null);
            return AppendFormat(fmtText, ref args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1, System.Object a2, System.Object a3, System.Object a4)
        {
            var args = new StructArray<System.Object>(5, a0, a1, a2, a3, a4, null, null, null, null, null);
            return AppendFormat(fmtText, ref args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1, System.Object a2, System.Object a3, System.Object a4, System.Object a5)
        {
            var args = new StructArray<System.Object>(6, a0, a1, a2, a3, a4, a5, null, null, null, null);
            return AppendFormat(fmtText, ref args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1, System.Object a2, System.Object a3, System.Object a4, System.Object a5, System.Object a6)
        {
            var args = new StructArray<System.Object>(7, a0, a1, a2, a3, a4, a5, a6, null, null, null);
            return AppendFormat(fmtText, ref args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1, System.Object a2, System.Object a3, System.Object a4, System.Object a5, System.Object a6, System.Object a7)
        {
            var args = new StructArray<System.Object>(8, a0, a1, a2, a3, a4, a5, a6, a7, null, null);
            return AppendFormat(fmtText, ref args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1, System.Object a2, System.Object a3, System.Object a4, System.Object a5, System.Object a6, System.Object a7, System.Object a8)
        {
            var args = new StructArray<System.Object>(9, a0, a1, a2, a3, a4, a5, a6, a7, a8, null);
            return AppendFormat(fmtText, ref args);
        }

        /// <summary>
        /// Ten arguments fill every slot, which is the largest count these overloads accept.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString AppendFormat(string fmtText, System.Object a0, System.Object a1, System.Object a2, System.Object a3, System.Object a4, System.Object a5, System.Object a6, System.Object a7, System.Object a8, System.Object a9)
        {
            var args = new StructArray<System.Object>(10, a0, a1, a2, a3, a4, a5, a6, a7, a8, a9);
            return AppendFormat(fmtText, ref args);
        }

        /// <summary>
        /// Reverses text[offset .. offset+length-1] in place by swapping from both ends toward the
        /// middle. For "321" with length 3, index 0 swaps with 2 and index 1 stays, giving "123".
        /// An odd middle character is never touched.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe void _reverse(char* text, int offset, int length)
        {
            int x;
            int y;
            char tmp;
            for (int i = 0; i < length / 2; i++)
            {
                x = offset + i;
                y = offset + length - i - 1;

                tmp = text[x];
                text[x] = text[y];
                text[y] = tmp;
            }
        }

        /// <summary>
        /// Writes the decimal digits of n least-significant first, then reverses them. For 120 it
        /// writes '0','2','1' and reverses to "120", returning 3. Because the loop is do-while, 0
        /// still produces "0". The ushort, uint and ulong overloads below work the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, byte n, int offset)
        {
            int cnt = 0;
            do
            {
                text[offset + cnt++] = (char)(48 + n % 10);
            } while ((n = (byte)(n / 10)) > 0);
            _reverse(text, offset, cnt);
            return cnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, ushort n, int offset)
        {
            int cnt = 0;
            do
            {
                text[offset + cnt++] = (char)(48 + n % 10);
            } while ((n = (ushort)(n / 10)) > 0);
            _reverse(text, offset, cnt);
            return cnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, uint n, int offset)
        {
            int cnt = 0;
            do
            {
                text[offset + cnt++] = (char)(48 + n % 10);
            } while ((n = (uint)(n / 10)) > 0);
            _reverse(text, offset, cnt);
            return cnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, ulong n, int offset)
        {
            int cnt = 0;
            do
            {
                text[offset + cnt++] = (char)(48 + n % 10);
            } while ((n = (ulong)(n / 10)) > 0);
            _reverse(text, offset, cnt);
            return cnt;
        }

        /// <summary>
        /// Signed version: writes '-' at offset, moves offset past it so only the digit run is
        /// reversed, then negates n. The sign character is added back into the returned count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, sbyte n, int offset)
        {
            int cnt = 0;
            bool is_negative = n < 0;
            if (is_negative)
            {
                text[offset++] = '-';
                // Under default unchecked arithmetic the minimum value stays negative after
                // negation. The != 0 loop test and Math.Abs on each remainder still give the right
                // digits: -128 yields "8","2","1", reversed to "128", for "-128".
                n *= -1;
            }
            do
            {
                text[offset + cnt++] = (char)(48 + Math.Abs(n % 10));
            } while ((n = (sbyte)(n / 10)) != 0);
            _reverse(text, offset, cnt);
            // cnt counts only digits because offset was advanced past the sign; the +1 restores
            // it, so -45 returns 3.
            return is_negative ? cnt + 1 : cnt;
        }

        /// <summary>
        /// Same algorithm as the sbyte overload, using short arithmetic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, short n, int offset)
        {
            int cnt = 0;
            bool is_negative = n < 0;
            if (is_negative)
            {
                text[offset++] = '-';
                n *= -1;
            }
            do
            {
                text[offset + cnt++] = (char)(48 + Math.Abs(n % 10));
            } while ((n = (short)(n / 10)) != 0);
            _reverse(text, offset, cnt);
            return is_negative ? cnt + 1 : cnt;
        }

        /// <summary>
        /// Same algorithm as the sbyte overload, using int arithmetic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, int n, int offset)
        {
            int cnt = 0;
            bool is_negative = n < 0;
            if (is_negative)
            {
                text[offset++] = '-';
                n *= -1;
            }
            do
            {
                text[offset + cnt++] = (char)(48 + Math.Abs(n % 10));
            } while ((n = (int)(n / 10)) != 0);
            _reverse(text, offset, cnt);
            return is_negative ? cnt + 1 : cnt;
        }

        /// <summary>
        /// Same algorithm as the sbyte overload, using long arithmetic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, long n, int offset)
        {
            int cnt = 0;
            bool is_negative = n < 0;
            if (is_negative)
            {
                text[offset++] = '-';
                n *= -1;
            }
            do
            {
                text[offset + cnt++] = (char)(48 + Math.Abs(n % 10));
            } while ((n = (long)(n / 10)) != 0);
            _reverse(text, offset, cnt);
            return is_negative ? cnt + 1 : cnt;
        }

        /// <summary>
        /// Writes an optional sign, the integer part, a '.', then fraction digits. Only the integer
        /// part goes through _reverse, since fraction digits are produced most-significant first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, float rn, int offset)
        {
            int cnt = 0;
            bool is_negative = rn < 0;
            if (is_negative)
            {
                text[offset++] = '-';
                rn *= -1;
            }

            // The integer part comes from truncation to ulong. For 12.25 this is 12, written as
            // "21" and reversed to "12".
            ulong n = (ulong)rn;
            do
            {
                text[offset + cnt++] = (char)(48 + n % 10);
            } while ((n = (ulong)(n / 10)) > 0);
            _reverse(text, offset, cnt);

            // Keeps only the fractional part, 0.25 for 12.25, after the integer digits are in
            // place.
            rn %= 1;
            text[offset + cnt++] = '.';
            // Each pass multiplies the fraction by 10, takes the truncated integer as the next
            // digit and keeps the remainder. For 0.25 this gives 2 then 5, so the result is
            // "12.25" with count 5. The do-while always emits at least one digit, so 3.0 becomes
            // "3.0".
            do
            {
                byte r = (byte)(rn = rn * 10);
                text[offset + cnt++] = (char)(48 + r);
                rn %= 1;
            } while (rn > 0);
            return is_negative ? cnt + 1 : cnt;
        }

        /// <summary>
        /// Same integer, point and fraction algorithm as the float overload, in double precision.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, double rn, int offset)
        {
            int cnt = 0;
            bool is_negative = rn < 0;
            if (is_negative)
            {
                text[offset++] = '-';
                rn *= -1;
            }

            ulong n = (ulong)rn;
            do
            {
                text[offset + cnt++] = (char)(48 + n % 10);
            } while ((n = (ulong)(n / 10)) > 0);
            _reverse(text, offset, cnt);

            rn %= 1;
            text[offset + cnt++] = '.';
            do
            {
                byte r = (byte)(rn = rn * 10);
                text[offset + cnt++] = (char)(48 + r);
                rn %= 1;
            } while (rn > 0);
            return is_negative ? cnt + 1 : cnt;
        }

        /// <summary>
        /// Same algorithm as the float overload in decimal arithmetic, where a value such as 0.1
        /// stops after one fraction digit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, decimal rn, int offset)
        {
            int cnt = 0;
            bool is_negative = rn < 0;
            if (is_negative)
            {
                text[offset++] = '-';
                rn *= -1;
            }

            ulong n = (ulong)rn;
            do
            {
                text[offset + cnt++] = (char)(48 + n % 10);
            } while ((n = (ulong)(n / 10)) > 0);
            _reverse(text, offset, cnt);

            rn %= 1;
            text[offset + cnt++] = '.';
            do
            {
                byte r = (byte)(rn = rn * 10);
                text[offset + cnt++] = (char)(48 + r);
                rn %= 1;
            } while (rn > 0);
            return is_negative ? cnt + 1 : cnt;
        }

        /// <summary>
        /// Writes a single character and reports a count of 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, char src, int offset)
        {
            text[offset] = src;
            return 1;
        }

        /// <summary>
        /// Copies the whole array by passing its length to the next overload; a null array throws
        /// on src.Length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, char[] src, int offset)
        {
            return _set(text, src, offset, src.Length);
        }

        /// <summary>
        /// Copies src[0 .. length-1] to text starting at offset and returns length. The caller must
        /// ensure text has room for offset + length characters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, char[] src, int offset, int length)
        {
            for (int i = 0; i < length; i++)
                text[offset + i] = src[i];
            return length;
        }

        /// <summary>
        /// Pointer-to-pointer copy of length characters from the start of src into text at
        /// textOffset.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, char* src, int textOffset, int length)
        {
            for (int i = 0; i < length; i++)
                text[textOffset + i] = src[i];
            return length;
        }

        /// <summary>
        /// Like the previous overload, but reads src starting at srcOffset, so a slice of another
        /// buffer can be copied.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, char* src, int textOffset, int srcOffset, int length)
        {
            for (int i = 0; i < length; i++)
                text[textOffset + i] = src[srcOffset + i];
            return length;
        }

        /// <summary>
        /// Delegates to the four-argument string overload with the full string length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, string srcTxt, int offset)
        {
            return _set(text, srcTxt, offset, srcTxt.Length);
        }

        /// <summary>
        /// Writes "True" or "False", matching the 4 or 5 that _cnt(bool) reports.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, bool b, int offset)
        {
            string s = b ? "True" : "False";
            return _set(text, s, offset, s.Length);
        }

        /// <summary>
        /// Renders a boxed value at offset and returns the number of characters written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _setObject(char* text, object o, int offset)
        {
            // A null object is written as the four characters "null", matching _cntObject.
            if (o == null)
                return _set(text, "null", offset, 4);

            // Dispatches on the exact runtime type. byte is widened to short, ushort to int and
            // uint to long, so the signed overloads handle them and every value still fits. ulong
            // goes to its own unsigned overload, and unmatched types are written through
            // ToString().
            System.Type type = o.GetType();
            if (type == T_STRING)
                return _set(text, (string)o, offset);
            else if (type == T_CHAR)
                return _set(text, (char)o, offset);
            else if (type == T_CHARARRAY)
                return _set(text, (char[])o, offset);
            else if (type == T_INT)
                return _set(text, (int)o, offset);
            else if (type == T_FLOAT)
                return _set(text, (float)o, offset);
            else if (type == T_BOOL)
                return _set(text, (bool)o, offset);
            else if (type == T_BYTE)
                return _set(text, (short)(byte)o, offset);
            else if (type == T_SHORT)
                return _set(text, (short)o, offset);
            else if (type == T_LONG)
                return _set(text, (long)o, offset);
            else if (type == T_DOUBLE)
                return _set(text, (double)o, offset);
            else if (type == T_DECIMAL)
                return _set(text, (decimal)o, offset);
            else if (type == T_USHORT)
                return _set(text, (int)(ushort)o, offset);
            else if (type == T_UINT)
                return _set(text, (long)(uint)o, offset);
            else if (type == T_ULONG)
                return _set(text, (ulong)o, offset);
            else if (type == T_SBYTE)
                return _set(text, (sbyte)o, offset);
            else
                return _set(text, o.ToString(), offset);
        }

        /// <summary>
        /// Counts decimal digits by dividing by 10 until zero, with no buffer access. For example
        /// 120 gives 3 and 0 gives 1, the same counts _set writes for these values. The ushort,
        /// uint and ulong overloads below work the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(byte n)
        {
            int cnt = 0;
            do { cnt++; } while ((n = (byte)(n / 10)) > 0);
            return cnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(ushort n)
        {
            int cnt = 0;
            do { cnt++; } while ((n = (ushort)(n / 10)) > 0);
            return cnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(uint n)
        {
            int cnt = 0;
            do { cnt++; } while ((n = (uint)(n / 10)) > 0);
            return cnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(ulong n)
        {
            int cnt = 0;
            do { cnt++; } while ((n = (ulong)(n / 10)) > 0);
            return cnt;
        }

        /// <summary>
        /// Adds one for the '-' sign and then counts digits the same way _set does. This includes
        /// the minimum value, whose negation stays negative but whose loop still ends at 0: -128
        /// gives 4.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(sbyte n)
        {
            int cnt = 0;
            if (n < 0)
            {
                cnt++;
                n *= -1;
            }
            do { cnt++; } while ((n = (sbyte)(n / 10)) != 0);
            return cnt;
        }

        /// <summary>
        /// Same counting as the sbyte overload, using short arithmetic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(short n)
        {
            int cnt = 0;
            if (n < 0)
            {
                cnt++;
                n *= -1;
            }
            do { cnt++; } while ((n = (short)(n / 10)) != 0);
            return cnt;
        }

        /// <summary>
        /// Same counting as the sbyte overload, using int arithmetic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(int n)
        {
            int cnt = 0;
            if (n < 0)
            {
                cnt++;
                n *= -1;
            }
            do { cnt++; } while ((n = n / 10) != 0);
            return cnt;
        }

        /// <summary>
        /// Same counting as the sbyte overload, using long arithmetic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(long n)
        {
            int cnt = 0;
            if (n < 0)
            {
                cnt++;
                n *= -1;
            }
            do { cnt++; } while ((n = (long)(n / 10)) != 0);
            return cnt;
        }

        /// <summary>
        /// Repeats the float _set steps without writing: sign, integer digits, one for '.', then
        /// one per fraction step. Because of this the count always equals what _set(float)
        /// produces; 12.25 gives 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(float rn)
        {
            int cnt = 0;
            if (rn < 0)
            {
                cnt++;
                rn *= -1;
            }

            ulong n = (ulong)rn;
            do { cnt++; } while ((n = (ulong)(n / 10)) > 0);

            rn %= 1;
            cnt++;
            do { cnt++; rn = rn * 10; rn %= 1; } while (rn > 0);
            return cnt;
        }

        /// <summary>
        /// Counts the same way as the float overload, in double precision.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(double rn)
        {
            int cnt = 0;
            if (rn < 0)
            {
                cnt++;
                rn *= -1;
            }

            ulong n = (ulong)rn;
            do { cnt++; } while ((n = (ulong)(n / 10)) > 0);

            rn %= 1;
            cnt++;
            do { cnt++; rn = rn * 10; rn %= 1; } while (rn > 0);
            return cnt;
        }

        /// <summary>
        /// Counts the same way as the float overload, in decimal arithmetic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(decimal rn)
        {
            int cnt = 0;
            if (rn < 0)
            {
                cnt++;
                rn *= -1;
            }

            ulong n = (ulong)rn;
            do { cnt++; } while ((n = (ulong)(n / 10)) > 0);

            rn %= 1;
            cnt++;
            do { cnt++; rn = rn * 10; rn %= 1; } while (rn > 0);
            return cnt;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(char src)
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(char[] src)
        {
            return src.Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(string srcTxt)
        {
            return srcTxt.Length;
        }

        /// <summary>
        /// 4 for "True" and 5 for "False", the strings _set(bool) writes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cnt(bool b)
        {
            return b ? 4 : 5;
        }

        /// <summary>
        /// Mirrors _setObject branch for branch, including the same widening of byte, ushort and
        /// uint. The count it returns is therefore the number of characters _setObject would write
        /// for the same object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int _cntObject(object o)
        {
            if (o == null)
                return 4;

            System.Type type = o.GetType();
            if (type == T_STRING)
                return _cnt((string)o);
            else if (type == T_CHAR)
                return _cnt((char)o);
            else if (type == T_CHARARRAY)
                return _cnt((char[])o);
            else if (type == T_INT)
                return _cnt((int)o);
            else if (type == T_FLOAT)
                return _cnt((float)o);
            else if (type == T_BOOL)
                return _cnt((bool)o);
            else if (type == T_BYTE)
                return _cnt((short)(byte)o);
            else if (type == T_SHORT)
                return _cnt((short)o);
            else if (type == T_LONG)
                return _cnt((long)o);
            else if (type == T_DOUBLE)
                return _cnt((double)o);
            else if (type == T_DECIMAL)
                return _cnt((decimal)o);
            else if (type == T_USHORT)
                return _cnt((int)(ushort)o);
            else if (type == T_UINT)
                return _cnt((long)(uint)o);
            else if (type == T_ULONG)
                return _cnt((ulong)o);
            else if (type == T_SBYTE)
                return _cnt((sbyte)o);
            else
                return o.ToString().Length;
        }

        /// <summary>
        /// Number of characters that make up the content; only code inside the class can change it.
        /// </summary>
        public int Length
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _length;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private
            set
            {
                _length = value;
            }
        }
        /// <summary>
        /// Exposes _capacity; it can only be set from inside the class.
        /// </summary>
        public int Capacity
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _capacity;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _capacity = value;
            }
        }
        /// <summary>
        /// Exposes the backing string directly, so it may contain characters beyond Length.
        /// </summary>
        public string UnsafeText
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _unsafeText;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                _unsafeText = value;
            }
        }

        /// <summary>
        /// Appends rhs to lhs itself and returns the same object. After a = b + "x", a and b refer
        /// to one buffer and both show the added text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UString operator +(UString lhs, string rhs)
        {
            lhs.Set(rhs, 0, lhs.Length, rhs.Length);
            return lhs;
        }

        /// <summary>
        /// Appends the whole char array to lhs in place, with the same shared-instance result as
        /// the string operator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UString operator +(UString lhs, char[] rhs)
        {
            lhs.Set(rhs, 0, lhs.Length, rhs.Length);
            return lhs;
        }

        /// <summary>
        /// Appends one character to lhs in place and returns lhs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static UString operator +(UString lhs, char rhs)
        {
            lhs.Set(rhs, lhs.Length);
            return lhs;
        }

        /// <summary>
        /// The getter reads the backing string directly. The setter writes through Set, overwriting
        /// the character at index.
        /// </summary>
        public char this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return UnsafeText[index];
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                Set(value, index);
            }
        }

        /// <summary>
        /// Returns the backing string as is, not cut to Length, unlike ToString.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static implicit operator string(UString exists)
        {
            return exists.UnsafeText;
        }

        /// <summary>
        /// Returns a new string holding only the first Length characters of the backing string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return UnsafeText.Substring(0, Length);
        }

        /// <summary>
        /// Runs once before the type is first used, so newLine and the cached Type fields are set
        /// before any comparison in _setObject or _cntObject.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static UString()
        {
            newLine = System.Environment.NewLine;

            T_BOOL = typeof(bool);
            T_STRING = typeof(string);
            T_CHAR = typeof(char);
            T_CHARARRAY = typeof(char[]);
            T_BYTE = typeof(byte);
            T_SHORT = typeof(short);
            T_INT = typeof(int);
            T_LONG = typeof(long);
            T_FLOAT = typeof(float);
            T_DOUBLE = typeof(double);
            T_DECIMAL = typeof(decimal);
            T_USHORT = typeof(ushort);
            T_UINT = typeof(uint);
            T_ULONG = typeof(ulong);
            T_SBYTE = typeof(sbyte);
        }
    }


}
