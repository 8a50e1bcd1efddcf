/*
 * Turns a dithered bitmap into printer command bytes in several layouts, appending them to a list
 * the caller supplies. Each public Write method walks the bitmap from the top in bands of one,
 * eight or 24 rows. It packs the pixels into a band buffer that starts with a header, either
 * horizontally (eight pixels per byte) or vertically (one column per byte or per three bytes). It
 * can then shrink the buffer to the last inked column or run-length encode it, and appends it
 * after an optional horizontal position command. Most writers queue blank rows or bands as a
 * pending feed count and emit it as feed commands before the next printed band and once at the
 * end. All methods are static and keep no state between calls.
 */
using MivaDex.StarIOExtension;
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Stateless set of static encoders, each taking the output list, the bitmap, a horizontal dot
/// offset and formatting switches.
/// </summary>
internal class RasterEncoder
{
    /// <summary>
    /// Emits 8-row horizontal raster bands with a 9-byte header, and can trim each band to its last
    /// inked byte column and run-length encode it. Blank leading rows become one queued feed line
    /// each.
    /// </summary>
    private static void WriteStarRaster(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim, bool compress)
    {
        // The offset is kept within 0..1024, so 1500 becomes 1024 and -3 becomes 0.
        int offset = Clamp(position, 0, 0x400);
        int width = GetClampedWidth(bitmap, 0x400);
        int height = GetHeight(bitmap);
        int pendingFeed = 0;
        for (int row = 0; row < height; row++)
        {
            // A fresh buffer is made for each band because trimming and compression rewrite the
            // header and can swap in a new array.
            byte[] buffer = CreateStarRasterBuffer(width);
            // Pixel data starts after the 9 header bytes written by CreateStarRasterBuffer.
            int length = 9;
            int lineCount = 8;
            int remaining = height - row;
            // The bottom band can hold fewer rows; with height 20, the band starting at row 16
            // gets lineCount 4.
            if (remaining < 8)
            {
                lineCount = remaining;
            }
            bool blankLineFound = false;
            // The fill stops at the first row with no black pixel and cuts lineCount down to the
            // rows already filled. It returns -1 when the band's first row is blank, so that row
            // is only counted as feed.
            int lastColumn = FillStarRasterRows(ref buffer, ref length, ref lineCount, ref blankLineFound, width, row, bitmap);
            if (lastColumn != -1)
            {
                if (trim)
                {
                    TrimStarRaster(ref buffer, ref length, width, lastColumn, lineCount);
                }
                // The row count is written after trimming and before compression, because
                // compression copies header bytes 4..7 into its own header.
                SetRowCount(ref buffer, lineCount);
                if (compress)
                {
                    CompressStarRaster(ref buffer, ref length, width, lineCount);
                }
                // Queued blank rows are emitted before the band so the vertical spacing stays in
                // order.
                FlushFeedI(output, ref pendingFeed);
                AppendStarPosition(output, offset, forcePosition);
                AppendBytes(output, buffer, length);
                // Together with the loop's row++, this moves row forward by exactly lineCount, so
                // a blank row that cut the band short is examined again as the next band's start.
                row += lineCount - 1;
                if (blankLineFound)
                {
                    pendingFeed++;
                    row++;
                }
            }
            else
            {
                pendingFeed++;
            }
        }
        // Blank rows at the bottom of the image still produce a feed.
        FlushFeedI(output, ref pendingFeed);
    }

    /// <summary>
    /// Uncompressed variant of the 8-row raster writer.
    /// </summary>
    public static void WriteRaster(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim)
    {
        WriteStarRaster(output, bitmap, position, forcePosition, trim, false);
    }

    /// <summary>
    /// Same as WriteRaster, but each band is run-length encoded when that does not make it longer.
    /// </summary>
    public static void WriteRasterCompressed(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim)
    {
        WriteStarRaster(output, bitmap, position, forcePosition, trim, true);
    }

    /// <summary>
    /// Emits 24-row blocks of horizontal bytes with a 4-byte header holding the bytes per row. Each
    /// block is followed by a feed equal to its real line count.
    /// </summary>
    public static void WriteRowBlocks(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim)
    {
        int offset = Clamp(position, 0, 0x400);
        int width = GetClampedWidth(bitmap, 0x400);
        int height = GetHeight(bitmap);
        int pendingFeed = 0;
        for (int row = 0; row < height; row++)
        {
            byte[] buffer = CreateRowBlockBuffer(width);
            int length = 4;
            int lineCount = 0x18;
            int remaining = height - row;
            if (remaining < 0x18)
            {
                lineCount = remaining;
            }
            // Only a blank first row ends the fill early. Later blank rows are still packed, so
            // inked rows further down stay in the block.
            int lastColumn = FillRowBlock(ref buffer, ref length, lineCount, width, row, bitmap);
            if (lastColumn != -1)
            {
                // The data always covers 24 rows. Rows missing from a short block are counted as
                // zero bytes, which are already zero in the new buffer; with lineCount 10 and 13
                // bytes per row, 14 × 13 = 182 bytes are added.
                for (int line = lineCount; line < 0x18; line++)
                {
                    length += (GetClampedWidth(bitmap, 0x400) + 7) / 8;
                }
                if (trim)
                {
                    // Trimming works on all 24 rows because the padding above made the block full
                    // height.
                    TrimRowBlock(ref buffer, ref length, width, lastColumn, lineCount);
                }
                FlushFeedI(output, ref pendingFeed);
                AppendStarPosition(output, offset, forcePosition);
                AppendBytes(output, buffer, length);
                // The feed after the block uses the real line count, so padding rows take up no
                // paper.
                AppendFeedI(output, lineCount);
                row += lineCount - 1;
            }
            else
            {
                // A blank first row takes up only that row; the next iteration starts a new block
                // one row lower.
                pendingFeed++;
            }
        }
        FlushFeedI(output, ref pendingFeed);
    }

