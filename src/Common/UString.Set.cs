// The part of UString (UString.cs) that its own members call but that was missing: the capacity constructor, the
// Set writers that copy into the backing text in place (growing it when a write goes past the capacity), the
// string writer and the formatting path behind the AppendFormat overloads.
using System.Runtime.CompilerServices;

namespace Common
{
    public partial class UString
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UString(int capacity)
        {
            Capacity = capacity;
            UnsafeText = new string('\0', capacity);
        }

        /// <summary>
        /// Copies length characters of src, from srcOffset, to offset in this text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public unsafe void Set(string src, int srcOffset, int offset, int length)
        {
            Reserve(offset + length);
            fixed (char* text = UnsafeText)
            fixed (char* s = src)
                _set(text, s, offset, srcOffset, length);
            Written(offset + length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public unsafe void Set(char[] src, int srcOffset, int offset, int length)
        {
            Reserve(offset + length);
            fixed (char* text = UnsafeText)
            fixed (char* s = src)
                _set(text, s, offset, srcOffset, length);
            Written(offset + length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public unsafe void Set(char c, int offset)
        {
            Reserve(offset + 1);
            fixed (char* text = UnsafeText)
                _set(text, c, offset);
            Written(offset + 1);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private unsafe int _set(char* text, string srcTxt, int offset, int length)
        {
            fixed (char* s = srcTxt)
                return _set(text, s, offset, length);
        }

        /// <summary>
        /// Replaces each {n} of fmtText with args[n]; {{ and }} write a single brace. An item with an
        /// alignment or a format string ({0,5} or {0:N2}) is written as string.Format gives it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public unsafe UString AppendFormat(string fmtText, ref StructArray<System.Object> args)
        {
            int i = 0;
            while (i < fmtText.Length)
            {
                char c = fmtText[i];
                if ((c == '{' || c == '}') && i + 1 < fmtText.Length && fmtText[i + 1] == c)
                {
                    Append(c);
                    i += 2;
                    continue;
                }
                if (c != '{')
                {
                    Append(c);
                    i++;
                    continue;
                }

                int end = fmtText.IndexOf('}', i);
                if (end < 0)
                    throw new System.FormatException(fmtText);
                string item = fmtText.Substring(i + 1, end - i - 1);
                int cut = item.IndexOfAny(new char[] { ',', ':' });
                int index = int.Parse(cut < 0 ? item : item.Substring(0, cut));
                object arg = args[index];
                if (cut >= 0)
                {
                    Append(string.Format("{0" + item.Substring(cut) + "}", arg));
                }
                else
                {
                    int at = Length;
                    Reserve(at + _cntObject(arg));
                    fixed (char* text = UnsafeText)
                        Written(at + _setObject(text, arg, at));
                }
                i = end + 1;
            }
            return this;
        }

        /// <summary>
        /// Grows the backing text to hold at least size characters, keeping what is written.
        /// </summary>
        private void Reserve(int size)
        {
            if (size <= Capacity)
                return;
            int capacity = System.Math.Max(size, Capacity * 2);
            UnsafeText = UnsafeText.Substring(0, Length) + new string('\0', capacity - Length);
            Capacity = capacity;
        }

        private void Written(int end)
        {
            if (end > Length)
                Length = end;
        }
    }
}
