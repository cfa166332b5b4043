/*
 * Encodes a range of a UString's characters into a stream through one shared 1024-byte buffer,
 * slice by slice, under a lock on that buffer. Slices stop before a trailing high surrogate so
 * surrogate pairs are encoded together.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Runtime.CompilerServices;

namespace Common
{
    public static class UStringStreamExtensions
    {
        static byte[] sharedBuffer = new byte[1024];
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Write(this System.IO.Stream stream, UString text, int offset = 0, int length = -1, System.Text.Encoding enc = null)
        {
            // A length of -1 means from offset to the end of the text.
            if (length == -1)
                length = text.Length - offset;
            enc = enc ?? System.Text.Encoding.UTF8;

            lock (sharedBuffer)
            {
                // For UTF8, GetMaxByteCount(1024) is 3075, so 3075/1024 gives 3 bytes per char and
                // 1024/3 gives 341 chars per slice.
                var maxChar = sharedBuffer.Length / (enc.GetMaxByteCount(sharedBuffer.Length) / sharedBuffer.Length);
                var end = offset + length;
                while (offset < end)
                {
                    var sliceLength = Math.Min(maxChar, end - offset);
                    if (sliceLength > 1 && sliceLength < end - offset && char.IsHighSurrogate(text.UnsafeText[offset + sliceLength - 1]))
                        sliceLength--;
                    offset += sliceLength;

                    sliceLength = enc.GetBytes(text.UnsafeText, offset - sliceLength, sliceLength, sharedBuffer, 0);
                    stream.Write(sharedBuffer, 0, sliceLength);
                }
            }
        }
    }
}
