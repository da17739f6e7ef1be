/*
 * Writes pixels quickly by locking a bitmap as 32-bit ARGB, copying its memory into a managed byte
 * array, editing that array and copying it back. Calls must go LockBits, then any number of
 * SetPixel, then UnlockBits; changes reach the bitmap only at UnlockBits.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace IRMeterLibrary
{
    /// <summary>
    /// 锁定位图内存后快速写像素（32位 ARGB）
    /// </summary>
    public class LockBitmap
    {
        private Bitmap source;
        private BitmapData bitmapData;
        private byte[] pixels;
        private int stride;

        public LockBitmap(Bitmap source)
        {
            this.source = source;
        }

        public void LockBits()
        {
            Rectangle rect = new Rectangle(0, 0, source.Width, source.Height);
            bitmapData = source.LockBits(rect, ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            stride = bitmapData.Stride;
            pixels = new byte[stride * source.Height];
            Marshal.Copy(bitmapData.Scan0, pixels, 0, pixels.Length);
        }

        public void UnlockBits()
        {
            // A repeated call, or one made before LockBits, does nothing because bitmapData is
            // cleared after each unlock.
            if (bitmapData == null)
                return;
            Marshal.Copy(pixels, 0, bitmapData.Scan0, pixels.Length);
            source.UnlockBits(bitmapData);
            bitmapData = null;
        }

        public void SetPixel(int x, int y, Color color)
        {
            // Rows are stride bytes apart and each pixel takes 4 bytes stored B, G, R, A; with
            // stride 400, pixel (2,3) starts at byte 1208.
            int i = y * stride + x * 4;
            pixels[i] = color.B;
            pixels[i + 1] = color.G;
            pixels[i + 2] = color.R;
            pixels[i + 3] = color.A;
        }
    }
}