    /// <summary>
    /// Emits 24-row blocks in which each pixel column takes three vertical bytes, after a 4-byte
    /// header holding the column count. The offset and width limits come from
    /// PrinterPortHelper.Clamp instead of the local Clamp.
    /// </summary>
    public static void WriteColumnBlocks(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim)
    {
        int offset = PrinterPortHelper.Clamp(position, 0, 0x400);
        int width = PrinterPortHelper.Clamp(bitmap.Width, 0, 0x400);
        int height = bitmap.Height;
        int pendingFeed = 0;
        for (int row = 0; row < height; row++)
        {
            byte[] buffer = CreateColumnBlockBuffer(width);
            int length = 4;
            int lineCount = 0x18;
            int remaining = height - row;
            if (remaining < 0x18)
            {
                lineCount = remaining;
            }
            // Whether the block is emitted depends on the band's first row. If that row has no
            // black pixel within the width, one feed line is queued and the next iteration begins
            // one row lower.
            int lastColumn = FindLastBlackPixel(bitmap, row, width);
            if (lastColumn != -1)
            {
                // The fill can raise lastColumn to the rightmost column holding black bits
                // anywhere in the block, which trimming then uses.
                FillColumnBlock(ref buffer, ref length, ref lastColumn, lineCount, width, row, bitmap);
                if (trim)
                {
                    TrimColumnBlock(ref buffer, ref length, width, lastColumn);
                }
                FlushFeedI(output, ref pendingFeed);
                AppendStarPosition(output, offset, forcePosition);
                AppendBytes(output, buffer, length);
                AppendFeedI(output, lineCount);
                row += lineCount - 1;
            }
            else
            {
                pendingFeed++;
            }
        }
        FlushFeedI(output, ref pendingFeed);
    }

    /// <summary>
    /// Scans from the right edge toward column 0 and returns the first black pixel found, which is
    /// the rightmost one, or -1 when the row is blank.
    /// </summary>
    private static int FindLastBlackPixel(DitheredBitmap bitmap, int row, int width)
    {
        int lastColumn = -1;
        for (int x = width - 1; x >= 0; x--)
        {
            if (bitmap.IsBlack(x, row))
            {
                lastColumn = x;
                break;
            }
        }
        return lastColumn;
    }

    /// <summary>
    /// Emits one command per pixel row. The left offset is encoded as leading zero bytes and bits
    /// inside the row data instead of a position command, and blank rows are queued and emitted
    /// with the decimal feed command.
    /// </summary>
    public static void WriteSparseRaster(List<byte> output, DitheredBitmap bitmap, int position, bool trim)
    {
        position = Clamp(position, 0, 0x400);
        // The width is also cut so offset plus width stays within 1024; offset 1000 with a
        // 100-pixel image leaves 24 pixels.
        int width = GetWidthWithinLimit(bitmap, 0x400, position);
        int height = GetHeight(bitmap);
        int pendingFeed = 0;
        for (int row = 0; row < height; row++)
        {
            // Each row starts again from the 3-byte header plus its offset bytes.
            byte[] buffer = CreateSparseRasterBuffer(position, width);
            int length = 3;
            FillLeftMargin(ref buffer, ref length, position);
            int lastIndex = FillSparseRow(ref buffer, ref length, width, position, row, bitmap);
            if (lastIndex != -1)
            {
                if (trim)
                {
                    // Cuts the row after its last nonzero byte, so any trailing all-white bytes
                    // are not sent.
                    TrimSparseRow(ref buffer, ref length, lastIndex);
                }
                FlushSparseFeed(output, ref pendingFeed);
                AppendBytes(output, buffer, length);
            }
            else
            {
                pendingFeed++;
            }
        }
        FlushSparseFeed(output, ref pendingFeed);
    }

    /// <summary>
    /// Emits 8-row horizontal raster bands with an 8-byte header and no run-length step. Both
    /// queued blank rows and spacing use the repeated 0x4A feed.
    /// </summary>
    public static void WriteRasterRle(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim)
    {
        int offset = Clamp(position, 0, 0x400);
        int width = GetClampedWidth(bitmap, 0x400);
        int height = GetHeight(bitmap);
        int pendingFeed = 0;
        for (int row = 0; row < height; row++)
        {
            byte[] buffer = CreateEscPosRasterBuffer(width);
            int length = 8;
            int lineCount = 8;
            int remaining = height - row;
            if (remaining < 8)
            {
                lineCount = remaining;
            }
            bool blankLineFound = false;
            // This works like the star raster fill: it stops at the first blank row and returns -1
            // when the band's first row is blank.
            int lastColumn = FillEscPosRasterRows(ref buffer, ref length, ref lineCount, ref blankLineFound, width, row, bitmap);
            if (lastColumn != -1)
            {
                if (trim)
                {
                    TrimEscPosRaster(ref buffer, ref length, width, lastColumn, lineCount);
                }
                SetRowCount(ref buffer, lineCount);
                FlushFeedJ(output, ref pendingFeed);
                AppendEscPosPosition(output, offset, forcePosition);
                AppendBytes(output, buffer, length);
                // Together with row++, this moves forward by lineCount rows.
                row += lineCount - 1;
                if (blankLineFound)
                {
                    pendingFeed++;
                    row++;
                }
            }
            else
            {
                pendingFeed++;
            }
        }
        FlushFeedJ(output, ref pendingFeed);
    }

    /// <summary>
    /// Emits 24-row bands in which every pixel column becomes three vertical bytes, after a 5-byte
    /// header holding the column count.
    /// </summary>
    public static void WriteTripleRaster(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim)
    {
        int offset = Clamp(position, 0, 0x400);
        int width = GetClampedWidth(bitmap, 0x400);
        int height = GetHeight(bitmap);
        int pendingFeed = 0;
        // Rows move in whole bands, so a blank band is skipped in one step and not row by row.
        for (int row = 0; row < height; row += 0x18)
        {
            byte[] buffer = CreateTripleRasterBuffer(width);
            int length = 5;
            int lineCount = 0x18;
            int remaining = height - row;
            if (remaining < 0x18)
            {
                lineCount = remaining;
            }
            // Returns the rightmost column with any black pixel in the band, or -1 when the band
            // is blank.
            int lastColumn = FillTripleColumns(ref buffer, ref length, lineCount, width, row, bitmap);
            if (lastColumn != -1)
            {
                if (trim)
                {
                    TrimTripleRaster(ref buffer, ref length, width, lastColumn);
                }
                FlushFeed3(output, ref pendingFeed);
                AppendEscPosPosition(output, offset, forcePosition);
                AppendBytes(output, buffer, length);
                // Uses the 0x4A feed after the band, and blank bands are flushed with the same
                // 0x4A command.
                AppendFeedJ(output, lineCount);
                continue;
            }
            // A blank band queues a full 24 lines, including a shorter band at the bottom.
            pendingFeed += 0x18;
        }
        FlushFeed3(output, ref pendingFeed);
    }

