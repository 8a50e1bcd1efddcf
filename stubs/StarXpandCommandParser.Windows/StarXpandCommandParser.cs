// Stand-in for the maker's native StarXpandCommandParser.Windows.dll, which 008_MivaDexVelvoRia's
// NativeCommandParser loads from an embedded resource that the tree lacks. Managed, compiled into
// 008 (see its csproj); NativeLibrary hands out ParsePrinterBuilderCmd for the function with its
// signature. It reads the StarXpandCommand document and turns its actions into printer bytes with
// 002's ICommandBuilder for the emulation (CommandBuilderFactory). Millimetre values become dots
// at 8 dots/mm; text is sent as UTF-8. An action, category or value it can't build fails with
// 008's own error (VelvoRiaArgumentException), an emulation without a 002 builder with
// VelvoRiaUnsupportedModelException, a document that is not JSON with JsonFormatError.
// Template printing (ParseReceiptAnalysisCmd) is not replaced.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Web.Script.Serialization;
using Sx = MivaDex.StarIOExtension;

namespace MivaDex.VelvoRia.NativeLibraries
{
    internal static class StarXpandCommandParser
    {
        private const double DotsPerMm = 8;

        public static void ParsePrinterBuilderCmd(byte[] json, string emulation, string model, byte[] outBuffer, int outBufferSize, out int outSize)
        {
            int length = Array.IndexOf(json, (byte)0);
            string text = Encoding.UTF8.GetString(json, 0, length < 0 ? json.Length : length);
            Dictionary<string, object> document = null;
            try
            {
                document = new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.DeserializeObject(text) as Dictionary<string, object>;
            }
            catch (ArgumentException)
            {
            }

            if (document == null)
            {
                ErrorThrower.Throw(typeof(StarXpandCommandParser), 1, (int)VelvoRiaErrorCode.JsonFormatError, (int)VelvoRiaErrorMessage.JsonFormatError);
            }

            Sx.ICommandBuilder builder = null;
            try
            {
                builder = Sx.CommandBuilderFactory.CreateCommandBuilder((Sx.Emulation)Enum.Parse(typeof(Sx.Emulation), emulation));
            }
            catch (ArgumentException)
            {
                ErrorThrower.Throw(typeof(StarXpandCommandParser), 9, 0, (int)VelvoRiaErrorMessage.NotSupportedModel);
            }

            foreach (var entry in List(document, "contents"))
            {
                Build(builder, entry);
            }

            byte[] bytes = builder.Commands;
            outSize = bytes.Length;
            Array.Copy(bytes, outBuffer, Math.Min(bytes.Length, outBufferSize));
        }

