using System;

namespace GarveRen
{
    /// <summary>
    /// Substitution over the key's own characters with a shift that grows by one per position;
    /// characters missing from the key pass through unchanged, and the output is one character
    /// longer than the input.
    /// </summary>
    public class EncryptionHandler
    {
        public static string EncDecKey = "ENCRYPTION_KEY_PLACEHOLDER";
        /// <summary>
        /// Encrypts a string
        /// </summary>
        /// <param name="data">The string to encrypt</param>
        /// <param name="cEncrKey">The cipher key for encoding</param>
        /// <returns>String</returns>
        
        public static string Encrypt(string data, string cEncrKey)
        {

            try
            {
                string cEncrData = "";
                int escalaPos = 1;
                int cPos;
                int cKeyLength = cEncrKey.Length; //Contains the length of the encryption KEY

                Random fRnd = new Random(); //Define fractional rendomizer object
                while (true)
                {
                    // Next's upper bound is exclusive, so cPos is 1 to length-1; an empty key
                    // makes Next throw and Encrypt returns "".
                    cPos = fRnd.Next(1, cKeyLength);  //Set up a randome number between 1 and the length of the encryption KEY
                    if(cPos != 92)
                    {
                        if (cPos > cEncrKey.Length)  // Make Sure the value doesn't overflow the KEY length
                        {
                            cPos = (cPos % cKeyLength) + 1;
                        }
                        if (cEncrKey.Substring(cPos - 1, 1) != " ")
                            break;
                    }
                }

                char[] Data = data.ToCharArray();
                foreach (char c in Data)
                {
                    // Position of the data character in the encryption KEY
                    if (cEncrKey.IndexOf(c) < 0)
                        cEncrData += c.ToString();
                    else
                    {
                        // One-based rotation: key length 10, index 2, cPos 3, escalaPos 1 gives 7,
                        // i.e. key[6]; 0 wraps to the last key character.
                        int key = (cEncrKey.IndexOf(c) + 1 + cPos + escalaPos) % cEncrKey.Length;
                        if (key == 0)
                            key = cEncrKey.Length;
                        cEncrData += cEncrKey.Substring(key - 1, 1);
                    }
                    // Advances for pass-through characters too, so Decrypt's index i must stay
                    // aligned with escalaPos - 1.
                    escalaPos++;
                }
                // The shift character is appended so Decrypt can recover cPos from the last
                // character.
                cEncrData += cEncrKey.Substring(cPos - 1, 1);

                return cEncrData;
            }
            catch (Exception ex)
            {
                // Failures yield "", while Decrypt yields " ", so callers must check each
                // differently.
                return "";

            }
        }
        /// <summary>
        /// Decrypts a string
        /// </summary>
        /// <param name="data">The string to decrypt</param>
        /// <param name="cEncrKey">The cipher key for encoding</param>
        /// <returns>String</returns>
        public static string Decrypt(string data, string cEncrKey)
        {
            try
            {
                string cEncrData = "";
                int fCodedPosition;
                int j, cPos;
                int cKeyLength = cEncrKey.Length; //Contains the length of the encryption KEY

                // cPos = position of the first recoaded letter in the encryption KEY
                cPos = cEncrKey.IndexOf(data[data.Length - 1]) + 1;
                data = data.Substring(0, data.Length - 1);

                for (int i = 0; i < data.Length; i++)
                {
                    // position of the data character in the encryption KEY
                    if (cEncrKey.IndexOf(data.Substring(i, 1)) < 0)
                        cEncrData += data.Substring(i, 1);
                    else
                    {
                        fCodedPosition = cEncrKey.IndexOf(data[i]);
                        // Inverse of Encrypt's rotation, with i standing for escalaPos - 1; round
                        // trips need distinct key characters because IndexOf finds the first
                        // match.
                        j = fCodedPosition - i - cPos;
                        j--;
                        // Only subtraction happens above, so j needs wrapping upward only.
                        while (j < 0)
                        {
                            j = j + cKeyLength;
                        }
                        cEncrData += cEncrKey.Substring(j, 1);

                    }
                }
                return cEncrData;
            }
            catch (Exception ex)
            {
                return " ";
            }
        }
    }
}