    /// <summary>
    /// Emits 24-row horizontal bands, each compressed when smaller and sent as a single block. It
    /// can wrap them in a page frame given by a header and a closing form feed.
    /// </summary>
    public static void WriteRasterWithHeader(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim, bool omitPageFrame)
    {
        int offset = Clamp(position, 0, 0x400);
        // Width is rounded up to whole bytes, because the band header sends width/8 and the buffer
        // holds exactly width/8 bytes per row; 100 becomes 104.
        int width = GetAlignedWidth(bitmap, 0x400, true);
        int height = GetHeight(bitmap);
        // When the page header is written, it carries the offset and sets offset to 0, so the
        // per-band position command is not applied a second time.
        AppendPageHeader(output, width, height, ref offset, omitPageFrame);
        for (int row = 0; row < height; row += 0x18)
        {
            byte[] buffer = CreateHeaderRasterBuffer(width);
            int length = 0;
            int lineCount = 0x18;
            int remaining = height - row;
            if (remaining < 0x18)
            {
                lineCount = remaining;
            }
            // Every band is packed and sent, including blank ones; this writer queues no feed.
            FillHeaderRows(ref buffer, ref length, lineCount, width, row, bitmap);
            // Replaces the buffer with a 5-byte header plus either the encoded or the raw band,
            // whichever the size test picks.
            CompressHeaderRaster(ref buffer, ref length, width, lineCount);
            AppendEscPosPosition(output, offset, forcePosition);
            AppendBytes(output, buffer, length);
            // A short command carrying the band's line count follows the band data.
            AppendHeaderRasterCommand(output, lineCount);
        }
        AppendFormFeed(output, omitPageFrame);
    }

    /// <summary>
    /// Emits 8-row vertical-byte bands, one byte per column. The offset and width are limited to
    /// 255 because the header holds the width in a single byte.
    /// </summary>
    public static void WriteRasterBytes8(List<byte> output, DitheredBitmap bitmap, int position, bool forcePosition, bool trim)
    {
        int offset = Clamp(position, 0, 0xff);
        int width = GetClampedWidth(bitmap, 0xff);
        int height = GetHeight(bitmap);
        int pendingFeed = 0;
        for (int row = 0; row < height; row += 8)
        {
            byte[] buffer = CreateBytes8Buffer(width);
            int length = 4;
            int lineCount = 8;
            int remaining = height - row;
            if (remaining < 8)
            {
                lineCount = remaining;
            }
            // Each column's bits for the band are top-aligned, so a short bottom band still starts
            // at the top bit.
            int lastColumn = FillBytes8Columns(ref buffer, ref length, lineCount, width, row, bitmap);
            if (lastColumn != -1)
            {
                if (trim)
                {
                    TrimBytes8(ref buffer, ref length, width, lastColumn);
                }
                FlushBytes8Feed(output, ref pendingFeed);
                AppendStarPosition(output, offset, forcePosition);
                AppendBytes(output, buffer, length);
                AppendBytes8Feed(output, lineCount);
                continue;
            }
            // A blank band queues 8 feed lines and sends no data.
            pendingFeed += 8;
        }
        FlushBytes8Feed(output, ref pendingFeed);
    }

    private static int GetHeight(DitheredBitmap bitmap)
    {
        return bitmap.Height;
    }

    private static int GetClampedWidth(DitheredBitmap bitmap, int limit)
    {
        int width = bitmap.Width;
        if (width > limit)
        {
            width = limit;
        }
        return width;
    }

    /// <summary>
    /// Keeps offset plus width within the limit after the normal width clamp.
    /// </summary>
    private static int GetWidthWithinLimit(DitheredBitmap bitmap, int limit, int position)
    {
        int width = GetClampedWidth(bitmap, limit);
        if ((position + width) > limit)
        {
            width = limit - position;
        }
        return width;
    }

    /// <summary>
    /// Rounds the width up to a multiple of 8; with align false the clamped width is returned
    /// unchanged.
    /// </summary>
    private static int GetAlignedWidth(DitheredBitmap bitmap, int limit, bool align)
    {
        int width = GetClampedWidth(bitmap, limit);
        if (align)
        {
            width = ((width + 7) / 8) * 8;
        }
        return width;
    }

    /// <summary>
    /// Returns min for values below min and max for values above it; min is checked first.
    /// </summary>
    private static int Clamp(int value, int min, int max)
    {
        if (value < min)
        {
            value = min;
        }
        if (value > max)
        {
            value = max;
        }
        return value;
    }

    /// <summary>
    /// Header layout: bytes 0..3 fixed, bytes 4 and 5 the bytes per row (low, high), byte 6 preset
    /// to 8 and later overwritten with the row count, bytes 7 and 8 zero. The buffer has room for 8
    /// rows; width 100 gives 13 bytes per row and 9 + 104 = 113 bytes.
    /// </summary>
    private static byte[] CreateStarRasterBuffer(int width)
    {
        byte[] buffer = new byte[9 + (((width + 7) / 8) * 8)];
        buffer[0] = ControlBytes.Esc;
        buffer[1] = ControlBytes.Gs;
        buffer[2] = 0x53;
        buffer[3] = 1;
        buffer[4] = (byte)(((width + 7) / 8) % 0x100);
        buffer[5] = (byte)(((width + 7) / 8) / 0x100);
        buffer[6] = 8;
        return buffer;
    }

