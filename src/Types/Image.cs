/*
 * Holds a camera region-of-interest image with its offset and binning settings, and writes it out
 * as an 8-bit grayscale bitmap. Save passes Pixels, RoiWidth and RoiHeight to CopyDataToBitmap,
 * then writes the result to the given file. CopyDataToBitmap copies the rows into a locked bitmap
 * buffer, mirrors each row and applies the gray palette from GetGrayScalePalette.
 */
namespace Lorsavo.OXApi.Types
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Contains a sensor image with meta information
    /// in all channel infos
    /// </summary>
    public class Image
    {
        /// <summary>
        /// Pixels is kept by reference. It must hold at least RoiWidth times RoiHeight bytes, one
        /// per pixel in row order, or Save throws while copying rows.
        /// </summary>
        public Image(int roiHeight, int roiWidth, int rowOffset, int columnOffset, int rowBinning, int columnBinning, byte[] pixels)
        {
            RoiHeight = roiHeight;
            RoiWidth = roiWidth;
            RowOffset = rowOffset;
            ColumnOffset = columnOffset;
            RowBinning = rowBinning;
            ColumnBinning = columnBinning;
            Pixels = pixels;
        }

        /// <summary>
        /// Actual used ROI of sensor image
        /// </summary>
        public int RoiHeight { get; }

        /// <summary>
        /// Actual used ROI of sensor image
        /// </summary>
        public int RoiWidth { get; }

        /// <summary>
        /// Actual configured row offset in camera chip image area
        /// </summary>
        public int RowOffset { get; }

        /// <summary>
        /// Actual configured column offset in camera chip image area
        /// </summary>
        public int ColumnOffset { get; }

        /// <summary>
        /// Actual configured row binning factor
        /// </summary>
        public int RowBinning { get; }

        /// <summary>
        /// Actual configured column binning factor
        /// </summary>
        public int ColumnBinning { get; }

        /// <summary>
        /// Returns the image pixels
        /// </summary>
        public byte[] Pixels { get; }

        /// <summary>
        /// Saves the image with the specified file name
        /// </summary>
        /// <param name="fileName">The file name</param>
        public void Save(string fileName)
        {
            using (var bitmap = CopyDataToBitmap(Pixels, RoiWidth, RoiHeight))
            {
                bitmap.Save(fileName);
            }
        }

        /// <summary>
        /// Copies the pixel data into a horizontally mirrored 8 bit grayscale bitmap
        /// </summary>
        private Bitmap CopyDataToBitmap(byte[] data, int width, int height)
        {
            //Here create the Bitmap to the know height, width and format
            var bmp = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
            var bmpData = bmp.LockBits(new Rectangle(0, 0, bmp.Width, bmp.Height),
                ImageLockMode.WriteOnly, bmp.PixelFormat);
            // Bitmap rows are padded so that Stride is a multiple of four bytes. A width of 10
            // gives Stride 12, so the buffer for height 3 is 36 bytes with two padding bytes after
            // each row.
            var newByte = new byte[bmpData.Stride * height];

            // Row i starts at i times width in the source and at i times Stride in the buffer.
            // Reversing only the first width bytes keeps the padding at the row end, so pixel 0 of
            // a row lands in column width minus 1.
            for (var i = 0; i < height; i++)
            {
                //with respect to the extended width of some bitmaps, the source lines have to be appended
                Array.Copy(data, i * width, newByte, i * bmpData.Stride, width);

                //flip horizontal => correct mirroring
                Array.Reverse(newByte, i * bmpData.Stride, width);
            }

            Marshal.Copy(newByte, 0, bmpData.Scan0, newByte.Length);

            //Make sure the colour palette is for a grayscale image, otherwise we only get a red scale image.
            bmp.Palette = this.GetGrayScalePalette();
            // Unlocking commits the written rows, so the bitmap is returned unlocked and ready to
            // be saved.
            bmp.UnlockBits(bmpData);

            return bmp;
        }

        /// <summary>
        /// Bitmap.Palette returns a copy, so a throwaway 8-bit bitmap supplies a 256-entry palette
        /// whose entries are filled here and assigned back by the caller. Entry i becomes opaque
        /// gray (i, i, i), so byte 0 shows black and byte 255 shows white.
        /// </summary>
        private ColorPalette GetGrayScalePalette()
        {
            using (var bmp = new Bitmap(1, 1, PixelFormat.Format8bppIndexed))
            {
                var pal = bmp.Palette;
                var entries = pal.Entries;

                for (var i = 0; i < 256; i++)
                {
                    entries[i] = Color.FromArgb(i, i, i);
                }

                return pal;
            }
        }
    }

}
