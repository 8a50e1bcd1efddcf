/*
 * Checks LabelSetup's rules that need neither a window nor the spooler. These are the per-model
 * paper spec table, mm/inch rounding and numeric parsing, and the paper-name rule that enables OK.
 * They also cover the mapping between stored mount/orientation values and paper rotation, and the
 * top-search value round trip.
 */
using System.Collections.Generic;
using System.Globalization;
using LabelSetup.Enum;
using LabelSetup.RegistoryInfo;
using LabelSetup.Util;
using LabelSetup.ViewModel;
using PrinterPaperUtility.Enum;
using PrinterPaperUtility.PrinterSpec;
using Xunit;

namespace Tests.Part007
{
    // The rules under 007's jobs that load without WPF and the spooler (LabelSetup.exe is referenced,
    // but no test touches a WPF type).
    public class LabelSetupRulesTests
    {
        [Theory]
        [InlineData(StarPrinterModel.mCLabel3, 15, 104.1, 72, "72mm x Variable Length", false)]
        [InlineData(StarPrinterModel.mCLabel2, 15, 72, 48.7, "48.7mm x Variable Length", true)]
        public void EachLabelModelHasItsPaperRange(StarPrinterModel model, double minW, double maxW, double defW, string defName, bool is300Dpi)
        {
            var spec = PrinterSpec.SpecDictionary[model];
            // The property names are used as PrinterSpec spells them. Both models share the height
            // range of 15 to 3003 mm.
            Assert.Equal((minW, maxW, 15d, 3003d), (spec.MinimumPribtaleWidth, spec.MaximumPrintableWidth, spec.MinimumPrintableHeight, spec.MaximumPrintableHeigjht));
            Assert.Equal((defW, defName, is300Dpi), (spec.DefaultPrintableWidth, spec.DefaultPaperName, spec.Is300Dpi));
            // The table holds exactly these two models, so any new model must be added to the
            // cases here.
            Assert.Equal(2, PrinterSpec.SpecDictionary.Count);
        }

        [Fact]
        public void MmInchConversionRoundsAwayFromZeroAndRejectsText()
        {
            // The invariant culture makes "2.83" parse with a dot; the finally block restores the
            // culture so that other tests are unaffected.
            var saved = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // The inch limits are rounded to the two decimals the box shows: 72 mm -> 2.83 in.
                Assert.Equal(2.83, (72 / 25.4).ToRoundDecimal(2));
                // 104.1 / 25.4 = 4.0984..., which rounds to 4.10.
                Assert.Equal(4.10, (104.1 / 25.4).ToRoundDecimal(2));
                // 0.25 rounds to 0.3, which is away from zero; banker's rounding would give 0.2.
                Assert.Equal(0.3, 0.25.ToRoundDecimal(1));
                Assert.True("2.83".IsNumeric());
                // 2.83 × 25.4 = 71.882, which rounds to 71.9, so converting the shown inch value
                // back does not return the original 72 mm.
                Assert.Equal(71.9, ("2.83".ToNumeric().ToRoundDecimal(2) * 25.4).ToRoundDecimal(1));
                Assert.False("12mm".IsNumeric());
                // Non-numeric text converts to 0 instead of throwing.
                Assert.Equal(0, "12mm".ToNumeric());
            }
            finally { CultureInfo.CurrentCulture = saved; }
        }

        /// <summary>
        /// The name must be non-empty, must not start or end with a space, and must stay under 32
        /// bytes; each of these Japanese characters counts as two bytes, as the byte counts beside
        /// the cases show.
        /// </summary>
        [Theory]
        [InlineData("72mm x 50mm", true)]
        [InlineData("", false)]
        [InlineData(" Label", false)]
        [InlineData("Label ", false)]
        [InlineData("1234567890123456789012345678901", true)]   // 31 bytes
        [InlineData("12345678901234567890123456789012", false)] // 32 bytes
        [InlineData("ラベル用紙ラベル用紙ラベル用紙1", true)]   // 15 x 2 + 1
        [InlineData("ラベル用紙ラベル用紙ラベル用紙ラ", false)] // 16 x 2
        public void PaperNameRuleEnablesOk(string name, bool enabled)
        {
            // The first constructor argument can be null here, and the rule still runs without any
            // window.
            var model = new AddPaperWindowViewModel(null, StarPrinterModel.mCLabel3);
            model.PaperName.Value = name;
            Assert.Equal(enabled, model.IsEnabled.Value);
        }

        /// <summary>
        /// Mount 0/1 with orientation 1/2 give the four rotations. -1 is not a defined value of
        /// either enum, so GetEnumValueOrDefault falls back to the defaults.
        /// </summary>
        [Theory]
        [InlineData(0, 1, PaperRotation.Property.Degree0)]
        [InlineData(0, 2, PaperRotation.Property.Degree90)]
        [InlineData(1, 1, PaperRotation.Property.Degree180)]
        [InlineData(1, 2, PaperRotation.Property.Degree270)]
        [InlineData(-1, -1, PaperRotation.Property.Degree0)] // failed reads fall back to Disable, Portrait
        public void StoredMountAndOrientationGiveRotation(int mount, int orientation, PaperRotation.Property rotation)
        {
            var read = PaperRotation.GetPaperRotation(mount.GetEnumValueOrDefault<VerticalMount.Property>(), orientation.GetEnumValueOrDefault<PaperOrientation.Property>());
            Assert.Equal(rotation, read);
            // Splitting a rotation back into mount and orientation and joining them again gives
            // the same rotation.
            Assert.Equal(rotation, PaperRotation.GetPaperRotation(PaperRotation.GetVerticalMount(read), PaperRotation.GetPaperOrientation(read)));
            // Each rotation's integer value equals its index in the model's rotation list, so that
            // list must stay in enum order.
            Assert.Equal((int)rotation, EnumHelper.GetEnumIndex(read, PrinterSpec.SpecDictionary[StarPrinterModel.mCLabel3].PaperRotationProperties));
        }

        [Theory]
        [InlineData(StarPrinterModel.mCLabel3, TopSearch.Property.Mm11)]
        [InlineData(StarPrinterModel.mCLabel2, TopSearch.Property.Mm10)]
        public void TopSearchStoresAndReadsBackPerDpi(StarPrinterModel model, TopSearch.Property feed)
        {
            var spec = PrinterSpec.SpecDictionary[model];
            // Only the middle entry differs by model: Mm11 for mCLabel3 and Mm10 for the 300-dpi
            // mCLabel2.
            Assert.Equal(new List<TopSearch.Property> { TopSearch.Property.FollowPrinterSettings, feed, TopSearch.Property.Mm3 }, spec.TopSearchProperties);
            foreach (var property in spec.TopSearchProperties)
                Assert.Equal(property, TopSearch.GetProperty(TopSearch.GetRegistryValue(property), spec.Is300Dpi));
            // Mm10 and Mm11 both store 1 and Mm3 stores 2, so reading a value back needs Is300Dpi
            // to tell the two feeds apart.
            Assert.Equal((1, 2), (TopSearch.GetRegistryValue(feed), TopSearch.GetRegistryValue(TopSearch.Property.Mm3)));
            // An unreadable stored value (-1) is read as FollowPrinterSettings.
            Assert.Equal(TopSearch.Property.FollowPrinterSettings, TopSearch.GetProperty(-1, spec.Is300Dpi));
        }
    }
}
