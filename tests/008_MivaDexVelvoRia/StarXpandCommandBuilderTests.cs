/*
 * Builds one document that holds a printer part (centre alignment, quoted text, partial cut) and a
 * drawer part (open on channel 2). It then checks the JSON text from GetCommand. The checks cover
 * the title and version header, each method with its parameter as a lowercase value, and the text
 * with its quotes and newline escaped. The methods must also come out in the order they were
 * added.
 */
using MivaDex.VelvoRia.StarXpandCommand;
using MivaDex.VelvoRia.StarXpandCommand.Printer;
using Xunit;

namespace Tests.Part008
{
    public class StarXpandCommandBuilderTests
    {
        // A small job: centred text, a cut and a drawer kick, as one document.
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

            // Newlines and tabs are removed so the assertions do not depend on how the builder
            // indents its output.
            string json = builder.GetCommand().Replace("\n", "").Replace("\t", "");

            Assert.StartsWith("{\"title\": \"StarXpandCommand\",\"version\": \"1.0.0\",\"contents\": [{\"category\": \"Document\"", json);
            Assert.Contains("\"category\": \"Printer\"", json);
            Assert.Contains("{\"method\": \"Style.Alignment\",\"parameter\": {\"position\": \"center\"}}", json);
            // In the JSON, the quotes and the newline of the printed text appear as \" and \n
            // escapes.
            Assert.Contains("\"content\": \"Total \\\"5\\\"\\n\"", json);
            Assert.Contains("{\"method\": \"Action.Cut\",\"parameter\": {\"type\": \"partial\"}}", json);
            Assert.Contains("\"channel\": \"no2\"", json);
            Assert.True(json.IndexOf("Style.Alignment") < json.IndexOf("Action.Cut"));
            // The printer part's cut comes before the drawer's open, matching the order the parts
            // were added to the document.
            Assert.True(json.IndexOf("Action.Cut") < json.IndexOf("Action.Open"));
        }
    }
}