    /// <summary>
    /// 4-byte header with the bytes per row as low and high bytes, and room for 24 rows; width 100
    /// gives 4 + 13 × 24 = 316 bytes.
    /// </summary>
    private static byte[] CreateRowBlockBuffer(int width)
    {
        byte[] buffer = new byte[4 + (((width + 7) / 8) * 0x18)];
        buffer[0] = ControlBytes.Esc;
        buffer[1] = 0x6b;
        buffer[2] = (byte)(((width + 7) / 8) % 0x100);
        buffer[3] = (byte)(((width + 7) / 8) / 0x100);
        return buffer;
    }

    /// <summary>
    /// The byte count covers the offset and the image together; offset 12 with width 20 gives (12 +
    /// 20 + 7) / 8 = 4 data bytes.
    /// </summary>
    private static byte[] CreateSparseRasterBuffer(int position, int width)
    {
        byte[] buffer = new byte[3 + ((position + width + 7) / 8)];
        buffer[0] = 0x62;
        buffer[1] = (byte)(((position + width + 7) / 8) % 0x100);
        buffer[2] = (byte)(((position + width + 7) / 8) / 0x100);
        return buffer;
    }

    /// <summary>
    /// 8-byte header: bytes 4 and 5 hold the bytes per row, bytes 6 and 7 the row count, set again
    /// later by SetRowCount.
    /// </summary>
    private static byte[] CreateEscPosRasterBuffer(int width)
    {
        byte[] buffer = new byte[8 + (((width + 7) / 8) * 8)];
        buffer[0] = ControlBytes.Gs;
        buffer[1] = 0x76;
        buffer[2] = 0x30;
        buffer[4] = (byte)(((width + 7) / 8) % 0x100);
        buffer[5] = (byte)(((width + 7) / 8) / 0x100);
        buffer[6] = 8;
        return buffer;
    }

    /// <summary>
    /// 5-byte header with the column count in bytes 3 and 4, then three bytes per column.
    /// </summary>
    private static byte[] CreateTripleRasterBuffer(int width)
    {
        byte[] buffer = new byte[5 + (width * 3)];
        buffer[0] = ControlBytes.Esc;
        buffer[1] = 0x2a;
        buffer[2] = 0x21;
        buffer[3] = (byte)(width % 0x100);
        buffer[4] = (byte)(width / 0x100);
        return buffer;
    }

    /// <summary>
    /// Data-only buffer with no header, sized for 24 rows of width/8 bytes, so it expects a width
    /// that is a multiple of 8.
    /// </summary>
    private static byte[] CreateHeaderRasterBuffer(int width)
    {
        return new byte[(width / 8) * 0x18];
    }

    /// <summary>
    /// Only the low width byte is written at index 2; index 3 stays zero.
    /// </summary>
    private static byte[] CreateBytes8Buffer(int width)
    {
        byte[] buffer = new byte[4 + width];
        buffer[0] = ControlBytes.Esc;
        buffer[1] = 0x4b;
        buffer[2] = (byte)(width % 0x100);
        return buffer;
    }

    /// <summary>
    /// 4-byte header with the column count in bytes 2 and 3, then three bytes per column.
    /// </summary>
    private static byte[] CreateColumnBlockBuffer(int width)
    {
        byte[] buffer = new byte[4 + (width * 3)];
        buffer[0] = ControlBytes.Esc;
        buffer[1] = 0x58;
        buffer[2] = (byte)(width % 0x100);
        buffer[3] = (byte)(width / 0x100);
        return buffer;
    }

    /// <summary>
    /// Packs up to lineCount rows into the buffer one after another. The first blank row ends the
    /// loop and sets lineCount to the number of rows packed before it. The result is the highest
    /// nonzero byte column seen across the packed rows.
    /// </summary>
    private static int FillRows(ref byte[] buffer, ref int length, ref int lineCount, ref bool blankLineFound, int width, int row, DitheredBitmap bitmap)
    {
        bool hasData = false;
        int lastColumn = -1;
        for (int i = 0; i < lineCount; i++)
        {
            hasData = FillRow(ref buffer, ref length, ref lastColumn, width, row + i, bitmap);
            if (!hasData)
            {
                lineCount = i;
                blankLineFound = hasData;
                break;
            }
        }
        return lastColumn;
    }

    /// <summary>
    /// Writes one pixel row as ceil(width/8) bytes and reports whether any is nonzero. lastColumn
    /// is a byte index, not a pixel index, and only ever grows, so it is shared across the rows of
    /// a band.
    /// </summary>
    private static bool FillRow(ref byte[] buffer, ref int length, ref int lastColumn, int width, int row, DitheredBitmap bitmap)
    {
        bool hasData = false;
        for (int x = 0; x < width; x += 8)
        {
            byte value = PackHorizontalByte(row, x, bitmap);
            if (value != 0)
            {
                int column = x / 8;
                if (lastColumn < column)
                {
                    lastColumn = column;
                }
                hasData = true;
            }
            buffer[length++] = value;
        }
        return hasData;
    }

    private static byte PackHorizontalByte(int row, int x, DitheredBitmap bitmap)
    {
        return PackHorizontalBits(8, row, x, bitmap);
    }

    /// <summary>
    /// Packs count pixels starting at x, the first pixel to the most significant position. When
    /// count is below 8 the bits end up in the low bits; count 4 with only pixel 0 black gives
    /// 0b1000.
    /// </summary>
    private static byte PackHorizontalBits(int count, int row, int x, DitheredBitmap bitmap)
    {
        byte value = 0;
        for (int i = 0; i < count; i++)
        {
            value = (byte)(value << 1);
            if (bitmap.IsBlack(x + i, row))
            {
                value = (byte)(value | 1);
            }
        }
        return value;
    }

