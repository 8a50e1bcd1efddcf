/*
 * Restores the saved logo graphics for one printer queue. Each base64 1-bit bitmap from the
 * exported settings is decoded, color-inverted and saved as a temporary BMP named after the
 * graphic. These are then copied into numbered files in the StartDoc and EndDoc subfolders
 * following the top and bottom image lists, and finally the temporary BMPs are deleted. All paths
 * derive from the queue name passed to the constructor, with characters invalid in file names
 * replaced.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace MigrationAssistant
{
    class Logo
    {
        /// <summary>
        /// Set once by the constructor and used to build every path.
        /// </summary>
        private string PrinterQueueName { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="printerQueueName">プリンタキュー名</param>
        public Logo(string printerQueueName)
        {
            this.PrinterQueueName = printerQueueName;
        }

        // プリンターキューの名前からファイルパスを作る
        /// <param name="printerQueueName">プリンタキュー名</param>
        /// <returns>リネーム後プリンタキュー名</returns>
        private string GetPrinterQueueFolderName(string printerQueueName)
        {
            // Each of \ / : * ? " < > | becomes an underscore, so "Queue:1" gives the folder name
            // "Queue_1".
            string folderName = @"[\\/:*?""<>|]";
            Regex regex = new Regex(folderName);
            return regex.Replace(printerQueueName, "_");
        }

        /// <summary>
        /// パスを取得する。
        /// </summary>
        /// <returns>フォルダパス</returns>
        private string GetFolderPath()
        {
            // Recomputed on every call rather than cached; it always yields the same folder for
            // this instance.
            string folderPath = Path.Combine(Util.GetSystemDrive(), "Star", GetPrinterQueueFolderName(this.PrinterQueueName), "StarRasterLogoData");
            return folderPath;
        }

        /// <summary>
        /// フォルダを作成する。
        /// </summary>
        private void CreateFolder()
        {
            // CopyLogo writes to "StartDoc" and "EndDoc".
            string[] folderName = new string[] { "StartDoc", "EndDoc" };
            foreach (string logoLocation in folderName)
            {
                Util.CreateDirectory(Path.Combine(GetFolderPath(), logoLocation));
            }
        }

        /// <summary>
        /// ロゴを復元する。
        /// </summary>
        /// <param name="graphicDataSettings">グラフィック情報</param>
        /// <param name="logoSettings">ロゴ情報</param>
        public void RestoreLogo(List<GraphicData> graphicDataSettings, LogoSettings logoSettings)
        {
            // Both location subfolders exist before CopyLogo writes into them.
            CreateFolder();

            foreach (GraphicData graphicData in graphicDataSettings)
            {
                // TSP100LANロゴ印刷で使われるBMP作成  
                Bitmap bmBlack = new Bitmap(graphicData.width, graphicData.height, PixelFormat.Format1bppIndexed);
                BitmapData dataBlack = bmBlack.LockBits(new Rectangle(0, 0, bmBlack.Width, bmBlack.Height), ImageLockMode.WriteOnly, bmBlack.PixelFormat);

                int length = graphicData.black_data.Length;
                byte[] blackData = Convert.FromBase64String(graphicData.black_data);
                IntPtr ptrBlack = dataBlack.Scan0;
                // The raw bytes are written from the first scan line onward, so the decoded data
                // must follow the bitmap's row layout and be no longer than stride × height. Each
                // row is padded to a multiple of 4 bytes: a width of 100 pixels needs 13 bytes per
                // row, padded to 16.
                Marshal.Copy(blackData, 0, ptrBlack, blackData.Length);
                bmBlack.UnlockBits(dataBlack);

                // glayデータを抽出する
                Bitmap bmGray = new Bitmap(bmBlack.Width, bmBlack.Height);
                using (System.Drawing.Graphics gr = System.Drawing.Graphics.FromImage(bmGray))
                {
                    Rectangle rect = new Rectangle(new Point(0, 0), new Size(bmBlack.Width, bmBlack.Height));
                    // Drawing the indexed image onto a default 32-bit bitmap turns its palette
                    // entries into ARGB pixels that GetPixel and SetPixel can handle.
                    gr.DrawImage(bmBlack, rect);
                    for (int x = 0; x < bmBlack.Width; x++)
                    {
                        for (int y = 0; y < bmBlack.Height; y++)
                        {
                            Color bmBlackColor = bmGray.GetPixel(x, y);
                            Color grayColor = Color.Transparent;

                            // Pixels that pass these checks are replaced by their RGB inverse at
                            // full opacity, so white (255,255,255) becomes (0,0,0). The rest
                            // become opaque black.
                            if ((bmBlackColor != Color.Transparent) && (bmBlackColor != Color.Empty) && (bmBlackColor != Color.FromArgb(0x000000)))
                            {
                                grayColor = Color.FromArgb(0xff - bmBlackColor.R, 0xff - bmBlackColor.G, 0xff - bmBlackColor.B);
                            }
                            else
                            {
                                grayColor = Color.FromArgb(0x00, 0x00, 0x00);
                            }
                            bmGray.SetPixel(x, y, grayColor);
                        }
                    }
                }
                bmBlack.Dispose();

                // The temporary file is named after the graphic, which is the name CopyLogo looks
                // up; two graphics with the same name overwrite each other.
                string filePath = Path.Combine(GetFolderPath(), graphicData.name + ".bmp");
                bmGray.Save(filePath, ImageFormat.Bmp); // BMP保存
            }

            CopyLogo(logoSettings.top_image_list, "StartDoc");
            CopyLogo(logoSettings.bottom_image_list, "EndDoc");
            // Deletes only .bmp files directly in the base folder, leaving the numbered copies in
            // the subfolders.
            DeleteTempLogo();
        }

        /// <summary>
        /// 一時作成したロゴを削除する。
        /// </summary>
        private void DeleteTempLogo()
        {
            var bmpFilePaths = Directory.GetFiles(GetFolderPath(), "*.bmp", SearchOption.TopDirectoryOnly);
            foreach (String filePath in bmpFilePaths)
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// ロゴをコピーする。
        /// </summary>
        /// <param name="logoList">ロゴリスト</param>
        /// <param name="LogoLocation">ロゴ設定箇所</param>
        private void CopyLogo(List<ImageSettings> logoList, string LogoLocation)
        {
            // ロゴをコピーする
            for (int i = 0; i < logoList.Count; i++)
            {
                string fileName = logoList[i].name + ".bmp";
                // Destination names follow list position, so the third entry becomes "2.bmp".
                // Existing files are overwritten, and a listed name with no temporary BMP makes
                // File.Copy throw FileNotFoundException.
                string dostFileName = i + ".bmp";
                string filePathTemp = Path.Combine(GetFolderPath(), fileName);
                string filePathLogo = Path.Combine(GetFolderPath(), LogoLocation, dostFileName);

                // ロゴファイルをLANキューのコピー先にコピーする
                File.Copy(filePathTemp, filePathLogo, true);
            }
        }
    }
}
