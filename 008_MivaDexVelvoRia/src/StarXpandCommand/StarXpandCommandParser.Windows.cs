/*
 * Turns a command string into printer bytes by calling a native Windows parser library that is
 * loaded once per instance. EncodeCommand encodes the command as null-terminated UTF-8. When JSON
 * data is given, it first runs the command and data through ParseReceiptAnalysisCmd, then passes
 * the result with emulation and model names to ParsePrinterBuilderCmd. Both native calls fill a
 * caller-supplied buffer and report the size they need; if that is larger, the call is repeated
 * once with a buffer of exactly that size. Failures to find an entry point, or an unmapped
 * emulation, are logged and thrown as VelvoRiaUnknownException.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using MivaDex.VelvoRia.Internal.Extensions;
using MivaDex.VelvoRia.Internal.Log;
using MivaDex.VelvoRia.Internal.Util;
using System.Runtime.InteropServices;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    internal class NativeCommandParser
    {
        /// <summary>
        /// Supplies the emulation name passed to the native parser; SpEmulationToString rejects any
        /// value missing from this map.
        /// </summary>
        private static readonly ReadOnlyDictionary<StarPrinterEmulation, string> emulationMap =
            new ReadOnlyDictionary<StarPrinterEmulation, string>(new Dictionary<StarPrinterEmulation, string>
            {
                { StarPrinterEmulation.EscPos, "EscPos" },
                { StarPrinterEmulation.EscPosMobile, "EscPosMobile" },
                { StarPrinterEmulation.StarDot, "StarDot" },
                { StarPrinterEmulation.StarLine, "StarLine" },
                { StarPrinterEmulation.StarGraphic, "StarGraphic" },
                { StarPrinterEmulation.StarPRNT, "StarPRNT" },
                { StarPrinterEmulation.StarCD5, "StarCD5" },
                { StarPrinterEmulation.Unknown, "Unknown" },
            });

        /// <summary>
        /// Starting output buffer of 8192 bytes (1024 * 8) for ParsePrinterBuilderCmd; only larger
        /// results need a second native call.
        /// </summary>
        private static readonly int OutMinSize = 1024 * 8;
        /// <summary>
        /// Starting output buffer of one byte for ParseReceiptAnalysisCmd, so almost any real
        /// output leads to the second, correctly sized call.
        /// </summary>
        private static readonly int OutIDSize = 1;

        private readonly NativeLibrary Parser;

        public NativeCommandParser()
        {
            // Cuts the namespace just after "MivaDex.VelvoRia", so a namespace such as
            // "MivaDex.VelvoRia.A.B" gives the prefix "MivaDex.VelvoRia"; if that text is absent,
            // the whole namespace is used.
            var stringValue = typeof(NativeLibrary).Namespace;
            string findStr = "MivaDex.VelvoRia";
            var findIndex = stringValue.IndexOf(findStr);
            stringValue = findIndex >= 0 ? stringValue.Substring(0, findIndex + findStr.Length) : stringValue;
            // The library for the current process bitness is chosen, because an x86 library cannot
            // be loaded into a 64-bit process and the reverse also fails.
            var libName = Environment.Is64BitProcess
                ? stringValue + ".NativeLibraries.x64.StarXpandCommandParser.Windows.dll"
                : stringValue + ".NativeLibraries.x86.StarXpandCommandParser.Windows.dll";
            Parser = new NativeLibrary(libName);
        }

        public byte[] EncodeCommand(
            string command,
            string jsonDataString,
            StarPrinterEmulation emulation,
            StarPrinterModel model)
        {
            var emulationStr = SpEmulationToString(emulation);
            var modelStr = PrinterSpecExtensions.GetModelName(model);
            // The native side reads the command as a C string, so a zero byte is appended after
            // the UTF-8 bytes.
            var cmdByte = Encoding.UTF8.GetBytes(command);
            Array.Resize(ref cmdByte, cmdByte.Length + 1);
            cmdByte[cmdByte.Length - 1] = 0;
            // With null or empty data, the receipt analysis step is skipped and the raw command
            // goes straight to ParsePrinterBuilderCmd.
            if (!string.IsNullOrEmpty(jsonDataString))
            {
                var jsonData = Encoding.UTF8.GetBytes(jsonDataString);
                Array.Resize(ref jsonData, jsonData.Length + 1);
                jsonData[jsonData.Length - 1] = 0;
                cmdByte = ParseReceiptAnalysisCmd(jsonData, cmdByte);
            }

            return ParsePrinterBuilderCmd(cmdByte, emulationStr, modelStr);
        }


        private byte[] ParsePrinterBuilderCmd(byte[] command, string emulation, string model)
        {
            /* void ParsePrinterBuilderCmd(
             *     const char* json,
             *     const char* emulation,
             *     const char* model,
             *     char* out_buffer,
             *     int out_buffer_size,
             *     int* out_size)
             */
            ParseDelegate parser0;
            try
            {
                parser0 = Parser.GetDelegate<ParseDelegate>("aKSQuX");
            }
            catch (Exception)
            {
                var ex1 = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 120));
                LogHelper.Create(this, 121)
                    .Log(() => LogHelper.Error(ex1));

                throw ex1;
            }

            var outBuffer = new byte[OutMinSize];
            // The first pass reports the full size it needs in outsize, even when outBuffer was
            // too small to hold it.
            parser0(command, emulation, model, outBuffer, outBuffer.Length, out int outsize);
            // A single retry at the reported size; the second result is then trusted without
            // checking it again.
            if (outBuffer.Length < outsize)
            {
                outBuffer = new byte[outsize];
                parser0(command, emulation, model, outBuffer, outBuffer.Length,
                    out outsize);
            }

            // Only the first outsize bytes are kept, since the buffer can be longer than what the
            // native side wrote.
            return outBuffer.Take(outsize).ToArray();
        }

        private byte[] ParseReceiptAnalysisCmd(byte[] json, byte[] command)
        {
            // void ParseReceiptAnalysisCmd(
            //     const char * json,
            //     const char * in_buffer,
            //     char * out_buffer,
            //     int out_buffer_size,
            //     int * out_size,
            //     int * erroffset,
            //     int * errsize,
            //     int * errkind)
            var outBuffer = new byte[OutIDSize];
            ParseWithHeaderDelegate parser1;
            try
            {
                parser1 = Parser.GetDelegate<ParseWithHeaderDelegate>("");
            }
            catch (Exception)
            {
                var ex1 = new VelvoRiaUnknownException(UnexpectedState.Describe(this, 161));
                LogHelper.Create(this, 162)
                    .Log(() => LogHelper.Error(ex1));

                throw ex1;
            }

            parser1(json, command, outBuffer, outBuffer.Length, out int outsize, out int errorOffset,
                out int errorSize, out int errorKind);
            // An errorOffset of -1 means success; any other value is passed with its size and kind
            // to ErrorThrower. This check comes before the size check, so an error found on the
            // first pass throws before any retry.
            if (errorOffset != -1)
            {
                ErrorThrower.Throw(this, errorOffset, errorSize, errorKind);
            }

            if (outBuffer.Length < outsize)
            {
                outBuffer = new byte[outsize];
                parser1(json, command, outBuffer, outBuffer.Length, out outsize,
                    out errorOffset, out errorSize, out errorKind);
                if (errorOffset != -1)
                {
                    ErrorThrower.Throw(this, errorOffset, errorSize, errorKind);
                }
            }

            return outBuffer.Take(outsize).ToArray();
        }

        /// <summary>
        /// An unmapped value throws instead of sending a default name to the native parser.
        /// </summary>
        private static string SpEmulationToString(StarPrinterEmulation arg)
        {
            if (!emulationMap.ContainsKey(arg))
            {
                var ex1 = new VelvoRiaUnknownException(UnexpectedState.Describe(typeof(NativeCommandParser), 193));
                LogHelper.Create(typeof(NativeCommandParser), 194)
                    .Log(() => LogHelper.Error(ex1));

                throw ex1;
            }

            return emulationMap[arg];
        }

        /// <summary>
        /// The [Out] attribute makes the marshaller copy what the native side writes back into
        /// outBuffer; the json bytes must already end in a zero byte.
        /// </summary>
        private delegate void ParseDelegate(
            byte[] json,
            string emulation,
            string model,
            [Out] byte[] outBuffer,
            int outBufferSize,
            out int outSize);

        private delegate void ParseWithHeaderDelegate(
            byte[] json,
            byte[] inBuffer,
            [Out] byte[] outBuffer,
            int outBufferSize,
            out int outSize,
            out int errorOffset,
            out int errorSize,
            out int errorKind);
    }
}
