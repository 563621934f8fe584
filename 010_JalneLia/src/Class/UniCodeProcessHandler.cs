/*
 * Turns a string into Unicode text by first reducing each character to its single-byte
 * Windows-1252 value (GetCharAscii), then scanning those values left to right in
 * ConvertUniCodeChar, which looks most of them up in chrMap, a table of UTF-16 little-endian byte
 * sequences filled once by the constructor. The scan is not one-to-one: fixed multi-value patterns
 * are matched first and collapse into one output sequence, and in most branches a trailing 217
 * causes chrMap[227] to be written before the base value. Values in HalfChar get chrMap[256]
 * appended unless 219 follows them. Value 220 is held in a pending variable and, if written at
 * all, comes out after a later character, so output order differs from input order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace JalneLia.Class
{
    /// <summary>
    /// Holds one lookup table and two value sets, all set up per instance by the constructor;
    /// nothing in this class changes them afterward, so an instance can run ConvertUniCodeChar as
    /// soon as it is constructed.
    /// </summary>
    public class UniCodeProcessHandler
    {
        /// <summary>
        /// Maps a Windows-1252 byte value, plus the extra key 256, to the UTF-16 little-endian
        /// bytes to append. Encoding.Unicode turns each pair of bytes into one char, so a six-byte
        /// entry such as chrMap[145] yields three chars.
        /// </summary>
        Dictionary<int, byte[]> chrMap = new Dictionary<int, byte[]>();

        /// <summary>
        /// Values that get chrMap[256] after their own sequence when no 219 follows, and that take
        /// the HalfChar branches for 217 and 219 patterns; every value listed has a chrMap entry,
        /// which those branches need because they index chrMap without ContainsKey.
        /// </summary>
        int[] HalfChar = { 147, 148, 149, 150, 152, 154, 168, 169, 170, 171, 172, 181, 182, 183, 184, 188, 189, 190, 191, 197, 200, 201, 202, 204, 205, 223 };
        /// <summary>
        /// Values after which a pending 220 stays held back instead of being written; 154 is the
        /// only one also in HalfChar. For [220, 185, 66], 185 is written, 220 stays pending, and
        /// chrMap[220] follows 66.
        /// </summary>
        int[] ExtraHalfChar = { 154, 159, 176, 185, 195, 198, 206, 207, 210, 227 };
        public UniCodeProcessHandler()
        {
            // The table must be complete before any ConvertUniCodeChar call, since that method
            // indexes chrMap directly and a missing key throws KeyNotFoundException.
            FillCharacterMapping();

        }

        private void FillCharacterMapping()
        {
            // Keys must stay unique: Dictionary.Add throws ArgumentException on a repeated key,
            // which would make the constructor fail. Keys 0x30–0x39 are the ASCII digit codes, so
            // digits are converted as well.
            chrMap.Add(0x30, new byte[] { 0xE6, 0x0A }); // 48 = 0
            chrMap.Add(0x31, new byte[] { 0xE7, 0x0A }); // 49 = 1
            chrMap.Add(0x32, new byte[] { 0xE8, 0x0A }); // 50 = 2
            chrMap.Add(0x33, new byte[] { 0xE9, 0x0A }); // 51 = 3
            chrMap.Add(0x34, new byte[] { 0xEA, 0x0A }); // 52 = 4
            chrMap.Add(0x35, new byte[] { 0xEB, 0x0A }); // 53 = 5
            chrMap.Add(0x36, new byte[] { 0xEC, 0x0A }); // 54 = 6
            chrMap.Add(0x37, new byte[] { 0xED, 0x0A }); // 55 = 7
            chrMap.Add(0x38, new byte[] { 0xEE, 0x0A }); // 56 = 8
            chrMap.Add(0x39, new byte[] { 0xEF, 0x0A }); // 57 = 9
            chrMap.Add(0x85, new byte[] { 0x85, 0x0A }); // 133 = ..
            chrMap.Add(0x86, new byte[] { 0x87, 0x0A }); // 134
            chrMap.Add(0x88, new byte[] { 0x88, 0x0A }); // 136
            chrMap.Add(0x8A, new byte[] { 0x89, 0x0A }); // 138
            chrMap.Add(0x8C, new byte[] { 0x8A, 0x0A }); // 140
            chrMap.Add(0xDE, new byte[] { 0x8B, 0x0A }); // 222
            chrMap.Add(0xF4, new byte[] { 0x95, 0x0A }); // 244
            chrMap.Add(0x91, new byte[] { 0x95, 0x0A, 0xCD, 0x0A, 0x95, 0x0A }); // 145  [245+205+245]
            chrMap.Add(0x92, new byte[] { 0x95, 0x0A, 0xCD, 0x0A, 0xB0, 0x0A }); // 146  [245+205+248]
            chrMap.Add(0x93, new byte[] { 0x95, 0x0A, 0xCD, 0x0A, 0xB7, 0x0A }); // 147  [245+205+232]
            chrMap.Add(0x94, new byte[] { 0x96, 0x0A }); // 148
            chrMap.Add(0x95, new byte[] { 0x97, 0x0A }); // 149
            chrMap.Add(0x96, new byte[] { 0x98, 0x0A }); // 150
            chrMap.Add(0x98, new byte[] { 0x9A, 0x0A }); // 152
            chrMap.Add(0x99, new byte[] { 0x9B, 0x0A }); // 153
            chrMap.Add(0x9B, new byte[] { 0x9C, 0x0A }); // 155
            chrMap.Add(0x9C, new byte[] { 0x9C, 0x0A, 0xC0, 0x0A }); // 156 [252+192]
            chrMap.Add(0x9A, new byte[] { 0x9C, 0x0A, 0xCD, 0x0A }); // 154 [252+205]
            chrMap.Add(0xDF, new byte[] { 0x9C, 0x0A, 0xCD, 0x0A, 0x9E, 0x0A }); // 223
            chrMap.Add(0xA1, new byte[] { 0x9D, 0x0A }); // 161
            chrMap.Add(0xA2, new byte[] { 0x9D, 0x0A, 0xC3, 0x0A }); // 162    [253+195]
            chrMap.Add(0x9F, new byte[] { 0x9D, 0x0A, 0xCD, 0x0A }); // 159    [253+205]
            chrMap.Add(0xA4, new byte[] { 0x9F, 0x0A }); // 164
            chrMap.Add(0xA5, new byte[] { 0xA0, 0x0A }); // 165
            chrMap.Add(0xA6, new byte[] { 0xA1, 0x0A }); // 166
            chrMap.Add(0xCE, new byte[] { 0xA1, 0x0A, 0xCD, 0x0A }); // 206    [161+205]
            chrMap.Add(0xA7, new byte[] { 0xA2, 0x0A }); // 167
            chrMap.Add(0xC3, new byte[] { 0xA2, 0x0A, 0xCD, 0x0A }); // 195    [162+205]
            chrMap.Add(0xA8, new byte[] { 0xA3, 0x0A }); //168
            chrMap.Add(0xA9, new byte[] { 0xA4, 0x0A }); // 169
            chrMap.Add(0xAA, new byte[] { 0xA4, 0x0A, 0xCD, 0x0A, 0xB0, 0x0A }); // 170   [164+205+248]
            chrMap.Add(0xAB, new byte[] { 0xA4, 0x0A, 0xCD, 0x0A, 0xA4, 0x0A }); // 171   [164+205+164]
            chrMap.Add(0xAC, new byte[] { 0xA5, 0x0A }); // 172
            chrMap.Add(0xB0, new byte[] { 0xA6, 0x0A, 0xCD, 0x0A }); // 176   [166+205]
            chrMap.Add(0xFB, new byte[] { 0xA6, 0x0A }); // 251
            chrMap.Add(0xAD, new byte[] { 0xA6, 0x0A }); // 173
            chrMap.Add(0xAF, new byte[] { 0xA6, 0x0A, 0xCD, 0x0A, 0xAE, 0x0A }); // 175 [166+205+174]
            chrMap.Add(0xAE, new byte[] { 0xA6, 0x0A, 0xCD, 0x0A, 0xB5, 0x0A }); // 174 [166+205+181]
            chrMap.Add(0xB3, new byte[] { 0xA6, 0x0A, 0xCD, 0x0A, 0xA8, 0x0A }); // 179 [166+205+168]
            chrMap.Add(0xB1, new byte[] { 0xA6, 0x0A, 0xCD, 0x0A, 0x98, 0x0A }); // 177 [166+205+152]
            chrMap.Add(0xB5, new byte[] { 0xA7, 0x0A }); //181
            chrMap.Add(0xB6, new byte[] { 0xA8, 0x0A }); // 182
            chrMap.Add(0xB7, new byte[] { 0xA8, 0x0A, 0xCD, 0x0A, 0xA8, 0x0A }); // 183      [168+205+168]
            chrMap.Add(0xB8, new byte[] { 0xAA, 0x0A }); // 184
            chrMap.Add(0xBA, new byte[] { 0xAB, 0x0A }); // 186
            chrMap.Add(0xB9, new byte[] { 0xAB, 0x0A }); // 185
            chrMap.Add(0xBB, new byte[] { 0xAB, 0x0A, 0xCD, 0x0A, 0xB0, 0x0A }); // 187          [171+205+248]
            chrMap.Add(0xBC, new byte[] { 0xAC, 0x0A }); // 188
            chrMap.Add(0xBD, new byte[] { 0xAD, 0x0A }); // 189
            chrMap.Add(0xBE, new byte[] { 0xAE, 0x0A }); // 190
            chrMap.Add(0xBF, new byte[] { 0xAF, 0x0A }); // 191
            chrMap.Add(0xC0, new byte[] { 0xAF, 0x0A }); // 192
            chrMap.Add(0xC1, new byte[] { 0xB0, 0x0A }); // 193
            chrMap.Add(0xE3, new byte[] { 0xB0, 0x0A, 0xCD, 0x0A }); // 227    [176+205]
            chrMap.Add(0xC2, new byte[] { 0xB0, 0x0A, 0xC1, 0x0A }); // 194    [176+193]
            chrMap.Add(0xC4, new byte[] { 0xB0, 0x0A, 0xC2, 0x0A }); // 196    [176+194]
            chrMap.Add(0xC5, new byte[] { 0xB2, 0x0A }); // 197
            chrMap.Add(0xC7, new byte[] { 0xB3, 0x0A }); // 199
            chrMap.Add(0xC6, new byte[] { 0xB3, 0x0A, 0xCD, 0x0A }); // 198    [179+205]
            chrMap.Add(0xC8, new byte[] { 0xB5, 0x0A }); //200
            chrMap.Add(0xC9, new byte[] { 0xB6, 0x0A }); //201
            chrMap.Add(0xCA, new byte[] { 0xB6, 0x0A }); // 202
            chrMap.Add(0xCB, new byte[] { 0xB6, 0x0A, 0xCD, 0x0A }); // 203    [182+205]
            chrMap.Add(0xCC, new byte[] { 0xB7, 0x0A }); // 204
            chrMap.Add(0xCD, new byte[] { 0xB8, 0x0A }); // 205
            chrMap.Add(0xD0, new byte[] { 0xB9, 0x0A }); // 208
            chrMap.Add(0xCF, new byte[] { 0xB9, 0x0A, 0xCD, 0x0A }); // 207    [185+205]
            chrMap.Add(0xD3, new byte[] { 0xB9, 0x0A, 0xCD, 0x0A, 0xAE, 0x0A }); // 211 [185+205+174]
            chrMap.Add(0xD4, new byte[] { 0xB9, 0x0A, 0xCD, 0x0A, 0xAF, 0x0A }); // 212 [185+205+175]
            chrMap.Add(0xD2, new byte[] { 0xB9, 0x0A, 0xCD, 0x0A, 0xAF, 0x0A, 0xCD, 0x0A }); // 210 [185+205+175+205]
            chrMap.Add(0xD1, new byte[] { 0xB9, 0x0A, 0xCD, 0x0A, 0xB0, 0x0A }); // 209 [185+205+248]
            // 256 is beyond any byte value, so GetCharAscii never produces it; this entry is
            // reached only through the explicit chrMap[256] lookups in ConvertUniCodeChar.
            chrMap.Add(0x100, new byte[] { 0xCD, 0x0A }); // 256  /
            chrMap.Add(0xDB, new byte[] { 0xBE, 0x0A }); // 219
            chrMap.Add(0xE9, new byte[] { 0xC7, 0x0A }); // 233
            chrMap.Add(0xEA, new byte[] { 0xC7, 0x0A, 0x82, 0x0A }); // 234 [199+130]
            chrMap.Add(0xED, new byte[] { 0xC8, 0x0A }); // 237
            chrMap.Add(0xD7, new byte[] { 0x82, 0x0A }); // 215 [130]
            chrMap.Add(0xDC, new byte[] { 0xBF, 0x0A }); // 220
            chrMap.Add(0xE0, new byte[] { 0xC0, 0x0A }); // 224
            chrMap.Add(0xE4, new byte[] { 0xC1, 0x0A }); // 228
            chrMap.Add(0xE6, new byte[] { 0xC2, 0x0A }); // 230
            // The pair {0x20, 0x00} reads back under Encoding.Unicode as the same space char, so
            // spaces pass through unchanged.
            chrMap.Add(0x20, new byte[] { 0x20, 0x00 });  // 32 Space .. No need to change specially// \u0020
            // An empty array makes Encoding.Unicode.GetString return an empty string, so these
            // seven values vanish from the output while still counting as mapped in ContainsKey
            // checks.
            chrMap.Add(0xF5, new byte[] { }); // 245
            chrMap.Add(0xF6, new byte[] { }); // 246
            chrMap.Add(0xF7, new byte[] { }); // 247
            chrMap.Add(0xF8, new byte[] { }); // 248
            chrMap.Add(0xF9, new byte[] { }); // 249
            chrMap.Add(0xFC, new byte[] { }); // 252
            chrMap.Add(0xFD, new byte[] { }); // 253
        }

        /// <summary>
        /// Works in two passes: each char becomes its Windows-1252 value in chrList, then a loop
        /// tries fixed patterns at each position in order, appends output and moves index onto the
        /// last value a pattern consumed, leaving the loop's index++ to step past it. The first
        /// pattern that matches wins, so reordering branches changes results. A null _field throws
        /// NullReferenceException at ToString; an empty or all-whitespace one returns an empty
        /// string.
        /// </summary>
        public string ConvertUniCodeChar(string _field)
        {
            List<int> chrList = new List<int>();
            StringBuilder sbString = new StringBuilder();
            // Holds 220 once seen, or 0 when nothing is pending. It is written and reset only at
            // the three flush checks, so a 220 that no later character flushes never reaches the
            // output.
            int temp_char_save_for_previous = 0;
            string strData = _field.ToString().Trim();

            // Each char is converted on its own, so chrList has exactly one entry per char of
            // strData.
            for (int index1 = 0; index1 < strData.Length; index1++)
            {
                char charData = strData[index1];
                chrList.Add(GetCharAscii(charData));
            }

            temp_char_save_for_previous = 0;
            for (int index = 0; index < chrList.Count; index++)
            {
                // 220 writes nothing here. For [220, 170, 219, 66], 170 with its 219 produces
                // chrMap[170], the flush at the end of that branch then writes chrMap[220], and 66
                // comes last.
                if (chrList[index] == 220)
                {
                    temp_char_save_for_previous = chrList[index];
                }
                else if ((index + 1) < chrList.Count && chrList[index] == 219 && chrList[index + 1] == 233)
                {
                    // 219 followed by 233 collapses into one fixed pair and index++ consumes the
                    // 233. The branches from here through the 203, 219 case write no pending 220.
                    sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xCB, 0x0A }));
                    index++;
                }
                else if ((index + 1) < chrList.Count && chrList[index] == 219 && chrList[index + 1] == 237)
                {
                    sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xCC, 0x0A }));
                    index++;
                }
                else if ((index + 2) < chrList.Count && chrList[index] == 133 && chrList[index + 1] == 219 && chrList[index + 2] == 233) //133
                {
                    // The three-value 133 patterns must be tested before the two-value 133, 219
                    // pattern below, which would otherwise match first and leave the 233 or 237
                    // for the next iteration.
                    sbString.Append(Encoding.Unicode.GetString(new byte[] { 0x93, 0x0A }));
                    index = index + 2;
                }
                else if ((index + 2) < chrList.Count && chrList[index] == 133 && chrList[index + 1] == 219 && chrList[index + 2] == 237) //133
                {
                    sbString.Append(Encoding.Unicode.GetString(new byte[] { 0x94, 0x0A }));
                    index = index + 2;
                }
                else if ((index + 1) < chrList.Count && chrList[index] == 133 && chrList[index + 1] == 219)
                {
                    // Reached only when neither three-value 133 pattern matched; consumes the 133
                    // and the 219.
                    sbString.Append(Encoding.Unicode.GetString(new byte[] { 0x86, 0x0A }));
                    index = index + 1;
                }
                else if ((index + 1) < chrList.Count && chrList[index] == 133 && chrList[index + 1] == 233)
                {
                    // 133 directly followed by 233 or 237 maps to its own fixed pair; a 133 with
                    // none of these followers falls through to its table entry.
                    sbString.Append(Encoding.Unicode.GetString(new byte[] { 0x8F, 0x0A }));
                    index = index + 1;
                }
                else if ((index + 1) < chrList.Count && chrList[index] == 133 && chrList[index + 1] == 237)
                {
                    sbString.Append(Encoding.Unicode.GetString(new byte[] { 0x90, 0x0A }));
                    index = index + 1;
                }
                else if ((index + 1) < chrList.Count && chrList[index] == 203 && chrList[index + 1] == 219)
                {
                    // 203 followed by 219 writes chrMap[203] plus {0xB0, 0x0A} and consumes the
                    // 219, instead of the generic table handling.
                    sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                    sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xB0, 0x0A }));
                    index = index + 1;
                }
                else if ((index + 2) < chrList.Count && HalfChar.Contains(chrList[index]) && chrList[index + 1] == 217 && chrList[index + 2] != 219)
                {
                    // HalfChar base, 217, then anything but 219: chrMap[227] goes first, then the
                    // base, then chrMap[256]; only the 217 is consumed. Both 217 branches need
                    // index + 2 in range, so a HalfChar and 217 as the last two values land in the
                    // base-plus-chrMap[256] branch and the 217 is handled on its own afterward.
                    sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                    sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                    sbString.Append(Encoding.Unicode.GetString(chrMap[256]));
                    index = index + 1;
                }
                else if ((index + 2) < chrList.Count && HalfChar.Contains(chrList[index]) && chrList[index + 1] == 217 && chrList[index + 2] == 219)
                {
                    // Like the case above but without chrMap[256], consuming both 217 and 219.
                    // This flush check tests the base value before index moves, while the later
                    // flush checks test the last value consumed.
                    sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                    sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                    if (!ExtraHalfChar.Contains(chrList[index]) && temp_char_save_for_previous > 0)
                    {
                        sbString.Append(Encoding.Unicode.GetString(chrMap[temp_char_save_for_previous]));
                        temp_char_save_for_previous = 0;
                    }
                    index = index + 2;
                }
                else if ((index + 1) < chrList.Count && HalfChar.Contains(chrList[index]) && chrList[index + 1] != 219)
                {
                    // HalfChar base not followed by 219 or by a matching 217 pattern: base then
                    // chrMap[256]. For [170, 66] this gives chrMap[170]'s three chars, one char
                    // from chrMap[256], then 66 on the next iteration.
                    sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                    sbString.Append(Encoding.Unicode.GetString(chrMap[256]));
                    // A following 243 adds chrMap[193] and is consumed; any other follower is left
                    // for the next iteration.
                    if (chrList[index + 1] == 243)
                    {
                        sbString.Append(Encoding.Unicode.GetString(chrMap[193]));
                        index = index + 1;
                    }
                }
                else if ((index + 1) < chrList.Count && HalfChar.Contains(chrList[index]) && chrList[index + 1] == 219)
                {
                    // A 219 after a HalfChar base drops the chrMap[256] suffix. The sub-cases
                    // below inspect the values after the 219, and each consumes a different count.
                    if ((index + 2) < chrList.Count && chrList[index + 2] == 243)
                    {
                        // With 243 after the 219 the output matches the HalfChar, 243 case above:
                        // base, chrMap[256], chrMap[193].
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[256]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[193]));
                        index = index + 2;
                    }
                    else if ((index + 2) < chrList.Count && chrList[index + 2] == 232)
                    {
                        // Builds one array of the base bytes with {0xC2, 0x0A} on the end; for
                        // base 147, whose entry is six bytes, that gives eight bytes and four
                        // chars. Index moves to the 219, then to the 232, so all three values are
                        // consumed.
                        byte[] byteDefaultWith194 = new byte[chrMap[chrList[index]].Length + 2];
                        chrMap[chrList[index]].CopyTo(byteDefaultWith194, 0);
                        new byte[] { 0xC2, 0x0A }.CopyTo(byteDefaultWith194, byteDefaultWith194.Length - 2);

                        sbString.Append(Encoding.Unicode.GetString(byteDefaultWith194));
                        index = index + 1;
                        if ((index + 1) < chrList.Count && chrList[index + 1] == 232)
                        {
                            index = index + 1;
                        }
                    }
                    else if ((index + 2) < chrList.Count && chrList[index + 2] == 217)
                    {
                        // HalfChar, 219, 217: chrMap[227], then the base, consuming the 219 and
                        // the 217.
                        sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        index = index + 2;
                    }
                    else if ((index + 2) < chrList.Count && chrList[index + 2] == 242)
                    {
                        // HalfChar, 219, 242: chrMap[227] then the base; the 242 gives no output,
                        // and a 217 right after it is consumed too.
                        sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        index = index + 2;
                        if ((index + 1) < chrList.Count && chrList[index + 1] == 217)
                        {
                            index = index + 1;
                        }
                    }
                    else if ((index + 3) < chrList.Count && chrList[index + 3] == 217)
                    {
                        // HalfChar, 219, any value, 217: chrMap[227], the base, then the middle
                        // value's entry, consuming all four. This test cannot take the two
                        // five-value patterns below, because their fourth value is 233 or 237, not
                        // 217.
                        sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        if (chrMap.ContainsKey(chrList[index + 2]))
                        {
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index + 2]]));
                        }
                        else
                        {
                            sbString.Append(((char)chrList[index]).ToString());
                        }
                        index = index + 3;
                    }
                    else if ((index + 4) < chrList.Count && chrList[index + 2] == 219 && chrList[index + 3] == 233 && chrList[index + 4] == 217)
                    {
                        // HalfChar, 219, 219, 233, 217: chrMap[227], the base, then the same pair
                        // that 219, 233 gives at the top of the loop; the next case does the same
                        // for 237.
                        sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xCB, 0x0A }));
                        index = index + 4;
                    }
                    else if ((index + 4) < chrList.Count && chrList[index + 2] == 219 && chrList[index + 3] == 237 && chrList[index + 4] == 217)
                    {
                        sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xCC, 0x0A }));
                        index = index + 4;
                    }
                    else if ((index + 3) < chrList.Count && chrList[index + 2] == 129 && chrList[index + 3] == 232)
                    {
                        // HalfChar, 219, 129, 232: base bytes followed by three fixed pairs, the
                        // first of which equals chrMap[256]. A second 232 straight after the
                        // consumed one is skipped as well.
                        byte[] byteDefaultWith194 = new byte[chrMap[chrList[index]].Length + 6];
                        chrMap[chrList[index]].CopyTo(byteDefaultWith194, 0);
                        new byte[] { 0xCD, 0x0A, 0xB0, 0x0A, 0xC2, 0x0A }.CopyTo(byteDefaultWith194, chrMap[chrList[index]].Length);

                        sbString.Append(Encoding.Unicode.GetString(byteDefaultWith194));
                        index = index + 3;
                        if ((index + 1) < chrList.Count && chrList[index + 1] == 232)
                        {
                            index = index + 1;
                        }
                    }
                    else if ((index + 4) < chrList.Count && chrList[index + 2] == 129 && chrList[index + 3] == 129 && chrList[index + 4] == 232)
                    {
                        // Same output as the single-129 case, with two 129s consumed.
                        byte[] byteDefaultWith194 = new byte[chrMap[chrList[index]].Length + 6];
                        chrMap[chrList[index]].CopyTo(byteDefaultWith194, 0);
                        new byte[] { 0xCD, 0x0A, 0xB0, 0x0A, 0xC2, 0x0A }.CopyTo(byteDefaultWith194, chrMap[chrList[index]].Length);

                        sbString.Append(Encoding.Unicode.GetString(byteDefaultWith194));
                        index = index + 4;
                        if ((index + 1) < chrList.Count && chrList[index + 1] == 232)
                        {
                            index = index + 1;
                        }
                    }
                    else
                    {
                        // Any other value after the 219: the base alone, consuming only the 219;
                        // the value after it is processed on the next iteration.
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        index = index + 1;
                    }
                    // Flush check after every 219 sub-case; index now points at the last consumed
                    // value, so that value, not the base, is compared with ExtraHalfChar.
                    if (!ExtraHalfChar.Contains(chrList[index]) && temp_char_save_for_previous > 0)
                    {
                        sbString.Append(Encoding.Unicode.GetString(chrMap[temp_char_save_for_previous]));
                        temp_char_save_for_previous = 0;
                    }
                }
                else
                {
                    // Values that are neither 220 nor in HalfChar land here. A mapped value
                    // followed by 214 gives its entry, chrMap[256] and chrMap[193], consuming the
                    // 214.
                    if ((index + 1) < chrList.Count && chrMap.ContainsKey(chrList[index]) && chrList[index + 1] == 214)
                    {
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[256]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[193]));
                        index = index + 1;
                    }
                    else if ((index + 1) < chrList.Count && chrMap.ContainsKey(chrList[index]) && chrList[index + 1] == 217)
                    {
                        // A mapped value followed by 217 gives chrMap[227] then the value's entry,
                        // consuming the 217.
                        sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                        sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        index = index + 1;
                    }
                    else if (chrMap.ContainsKey(chrList[index]))
                    {
                        if ((index + 1) < chrList.Count && chrList[index + 1] == 217)
                        {
                            sbString.Append(("Ù").ToString());
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                            index = index + 1;
                        }
                        else if ((index + 1) < chrList.Count && chrList[index + 1] == 232)
                        {

                            // A mapped value followed by 232 gets {0xC2, 0x0A} appended in one
                            // array, and up to two consecutive 232s are consumed: [133, 232, 232]
                            // gives chrMap[133] plus that pair, with both 232s skipped.
                            byte[] byteDefaultWith194 = new byte[chrMap[chrList[index]].Length + 2];
                            chrMap[chrList[index]].CopyTo(byteDefaultWith194, 0);
                            new byte[] { 0xC2, 0x0A }.CopyTo(byteDefaultWith194, chrMap[chrList[index]].Length);

                            sbString.Append(Encoding.Unicode.GetString(byteDefaultWith194));
                            index = index + 1;
                            if ((index + 1) < chrList.Count && chrList[index + 1] == 232)
                            {
                                index = index + 1;
                            }
                        }
                        else if ((index + 2) < chrList.Count && chrList[index + 1] == 228 && chrList[index + 2] == 217) //228
                        {
                            // In this case and the next three, the fixed pair written last equals
                            // the middle value's own entry ({0xC1, 0x0A} is chrMap[228], {0xC7,
                            // 0x0A} chrMap[233], {0xBE, 0x0A} chrMap[219], {0xC0, 0x0A}
                            // chrMap[224]), and the closing 217 puts chrMap[227] in front: X, 228,
                            // 217 becomes chrMap[227], chrMap[X], chrMap[228].
                            sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                            sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xC1, 0x0A }));
                            index = index + 2;
                        }
                        else if ((index + 2) < chrList.Count && chrList[index + 1] == 233 && chrList[index + 2] == 217) //233
                        {
                            sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                            sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xC7, 0x0A }));
                            index = index + 2;
                        }
                        else if ((index + 2) < chrList.Count && chrList[index + 1] == 219 && chrList[index + 2] == 217)
                        {
                            sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                            sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xBE, 0x0A }));
                            index = index + 2;
                        }
                        else if ((index + 2) < chrList.Count && chrList[index + 1] == 224 && chrList[index + 2] == 217)
                        {
                            sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                            sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xC0, 0x0A }));
                            index = index + 2;
                        }
                        else if ((index + 2) < chrList.Count && chrList[index + 1] == 219 && chrList[index + 2] == 228)
                        {
                            // 219, 228 with no closing 217 still writes chrMap[227] first,
                            // consuming the 219 and the 228.
                            sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index + 2]]));
                            index = index + 2;
                        }
                        else if ((index + 3) < chrList.Count && chrList[index + 1] == 219 && chrList[index + 2] == 233 && chrList[index + 3] == 217)
                        {
                            // Mapped value, 219, 233, 217: the 219, 233 pair becomes the same
                            // fixed pair as at the top of the loop, after chrMap[227] and the
                            // base; the next case does the same for 237.
                            sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                            sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xCB, 0x0A }));
                            index = index + 3;
                        }
                        else if ((index + 3) < chrList.Count && chrList[index + 1] == 219 && chrList[index + 2] == 237 && chrList[index + 3] == 217)
                        {
                            sbString.Append(Encoding.Unicode.GetString(chrMap[227]));
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                            sbString.Append(Encoding.Unicode.GetString(new byte[] { 0xCC, 0x0A }));
                            index = index + 3;
                        }
                        else if ((index + 2) < chrList.Count && chrList[index + 1] == 129 && chrList[index + 2] == 232)
                        {
                            // Same construction as the HalfChar 129, 232 case, without a 219
                            // between base and 129.
                            byte[] byteDefaultWith194 = new byte[chrMap[chrList[index]].Length + 6];
                            chrMap[chrList[index]].CopyTo(byteDefaultWith194, 0);
                            new byte[] { 0xCD, 0x0A, 0xB0, 0x0A, 0xC2, 0x0A }.CopyTo(byteDefaultWith194, chrMap[chrList[index]].Length);

                            sbString.Append(Encoding.Unicode.GetString(byteDefaultWith194));
                            index = index + 2;
                            if ((index + 1) < chrList.Count && chrList[index + 1] == 232)
                            {
                                index = index + 1;
                            }
                        }
                        else if ((index + 3) < chrList.Count && chrList[index + 1] == 129 && chrList[index + 2] == 129 && chrList[index + 3] == 232)
                        {
                            // Same as above with two 129s before the 232.
                            byte[] byteDefaultWith194 = new byte[chrMap[chrList[index]].Length + 6];
                            chrMap[chrList[index]].CopyTo(byteDefaultWith194, 0);
                            new byte[] { 0xCD, 0x0A, 0xB0, 0x0A, 0xC2, 0x0A }.CopyTo(byteDefaultWith194, chrMap[chrList[index]].Length);

                            sbString.Append(Encoding.Unicode.GetString(byteDefaultWith194));
                            index = index + 3;
                            if ((index + 1) < chrList.Count && chrList[index + 1] == 232)
                            {
                                index = index + 1;
                            }
                        }
                        else
                        {
                            // A mapped value matching none of the patterns above: its entry alone,
                            // consuming nothing further.
                            sbString.Append(Encoding.Unicode.GetString(chrMap[chrList[index]]));
                        }
                    }
                    else if ((index + 1) < chrList.Count && chrList[index + 1] == 217)
                    {
                        // An unmapped value followed by 217 is written as "Ù" and then the char
                        // numbered by the value, consuming the 217.
                        sbString.Append(("Ù").ToString());
                        sbString.Append(((char)chrList[index]).ToString());
                        index = index + 1;
                    }
                    else
                    {
                        // An unmapped value becomes the char with that number; below 128 and from
                        // 160 to 255 that is the input's own character, since Windows-1252 and
                        // Unicode agree there.
                        sbString.Append(((char)chrList[index]).ToString());
                    }
                    // Flush check for this branch, again on the last consumed value: for [220,
                    // 133, 232] the 232 is not in ExtraHalfChar, so chrMap[220] follows the
                    // combined output.
                    if (!ExtraHalfChar.Contains(chrList[index]) && temp_char_save_for_previous > 0)
                    {
                        sbString.Append(Encoding.Unicode.GetString(chrMap[temp_char_save_for_previous]));
                        temp_char_save_for_previous = 0;
                    }
                }
            }
            // A 220 still pending at the end is not written, so [170, 220] ends with chrMap[256];
            // the final Trim also removes edge spaces produced by the table or by pass-through
            // chars.
            return sbString.ToString().Trim();
        }

        /// <summary>
        /// Returns the Windows-1252 byte for one char as an int from 0 to 255.
        /// </summary>
        private int GetCharAscii(char ch)
        {
            // A char with no Windows-1252 byte is replaced by the encoding's default fallback '?',
            // so it comes back as 63.
            byte[] bytes = Encoding.GetEncoding("Windows-1252").GetBytes(ch.ToString());
            // Windows-1252 gives one byte per char, so joining binary digits and parsing them in
            // base 2 returns that byte's value: 'A' gives 65, "1000001", then 65.
            return Convert.ToInt32(String.Join("", bytes.Select(b => Convert.ToString(b, 2))), 2);
        }
    }
}