    /// <summary>
    /// Writes one vertical byte per column. Rows fewer than 8 are shifted up, so the top row is
    /// always bit 7; with lineCount 5, the packed value is shifted left by 3.
    /// </summary>
    private static bool FillColumns(ref byte[] buffer, ref int length, ref int lastColumn, int lineCount, int width, int row, DitheredBitmap bitmap)
    {
        bool hasData = false;
        for (int x = 0; x < width; x++)
        {
            byte value = PackVerticalBits(lineCount, row, x, bitmap);
            if (lineCount < 8)
            {
                int shift = 8 - lineCount;
                value = (byte)(value << shift);
            }
            if (value != 0)
            {
                int column = x;
                if (lastColumn < column)
                {
                    lastColumn = column;
                }
                hasData = true;
            }
            buffer[length++] = value;
        }
        return hasData;
    }

    /// <summary>
    /// Puts the first row in the highest of the count bits.
    /// </summary>
    private static byte PackVerticalBits(int count, int row, int x, DitheredBitmap bitmap)
    {
        byte value = 0;
        for (int i = 0; i < count; i++)
        {
            value = (byte)(value << 1);
            if (bitmap.IsBlack(x, row + i))
            {
                value = (byte)(value | 1);
            }
        }
        return value;
    }

    /// <summary>
    /// Builds a 24-bit column value from the bottom row upward, shifting right before each bit. The
    /// top row therefore ends at bit 23. With count 3 rows, row+2 ends at bit 21, row+0 at bit 23,
    /// and the lower bits stay zero.
    /// </summary>
    private static long PackVerticalBits24(int count, int row, int x, DitheredBitmap bitmap)
    {
        long value = 0L;
        int index = count;
        while (index > 0)
        {
            index--;
            value = value >> 1;
            if (bitmap.IsBlack(x, row + index))
            {
                value |= 0x800000L;
            }
        }
        return value;
    }

    private static int FillStarRasterRows(ref byte[] buffer, ref int length, ref int lineCount, ref bool blankLineFound, int width, int row, DitheredBitmap bitmap)
    {
        return FillRows(ref buffer, ref length, ref lineCount, ref blankLineFound, width, row, bitmap);
    }

    /// <summary>
    /// Returns -1 only when the first row is blank. Blank rows lower in the block are still packed
    /// and do not stop the fill.
    /// </summary>
    private static int FillRowBlock(ref byte[] buffer, ref int length, int lineCount, int width, int row, DitheredBitmap bitmap)
    {
        int lastColumn = -1;
        for (int i = 0; i < lineCount; i++)
        {
            bool hasData = FillRow(ref buffer, ref length, ref lastColumn, width, row + i, bitmap);
            if ((i == 0) && !hasData)
            {
                break;
            }
        }
        return lastColumn;
    }

    /// <summary>
    /// Packs each column of the block into up to three bytes, top row first, and keeps track of the
    /// rightmost column that holds ink.
    /// </summary>
    private static void FillColumnBlock(ref byte[] buffer, ref int length, ref int lastColumn, int lineCount, int width, int row, DitheredBitmap bitmap)
    {
        for (int x = 0; x < width; x++)
        {
            int byteCount = (lineCount + 7) / 8;
            for (int j = 0; j < byteCount; j++)
            {
                byte value = 0;
                int bitCount = 8;
                if (j == (byteCount - 1))
                {
                    // With lineCount 20, the byte count is 3 and the last byte takes 20 - 16 = 4
                    // rows.
                    bitCount = ((lineCount / 8) == 0) ? 8 : (lineCount - ((byteCount - 1) * 8));
                }
                for (int k = 0; k < bitCount; k++)
                {
                    value = (byte)(value << 1);
                    if (bitmap.IsBlack(x, row + (j * 8) + k))
                    {
                        value = (byte)(value | 1);
                    }
                }
                // Bits for a part-filled last byte are moved to the top; 4 bits are shifted left
                // by 4.
                value = (byte)(value << (8 - bitCount));
                if ((value != 0) && (lastColumn < x))
                {
                    lastColumn = x;
                }
                buffer[length++] = value;
            }
            // Skips the unused bytes so every column takes exactly three bytes, as the header
            // count assumes.
            length = length + (3 - byteCount);
        }
    }

    /// <summary>
    /// Writes one row shifted right by the offset. When the offset is not a multiple of 8, the
    /// first pixels fill the low bits of the last margin byte. The result is the buffer index of
    /// the last nonzero byte, or -1.
    /// </summary>
    private static int FillSparseRow(ref byte[] buffer, ref int length, int width, int position, int row, DitheredBitmap bitmap)
    {
        int lastIndex = -1;
        int start = 0;
        int shift = position % 8;
        if (shift != 0)
        {
            start = 8 - shift;
            // The last zero byte written by FillLeftMargin is overwritten by the part byte. With
            // offset 12, the margin wrote two bytes; pixels 0..3 go into the low four bits of the
            // second byte, and pixel 4 onward starts the third byte.
            length--;
            byte value = PackHorizontalBits(start, row, 0, bitmap);
            if (value != 0)
            {
                lastIndex = length;
            }
            buffer[length++] = value;
        }
        for (int x = start; x < width; x += 8)
        {
            byte value = PackHorizontalByte(row, x, bitmap);
            if (value != 0)
            {
                lastIndex = length;
            }
            buffer[length++] = value;
        }
        return lastIndex;
    }

    private static int FillEscPosRasterRows(ref byte[] buffer, ref int length, ref int lineCount, ref bool blankLineFound, int width, int row, DitheredBitmap bitmap)
    {
        return FillRows(ref buffer, ref length, ref lineCount, ref blankLineFound, width, row, bitmap);
    }

    /// <summary>
    /// Each column's 24-bit value is stored most significant byte first, so the top row comes first
    /// in the output.
    /// </summary>
    private static int FillTripleColumns(ref byte[] buffer, ref int length, int lineCount, int width, int row, DitheredBitmap bitmap)
    {
        int lastColumn = -1;
        for (int x = 0; x < width; x++)
        {
            long bits = PackVerticalBits24(lineCount, row, x, bitmap);
            if (bits != 0L)
            {
                lastColumn = x;
            }
            buffer[length++] = (byte)(bits >> 0x10);
            buffer[length++] = (byte)(bits >> 8);
            buffer[length++] = (byte)bits;
        }
        return lastColumn;
    }

