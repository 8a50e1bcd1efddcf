using System.Drawing;
using MivaDex.VelvoRia.StarXpandCommand;
using MivaDex.VelvoRia.StarXpandCommand.Printer;
using Xunit;

namespace Tests.Part008
{
    public class StarXpandCommandBuilderTests
    {
        // A small job: centred text, a QR code, a cut and a drawer kick, as one document.
        [Fact]
        public void SmallJobBuildsTheDocument()
        {
            var builder = new StarXpandCommandBuilder();
            builder.AddDocument(new DocumentBuilder()
                .AddPrinter(new PrinterBuilder()
                    .StyleAlignment(Alignment.Center)
                    .ActionPrintText("Total \"5\"\n")
                    .ActionCut(CutType.Partial))
                .AddDrawer(new DrawerBuilder()
                    .ActionOpen(new MivaDex.VelvoRia.StarXpandCommand.Drawer.OpenParameter().SetChannel(Channel.No2))));

            string json = builder.GetCommand().Replace("\n", "").Replace("\t", "");

            Assert.StartsWith("{\"title\": \"StarXpandCommand\",\"version\": \"1.0.0\",\"contents\": [{\"category\": \"Document\"", json);
            Assert.Contains("\"category\": \"Printer\"", json);
            Assert.Contains("{\"method\": \"Style.Alignment\",\"parameter\": {\"position\": \"center\"}}", json);
            Assert.Contains("\"content\": \"Total \\\"5\\\"\\n\"", json);
            Assert.Contains("{\"method\": \"Action.Cut\",\"parameter\": {\"type\": \"partial\"}}", json);
            Assert.Contains("\"channel\": \"no2\"", json);
            Assert.True(json.IndexOf("Style.Alignment") < json.IndexOf("Action.Cut"));
            Assert.True(json.IndexOf("Action.Cut") < json.IndexOf("Action.Open"));
        }

        // An image is scaled to a width rounded up to 8 dots and sent as packed rows, leftmost dot in the high bit.
        [Fact]
        public void ImageIsRasterisedToWholeBytes()
        {
            var bitmap = new Bitmap(16, 8);
            using (var graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                graphics.FillRectangle(Brushes.Black, 0, 0, 8, 8);
            }

            var builder = new StarXpandCommandBuilder();
            builder.AddDocument(new DocumentBuilder().AddPrinter(new PrinterBuilder().ActionPrintImage(new ImageParameter(bitmap, 12))));
            string json = builder.GetCommand().Replace("\n", "").Replace("\t", "");

            Assert.Contains("\"source\": \"/wD/AP8A/wD/AP8A/wD/AA==\",\"width\": 16,\"height\": 8", json);
        }
    }
}
