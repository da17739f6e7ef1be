/*
 * Exercises IrImageLibrary against synthetic files from TestFiles. Each test writes a .hir or .vir
 * into its own temporary folder and opens it. It then checks rendering, temperature lookup,
 * level/span, isotherms, saving and the rejection of bad files against values recomputed from the
 * same AD formula and temperature table. The helpers open a file and assert success, recompute
 * palette colours, compare colours with a tolerance, and copy a bitmap for whole-image comparison.
 * SampleUser and AssertSameUser give a round-trip fixture for user objects, and PlayToEnd blocks
 * until a video has finished playing.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using IRMeterLibrary;
using IRMeterLibrary.IRObject;
using Xunit;

namespace InfraRead.Tests
{
    /// <summary>The library's work (open, render, measure, level/span, isotherms, save), through IrImageLibrary as IRPictureBoxLibrary/IRVideoPictureBox use it.</summary>
    public class IRMeterLibraryTests
    {
        /// <summary>
        /// Size of every synthetic image; with Ad = 2000 + 100x + 50y the coldest pixel (0,0) has
        /// AD 2000 (-10 C) and the hottest (31,23) has AD 6250 (45 C).
        /// </summary>
        private const int W = TestFiles.Width, H = TestFiles.Height;
        /// <summary>
        /// xUnit builds a new instance per test, so each test writes into its own fresh folder and
        /// names like "a.hir" never collide.
        /// </summary>
        private readonly string dir = TestFiles.NewDir();

        private static IrImageLibrary Open(string path)
        {
            IrImageLibrary lib = new IrImageLibrary();
            Assert.True(lib.OpenImage(path));
            return lib;
        }

        private static Color Palette(int[,] colors, int ad, int level, int span)
        {
            // Maps an AD to one of 256 palette rows: the offset above level is scaled to 256 steps
            // over span, rounded, and clamped to 0..255. With level 2000 and span 4250, AD 4125
            // gives 128 and AD 6250 gives 256.5, clamped to 255.
            int c = Math.Max(0, Math.Min(255, (int)((ad - level) * 256.0 / span + 0.5)));
            return Color.FromArgb(colors[c, 0], colors[c, 1], colors[c, 2]);
        }

        private static bool SameRgb(Color a, Color b, int tolerance = 0)
        {
            // Tolerance is per channel, to absorb JPEG and blending rounding; 0 demands exact RGB,
            // and alpha is not compared.
            return Math.Abs(a.R - b.R) <= tolerance && Math.Abs(a.G - b.G) <= tolerance && Math.Abs(a.B - b.B) <= tolerance;
        }

        private static Color[,] Pixels(Bitmap bmp)
        {
            Color[,] px = new Color[bmp.Width, bmp.Height];
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    px[x, y] = bmp.GetPixel(x, y);
            return px;
        }

        private static ReadUserIRObject SampleUser()
        {
            // Every field is set to a distinct non-default value, including negatives and
            // fractions, so a field that is dropped or swapped in serialisation shows up as a
            // mismatch.
            return new ReadUserIRObject
            {
                IRBaseData = new IR_UserBasic_Struct { Reserved = 1, ShowMax = 1, Direction = 2, IrTransparency = 40, UserColor = 3, UserImageType = 1, IrUserOfficeX = 1.5f, IrUserOfficeY = -2f, VisZoom = 1.25f, MaxTemp = 40.5f, MinTemp = -5.25f, ShowDataType = 1, UserLevel = 3000, UserSpan = 2000, VersionCode = 4 },
                PointListData = new List<IR_Point_Struct> { new IR_Point_Struct { PointX = 3, PointY = 4, Temp = 12.5f, Dist = 2, Env = 20, humd = 50, Reflec = 21, Eess = 95, Offset = 1000, Lock = 1, ShowPoint = 1, Direction = 2, R = 255, G = 1, B = 2, ID = 1 } },
                LineListData = new List<IR_Line_Struct> { new IR_Line_Struct { StartPointX = 1, StartPointY = 2, EndPointX = 20, EndPointY = 10, Dist = 3, Env = 22, humd = 40, Reflec = 19, MaxTemp = 30, MinTemp = 1, AvgTemp = 15, Eess = 90, Offset = 1010, Lock = 1, ID = 2, ShowMark = 1, ShowMax = 1, ShowAvg = 1, R = 3, G = 4, B = 5 } },
                RectListData = new List<IR_Rect_Struct> { new IR_Rect_Struct { Left = 2, Top = 3, Right = 12, Bottom = 9, Dist = 1, Env = 18, humd = 60, Reflec = 25, MaxTemp = 9, MinTemp = -9, AvgTemp = 0.5f, Eess = 80, Offset = 990, Lock = 1, ID = 3, ShowMark = 1, ShowMin = 1, R = 6, G = 200, B = 7 } },
                PointToPointListData = new List<IR_PointToPoint_Struct> { new IR_PointToPoint_Struct { StartPointX = 1, StartPointY = 1, EndPointX = 30, EndPointY = 20, PointATemp = -9, PointBTemp = 40, DeltaTemp = 49, Dist = 2, Env = 20, humd = 50, Reflec = 20, Eess = 100, Offset = 1000, Lock = 1, ID = 4, ShowMark = 1, showDelta = 1, showPointA = 1, showPointB = 1, R = 8, G = 9, B = 10 } }
            };
        }

        private static void AssertSameUser(ReadUserIRObject expected, ReadUserIRObject actual)
        {
            Assert.NotNull(actual);
            // The read-back object must report a version above 2.
            Assert.True(actual.Version > 2);
            Assert.Equal(expected.IRBaseData, actual.IRBaseData);
            Assert.Equal(expected.PointListData, actual.PointListData);
            Assert.Equal(expected.LineListData, actual.LineListData);
            Assert.Equal(expected.RectListData, actual.RectListData);
            Assert.Equal(expected.PointToPointListData, actual.PointToPointListData);
        }

        private static IrImageLibrary PlayToEnd(string path)
        {
            IrImageLibrary lib = new IrImageLibrary();
            // Subscribing before OpenImage means a short video that stops at once still sets the
            // event.
            ManualResetEventSlim stopped = new ManualResetEventSlim();
            lib.IrVideoStopEnvnt += name => stopped.Set();
            Assert.True(lib.OpenImage(path));
            // Opening a .vir starts playback; allows up to 20 seconds for the stop event, after
            // which the library is left on its last frame.
            Assert.True(stopped.Wait(20000));
            return lib;
        }

        [Fact]
        public void OpenGivesTheVisibleImageVoiceAndTextAsWritten()
        {
            byte[] voice = { 82, 73, 70, 70, 0, 1, 2, 250 };
            IrImageLibrary lib = Open(TestFiles.WriteHir(Path.Combine(dir, "v.hir"), visible: Color.Blue, voice: voice, info: "north wall, pump 3"));
            // A file with a VL_DAT_NORMAL block is a merged image; the file at the end, without
            // that block, is not.
            Assert.True(lib.isMerge);
            Assert.Equal(new Size(2 * W, 2 * H), lib.VisibleImage.Size);
            // (W, H) is the centre of the 2W x 2H visible JPEG; tolerance 8 covers JPEG colour
            // shift.
            Assert.True(SameRgb(Color.Blue, lib.VisibleImage.GetPixel(W, H), 8));
            Assert.Equal(voice, lib.AudioFile);
            Assert.Equal("north wall, pump 3", lib.getUserStr);
            Assert.False(Open(TestFiles.WriteHir(Path.Combine(dir, "a.hir"))).isMerge);
        }

        [Fact]
        public void OpenRendersEveryPixelInThePaletteColour()
        {
            IrImageLibrary lib = new IrImageLibrary();
            Bitmap updated = null;
            lib.IrBimapUpdata += (handle, name, bmp) => { if (bmp != null) updated = bmp; };
            Assert.True(lib.OpenImage(TestFiles.WriteHir(Path.Combine(dir, "a.hir"))));
            // Switching to palette 2 (grey) must re-render and raise IrBimapUpdata, which is why
            // updated is checked after this line.
            lib.ColorType = 2;
            Assert.NotNull(updated);
            Assert.Equal(new Size(W, H), lib.IrImage.Size);
            Assert.Equal(new Size(W, H), updated.Size);
            int[,] grey = Colordata.getColorData(2);
            // The expected level and span are the header's FPGA values: level 2000 and span 6250 -
            // 2000 = 4250.
            int level = TestFiles.Ad(0, 0), span = TestFiles.Ad(W - 1, H - 1) - level;
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    Assert.True(SameRgb(Palette(grey, TestFiles.Ad(x, y), level, span), lib.IrImage.GetPixel(x, y)), $"pixel {x},{y}");
            // The hottest pixel lands past the last palette row and is clamped to 255, which in
            // the grey palette is pure white.
            Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), lib.IrImage.GetPixel(W - 1, H - 1).ToArgb());
        }

        [Fact]
        public void ColourBarRunsThroughThePaletteFromHottestAtTheTopToColdestAtTheBottom()
        {
            int[,] iron = Colordata.getColorData(0);
            Bitmap bar = Colordata.getColorImage(0, "80.0", "-20.0", Color.White);
            for (int y = 0; y < 200; y++)//the bar: rows 20 to 219 between the two texts, column 30 in its middle
            {
                // Integer division gives row 0 index 255, row 100 index 127 and row 199 index 0.
                int i = 255 - y * 255 / 199;
                Assert.True(SameRgb(Color.FromArgb(iron[i, 0], iron[i, 1], iron[i, 2]), bar.GetPixel(30, 20 + y)), $"row {20 + y}");
            }
        }

        [Fact]
        public void PointTemperatureFollowsTheTableAndTheParameters()
        {
            IrImageLibrary lib = Open(TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
            // Header emissivity 100 and offset 0 make the reading equal the table value; the
            // points cover both corners and a table knot (10,0), AD 3000, 0 C.
            foreach (Point p in new[] { new Point(0, 0), new Point(10, 0), new Point(30, 0), new Point(17, 9), new Point(W - 1, H - 1) })
                Assert.Equal(TestFiles.TableTemp(TestFiles.Ad(p.X, p.Y)), lib.getPointTemp(p), 3);
            // With these explicit parameters the hottest pixel still reads its plain table value
            // of 45 C.
            Assert.Equal(45, lib.getSpotTemp_para(new Point(W - 1, H - 1), 1f, 2, 0, 20, 0.5f, 20), 3);

            IR160struct._IR_Para_Setup para = lib.IrParaSetupAll();
            Assert.Equal(1f, para.Emiss, 3);
            Assert.Equal(20f, para.Reflec, 3);
            para.Emiss = 0.9f;
            lib.SetIrParaSetupAll(para);
            // Emissivity 0.9 pushes both ends further out: the hottest above its 45 C and the
            // coldest below its -10 C.
            Assert.True(lib.getPointTemp(W - 1, H - 1) > 45.5);
            Assert.True(lib.getPointTemp(0, 0) < -10.5);
            para.Emiss = 1f;
            para.Offset = 2.5f;
            lib.SetIrParaSetupAll(para);
            // The offset is added directly: 45 + 2.5 = 47.5.
            Assert.Equal(47.5, lib.getPointTemp(W - 1, H - 1), 3);
        }

        [Fact]
        public void RectTemperatureGivesMaxMinAvgAndTheirPoints()
        {
            IrImageLibrary lib = Open(TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
            List<PointF> points = new List<PointF>();
            for (int y = 0; y <= 5; y++)
                for (int x = 26; x <= 31; x++)
                    points.Add(new PointF(x, y));
            // A 6 x 6 block at x 26..31, y 0..5, with ADs from 4600 to 5350.
            IrRectDataObj rect = lib.getRectTemp(points.ToArray(), 1f, 2, 0, 20, 0.5f, 20);
            // Max at (31,5), AD 5350, 27 C; min at (26,0), AD 4600, 16 C.
            Assert.Equal(TestFiles.TableTemp(TestFiles.Ad(31, 5)), rect.MaxTemp, 3);
            Assert.Equal(TestFiles.TableTemp(TestFiles.Ad(26, 0)), rect.MinTemp, 3);
            // The expected average is the table temperature of the mean AD, 2000 + 2850 + 125 =
            // 4975, giving 19.75 C. Averaging the pixel temperatures would differ, because the ADs
            // cross the 5000 knot where the slope doubles.
            Assert.Equal(TestFiles.TableTemp(2000 + 100 * 28.5 + 50 * 2.5), rect.AvgTemp, 3);
            Assert.Equal(new PointF(31, 5), rect.MaxTempPoint);
            Assert.Equal(new PointF(26, 0), rect.MinTempPoint);
        }

        [Fact]
        public void LevelSpanChangesTheRenderingAndDefaultRestoresIt()
        {
            IrImageLibrary lib = Open(TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
            Color[,] before = Pixels(lib.IrImage);
            List<float[]> events = new List<float[]>();
            lib.IrLevelSpanEvent += (handle, name, max, min) => events.Add(new[] { max, min });

            // Arguments are min then max, as the two properties below confirm.
            lib.SetLevel_Span(10f, 30f);
            Assert.Equal(30f, lib.LevelSpanMaxTemp);
            Assert.Equal(10f, lib.LevelSpanMinTemp);
            int[,] colors = lib.ColorArray;
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                    Assert.True(SameRgb(Palette(colors, TestFiles.Ad(x, y), 4000, 1500), lib.IrImage.GetPixel(x, y)), $"pixel {x},{y}");

            lib.DefaultLevel_Span();
            Assert.Equal(lib.MaxTempHead(), lib.LevelSpanMaxTemp);
            Assert.Equal(TestFiles.TableTemp(TestFiles.Ad(W - 1, H - 1)), lib.LevelSpanMaxTemp, 3);
            // Restoring the default must give back exactly the same pixels as the snapshot.
            Assert.Equal(before, Pixels(lib.IrImage));
            // One event per call, from SetLevel_Span and then DefaultLevel_Span, each reporting
            // max first.
            Assert.Equal(2, events.Count);
            Assert.Equal(new[] { 30f, 10f }, events[0]);
        }

        [Fact]
        public void IsothermColoursExactlyThePixelsInItsRange()
        {
            IrImageLibrary lib = Open(TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
            Color iso = Color.FromArgb(13, 250, 7);
            lib.AddEqualTemp(new EqualTempObj { Mode = EqualTempObj.EqualMode.Between, Temp1 = 0, Temp2 = 20, Color = iso });
            Assert.Equal(1, lib.EqualTempObjCount);
            int inRange = 0;
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                {
                    double t = TestFiles.TableTemp(TestFiles.Ad(x, y));
                    bool coloured = SameRgb(iso, lib.IrImage.GetPixel(x, y), 3);
                    // Checked both ways: every pixel from 0 to 20 C inclusive takes the isotherm
                    // colour and no other pixel does.
                    Assert.True(coloured == (t >= 0 && t <= 20), $"pixel {x},{y} at {t} C");
                    if (coloured)
                        inRange++;
                }
            Assert.True(inRange > 0);

            lib.UpataEqualTemp(0, false, 0, 20, iso, EqualTempObj.EqualMode.Between);
            // After isotherm 0 is updated with false as its second argument, pixel (10,0) no
            // longer shows the isotherm colour. That pixel has AD 3000, exactly 0 C, and was
            // coloured before.
            Assert.False(SameRgb(iso, lib.IrImage.GetPixel(10, 0), 3));
        }

        [Fact]
        public void SaveAsOverTheOpenFileKeepsUserObjectsParametersAndData()
        {
            // These 8 bytes in TYPE_DEFINE do not form a user object, so the opened file reports
            // none.
            string path = TestFiles.WriteHir(Path.Combine(dir, "a.hir"), new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 });
            IrImageLibrary lib = Open(path);
            Assert.Null(lib.getUserSaveObject());
            IR160struct._IR_Para_Setup para = lib.IrParaSetupAll();
            para.Emiss = 0.9f;
            para.Reflec = 30;
            lib.SetIrParaSetupAll(para);
            float hot = lib.getPointTemp(W - 1, H - 1);
            ReadUserIRObject user = SampleUser();

            // SaveAs returns 0 on success, here overwriting the file that is still open.
            Assert.Equal(0, lib.SaveAs(path, null, user, 0));
            lib.CloseImage();

            // The save also writes a .jpg beside the .hir; both must carry the user objects,
            // parameters and AD data.
            foreach (string saved in new[] { path, Path.ChangeExtension(path, ".jpg") })
            {
                IrImageLibrary again = Open(saved);
                AssertSameUser(user, again.getUserSaveObject());
                Assert.Equal(0.9f, again.IrParaSetupAll().Emiss, 3);
                Assert.Equal(30f, again.IrParaSetupAll().Reflec, 3);
                Assert.Equal(hot, again.getPointTemp(W - 1, H - 1), 3);
                // The saved file still starts with a decodable JPEG.
                Assert.NotNull(Image.FromStream(new MemoryStream(File.ReadAllBytes(saved))));
                again.CloseImage();
            }
        }

        [Fact]
        public void SaveVideoBmpWritesATallafenHirThatReopens()
        {
            IrImageLibrary lib = PlayToEnd(TestFiles.WriteVir(Path.Combine(dir, "v.vir"), 3));
            string snap = Path.Combine(dir, "snap.hir");
            ReadUserIRObject user = SampleUser();
            lib.SaveVideoBmp(snap, TestFiles.Jpeg(W, H), IR_UserData_tools.UserObjToBytes(user), IRCustomerType.Tallafen);
            lib.CloseImage();

            IrImageLibrary again = Open(snap);
            Assert.False(again.isVideoMode);
            AssertSameUser(user, again.getUserSaveObject());
            for (int x = 0; x < W; x += 7)
                Assert.Equal(TestFiles.TableTemp(TestFiles.Ad(x, H - 1, 2)), again.getPointTemp(x, H - 1), 3);
            again.CloseImage();
        }

        [Fact]
        public void FilesThatAreNotIRImagesOpenAsFalse()
        {
            string good = TestFiles.WriteHir(Path.Combine(dir, "good.hir"));
            Assert.True(new Base_Irimage_data().OpenImage(good));
            byte[] bytes = File.ReadAllBytes(good);
            byte[] truncated = new byte[bytes.Length - 600];
            // Keeps the start and puts the 4-byte JPEG-length trailer back at the new end, so both
            // ends look well-formed but at least one directory entry points beyond the data.
            Array.Copy(bytes, truncated, truncated.Length - 4);
            Array.Copy(bytes, bytes.Length - 4, truncated, truncated.Length - 4, 4);
            Dictionary<string, byte[]> files = new Dictionary<string, byte[]>
            {
                { "photo.jpg", TestFiles.Jpeg(40, 30) },
                { "empty.hir", new byte[0] },
                { "truncated.hir", truncated },
            };
            foreach (KeyValuePair<string, byte[]> f in files)
            {
                string path = Path.Combine(dir, f.Key);
                File.WriteAllBytes(path, f.Value);
                // Both the base reader and IrImageLibrary must return false rather than throw.
                Assert.False(new Base_Irimage_data().OpenImage(path), f.Key);
                Assert.False(new IrImageLibrary().OpenImage(path), f.Key);
            }
            Assert.False(new IrImageLibrary().OpenImage(Path.Combine(dir, "missing.hir")));
        }

        [Fact]
        public void PointToADClampsToTheLastColumnAndRow()
        {
            IrImageLibrary lib = Open(TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
            // Coordinates at or past the edge clamp to the last column or row, and negatives clamp
            // to 0.
            Assert.Equal(TestFiles.Ad(W - 1, 5), lib.PointToAD(W, 5));
            Assert.Equal(TestFiles.Ad(4, H - 1), lib.PointToAD(4, H));
            Assert.Equal(TestFiles.Ad(W - 1, H - 1), lib.PointToAD(W + 9, H + 9));
            Assert.Equal(TestFiles.Ad(0, 0), lib.PointToAD(-3, -3));
            Assert.Equal(TestFiles.TableTemp(TestFiles.Ad(W - 1, H - 1)), lib.getPointTemp(W, H), 3);
        }
    }
}
