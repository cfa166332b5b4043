/*
 * Builds and reads a binary packet of at most 1024 payload bytes, framed on the wire as a 20-byte
 * SHA-1 hash of the payload followed by the payload. To send, values are appended through the
 * typed properties or SetParam, each one advancing curPos, and MSG then gives the framed bytes. To
 * receive, bytes go to Parse or the MSG setter, which copy the payload, set maxPos and set
 * isAvaliable when the hash matches. MoveToFirst or MoveToDataFirst must come before values are
 * read back, in the order they were written.
 */
using System;
using System.Net;

namespace GameLib
{
   public class NetMessage
   {
      public const int MAX_BUFFER_SIZE = 1024;
      public const int HASH_SIZE = 20;
      public const int SENDER_SIZE = 8;
      public const int INT8_LENGTH = 1;
      public const int INT16_LENGTH = 2;
      public const int INT32_LENGTH = 4;
      public const int INT64_LENGTH = 8;
      public const int FLOAT_LENGTH = 4;
      public const int DOUBLE_LENGTH = 4;
      public byte[] buffer;
      /// <summary>
      /// Read/write cursor into buffer; every typed getter and setter advances it by the size of
      /// its value.
      /// </summary>
      private int curPos;
      /// <summary>
      /// Payload length of the last received message; stays 0 while a message is being built, so
      /// Length falls back to curPos.
      /// </summary>
      private int maxPos;
      public bool isAvaliable;
      public long sender;
      public IPEndPoint endPoint;

      public NetMessage()
      {
         buffer = new byte[1024];
      }

      public NetMessage Parse(byte[] pBytes)
      {
         // Packets of 20 bytes or fewer have no payload after the hash and are marked unavailable.
         if (pBytes.Length > 20)
         {
            byte[] numArray = new byte[20];
            Buffer.BlockCopy(pBytes, 0, numArray, 0, 20);
            // A 1100-byte packet leaves 1080 payload bytes, which are clamped to 1024, and that
            // becomes maxPos.
            Buffer.BlockCopy(pBytes, 20, buffer, 0, maxPos = UnityEngine.Mathf.Clamp(pBytes.Length - 20, 0, 1024));
            isAvaliable = BytesEqual(numArray, HASH);
         }
         else
            isAvaliable = false;
         return this;
      }

      public void MoveToFirst()
      {
         curPos = 0;
      }

      /// <summary>
      /// Expects the payload to start with an 8-byte sender id and then a length-prefixed string;
      /// stores the id in sender, returns the string and leaves curPos after it.
      /// </summary>
      public string MoveToDataFirst()
      {
         MoveToFirst();
         sender = Int64;
         return String;
      }

      private bool BytesEqual(byte[] pSrc, byte[] pTar)
      {
         for (int index = 0; index < pSrc.Length; ++index)
         {
            if (pSrc[index] != pTar[index])
               return false;
         }
         return pSrc.Length == pTar.Length;
      }

      /// <summary>
      /// Appends only when the whole array fits within 1024 bytes; otherwise nothing is written and
      /// the returned position is unchanged.
      /// </summary>
      public int SetBytes(byte[] pBytes)
      {
         if (curPos + pBytes.Length <= 1024)
         {
            Buffer.BlockCopy(pBytes, 0, buffer, curPos, pBytes.Length);
            curPos += pBytes.Length;
         }
         return curPos;
      }

      /// <summary>
      /// Always returns a pCount-byte array, which is filled and advances curPos only when the read
      /// stays within maxPos; otherwise it stays zeroed.
      /// </summary>
      public byte[] GetBytes(int pCount)
      {
         byte[] dst = new byte[pCount];
         if (curPos + pCount <= maxPos)
         {
            Buffer.BlockCopy(buffer, curPos, dst, 0, pCount);
            curPos += pCount;
         }
         return dst;
      }

      /// <summary>
      /// Dispatches on the exact runtime type, so any type not listed writes nothing.
      /// </summary>
      public NetMessage SetParam(object pObject)
      {
         if (pObject.GetType() == typeof (bool))
            Boolean = (bool) pObject;
         else if (pObject.GetType() == typeof (byte))
            UInt8 = (byte) pObject;
         else if (pObject.GetType() == typeof (short))
            Int16 = (short) pObject;
         else if (pObject.GetType() == typeof (int))
            Int32 = (int) pObject;
         else if (pObject.GetType() == typeof (long))
            Int64 = (long) pObject;
         else if (pObject.GetType() == typeof (float))
            Float = (float) pObject;
         else if (pObject.GetType() == typeof (double))
            Double = (double) pObject;
         else if (pObject.GetType() == typeof (string))
            String = (string) pObject;
         return this;
      }