    /// <summary>
    /// Packs every row of the band with no blank check; the returned column is not used by the
    /// caller.
    /// </summary>
    private static int FillHeaderRows(ref byte[] buffer, ref int length, int lineCount, int width, int row, DitheredBitmap bitmap)
    {
        int lastColumn = -1;
        for (int i = 0; i < lineCount; i++)
        {
            FillRow(ref buffer, ref length, ref lastColumn, width, row + i, bitmap);
        }
        return lastColumn;
    }

    /// <summary>
    /// The pass-through wrapper keeps lastColumn local and returns it, or -1 when all columns are
    /// zero.
    /// </summary>
    private static int FillBytes8Columns(ref byte[] buffer, ref int length, int lineCount, int width, int row, DitheredBitmap bitmap)
    {
        int lastColumn = -1;
        FillColumns(ref buffer, ref length, ref lastColumn, lineCount, width, row, bitmap);
        return lastColumn;
    }

    /// <summary>
    /// Trims each of the lineCount rows to lastColumn + 1 bytes and updates the width bytes at
    /// indexes 4 and 5 after the 9-byte header.
    /// </summary>
    private static void TrimStarRaster(ref byte[] buffer, ref int length, int width, int lastColumn, int lineCount)
    {
        int headerLength = 9;
        int rows = lineCount;
        TrimRows(ref buffer, ref length, width, 4, 5, lastColumn, headerLength, rows);
    }

    /// <summary>
    /// Run-length encodes the band data after the 9-byte header. If the result is not longer than
    /// length - 1, the buffer is replaced with a 13-byte header followed by the encoded bytes.
    /// </summary>
    private static void CompressStarRaster(ref byte[] buffer, ref int length, int width, int lineCount)
    {
        bool useCompressed = true;
        int dataLength = length - 9;
        byte[] data = new byte[dataLength];
        Array.Copy(buffer, 9, data, 0, dataLength);
        // The second argument is the inclusive last index of the data.
        List<byte> compressed = RunLengthEncode(data, dataLength - 1, Emulation.StarPRNTL);
        if (compressed.Count > (length - 1))
        {
            useCompressed = false;
        }
        if (useCompressed)
        {
            byte[] header = new byte[13];
            header[0] = ControlBytes.Esc;
            header[1] = ControlBytes.Gs;
            header[2] = 0x58;
            header[3] = 1;
            // Copies the bytes per row and the row count, which SetRowCount has already written,
            // into the same places in the new header.
            Array.Copy(buffer, 4, header, 4, 4);
            // Bytes 8 and 9 hold the encoded length, low byte first; bytes 10..12 stay zero.
            header[8] = (byte)(compressed.Count % 0x100);
            header[9] = (byte)(compressed.Count / 0x100);
            List<byte> result = new List<byte>();
            result.AddRange(header);
            result.AddRange(compressed.ToArray());
            buffer = result.ToArray();
            length = buffer.Length;
        }
    }

    /// <summary>
    /// Trims all 24 rows, including the zero padding rows counted by WriteRowBlocks.
    /// </summary>
    private static void TrimRowBlock(ref byte[] buffer, ref int length, int width, int lastColumn, int lineCount)
    {
        int headerLength = 4;
        int rows = 0x18;
        TrimRows(ref buffer, ref length, width, 2, 3, lastColumn, headerLength, rows);
    }

    /// <summary>
    /// Shortens the column block to lastColumn + 1 columns of three bytes each. Nothing changes
    /// when the last inked column is the final one.
    /// </summary>
    private static void TrimColumnBlock(ref byte[] buffer, ref int length, int width, int lastColumn)
    {
        lastColumn++;
        if (lastColumn < width)
        {
            buffer[2] = (byte)(lastColumn % 0x100);
            buffer[3] = (byte)(lastColumn / 0x100);
            Array.Copy(buffer, 4, buffer, 4, lastColumn * 3);
            length = 4 + (lastColumn * 3);
        }
    }

    /// <summary>
    /// lastIndex is a buffer index, so the new data byte count in the header is length minus the 3
    /// header bytes.
    /// </summary>
    private static void TrimSparseRow(ref byte[] buffer, ref int length, int lastIndex)
    {
        length = lastIndex + 1;
        buffer[1] = (byte)((length - 3) % 0x100);
        buffer[2] = (byte)((length - 3) / 0x100);
    }

    private static void TrimEscPosRaster(ref byte[] buffer, ref int length, int width, int lastColumn, int lineCount)
    {
        int headerLength = 8;
        int rows = lineCount;
        TrimRows(ref buffer, ref length, width, 4, 5, lastColumn, headerLength, rows);
    }

    /// <summary>
    /// Cuts the block to the columns up to the last inked one and updates the header count. Nothing
    /// changes when that column is already the last.
    /// </summary>
    private static void TrimTripleRaster(ref byte[] buffer, ref int length, int width, int lastColumn)
    {
        int columns = lastColumn + 1;
        if (columns < width)
        {
            buffer[3] = (byte)(columns % 0x100);
            buffer[4] = (byte)(columns / 0x100);
            length = 5 + (columns * 3);
        }
    }

    /// <summary>
    /// The buffer holds raw row data only. The encoding is kept unless it is longer than length - 1
    /// bytes, and the third header byte tells whether the data is encoded or raw.
    /// </summary>
    private static void CompressHeaderRaster(ref byte[] buffer, ref int length, int width, int lineCount)
    {
        bool useCompressed = true;
        List<byte> compressed = RunLengthEncode(buffer, length - 1, Emulation.EscPosMobile);
        if (compressed.Count > (length - 1))
        {
            useCompressed = false;
        }
        byte[] header;
        byte[] data;
        if (useCompressed)
        {
            header = new byte[] { ControlBytes.Esc, 0x58, 0x33, (byte)(width / 8), (byte)lineCount };
            data = compressed.ToArray();
        }
        else
        {
            header = new byte[] { ControlBytes.Esc, 0x58, 0x34, (byte)(width / 8), (byte)lineCount };
            byte[] raw = new byte[length];
            Array.Copy(buffer, 0, raw, 0, length);
            data = raw;
        }
        List<byte> result = new List<byte>();
        result.AddRange(header);
        result.AddRange(data);
        buffer = result.ToArray();
        length = buffer.Length;
    }

