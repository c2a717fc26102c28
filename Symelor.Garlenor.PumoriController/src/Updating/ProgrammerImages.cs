/*
 * Parses a text image file into a list of byte arrays. The whole input is read into a char array;
 * each block between '{' and '}' becomes one array, and each "0xHH" token inside a block becomes
 * one byte. LoadProgrammerImages loops over GetNextByteArray, which calls MoveToNextByteArray to
 * step past the next '{' and then calls GetNextByte until it returns null. All three share one
 * index passed by reference, so each call resumes where the previous one stopped. The Stream and
 * file name overloads only wrap the input in a StreamReader that uses Encoding.Default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Symelor.Shared.Diagnostics;

namespace Symelor.Garlenor.PumoriController.Updating
{
    /// <devdoc>
    /// Programmer images are located inside a .g file.
    /// </devdoc>
    internal class ProgrammerImages
    {
        private const char StartCharacter = '{';
        private const char EndCharacter = '}';

        private static byte[] GetNextByteArray(char[] completeByteArray, ref int index)
        {
            // Null here means no '{' is left, which ends the loop in LoadProgrammerImages; a block
            // with no 0x tokens gives an empty array instead, so it still counts as an image.
            if (!MoveToNextByteArray(completeByteArray, ref index))
            {
                return null;
            }
            List<byte> bufferList = new List<byte>();

            while (true)
            {
                // Example: for "{0x1A,0x2B}" the calls return 0x1A with index 5, then 0x2B with
                // index 10, then null at '}', giving the array { 0x1A, 0x2B }.
                byte? nextByte = GetNextByte(completeByteArray, ref index);

                if (!nextByte.HasValue)
                {
                    break;
                }

                bufferList.Add(nextByte.Value);
            }

            return bufferList.ToArray();
        }

        private static bool MoveToNextByteArray(char[] completeByteArray, ref int index)
        {
            for (int i = index; i < completeByteArray.Length; i++)
            {
                if (completeByteArray[i] == ProgrammerImages.StartCharacter)
                {
                    index = i + 1;
                    return true;
                }
            }
            index = completeByteArray.Length;
            return false;
        }

        private static byte? GetNextByte(char[] completeByteArray, ref int index)
        {
            int i;
            for (i = index; i < completeByteArray.Length; i++)
            {
                // Stops at '}' and also once i is within the last four characters, which keeps the
                // reads of i+1 to i+3 in range; a token starting that close to the end is not
                // read.
                if (completeByteArray[i] == EndCharacter || i + 4 >= completeByteArray.Length)
                {
                    index = i;
                    return null;
                }

                if (completeByteArray[i] == '0' && completeByteArray[i + 1] == 'x')
                {
                    try
                    {
                        StringBuilder stringBuilder = new StringBuilder();
                        stringBuilder.Append(completeByteArray[i + 2]);
                        stringBuilder.Append(completeByteArray[i + 3]);
                        index = i + 4;
                        // Base 16 turns the two characters after "0x" into one byte, e.g. "2B"
                        // gives 43, and index moves past the whole token.
                        return Convert.ToByte(stringBuilder.ToString(), 16);
                    }
                    catch (Exception exception)
                    {
                        // It's an expected exception.
                        if (Logger.IsOn) Logger.LogCatch(MethodInfo.GetCurrentMethod(), exception);
                        // A token that is not valid hex ends the current block just as '}' does,
                        // and the next search for '{' resumes after it.
                        index = i + 4;
                        return null;
                    }
                }
            }
            index = completeByteArray.Length;
            return null;
        }

        public static List<byte[]> LoadProgrammerImages(StreamReader streamReader)
        {
            if (streamReader == null)
            {
                throw new IOException("The requested StreamReader is null.");
            }

            // The buffer is sized by the stream's byte length; if decoding yields fewer
            // characters, the unfilled slots stay '\0', which matches neither a brace nor "0x".
            int streamSize = (int)streamReader.BaseStream.Length;
            char[] completeByteArray = new char[streamSize];
            streamReader.ReadBlock(completeByteArray, 0, streamSize);

            int index = 0;
            List<byte[]> bufferList = new List<byte[]>();
            while (true)
            {
                byte[] nextByteArray = GetNextByteArray(completeByteArray, ref index);

                if (nextByteArray == null)
                {
                    break;
                }

                bufferList.Add(nextByteArray);
            }
            return bufferList;
        }

        public static List<byte[]> LoadProgrammerImages(Stream stream)
        {
            if (stream == null)
            {
                throw new IOException("The requested Stream is null.");
            }
            return LoadProgrammerImages(new StreamReader(stream, Encoding.Default));
        }

        public static List<byte[]> LoadProgrammerImages(string fullFileName)
        {
            if (!File.Exists(fullFileName))
            {
                throw new FileNotFoundException("The requested file could not be found.", fullFileName);
            }

            return LoadProgrammerImages(new StreamReader(fullFileName, Encoding.Default));
        }
    }
}