      public T GetParam<T>()
      {
         object obj = null;
         if (typeof (T) == typeof (byte))
            obj = UInt8;
         else if (typeof (T) == typeof (short))
            obj = Int16;
         else if (typeof (T) == typeof (int))
            obj = Int32;
         else if (typeof (T) == typeof (long))
            obj = Int64;
         else if (typeof (T) == typeof (float))
            obj = Float;
         else if (typeof (T) == typeof (double))
            obj = Double;
         else if (typeof (T) == typeof (string))
            obj = String;
         else if (typeof (T) == typeof (bool))
            obj = Boolean;
         return (T) obj;
      }

      public bool Boolean
      {
         get
         {
            // Reads at the current position and then moves curPos past the value; the other
            // getters follow the same pattern with their own widths.
            return BitConverter.ToBoolean(buffer, (curPos = curPos + 1) - 1);
         }
         set
         {
            SetBytes(BitConverter.GetBytes(value));
         }
      }

      public byte UInt8
      {
         get
         {
            return buffer[(curPos = curPos + 1) - 1];
         }
         set
         {
            SetBytes(new byte[1]
            {
               value
            });
         }
      }

      public short Int16
      {
         get
         {
            return BitConverter.ToInt16(buffer, (curPos = curPos + 2) - 2);
         }
         set
         {
            SetBytes(BitConverter.GetBytes(value));
         }
      }

      public int Int32
      {
         get
         {
            return BitConverter.ToInt32(buffer, (curPos = curPos + 4) - 4);
         }
         set
         {
            SetBytes(BitConverter.GetBytes(value));
         }
      }

      public long Int64
      {
         get
         {
            return BitConverter.ToInt64(buffer, (curPos = curPos + 8) - 8);
         }
         set
         {
            SetBytes(BitConverter.GetBytes(value));
         }
      }

      public float Float
      {
         get
         {
            return BitConverter.ToSingle(buffer, (curPos = curPos + 4) - 4);
         }
         set
         {
            SetBytes(BitConverter.GetBytes(value));
         }
      }

      public double Double
      {
         get
         {
            return BitConverter.ToDouble(buffer, (curPos = curPos + 8) - 8);
         }
         set
         {
            SetBytes(BitConverter.GetBytes(value));
         }
      }

      public string String
      {
         get
         {
            // Strings are stored as a one-byte length prefix followed by that many UTF-8 bytes.
            int count = UInt8;
            return global::System.Text.Encoding.UTF8.GetString(GetBytes(count), 0, count);
         }
         set
         {
            byte[] bytes = global::System.Text.Encoding.UTF8.GetBytes(value);
            // An encoding longer than 255 bytes cannot fit the one-byte prefix, so it is cut back
            // to a character boundary.
            if (bytes.Length > 255)
            {
               int count = 255;
               // Steps back over UTF-8 continuation bytes so the cut falls before a lead byte; if
               // byte 255 is itself a lead byte, the first 255 bytes are kept.
               while ((bytes[count] & 0xC0) == 0x80)
                  --count;
               Array.Resize(ref bytes, count);
            }
            UInt8 = (byte) bytes.Length;
            SetBytes(bytes);
         }
      }

      public byte[] HASH
      {
         get
         {
            return global::System.Security.Cryptography.SHA1.Create().ComputeHash(buffer, 0, Length);
         }
      }

      public int Length
      {
         get
         {
            // A received message hashes its whole received payload, while a message being built
            // hashes what has been written so far.
            return maxPos <= 0 ? curPos : maxPos;
         }
      }

      public byte[] MSG
      {
         get
         {
            // Ten written bytes give a 30-byte message: the hash and then the payload.
            byte[] dst = new byte[20 + curPos];
            Buffer.BlockCopy(HASH, 0, dst, 0, 20);
            Buffer.BlockCopy(buffer, 0, dst, 20, curPos);
            return dst;
         }
         set
         {
            // Unlike Parse, exactly 20 bytes is accepted here and gives an empty payload.
            if (value.Length < 20)
            {
               isAvaliable = false;
               return;
            }
            byte[] numArray = new byte[20];
            Buffer.BlockCopy(value, 0, numArray, 0, 20);
            Buffer.BlockCopy(value, 20, buffer, 0, maxPos = UnityEngine.Mathf.Clamp(value.Length - 20, 0, 1024));
            isAvaliable = BytesEqual(numArray, HASH);
         }
      }
   }
}