    /// <summary>
    /// Only the one-byte width in the header is updated, in line with the 255-column limit.
    /// </summary>
    private static void TrimBytes8(ref byte[] buffer, ref int length, int width, int lastColumn)
    {
        int columns = lastColumn + 1;
        if (columns < width)
        {
            buffer[2] = (byte)columns;
            length = columns + 4;
        }
    }

    /// <summary>
    /// Encodes data[0..lastIndex] into runs and literals with headers chosen by emulation. For
    /// StarPRNTL, [5,5,5,5,1,2] becomes FD 05 (a run of four 5s) then 01 01 02 (a literal of two
    /// bytes).
    /// </summary>
    private static List<byte> RunLengthEncode(byte[] data, int lastIndex, Emulation emulation)
    {
        List<byte> result = new List<byte>();
        int index = 0;
        while (index < (lastIndex + 1))
        {
            int remaining = lastIndex - index;
            int consumed = 0;
            // With one or two bytes left, no run of three is possible, so they are written as a
            // single literal.
            if (remaining < 2)
            {
                byte[] tail = new byte[remaining + 1];
                Array.Copy(data, index, tail, 0, remaining + 1);
                AddLiteral(result, tail, emulation);
                consumed = remaining + 1;
            }
            else
            {
                int runLength = CountRun(data, index, lastIndex, GetMaxRunLength(emulation));
                // Runs shorter than three would not save space, so they are written as part of
                // literals.
                if (runLength >= 3)
                {
                    AddRun(result, data[index], runLength, emulation);
                    consumed = runLength;
                }
                else
                {
                    // Always at least 1, because the byte at index did not start a run of three.
                    int literalLength = CountLiteral(data, index, lastIndex, GetMaxRunLength(emulation));
                    byte[] literal = new byte[literalLength];
                    Array.Copy(data, index, literal, 0, literalLength);
                    AddLiteral(result, literal, emulation);
                    consumed = literalLength;
                }
            }
            index += consumed;
        }
        return result;
    }

    private static void AddRun(List<byte> output, byte value, int count, Emulation emulation)
    {
        output.Add(GetRunHeader(count, emulation));
        output.Add(value);
    }

    private static void AddLiteral(List<byte> output, byte[] literal, Emulation emulation)
    {
        output.Add(GetLiteralHeader(literal.Length, emulation));
        output.AddRange(literal);
    }

    /// <summary>
    /// Counts matching bytes from start, stopping at lastIndex or maxLength; a single byte counts
    /// 1.
    /// </summary>
    private static int CountRun(byte[] data, int start, int lastIndex, int maxLength)
    {
        byte value = data[start];
        int count = 1;
        for (int i = 1; i < maxLength; i++)
        {
            int index = start + i;
            if ((lastIndex < index) || (value != data[index]))
            {
                break;
            }
            count++;
        }
        return count;
    }

    /// <summary>
    /// Ends before the first position where a run of three or more begins, or at maxLength bytes.
    /// </summary>
    private static int CountLiteral(byte[] data, int start, int lastIndex, int maxLength)
    {
        int count = 0;
        for (int i = start; i < (lastIndex + 1); i++)
        {
            if ((count >= maxLength) || (CountRun(data, i, lastIndex, maxLength) >= 3))
            {
                break;
            }
            count++;
        }
        return count;
    }

    /// <summary>
    /// Largest count a run or literal header can hold: 58 for EscPosMobile and 128 for StarPRNTL;
    /// other values give 0.
    /// </summary>
    private static int GetMaxRunLength(Emulation emulation)
    {
        switch (emulation)
        {
            case Emulation.EscPosMobile:
                return 0x3a;

            case Emulation.StarPRNTL:
                return 0x80;
        }
        return 0;
    }

    /// <summary>
    /// StarPRNTL stores 1 - count as a byte, so 3 becomes 0xFE and 128 becomes 0x81. EscPosMobile
    /// sets the top two bits above the count.
    /// </summary>
    private static byte GetRunHeader(int count, Emulation emulation)
    {
        switch (emulation)
        {
            case Emulation.EscPosMobile:
                return (byte)(0xc0 | count);

            case Emulation.StarPRNTL:
                return (byte)(1 - count);
        }
        return 0;
    }

    /// <summary>
    /// StarPRNTL stores count - 1, so 1..128 map to 0..127; EscPosMobile sets the top bit above the
    /// count.
    /// </summary>
    private static byte GetLiteralHeader(int count, Emulation emulation)
    {
        switch (emulation)
        {
            case Emulation.EscPosMobile:
                return (byte)(0x80 | count);

            case Emulation.StarPRNTL:
                return (byte)(count - 1);
        }
        return 0;
    }

    /// <summary>
    /// Packs rows stored at the full width into rows of lastColumn + 1 bytes each and writes the
    /// new width into the header at the given indexes. With 13-byte rows and lastColumn 4, row 1
    /// moves from header+13 to header+5.
    /// </summary>
    private static void TrimRows(ref byte[] buffer, ref int length, int width, int lowIndex, int highIndex, int lastColumn, int headerLength, int lineCount)
    {
        int bytesPerLine = lastColumn + 1;
        if (bytesPerLine < ((width + 7) / 8))
        {
            buffer[lowIndex] = (byte)(bytesPerLine % 0x100);
            buffer[highIndex] = (byte)(bytesPerLine / 0x100);
            int target = bytesPerLine + headerLength;
            int source = ((width + 7) / 8) + headerLength;
            // Row 0 is already in place, so only the remaining lineCount - 1 rows are moved. Going
            // forward is valid because each target is at or before its source.
            for (int i = 0; i < (lineCount - 1); i++)
            {
                Array.Copy(buffer, source, buffer, target, bytesPerLine);
                target += bytesPerLine;
                source += (width + 7) / 8;
            }
            length = (bytesPerLine * lineCount) + headerLength;
        }
    }

