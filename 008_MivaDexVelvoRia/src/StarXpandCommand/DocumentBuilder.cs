using System;
using System.Collections.Generic;
using System.Linq;
using MivaDex.VelvoRia.Internal.Util;
using MivaDex.VelvoRia.StarXpandCommand.Printer;

namespace MivaDex.VelvoRia.StarXpandCommand
{
    /// <summary>
    /// Document builder class.
    /// </summary>
    /// <remarks>
    /// Used to create StarPRNT for a command.
    /// </remarks>
    public class DocumentBuilder
    {
        /// <summary>
        /// Root holds "category" and then "contents". Setting entries sit at the front of
        /// "contents" and Add entries follow them.
        /// </summary>
        internal readonly OrderedDictionary<string, Object> Root = new OrderedDictionary<string, Object>();
        /// <summary>
        /// Counts the Setting entries inserted so far. It marks the boundary between the leading
        /// settings and the appended blocks.
        /// </summary>
        private int insertIndex;

        /// <summary>
        /// Initializes a new instance of the <c>DocumentBuilder</c> class.
        /// </summary>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This method creates a document for StarPRNT.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder()
        {
            // Every method casts Root["contents"] to List<OrderedDictionary<string, Object>>, so
            // this type must not change.
            Root.Add("category", "Document");
            Root.Add("contents", new List<OrderedDictionary<string, Object>>());
        }

        /// <summary>
        /// Set the top margin value before printing.
        /// </summary>
        /// <param name="height">Height</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder SettingTopMargin(double height)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Insert(insertIndex, new OrderedDictionary<string, Object>
            {
                {"method", "Setting.TopMargin"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"height", height},
                }}
            });

            // Advancing the index puts the next setting after this one. Settings therefore keep
            // their call order and always come before Add entries. For example, AddPrinter, then
            // SettingTopMargin, then SettingLabel gives [TopMargin, Label, Printer].
            insertIndex++;

            return this;
        }

        /// <summary>
        /// Setting the black mark function.
        /// </summary>
        /// <param name="parameter">Black mark parameter</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder SettingBlackMark(BlackMarkParameter parameter)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Insert(insertIndex, new OrderedDictionary<string, Object>
            {
                {"method", "Setting.BlackMark"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"enable", parameter.Enable},
                    {"position", ArgumentFormatter.FormatBlackMarkPosition(parameter.Position)},
                }}
            });

            // Same rule as the top margin: insert at the boundary, then move it one step forward.
            insertIndex++;

            return this;
        }

        /// <summary>
        /// Setting the label function.
        /// </summary>
        /// <param name="parameter">Label parameter</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder SettingLabel(LabelParameter parameter)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Insert(insertIndex, new OrderedDictionary<string, Object>
            {
                {"method", "Setting.Label"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"enable", parameter.Enable},
                }}
            });

            // Same rule as the top margin: insert at the boundary, then move it one step forward.
            insertIndex++;

            return this;
        }

        /// <summary>
        /// Setting the hold print function.
        /// </summary>
        /// <param name="parameter">Hold print parameter</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder SettingHoldPrint(HoldPrintParameter parameter)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Insert(insertIndex, new OrderedDictionary<string, Object>
            {
                {"method", "Setting.HoldPrint"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"enable", parameter.Enable},
                }}
            });

            // Same rule as the top margin: insert at the boundary, then move it one step forward.
            insertIndex++;

            return this;
        }

        /// <summary>
        /// Set the printable area.
        /// </summary>
        /// <param name="width">Width</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder SettingPrintableArea(double width)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Insert(insertIndex, new OrderedDictionary<string, Object>
            {
                {"method", "Setting.PrintableArea"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"width", width},
                }}
            });

            // Same rule as the top margin: insert at the boundary, then move it one step forward.
            insertIndex++;

            return this;
        }

        /// <summary>
        /// Add printer builder.
        /// </summary>
        /// <param name="builder">Printer instructions.</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder AddPrinter(PrinterBuilder builder)
        {
            // The template extension is applied only when Parameter is set. It runs before Data is
            // wrapped, so anything it adds to Data is part of the new entry.
            if (builder.Parameter != null)
            {
                CommandWriter.AddPrinterTemplateExtension(builder.Data, builder.Parameter);
            }

            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Add(new OrderedDictionary<string, Object>(builder.Data));

            // Unlike the Setting methods, this appends at the end and leaves insertIndex
            // unchanged, so later settings still go ahead of the printer block.
            return this;
        }

        /// <summary>
        /// Add drawer builder.
        /// </summary>
        /// <param name="builder">Drawer instructions</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder AddDrawer(DrawerBuilder builder)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Add(new OrderedDictionary<string, Object>(builder.Command));

            // Appended in call order after all settings, like every other Add method.
            return this;
        }

        /// <summary>
        /// Add buzzer builder.
        /// </summary>
        /// <param name="builder">Buzzer instructions</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder AddBuzzer(BuzzerBuilder builder)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Add(new OrderedDictionary<string, Object>(builder.settings));

            // The buzzer entry comes from builder.settings, while the other builders expose
            // Command, Data or Block.
            return this;
        }

        /// <summary>
        /// Add melody speaker builder.
        /// </summary>
        /// <param name="builder">Melody speaker instructions</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder AddMelodySpeaker(MelodySpeakerBuilder builder)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Add(new OrderedDictionary<string, Object>(builder.Command));

            // Appended in call order after all settings. insertIndex is not changed.
            return this;
        }

        /// <summary>
        /// Add display builder.
        /// </summary>
        /// <param name="builder">Display instructions</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder AddDisplay(DisplayBuilder builder)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Add(new OrderedDictionary<string, Object>(builder.Block));

            // The display block is wrapped in a new OrderedDictionary built from builder.Block,
            // and its entries stay in the order they were added.
            return this;
        }

        /// <summary>
        /// Add raw data.
        /// </summary>
        /// <param name="content">Raw data</param>
        /// <returns>Instance of DocumentBuilder with updated settings.</returns>
        /// <remarks>
        /// <list type="bullet">
        /// <item><description>This command is called out the command object.</description></item>
        /// </list>
        /// </remarks>
        public DocumentBuilder AddRaw(IEnumerable<byte> content)
        {
            ((List<OrderedDictionary<string, Object>>)Root["contents"]).Add(new OrderedDictionary<string, Object>
            {
                {"method", "Raw.Send"},
                {"parameter", new OrderedDictionary<string, Object>
                {
                    {"content", Convert.ToBase64String(content.ToArray())},
                }}
            });

            // ToArray enumerates content once. A null content makes ToArray throw
            // ArgumentNullException before anything is added.
            return this;
        }
    }
}
