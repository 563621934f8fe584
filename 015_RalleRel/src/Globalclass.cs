/*
 * Frames messages as a 12-byte header of three 32-bit integers (payload length, message type,
 * file-data flag) followed by the payload, and parses such frames back. ToByte and ByteToByte
 * build frames from text or raw bytes, GeneratePacketHeader builds a header alone, and
 * GetPacketHeader and ToData read them back. WriteLog and WriteMLog append timestamped lines to
 * text files and swallow any I/O error. rkEncrypt and rkDecrypt substitute characters by shifting
 * their positions within a key string, using one random offset per call.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace RalleRel
{
    public class Globalclass
    {
        /// <summary>
        /// Key alphabet for rkEncrypt and rkDecrypt; characters not found in it pass through those
        /// methods unchanged.
        /// </summary>
        public static string enKey = "031VZUQPMLHJGDEB8A6YXTWSONKFC4R2I975";    

      /// <summary>
      /// Appends to a file named relative to the application's startup folder; any exception is
      /// discarded, so a logging failure never reaches the caller.
      /// </summary>
      public static void WriteLog(string ldata, string flname)
      {
         try
         {
            using (StreamWriter writer = System.IO.File.AppendText(Application.StartupPath+"\\"+flname))
            {
               writer.WriteLine(ldata + " [ " + System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ]");
               writer.Close();
            }
         }
         catch (Exception) { }
      }

      /// <summary>
      /// Same as WriteLog, but flname is used as given, as an absolute or
      /// working-directory-relative path.
      /// </summary>
      public static void WriteMLog(string ldata, string flname)
      {
         try
         {
            using (StreamWriter writer = System.IO.File.AppendText(flname))
            {
               writer.WriteLine(ldata + " [ " + System.DateTime.Now.ToString("dd/MM/yyyy hh:mm:ss") + " ]");
               writer.Close();
            }
         }
         catch (Exception) { }
      }

        /// <summary>
        /// Produces exactly 12 bytes in BitConverter's machine byte order, matching the layout that
        /// GetPacketHeader and ToData read.
        /// </summary>
        public static byte[] GeneratePacketHeader(int dLen, int msgType,int IsFileData)
        {
            List<byte> b = new List<byte>();
            b.AddRange(BitConverter.GetBytes(dLen));
            b.AddRange(BitConverter.GetBytes(msgType));
            b.AddRange(BitConverter.GetBytes(IsFileData));
            return b.ToArray();
        }
        /// <summary>
        /// Needs at least 12 bytes, otherwise BitConverter throws; returns length, message type and
        /// file flag in that order.
        /// </summary>
        public static int[] GetPacketHeader(byte[] data)
        {
            int[] b=new int[3];
            b[0] = BitConverter.ToInt32(data, 0);
            b[1] = BitConverter.ToInt32(data, 4);
            b[2] = BitConverter.ToInt32(data, 8);
            return b;
        }
        public static byte[] ToByte(string data, int msgType,int filedata)
        {
            //get length of data in bytes
            List<byte> b = new List<byte>();

            if (data != null)
            {
                // The length field counts encoded bytes, not characters, so it matches the payload
                // appended below; for example, "hi" with type 1 gives a 14-byte frame whose length
                // field is 2.
                b.AddRange(BitConverter.GetBytes(Encoding.Default.GetByteCount(data)));  
                b.AddRange(BitConverter.GetBytes(msgType));
                b.AddRange(BitConverter.GetBytes(filedata));  
            }
            else
            {
                // A null string yields only a 4-byte zero length with no type or flag fields.
                b.AddRange(BitConverter.GetBytes(0));
            }

            //append the actual data
            if (data != null)
                b.AddRange(Encoding.Default.GetBytes(data));
            return b.ToArray();
        }
        /// <summary>
        /// dataLen is written as given and the whole data array is appended, so callers must pass
        /// the array's real payload length for ToData to read it correctly.
        /// </summary>
        public static byte[] ByteToByte(byte[] data, int msgType, int filedata, int dataLen)
        {
            //get length of data in bytes
            List<byte> b = new List<byte>();

            if (data != null)
            {
                b.AddRange(BitConverter.GetBytes(dataLen ));
                b.AddRange(BitConverter.GetBytes(msgType));
                b.AddRange(BitConverter.GetBytes(filedata));  
                b.AddRange(data); 
            }
            else
            {
                b.AddRange(BitConverter.GetBytes(0));
            }

             
            return b.ToArray();             
        }

        /// <summary>
        /// Returns {length, type, file flag, payload}; a length of zero or less leaves the defaults
        /// {0, 0, 0, ""}.
        /// </summary>
        public static object[] ToData(byte[] data)
        {
            object[] rData = new object[4];
            rData[0] = 0;
            rData[1] = 0;
            rData[2] = 0;
            rData[3] = "";
            //get length of data
            int len = BitConverter.ToInt32(data, 0);
            if (len > 0)
            {
                rData[0] = len;
                int dType = BitConverter.ToInt32(data, 4);
                rData[1] = dType;
                // Type 0 is always read as text and its flag is reported as 0 even if the header
                // holds another value.
                if (dType == 0)
                {
                    rData[2] = 0;
                    // Reads len bytes from offset 12, so data must hold at least 12 + len bytes or
                    // this call throws, and ToData does not catch it.
                    rData[3] = Encoding.Default.GetString(data, 12, len);
                }
                else
                {
                    int fData = BitConverter.ToInt32(data, 8);
                    rData[2] = fData;
                    if (fData == 0)
                    {
                        rData[3] = Encoding.Default.GetString(data, 12, len);
                    }
                    else
                    {
                        // A nonzero flag returns the payload as a new byte array instead of a
                        // string.
                        rData[3] = new byte[len];
                        Buffer.BlockCopy(data, 12, (byte[])rData[3], 0, len);
                    }
                }
            }

            return rData;
        }


        #region user define encrypt

        public static string rkEncrypt(string cString, string cEncrKey)
        {
            try
            {
                string returnString = "";
                int randNumber;
                int keyLength = cEncrKey.Length;
                int codeIndex;

                Random rnd = new Random();
                // Picks a random offset in the range 0 to keyLength - 1, retrying while the key
                // has a space at that position; an empty key throws here and the method returns
                // "".
                do
                {
                    randNumber = rnd.Next(0, keyLength);

                    if (randNumber > cEncrKey.Length)
                    {
                        randNumber = randNumber % keyLength + 1;
                    }
                } while (cEncrKey[randNumber] == ' ');

                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString[i]) < 0)
                    {
                        returnString += cString[i];
                        continue;
                    }

                    // Each position shifts by the offset plus its own index, modulo the key
                    // length: with key "ABCD", offset 1 and input "BA", 'B' gives index 2 ('C')
                    // and 'A' gives (0+1+1)%4 = 2 ('C').
                    codeIndex = (cEncrKey.IndexOf(cString[i]) + randNumber + i) % keyLength;
                    if (codeIndex < 0)
                    {
                        codeIndex = keyLength - 1;
                    }

                    returnString += cEncrKey[codeIndex];

                }

                // The key character at the offset is appended as the last character, so the
                // example above becomes "CCB".
                returnString += cEncrKey[randNumber];

                return returnString;
            }
            catch
            {
                return "";
            }
        }

        public static string rkDecrypt(string cString, string cEncrKey)
        {
            try
            {
                string returnString = "";
                int randNumber;
                int keyLength = cEncrKey.Length;
                int codeIndex;

                // Takes the offset from the last character's key position plus one and then
                // removes that character; an empty input throws and yields "".
                randNumber = cEncrKey.IndexOf(cString[cString.Length - 1]) + 1;
                cString = cString.Substring(0, cString.Length - 1);

                for (int i = 0; i < cString.Length; i++)
                {
                    if (cEncrKey.IndexOf(cString.Substring(i, 1)) < 0)
                    {
                        returnString += cString.Substring(i, 1);
                        continue;
                    }

                    codeIndex = cEncrKey.IndexOf(cString[i]);
                    // Subtracts the index, the recovered offset and one more, then the loop below
                    // adds the key length until the index is no longer negative.
                    codeIndex = codeIndex - i - randNumber;
                    codeIndex--;

                    while (codeIndex < 0)
                    {
                        codeIndex += keyLength;
                    }

                    returnString += cEncrKey.Substring(codeIndex, 1);

                }

                return returnString;
            }
            catch
            {
                return "";
            }
        }
        #endregion
    }
}
