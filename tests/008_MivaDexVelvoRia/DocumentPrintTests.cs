using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using MivaDex.StarIOExtension;
using MivaDex.VelvoRia;
using MivaDex.VelvoRia.StarXpandCommand;
using MivaDex.VelvoRia.StarXpandCommand.Printer;
using StandInPrinter;
using Xunit;

namespace Tests.Part008
{
    /// <summary>PrintAsync(string): a StarXpandCommand document printed on the stand-in printer (StarPRNT) through the parser stand-in.</summary>
    [Collection("StandInPrinter")]
    public class DocumentPrintTests : IDisposable
    {
        private readonly Printer standIn;
        private readonly StarPrinter printer;

        public DocumentPrintTests()
        {
            Environment.SetEnvironmentVariable("VELVORIA_LAN_ADAPTERS", "127.0.0.1/255.255.255.255");
            standIn = new Printer(new Options().Set("listen", "127.0.0.1:9100").Set("model", "mC-Label3"));
            standIn.Start();
            printer = new StarPrinter(new StarConnectionSettings(InterfaceType.Lan, "127.0.0.1", false));
        }

        public void Dispose()
        {
            try { printer.CloseAsync().Wait(5000); } catch (AggregateException) { }
            standIn.Dispose();
        }

        /// <summary>23 characters: the QR command's length byte is 0x17, an ETB's value.</summary>
        private const string QrText = "https://example.org/008";

        [Fact]
        public async Task DocumentActionsArePrintedAs002BuildsThemAndAnUnbuildableActionFails()
        {
            await printer.OpenAsync();
            var document = new StarXpandCommandBuilder().AddDocument(new DocumentBuilder()
                .AddPrinter(new PrinterBuilder()
                    .StyleAlignment(Alignment.Center)
                    .ActionPrintText("Total 5\n")
                    .ActionPrintQRCode(new QRCodeParameter(QrText).SetLevel(QRCodeLevel.M))
                    .ActionCut(CutType.Partial))
                .AddDrawer(new DrawerBuilder().ActionOpen(new MivaDex.VelvoRia.StarXpandCommand.Drawer.OpenParameter())));
            // Records from before this point are skipped, so only this print's data is compared.
            int mark = standIn.Record.Count;
            await printer.PrintAsync(document.GetCommand());

            ICommandBuilder expected = CommandBuilderFactory.CreateCommandBuilder(Emulation.StarPRNT);
            expected.BeginDocument();
            expected.AppendAlignment(AlignmentPosition.Center);
            expected.Append(Encoding.UTF8.GetBytes("Total 5\n"));
            // The QR action set only the level, so model 2 and a cell size of 3 are the defaults
            // it is expected to produce.
            expected.AppendQrCode(Encoding.UTF8.GetBytes(QrText), QrCodeModel.No2, QrCodeLevel.M, 3);
            // CutType.Partial is expected to become a partial cut with feed.
            expected.AppendCutPaper(CutPaperAction.PartialCutWithFeed);
            // A default drawer OpenParameter is expected to pulse peripheral channel 1 for 200.
            expected.AppendPeripheral(PeripheralChannel.No1, 200);
            expected.EndDocument();
            // The comparison expects each DATA record to carry bytes as space-separated hex digits
            // in the form BitConverter.ToString gives once dashes become spaces.
            string printed = string.Join(" ", standIn.Record.Skip(mark).Where(l => l.StartsWith("DATA ")).Select(l => l.Substring(5)));
            Assert.Equal(BitConverter.ToString(expected.Commands).Replace("-", " "), printed);

            // 002 has no ruled line: the document is refused with 008's error and nothing is sent.
            mark = standIn.Record.Count;
            var ruled = new StarXpandCommandBuilder().AddDocument(new DocumentBuilder().AddPrinter(new PrinterBuilder()
                .ActionPrintText("x").ActionPrintRuledLine(new RuledLineParameter(10))));
            // The refusal comes from PrintAsync itself, as a VelvoRiaArgumentException.
            await Assert.ThrowsAsync<VelvoRiaArgumentException>(() => printer.PrintAsync(ruled.GetCommand()));
            Assert.DoesNotContain(standIn.Record.Skip(mark), l => l.StartsWith("DATA "));
        }
    }
}
