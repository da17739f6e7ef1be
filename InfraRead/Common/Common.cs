/*
 * Shared static state and helpers for the pages: display settings such as colours, units and sort
 * order kept in public fields, unit conversions driven by TempUnit and LengthUnit, a WAV volume
 * booster, bitmap scaling and WPF/GDI image conversions, and report unpacking. Values are held in
 * Celsius and metres; GetTemp and GetLength convert them for display and SetTemp converts input
 * back, so changing TempUnit changes every later result. The thumbnail helpers chain
 * makeSmallBitmap into a PNG round trip that yields a frozen BitmapImage. ReadImg reads RPControl
 * heads and payloads in turn, writing a payload only when its name resolves inside the target
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TelmeRa
{
    /// <summary>
    /// Settings and helpers shared by the pages.
    /// </summary>
    public static class Common
    {
        public static bool IsFirstCreatReport = true;
        public static PageRptList LastReport = null;

        public static string SavePath = "";
        public static string VideoSavePath = "";
        public static string CurrentFilePath = null;
        public static string LastTimeFilePath = null;

        public static string BorderColor = "#FFFFFF";
        public static string SelectColor = "#FF0000";
        public static string UnSelColor = "#FFFFFF";
        public static string MaxTempColor = "#FF0000";
        public static string MinTempColor = "#0000FF";
        public static string DefaultObjColor = "#FFFFFF";
        /// <summary>
        /// Only "ft" changes GetLength; any other value is treated as metres.
        /// </summary>
        public static string LengthUnit = "m";
        /// <summary>
        /// Must be exactly "°F" or "K" for GetTemp and SetTemp to convert; any other text is
        /// treated as Celsius.
        /// </summary>
        public static string TempUnit = "°C";
        public static bool ShowTemp = true;
        public static bool ShowMaxTemp = true;
        public static bool ShowMinTemp = true;
        public static bool IrDateStr = false;
        public static int BrushWidth = 1;
        public static double FontSize = 12;

        /// <summary>
        /// 0 by name, 1 by time
        /// </summary>
        public static int sort_type = 0;
        /// <summary>
        /// 0 ascending, 1 descending
        /// </summary>
        public static int sort_up = 0;

        public static SoundPlayer player;

        #region units
        /// <summary>
        /// degC -> the unit shown (TempUnit)
        /// </summary>
        public static float GetTemp(float temp)
        {
            // 30 shows as 86 with "°F" and as 303.15 with "K".
            switch (TempUnit)
            {
                case "°F":
                    return temp * 1.8f + 32f;
                case "K":
                    return temp + 273.15f;
                default:
                    return temp;
            }
        }

        /// <summary>
        /// a temperature in unit "unit" -> the unit shown (TempUnit)
        /// </summary>
        public static float GetTemp(float temp, string unit)
        {
            // Goes through Celsius: 212 given in "°F" with TempUnit "K" becomes 100, then 373.15.
            return GetTemp(ToCelsius(temp, unit));
        }

        /// <summary>
        /// the unit shown (TempUnit) -> degC
        /// </summary>
        public static float SetTemp(float temp)
        {
            // Inverse of GetTemp: with TempUnit "°F", a typed 68 is stored as 20.
            return ToCelsius(temp, TempUnit);
        }

        private static float ToCelsius(float temp, string unit)
        {
            switch (unit)
            {
                case "°F":
                    return (temp - 32f) / 1.8f;
                case "K":
                    return temp - 273.15f;
                default:
                    return temp;
            }
        }

        /// <summary>
        /// metres -> the unit shown (LengthUnit)
        /// </summary>
        public static float GetLength(float length)
        {
            return GetLength(length, "m", LengthUnit);
        }

        public static float GetLength(float length, string from, string to)
        {
            // Converts through metres at 3.2808 ft per metre; 10 ft to "m" gives about 3.048, and
            // equal units pass through unchanged.
            float metre = from == "ft" ? length / 3.2808f : length;
            return to == "ft" ? metre * 3.2808f : metre;
        }

        /// <summary>
        /// "yyyyMMddHHmmss" -> "yyyy-MM-dd HH:mm:ss" (unchanged when it is not such a time)
        /// </summary>
        public static string GetTime(string time)
        {
            if (time == null)
            {
                return "";
            }
            // NUL characters and spaces at either end are removed first, so a padded value still
            // parses.
            time = time.Trim('\0', ' ');
            DateTime date;
            // Anything that is not exactly 14 digits forming a valid time is returned trimmed but
            // otherwise unchanged.
            if (DateTime.TryParseExact(time, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date.ToString("yyyy-MM-dd HH:mm:ss");
            }
            return time;
        }
        #endregion

        #region sound
        /// <summary>
        /// Multiplies the PCM samples of a WAV file in place by "times" (clipped).
        /// </summary>
        public static void RaiseVolume(byte[] wav, int length, int times)
        {
            // Needs at least a 44-byte header starting with "RIFF", otherwise the buffer is left
            // alone; length may be smaller than the array so only the bytes read are used.
            if (wav == null || length < 44 || Encoding.ASCII.GetString(wav, 0, 4) != "RIFF")
            {
                return;
            }
            // 16-bit samples are assumed unless a fmt chunk comes before the data chunk.
            int bits = 16;
            // Chunks start after the 12-byte RIFF header (ID, size, form type); each chunk head is
            // a 4-byte ID and a little-endian 32-bit size.
            int pos = 12;
            while (pos + 8 <= length)
            {
                string id = Encoding.ASCII.GetString(wav, pos, 4);
                int size = BitConverter.ToInt32(wav, pos + 4);
                pos += 8;
                if (id == "fmt " && pos + 16 <= length)
                {
                    // Bits per sample sits 14 bytes into the fmt body, after format tag, channels,
                    // sample rate, byte rate and block align.
                    bits = BitConverter.ToInt16(wav, pos + 14);
                }
                else if (id == "data")
                {
                    // Stops at length so a truncated data chunk is never read past the bytes
                    // present.
                    int end = Math.Min(length, pos + size);
                    if (bits == 8)
                    {
                        for (int i = pos; i < end; i++)
                        {
                            // 8-bit samples are unsigned around 128: 160 with times 3 becomes
                            // 32*3=96, stored as 224; 200 gives 216, clipped to 127, stored as
                            // 255.
                            int v = (wav[i] - 128) * times;
                            wav[i] = (byte)(Math.Max(-128, Math.Min(127, v)) + 128);
                        }
                    }
                    else if (bits == 16)
                    {
                        for (int i = pos; i + 1 < end; i += 2)
                        {
                            // 16-bit samples are signed little-endian: 20000 times 2 is clipped to
                            // 32767 and written back low byte first.
                            int v = BitConverter.ToInt16(wav, i) * times;
                            short s = (short)Math.Max(short.MinValue, Math.Min(short.MaxValue, v));
                            wav[i] = (byte)(s & 0xFF);
                            wav[i + 1] = (byte)((s >> 8) & 0xFF);
                        }
                    }
                    // Only the first data chunk is touched; bit depths other than 8 and 16 leave
                    // it unchanged.
                    return;
                }
                // RIFF chunks are padded to an even length, so an odd size skips one extra byte.
                pos += size + (size & 1);
            }
        }
        #endregion

        #region images
        /// <summary>
        /// Thumbnail of an image file (.hir and .jpg begin with their JPEG picture).
        /// </summary>
        public static ImageSource makeSmallImage(string path, int width, int height)
        {
            // All four objects are disposed before returning, which works because
            // BitmapToImageSource copies the pixels into a frozen in-memory image; the share flags
            // let others write or delete the file meanwhile.
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(fs))
            using (Bitmap bmp = new Bitmap(image))
            using (Bitmap small = makeSmallBitmap(bmp, width, height))
            {
                return BitmapToImageSource(small);
            }
        }

        public static ImageSource makeSmallImage(Bitmap bmp, int width, int height)
        {
            // The caller keeps ownership of bmp; only the scaled copy is disposed here.
            using (Bitmap small = makeSmallBitmap(bmp, width, height))
            {
                return BitmapToImageSource(small);
            }
        }

        /// <summary>
        /// Scales the bitmap to fit width x height, keeping its aspect ratio.
        /// </summary>
        public static Bitmap makeSmallBitmap(Bitmap bmp, int width, int height)
        {
            // The smaller ratio makes the image fit both limits: 640x480 into 160x160 gives 0.25
            // and a 160x120 result, never below 1x1.
            float scale = Math.Min((float)width / bmp.Width, (float)height / bmp.Height);
            int w = Math.Max(1, (int)(bmp.Width * scale));
            int h = Math.Max(1, (int)(bmp.Height * scale));
            // The caller owns and must dispose the returned bitmap.
            Bitmap small = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(small))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(bmp, 0, 0, w, h);
            }
            return small;
        }

        /// <summary>
        /// Cuts the picture out of a drawing of the whole control: the control draws the image
        /// of width x height centred and scaled to fit.
        /// </summary>
        public static Bitmap CutIRImage(Bitmap bmp, int width, int height)
        {
            // Non-positive sizes return the input itself, not a copy, so disposing the result also
            // disposes bmp.
            if (width <= 0 || height <= 0)
            {
                return bmp;
            }
            // Reverses the fit: a 320x240 image in an 800x600 drawing gives scale 2.5 and the
            // whole drawing; in a 1000x600 drawing the cut is 800x600 starting at x=100.
            float scale = Math.Min((float)bmp.Width / width, (float)bmp.Height / height);
            int w = Math.Max(1, (int)(width * scale));
            int h = Math.Max(1, (int)(height * scale));
            int x = (bmp.Width - w) / 2;
            int y = (bmp.Height - h) / 2;
            Bitmap cut = new Bitmap(w, h, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(cut))
            {
                g.DrawImage(bmp, new Rectangle(0, 0, w, h), new Rectangle(x, y, w, h), GraphicsUnit.Pixel);
            }
            return cut;
        }

        public static BitmapImage ByteArrayToBitmapImage(byte[] bytes)
        {
            BitmapImage image = new BitmapImage();
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                image.BeginInit();
                // OnLoad decodes the whole stream during EndInit, so the MemoryStream can be
                // disposed at once; Freeze then makes the image read-only and usable from other
                // threads.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        private static BitmapImage BitmapToImageSource(Bitmap bmp)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // PNG keeps the alpha channel through the trip into WPF.
                bmp.Save(ms, ImageFormat.Png);
                return ByteArrayToBitmapImage(ms.ToArray());
            }
        }

        /// <summary>
        /// WPF image -> System.Drawing.Bitmap
        /// </summary>
        public static System.Drawing.Image ImageSourceToImage(ImageSource source)
        {
            BitmapSource bitmapSource = source as BitmapSource;
            // Sources that are not bitmaps, such as drawings, give null.
            if (bitmapSource == null)
            {
                return null;
            }
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                ms.Position = 0;
                using (Bitmap bmp = new Bitmap(ms))
                {
                    // A Bitmap made from a stream needs that stream kept open, so a copy is
                    // returned that outlives the disposed MemoryStream.
                    return new Bitmap(bmp);
                }
            }
        }

        /// <summary>
        /// Renders a control as it is shown.
        /// </summary>
        public static BitmapSource ConvertToBitmapSource(UIElement element)
        {
            // Uses the laid-out size rounded up, at least 1x1, so an element not yet measured
            // still gives a 1x1 image.
            int width = Math.Max(1, (int)Math.Ceiling(element.RenderSize.Width));
            int height = Math.Max(1, (int)Math.Ceiling(element.RenderSize.Height));
            DrawingVisual visual = new DrawingVisual();
            using (DrawingContext dc = visual.RenderOpen())
            {
                // Painting through a VisualBrush into a fresh visual draws the element at the
                // origin, whatever its offset in its parent.
                dc.DrawRectangle(new VisualBrush(element), null, new Rect(0, 0, width, height));
            }
            // At 96 DPI one bitmap pixel equals one device-independent unit.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(visual);
            return bitmap;
        }
        #endregion

        #region report files
        /// <summary>
        /// Unpacks a report (.rephir): records [RPControl][Length bytes] into folder "savePath".
        /// Returns each record with the page layout kept in it.
        /// </summary>
        public static Dictionary<RPControl, RPPageControls> ReadImg(string path, string savePath)
        {
            // Keyed by the head struct itself, so records with identical heads collapse into one
            // entry.
            Dictionary<RPControl, RPPageControls> list = new Dictionary<RPControl, RPPageControls>();
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (BinaryReader br = new BinaryReader(fs, Encoding.Unicode))
            {
                // maxlen counts unread bytes; a head shorter than RPControl ends the loop, so
                // trailing bytes are ignored.
                long maxlen = br.BaseStream.Length;
                while (maxlen > 0)
                {
                    byte[] info = br.ReadBytes(Marshal.SizeOf(typeof(RPControl)));
                    maxlen -= info.Length;
                    if (info.Length < Marshal.SizeOf(typeof(RPControl)))
                    {
                        break;
                    }
                    RPControl head = (RPControl)IRImageView.Tools.BytesToStruct(info, typeof(RPControl));
                    RPPageControls page = new RPPageControls();
                    if (head.ControlCount > 0 && head.Controls != null)
                    {
                        // Keeps the first ControlCount layout entries, capped at the array length;
                        // with a count of 0 controlXY stays null, which means the default layout.
                        page.controlXY = head.Controls.Take(Math.Min(head.ControlCount, head.Controls.Length)).ToArray();
                    }
                    list[head] = page;

                    // Payload size comes from the head; at end of file whatever bytes were read
                    // are written.
                    info = br.ReadBytes(head.Length);
                    maxlen -= info.Length;
                    string target = Path.Combine(savePath, head.Name);
                    // Names resolving outside savePath, such as ones with "..\", are skipped but
                    // their bytes are still consumed, so later records stay aligned.
                    if (IsInsideFolder(savePath, target))
                    {
                        File.WriteAllBytes(target, info);
                    }
                }
            }
            return list;
        }

        private static bool IsInsideFolder(string folder, string target)
        {
            // Adding a separator before normalising stops a sibling like "C:\out2" from matching
            // "C:\out"; the length test rejects the folder itself.
            string basePath = Path.GetFullPath(folder + Path.DirectorySeparatorChar);
            string fullPath = Path.GetFullPath(target);
            return fullPath.Length > basePath.Length
                && fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