    /// <summary>
    /// Writes the row count to header bytes 6 and 7; both raster header layouts keep it there.
    /// </summary>
    private static void SetRowCount(ref byte[] buffer, int lineCount)
    {
        buffer[6] = (byte)(lineCount % 0x100);
        buffer[7] = (byte)(lineCount / 0x100);
    }

    /// <summary>
    /// Writes one zero byte per started 8 pixels of offset; offset 12 writes two.
    /// </summary>
    private static void FillLeftMargin(ref byte[] buffer, ref int length, int position)
    {
        for (int i = 0; i < position; i += 8)
        {
            buffer[length++] = 0;
        }
    }

    /// <summary>
    /// Appends only the first count bytes, since trimming can leave unused bytes at the end of the
    /// array.
    /// </summary>
    private static void AppendBytes(List<byte> output, byte[] data, int count)
    {
        output.AddRange(data.Skip<byte>(0).Take<byte>(count).ToArray<byte>());
    }

    /// <summary>
    /// Splits amount into commands of at most 255 each; 600 becomes 255, 255 and 90, and 0 emits
    /// nothing.
    /// </summary>
    private static void AppendRepeatedCommand(List<byte> output, int amount, byte command)
    {
        while (amount != 0)
        {
            byte step;
            if (0xff < amount)
            {
                step = 0xff;
                amount -= 0xff;
            }
            else
            {
                step = (byte)amount;
                amount = 0;
            }
            output.AddRange(new byte[] { ControlBytes.Esc, command, step });
        }
    }

    /// <summary>
    /// Emits the queued feed and resets the counter so it is not sent twice.
    /// </summary>
    private static void FlushFeedI(List<byte> output, ref int amount)
    {
        AppendRepeatedCommand(output, amount, 0x49);
        amount = 0;
    }

    private static void AppendFeedI(List<byte> output, int amount)
    {
        AppendRepeatedCommand(output, amount, 0x49);
    }

    /// <summary>
    /// Sends feed in steps of at most 100, each as three ASCII digits and a trailing zero byte; 250
    /// becomes 100, 100 and 050.
    /// </summary>
    private static void FlushSparseFeed(List<byte> output, ref int amount)
    {
        while (amount != 0)
        {
            byte hundreds;
            byte tens;
            byte ones;
            if (100 <= amount)
            {
                hundreds = 0x31;
                tens = 0x30;
                ones = 0x30;
                amount -= 100;
            }
            else
            {
                hundreds = (byte)(0x30 + (amount / 100));
                amount = amount % 100;
                tens = (byte)(0x30 + (amount / 10));
                amount = amount % 10;
                ones = (byte)(0x30 + amount);
                amount = 0;
            }
            output.AddRange(new byte[] { ControlBytes.Esc, 0x2a, 0x72, 0x59, hundreds, tens, ones, 0 });
        }
    }

    private static void FlushFeedJ(List<byte> output, ref int amount)
    {
        AppendRepeatedCommand(output, amount, 0x4a);
        amount = 0;
    }

    private static void AppendFeedJ(List<byte> output, int amount)
    {
        AppendRepeatedCommand(output, amount, 0x4a);
    }

    private static void FlushFeed3(List<byte> output, ref int amount)
    {
        AppendRepeatedCommand(output, amount, 0x4a);
        amount = 0;
    }

    private static void FlushBytes8Feed(List<byte> output, ref int amount)
    {
        AppendRepeatedCommand(output, amount, 0x4a);
        amount = 0;
    }

    private static void AppendBytes8Feed(List<byte> output, int amount)
    {
        AppendRepeatedCommand(output, amount, 0x4a);
    }

    /// <summary>
    /// Emitted only for a nonzero offset unless force is set, with the offset as low then high
    /// byte; 300 gives 44, 1.
    /// </summary>
    private static void AppendStarPosition(List<byte> output, int position, bool force)
    {
        if ((position != 0) | force)
        {
            byte[] command = new byte[] { ControlBytes.Esc, ControlBytes.Gs, 0x41, (byte)(position % 0x100), (byte)(position / 0x100) };
            output.AddRange(command);
        }
    }

    /// <summary>
    /// Same rule as AppendStarPosition, with a 4-byte command layout.
    /// </summary>
    private static void AppendEscPosPosition(List<byte> output, int position, bool force)
    {
        if ((position != 0) | force)
        {
            byte[] command = new byte[] { 0x1b, 0x24, (byte)(position % 0x100), (byte)(position / 0x100) };
            output.AddRange(command);
        }
    }

    /// <summary>
    /// Writes the frame header with offset, width and height as low/high byte pairs, then sets the
    /// caller's offset to 0. It writes nothing when the frame is omitted.
    /// </summary>
    private static void AppendPageHeader(List<byte> output, int width, int height, ref int position, bool omitPageFrame)
    {
        byte[] header;
        if (!omitPageFrame)
        {
            header = new byte[] { ControlBytes.Esc, 0x4c, ControlBytes.Esc, 0x57, (byte)(position % 0x100), (byte)(position / 0x100), 0, 0, (byte)(width % 0x100), (byte)(width / 0x100), (byte)(height % 0x100), (byte)(height / 0x100) };
            position = 0;
        }
        else
        {
            header = new byte[0];
        }
        output.AddRange(header);
    }

    /// <summary>
    /// Closes the frame opened by AppendPageHeader; nothing is sent when the frame is omitted.
    /// </summary>
    private static void AppendFormFeed(List<byte> output, bool omitPageFrame)
    {
        if (!omitPageFrame)
        {
            output.Add(ControlBytes.Ff);
        }
    }

    /// <summary>
    /// The line count is sent as one byte, which 24-row bands always fit.
    /// </summary>
    private static void AppendHeaderRasterCommand(List<byte> output, int lineCount)
    {
        byte[] command = new byte[] { ControlBytes.Esc, 0x58, 50, (byte)lineCount };
        output.AddRange(command);
    }
}
