/*
 * Performs grayscale histogram equalization on a bitmap. Enhance calls Histogram to count pixels
 * per brightness level from 0 to 255 and turns those counts into a cumulative distribution. It
 * then maps every pixel's brightness through that distribution into a new opaque gray bitmap of
 * the same size, leaving the input bitmap untouched.
 */
using System.Drawing;
using System;

namespace IRMeterLibrary
{
    /// <summary>
    /// 直方图均等化
    /// </summary>
    public static class HistogramEqualization
    {
        /// <summary>
        /// 图像增强（Equalization）
        /// </summary>
        /// <param name="image">原始图像</param>
        /// <returns>返回新图像</returns>
        public static Bitmap Enhance(Bitmap image)
        {
            //获取原始图像的灰度直方图
            int[] hist = Histogram(image);
            //图像的总的像素值
            int allPixels = image.Width * image.Height;
            int sum = 0;
            //累计灰度值
            int[] sumHist = new int[256];
            for (int i = 0; i < 256; i++)
            {
                sum += hist[i];
                sumHist[i] = sum;
            }
            double[] probability = new double[256];
            for (int i = 0; i < 256; i++)
            {
                // Each entry is the share of pixels at or below that level; for example, if 40% of
                // pixels have brightness up to 100, probability[100] is 0.4 and gray[100] =
                // round(0.4 * 255) = 102.
                probability[i] = sumHist[i] / (double)allPixels;
            }
            int[] gray = new int[256];
            for (int i = 0; i < 256; i++)
            {
                gray[i] = (int)Math.Round(probability[i] * 255);
            }
            Bitmap newImage = new Bitmap(image.Width, image.Height);
            for (int y = 0; y < newImage.Height; y++)
            {
                for (int x = 0; x < newImage.Width; x++)
                {
                    Color color = image.GetPixel(x, y);
                    int brightness = (int)Math.Round(color.GetBrightness() * 255.0);//获取图像的某一个像素的atrgb的值，转换为0-255的值
                    int newValue = gray[brightness];
                    Color nc = Color.FromArgb(newValue, newValue, newValue);
                    newImage.SetPixel(x, y, nc);
                }
            }
            return newImage;
        }

        /// <summary>
        /// 灰度直方图 （Histogram）
        /// </summary>
        /// <param name="image">位图image类型</param>
        /// <returns></returns>
        public static int[] Histogram(Bitmap image)
        {
            int[] hist = new int[256];
            //遍历图像
            for (int y = 0; y < image.Height; y++)
            {
                for (int x = 0; x < image.Width; x++)
                {
                    Color color = image.GetPixel(x, y);
                    // GetBrightness returns the HSL lightness, (max + min) / 2 of the RGB channels
                    // in the range 0 to 1. Scaling by 255 and rounding therefore always gives a
                    // valid index from 0 to 255, and hue and alpha play no part.
                    int gray = (int)Math.Round(color.GetBrightness() * 255.0);
                    hist[gray]++;
                }
            }
            return hist;
        }
    }
}