        private static void Build(Sx.ICommandBuilder builder, Dictionary<string, object> entry)
        {
            if (entry.TryGetValue("category", out object category))
            {
                switch ((string)category)
                {
                    case "Document":
                        builder.BeginDocument();
                        break;
                    case "Printer":
                    case "Drawer":
                    case "Buzzer":
                        break;
                    default:
                        throw Unbuildable(category);
                }

                foreach (var parameter in List(entry, "parameters"))
                {
                    if ((string)parameter["method"] != "Setting.TemplateExtension")
                    {
                        throw Unbuildable(parameter["method"]);
                    }
                }

                foreach (var content in List(entry, "contents"))
                {
                    Build(builder, content);
                }

                if ((string)category == "Document")
                {
                    builder.EndDocument();
                }

                return;
            }

            var p = entry.TryGetValue("parameter", out object value) ? (Dictionary<string, object>)value : new Dictionary<string, object>();
            switch ((string)entry["method"])
            {
                case "Setting.TopMargin": builder.AppendTopMargin(Dots(p["height"])); break;
                case "Setting.HoldPrint": builder.AppendHoldPrint((bool)p["enable"] ? Sx.HoldPrintType.Valid : Sx.HoldPrintType.Invalid); break;
                case "Setting.Label": builder.AppendLabel((bool)p["enable"] ? Sx.LabelType.Valid : Sx.LabelType.Invalid); break;
                case "Raw.Send": builder.AppendRaw(Convert.FromBase64String((string)p["content"])); break;
                case "Style.Alignment": builder.AppendAlignment(Name<Sx.AlignmentPosition>(p["position"])); break;
                case "Style.Font": builder.AppendFontStyle(Name<Sx.FontStyleType>(p["type"])); break;
                case "Style.Bold": builder.AppendEmphasis((bool)p["enable"]); break;
                case "Style.Invert": builder.AppendInvert((bool)p["enable"]); break;
                case "Style.UnderLine": builder.AppendUnderLine((bool)p["enable"]); break;
                case "Style.Magnification": builder.AppendMultiple(Convert.ToInt32(p["width"]), Convert.ToInt32(p["height"])); break;
                case "Style.CharacterSpace": builder.AppendCharacterSpace(Dots(p["width"])); break;
                case "Style.LineSpace": builder.AppendLineSpace(Dots(p["height"])); break;
                case "Style.HorizontalPositionTo": builder.AppendAbsolutePosition(Dots(p["position"])); break;
                case "Style.InternationalCharacter": builder.AppendInternational(Name<Sx.InternationalType>(p["type"])); break;
                case "Action.Cut": builder.AppendCutPaper(Cut((string)p["type"])); break;
                case "Action.Feed.Line": builder.AppendLineFeed(Convert.ToInt32(p["lines"])); break;
                case "Action.Feed.Unit": builder.AppendUnitFeed(Dots(p["height"])); break;
                case "Action.Print.Text":
                    if (p.ContainsKey("width"))
                    {
                        throw Unbuildable("Action.Print.Text width");
                    }
                    builder.Append(Encoding.UTF8.GetBytes((string)p["content"]));
                    break;
                case "Action.Print.Logo": builder.AppendLogo(Sx.LogoSize.Normal, Number(p["key_code"])); break;
                case "Action.Print.Barcode":
                    // 002's Mode1..Mode5 are modules of 2..6 dots; it has no other bar ratio than the plain one.
                    int barDots = Convert.ToInt32(p["bar_dots"]);
                    if ((string)p["bar_ratio_level"] != "level0" || barDots < 2 || barDots > 6)
                    {
                        throw Unbuildable("Action.Print.Barcode bar_dots/bar_ratio_level");
                    }
                    builder.AppendBarcode(Encoding.ASCII.GetBytes((string)p["content"]), Name<Sx.BarcodeSymbology>(p["symbology"]),
                        Sx.BarcodeWidth.Mode1 + (barDots - 2), Dots(p["height"]), (bool)p["print_hri"]);
                    break;
                case "Action.Print.QRCode":
                    builder.AppendQrCode(Encoding.UTF8.GetBytes((string)p["content"]), (string)p["model"] == "model1" ? Sx.QrCodeModel.No1 : Sx.QrCodeModel.No2,
                        Name<Sx.QrCodeLevel>(p["level"]), Convert.ToInt32(p["cell_size"]));
                    break;
                case "Action.Print.Pdf417":
                    builder.AppendPdf417(Encoding.UTF8.GetBytes((string)p["content"]), Convert.ToInt32(p["line"]), Convert.ToInt32(p["column"]),
                        Name<Sx.Pdf417Level>(p["level"]), Convert.ToInt32(p["module"]), Convert.ToInt32(p["aspect"]));
                    break;
                case "Action.Print.Image": builder.AppendBitmap(Image(p), false); break;
                case "Action.Open": builder.AppendPeripheral(Name<Sx.PeripheralChannel>(p["channel"]), Convert.ToInt32(p["on_time"])); break;
                case "Action.Drive":
                    builder.AppendSound(Name<Sx.SoundChannel>(p["channel"]), Convert.ToInt32(p["repeat"]), Convert.ToInt32(p["on_time"]), Convert.ToInt32(p["off_time"]));
                    break;
                default:
                    throw Unbuildable(entry["method"]);
            }
        }

        private static IEnumerable<Dictionary<string, object>> List(Dictionary<string, object> entry, string key)
        {
            return entry.TryGetValue(key, out object list) && list is object[] items ? items.Cast<Dictionary<string, object>>() : Enumerable.Empty<Dictionary<string, object>>();
        }

        private static int Dots(object millimetres) => (int)Math.Round(Convert.ToDouble(millimetres) * DotsPerMm);

        private static int Number(object text) => int.TryParse((string)text, out int number) ? number : throw Unbuildable(text);

        /// <summary>A document value (lower snake case) as the 002 enum member of the same name.</summary>
        private static T Name<T>(object value) where T : struct
        {
            string name = ((string)value).Replace("_", "");
            return Enum.GetNames(typeof(T)).Any(n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase))
                ? (T)Enum.Parse(typeof(T), name, true)
                : throw Unbuildable(value);
        }

        private static Sx.CutPaperAction Cut(string type)
        {
            switch (type)
            {
                case "full": return Sx.CutPaperAction.FullCutWithFeed;
                case "partial": return Sx.CutPaperAction.PartialCutWithFeed;
                case "full_direct": return Sx.CutPaperAction.FullCut;
                case "partial_direct": return Sx.CutPaperAction.PartialCut;
                default: throw Unbuildable(type);
            }
        }

        /// <summary>The packed rows of an image action (leftmost dot in the high bit, 1 = black) as a bitmap.</summary>
        private static Bitmap Image(Dictionary<string, object> p)
        {
            byte[] rows = Convert.FromBase64String((string)p["source"]);
            int width = Convert.ToInt32(p["width"]), height = Convert.ToInt32(p["height"]);
            var bitmap = new Bitmap(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bool black = (rows[y * (width / 8) + x / 8] & (0x80 >> (x % 8))) != 0;
                    bitmap.SetPixel(x, y, black ? Color.Black : Color.White);
                }
            }

            return bitmap;
        }

        private static VelvoRiaArgumentException Unbuildable(object what)
        {
            return new VelvoRiaArgumentException($"{VelvoRiaErrorMessage.SpecifiedArgumentValueIsOutOfSpecification.GetMessage()} ({what})");
        }
    }
}
