/*
 * Reads a semicolon-separated file of display texts into one ProgrammerLanguage object per column,
 * each holding that column's entries as raw byte lists. LoadProgrammerLanguages scans the bytes
 * once: on each line it skips up to and including the second ';', and then every following ';' or
 * line feed closes an element. Each element is added to the language at the same column position.
 * The first line creates and names the languages, and its elements also become each language's
 * first string. Escape turns "\xHH" sequences inside an element into single bytes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Symelor.Shared.Common.Extensions;

namespace Symelor.Garlenor.PumoriController.Updating
{
    /// <devdoc>
    /// Programmer languages are located as a Csv file.
    /// Input file: ProgrammerLanguages.csv
    /// ; Language;     English  ; German   ;
    /// ; EN/DE        ;  Hello   ; Hallo    ;
    /// ; 1. Language  ;   Text 1 ;  Text 1  ;
    /// ; 1. Language  ;   Text 2 ;  Text 2  ;
    /// ; 1. Language  ;   Text 3 ;  Text 3  ;
    /// ; 2. Language  ;   Text 1 ;  Text 1  ;
    /// ; 2. Language  ;   Text 2 ;  Text 2  ;
    /// ; 2. Language  ;   Text 3 ;  Text 3  ;
    /// </devdoc>
    public class ProgrammerLanguage
    {
        private static readonly byte DelimiterAsAscii = 0x3B; // ;
        private static readonly byte LineFeedAsAscii = 0x0A; // "\n"

        internal List<List<byte>> LanguageStringsAsAsciiInternal { get; set; }

        public string LanguageName { get; private set; }

        private ProgrammerLanguage()
        {
            LanguageStringsAsAsciiInternal = new List<List<byte>>();
        }

        public static List<ProgrammerLanguage> LoadProgrammerLanguages(Stream stream)
        {
            if (stream == null)
            {
                throw new IOException("The requested stream is null.");
            }

            // The whole stream is read at once from its Length, so the stream must be able to
            // report a length.
            byte[] byteArray = new BinaryReader(stream).ReadBytes((int)stream.Length);

            int byteArrayIndex = 0;
            int nextDelimiter = 0;
            // First two delimiter are in front of the first Language. (&and after the line feed)
            int delimiterNumber = 0;
            int firstElementIndex = 0;
            bool getLanguageNames = true;

            List<ProgrammerLanguage> programmerLanguages = new List<ProgrammerLanguage>();

            // Iterate through the input file.
            for (int i = 0; i < byteArray.Length; i++)
            {
                // Split headers.
                if (nextDelimiter < 2)
                {
                    // Counting restarts after every line feed, so the leading empty field and the
                    // first column of each line are dropped; the start of the first element is set
                    // just after the second ';'.
                    if (byteArray[i] == DelimiterAsAscii)
                    {
                        nextDelimiter++;
                        if (nextDelimiter == 2)
                        {
                            firstElementIndex = i + 1;
                        }
                    }
                }
                else
                {
                    // Found next delimiter?
                    if (byteArray[i] == DelimiterAsAscii || byteArray[i] == LineFeedAsAscii)
                    {
                        // Get element.
                        byte[] element = byteArray.ToByteArray(ref firstElementIndex, i - firstElementIndex);

                        // Get language names.
                        if (getLanguageNames)
                        {
                            // Only the header line creates languages, one per element in order, so
                            // column k of every later line goes to programmerLanguages[k].
                            ProgrammerLanguage programmerLanguage = new ProgrammerLanguage
                            {
                                LanguageStringsAsAsciiInternal = new List<List<byte>>(),
                                LanguageName = element.ToAsciiString()
                            };
                            programmerLanguages.Add(programmerLanguage);
                        }

                        // The header element is stored too, so each language's list begins with
                        // its own name, and ToString's count includes it. Surrounding spaces are
                        // kept; only \xHH escapes are changed. A later line with more elements
                        // than the header makes this indexer throw ArgumentOutOfRangeException.
                        programmerLanguages[byteArrayIndex].LanguageStringsAsAsciiInternal.Add(Escape(element).ToList());

                        firstElementIndex++;
                        byteArrayIndex++;
                    }

                    // One line has been built.
                    if (byteArray[i] == LineFeedAsAscii)
                    {
                        // Because both ';' and a line feed close an element, the bytes between a
                        // line's last ';' and its line feed are taken as one more element; in a
                        // CRLF file that is a single '\r'.
                        getLanguageNames = false;
                        byteArrayIndex = 0;
                        nextDelimiter = 0;
                    }
                }
            }

            return programmerLanguages;
        }

        public static List<ProgrammerLanguage> LoadProgrammerLanguages(string fullFileName)
        {
            if (!File.Exists(fullFileName))
            {
                throw new FileNotFoundException("The requested file could not be found.", fullFileName);
            }

            // File.OpenRead gives a FileStream, which supports the Length that the stream overload
            // reads from.
            return LoadProgrammerLanguages(File.OpenRead(fullFileName));
        }

        public override string ToString()
        {
            return string.Format("Language: {0}, Number of Texts: {1}", LanguageName, LanguageStringsAsAsciiInternal.Count);
        }

        /// <summary>
        /// Unescape the auto generated Strings in resources file.
        /// </summary>
        private static byte[] Escape(byte[] byteArray)
        {
            List<byte> buffer = new List<byte>();

            for (int i = 0; i < byteArray.Length; i++)
            {
                // Matches a backslash (0x5C) followed by 'x' (0x78) with two more bytes after
                // them, e.g. the bytes "a\x2Eb" become 'a', 0x2E, 'b'. byte.Parse throws
                // FormatException if those two bytes are not hex digits.
                if (byteArray[i] == 0x5C && i + 3 < byteArray.Length && byteArray[i + 1] == 0x78)
                {
                    string temp = Encoding.ASCII.GetString(new[] { byteArray[i + 2], byteArray[i + 3] });
                    buffer.Add(byte.Parse(temp, NumberStyles.HexNumber));
                    // Skips the 'x' and the first hex digit; the loop's own increment steps past
                    // the second digit.
                    i += 3;
                }
                else
                {
                    buffer.Add(byteArray[i]);
                }
            }

            return buffer.ToArray();
        }
    }
}
