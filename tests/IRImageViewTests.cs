using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using IRImageView;
using IRImageView.DrawIRObj;
using IRMeterLibrary;
using Xunit;

namespace InfraRead.Tests
{
    /// <summary>
    /// The Windows Forms controls as a host uses them (Mono + Xvfb): the control is 320 x 240 in a shown form,
    /// so one IR pixel of the 32 x 24 test image is 10 x 10 control pixels; mouse and keys go through the
    /// control's own OnMouseDown/Move/Up/DoubleClick/OnKeyDown.
    /// </summary>
    [Collection("WinForms")]
    public class IRImageViewTests
    {
        private readonly string dir = TestFiles.NewDir();

        private static double Temp(int x, int y, int frame = 0)
        {
            return TestFiles.TableTemp(TestFiles.Ad(x, y, frame));
        }

        private static Form Host(Control box)
        {
            box.Location = Point.Empty;
            box.Size = new Size(320, 240);
            Form form = new Form { ClientSize = new Size(320, 240), StartPosition = FormStartPosition.Manual };
            form.Controls.Add(box);
            form.Show();
            Application.DoEvents();
            return form;
        }

        private static T Open<T>(T box, string path) where T : IRPictureBoxLibrary
        {
            Assert.True(box.OpenImage(path));
            Application.DoEvents();
            return box;
        }

        private static void Raise(Control c, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        private static MouseEventArgs Left(int x, int y)
        {
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        /// <summary>Presses the left button at (x1, y1), moves to (x2, y2) and releases (control pixels).</summary>
        private static void Drag(Control c, int x1, int y1, int x2, int y2)
        {
            Raise(c, "OnMouseDown", Left(x1, y1));
            Raise(c, "OnMouseMove", Left(x2, y2));
            Raise(c, "OnMouseUp", Left(x2, y2));
        }

        private static void Key(Control c, Keys key)
        {
            Raise(c, "OnKeyDown", new KeyEventArgs(key));
        }

        private static bool Differs(Bitmap a, Bitmap b, int cx, int cy)
        {
            for (int y = cy - 6; y <= cy + 6; y++)
                for (int x = cx - 6; x <= cx + 6; x++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return true;
            return false;
        }

        private static void Pump(Func<bool> done)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        [Fact]
        public void EachObjectDrawnWithTheMouseLandsOnItsIRPixelsWithTheLibraryTemperatures()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                Bitmap before = box.GetIRDrawImage();
                var drawn = new List<IRDrawBaseObj>();
                box.ondrawOverObj += (s, o) => drawn.Add(o);

                box.DrawMode = IRObjType.Point;
                Drag(box, 105, 55, 105, 55);
                box.DrawMode = IRObjType.Line;
                Drag(box, 25, 25, 205, 25);
                box.DrawMode = IRObjType.Rect;
                Drag(box, 45, 105, 155, 205);
                box.DrawMode = IRObjType.PointToPoint;
                Drag(box, 55, 165, 255, 215);
                Assert.Equal(IRObjType.None, box.DrawMode);
                Assert.Equal(4, drawn.Count);

                IRPointObj p = Assert.Single(box.ListPoint);
                Assert.Equal(new PointF(10.5f, 5.5f), new PointF(p.PointX, p.PointY));
                Assert.Equal(Temp(10, 5), p.Tempobj.AvgTemp, 2);

                IRLineObj l = Assert.Single(box.ListLine);
                Assert.Equal(new[] { 2.5f, 2.5f, 20.5f, 2.5f }, new[] { l.StartX, l.StartY, l.EndX, l.EndY });
                Assert.Equal(Temp(20, 2), l.Tempobj.MaxTemp, 2);
                Assert.Equal(Temp(2, 2), l.Tempobj.MinTemp, 2);

                IRRectObj r = Assert.Single(box.ListRect);
                Assert.Equal(new[] { 4.5f, 10.5f, 15.5f, 20.5f }, new[] { r.Left, r.Top, r.Right, r.Bottom });
                Assert.Equal(Temp(15, 20), r.Tempobj.MaxTemp, 2);
                Assert.Equal(Temp(4, 10), r.Tempobj.MinTemp, 2);
                Assert.Equal(TestFiles.TableTemp((TestFiles.Ad(4, 10) + TestFiles.Ad(15, 20)) / 2), r.Tempobj.AvgTemp, 2);
                Assert.Equal(new PointF(15.5f, 20.5f), r.Tempobj.MaxTempPoint);

                IRPointToPointObj d = Assert.Single(box.ListPointToPoint);
                Assert.Equal(new[] { 5.5f, 16.5f, 25.5f, 21.5f }, new[] { d.StartX, d.StartY, d.EndX, d.EndY });
                Assert.Equal(Temp(25, 21), d.Tempobj.MaxTemp, 2);
                Assert.Equal(Temp(5, 16), d.Tempobj.MinTemp, 2);

                // each object is painted where it was drawn: spot, line end, rectangle corner, both points of the pair
                Bitmap after = box.GetIRDrawImage();
                foreach (Point at in new[] { new Point(105, 55), new Point(205, 25), new Point(155, 205), new Point(55, 165), new Point(255, 215) })
                    Assert.True(Differs(before, after, at.X, at.Y), "nothing drawn at " + at);
                Assert.False(Differs(before, after, 290, 90));
            }
        }

        [Fact]
        public void SelectMoveResizeLockNudgeAndDeleteWithMouseAndKeys()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                box.DrawMode = IRObjType.Rect;
                Drag(box, 45, 45, 125, 105);
                int moved = 0, deleted = 0;
                box.onDrawMoveObj += (s, o) => moved++;
                box.onDrawDeleteObj += (s, o) => deleted++;
                IRRectObj r = Assert.Single(box.ListRect);
                Func<float[]> at = () => new[] { r.Left, r.Top, r.Right, r.Bottom };
                Assert.Equal(new[] { 4.5f, 4.5f, 12.5f, 10.5f }, at());

                Drag(box, 85, 75, 115, 95);                       // grab inside: move by (3, 2)
                Assert.Same(r, box.ClickObj);
                Assert.Equal(new[] { 7.5f, 6.5f, 15.5f, 12.5f }, at());
                Assert.Equal(Temp(15, 12), r.Tempobj.MaxTemp, 2);
                Drag(box, 155, 125, 205, 165);                    // grab the bottom-right corner: resize
                Assert.Equal(new[] { 7.5f, 6.5f, 20.5f, 16.5f }, at());
                Assert.Equal(Temp(20, 16), r.Tempobj.MaxTemp, 2);

                Raise(box, "OnMouseDown", Left(105, 95));         // double-click locks
                Raise(box, "OnMouseDoubleClick", Left(105, 95));
                Raise(box, "OnMouseUp", Left(105, 95));
                Assert.True(r.Islock);
                Drag(box, 105, 95, 145, 115);
                Assert.Equal(new[] { 7.5f, 6.5f, 20.5f, 16.5f }, at());
                Raise(box, "OnMouseDown", Left(105, 95));         // and unlocks
                Raise(box, "OnMouseDoubleClick", Left(105, 95));
                Raise(box, "OnMouseUp", Left(105, 95));
                Assert.False(r.Islock);

                Key(box, Keys.Right);
                Key(box, Keys.Right | Keys.Shift);
                Key(box, Keys.Up);
                Assert.Equal(new[] { 18.5f, 5.5f, 31.5f, 15.5f }, at());
                Assert.Equal(Temp(31, 15), r.Tempobj.MaxTemp, 2);
                Assert.Equal(5, moved);

                Key(box, Keys.Delete);
                Assert.Empty(box.ListRect);
                Assert.Equal(1, deleted);
            }
        }

        [Fact]
        public void SavedObjectsComeBackWhenTheImageIsReopened()
        {
            string path = TestFiles.WriteHir(Path.Combine(dir, "a.hir"));
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, path);
                box.DrawMode = IRObjType.Point;
                Drag(box, 105, 55, 105, 55);
                box.DrawMode = IRObjType.Line;
                Drag(box, 25, 25, 205, 25);
                box.DrawMode = IRObjType.Rect;
                Drag(box, 45, 105, 155, 205);
                box.DrawMode = IRObjType.PointToPoint;
                Drag(box, 55, 165, 255, 215);
                Raise(box, "OnMouseDown", Left(105, 25));        // lock the line
                Raise(box, "OnMouseDoubleClick", Left(105, 25));
                Raise(box, "OnMouseUp", Left(105, 25));
                box.ColorType = 3;
                Assert.True(box.SaveImage());
                box.CloseImage();
            }

            IRPictureBoxLibrary again = new IRPictureBoxLibrary();
            using (Form form = Host(again))
            {
                Open(again, path);
                Assert.Equal(3, again.ColorType);
                IRPointObj p = Assert.Single(again.ListPoint);
                Assert.Equal(new[] { 10.5f, 5.5f }, new[] { p.PointX, p.PointY });
                Assert.Equal(Temp(10, 5), p.Tempobj.AvgTemp, 2);
                IRLineObj l = Assert.Single(again.ListLine);
                Assert.Equal(new[] { 2.5f, 2.5f, 20.5f, 2.5f }, new[] { l.StartX, l.StartY, l.EndX, l.EndY });
                Assert.True(l.Islock);
                IRRectObj r = Assert.Single(again.ListRect);
                Assert.Equal(new[] { 4.5f, 10.5f, 15.5f, 20.5f }, new[] { r.Left, r.Top, r.Right, r.Bottom });
                Assert.False(r.Islock);
                Assert.Equal(Temp(15, 20), r.Tempobj.MaxTemp, 2);
                IRPointToPointObj d = Assert.Single(again.ListPointToPoint);
                Assert.Equal(new[] { 5.5f, 16.5f, 25.5f, 21.5f }, new[] { d.StartX, d.StartY, d.EndX, d.EndY });
                Assert.Equal(1, d.Index);
                again.CloseImage();
            }
        }

        [Fact]
        public void SpotsAreasAndLinesStoredByTheCameraAreImported()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                IR160struct.IR_Para_t para = box.IRImageLibrary.IR_Para;
                para.Spot[0].Opened_Flag = 1;
                para.Spot[0].Posx = 10;
                para.Spot[0].Posy = 5;
                para.Area[0].Opened_Flag = 1;
                para.Area[0].Posx1 = 3;
                para.Area[0].Posy1 = 4;
                para.Area[0].Posx2 = 12;
                para.Area[0].Posy2 = 9;
                para.Line[0].Opened_Flag = 1;
                para.Line[0].Row = 7;                             // a row: horizontal line
                para.Line[1].Opened_Flag = 1;
                para.Line[1].Column = 20;                         // a column: vertical line
                box.AddDeviceData(para);

                IRPointObj p = Assert.Single(box.ListPoint);
                Assert.Equal(Temp(10, 5), p.Tempobj.AvgTemp, 2);
                IRRectObj r = Assert.Single(box.ListRect);
                Assert.Equal(new[] { 3f, 4f, 12f, 9f }, new[] { r.Left, r.Top, r.Right, r.Bottom });
                Assert.Equal(Temp(12, 9), r.Tempobj.MaxTemp, 2);
                Assert.Equal(2, box.ListLine.Count);
                Assert.Equal(new[] { 0f, 7f, 31f, 7f }, new[] { box.ListLine[0].StartX, box.ListLine[0].StartY, box.ListLine[0].EndX, box.ListLine[0].EndY });
                Assert.Equal(Temp(31, 7), box.ListLine[0].Tempobj.MaxTemp, 2);
                Assert.Equal(new[] { 20f, 0f, 20f, 23f }, new[] { box.ListLine[1].StartX, box.ListLine[1].StartY, box.ListLine[1].EndX, box.ListLine[1].EndY });
                Assert.Equal(Temp(20, 23), box.ListLine[1].Tempobj.MaxTemp, 2);
                box.CloseImage();
            }
        }

        [Fact]
        public void PaletteAndLevelSpanChangeTheDrawnImage()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                Func<int, int, Color> drawn = (x, y) => box.GetIRDrawImage().GetPixel(x * 10 + 5, y * 10 + 5);
                Func<int, int, Color> palette = (type, i) => Color.FromArgb(255, Colordata.getColorData(type)[i, 0], Colordata.getColorData(type)[i, 1], Colordata.getColorData(type)[i, 2]);
                Assert.NotEqual(palette(0, 255), drawn(25, 12));
                Assert.NotEqual(palette(0, 0), drawn(3, 2));

                // level/span from pixel (12, 0) to pixel (20, 0): (3, 2) and its neighbours lie below, (25, 12) and its neighbours above
                box.IRImageLibrary.SetLevel_Span((float)Temp(12, 0), (float)Temp(20, 0));
                Application.DoEvents();
                Assert.Equal(palette(0, 255), drawn(25, 12));
                Assert.Equal(palette(0, 0), drawn(3, 2));

                box.ColorType = 2;
                Application.DoEvents();
                Assert.Equal(palette(2, 255), drawn(25, 12));
                Assert.Equal(palette(2, 0), drawn(3, 2));
                Assert.NotEqual(palette(0, 255), palette(2, 255));
                box.CloseImage();
            }
        }

        [Fact]
        public void VirPlaysThroughTheVideoControlFrameByFrame()
        {
            string path = TestFiles.WriteVir(Path.Combine(dir, "a.vir"), 5, 10);
            IRVideoPictureBox box = new IRVideoPictureBox(IRVideoPictureBox.VideoTypeEnum.File, path);
            using (Form form = Host(box))
            {
                var frames = new List<long>();
                bool stopped = false;
                box.IrVideoProgressUpdata += (f, time, count, index, length) => { lock (frames) frames.Add(index); };
                box.IrVideoStopEnvnt += f => stopped = true;
                Assert.True(box.InitVideoControl(IRVideoPictureBox.VideoTypeEnum.File));   // opening a .vir starts playing
                Pump(() => { lock (frames) return frames.Count > 0; });
                box.Pause();
                Assert.False(box.isPlay());
                int seen;
                lock (frames) seen = frames.Count;
                Thread.Sleep(300);
                lock (frames) Assert.InRange(frames.Count, seen, seen + 1);
                box.Play();
                Assert.True(box.isPlay());
                Pump(() => stopped);
                Assert.Equal(new long[] { 0, 1, 2, 3, 4 }, frames);
                Assert.Equal(5, box.VideoFrameCount);
                Assert.Equal(Temp(31, 23, 4), box.ImageRectMaxMinObj.MaxTemp, 2);
                Assert.Equal(Temp(0, 0, 4), box.ImageRectMaxMinObj.MinTemp, 2);
                box.CloseImage();
            }
        }

        [Fact]
        public void SaveVideoBmpWritesTheShownFrameWithItsObjectsAsHir()
        {
            string path = TestFiles.WriteVir(Path.Combine(dir, "a.vir"), 3);
            string hir = Path.Combine(dir, "frame.hir");
            IRVideoPictureBox box = new IRVideoPictureBox(IRVideoPictureBox.VideoTypeEnum.File, path);
            using (Form form = Host(box))
            {
                bool stopped = false;
                box.IrVideoStopEnvnt += f => stopped = true;
                Assert.True(box.InitVideoControl(IRVideoPictureBox.VideoTypeEnum.File));
                Pump(() => stopped);
                Application.DoEvents();
                box.DrawMode = IRObjType.Point;
                Drag(box, 105, 55, 105, 55);
                Assert.Equal(Temp(10, 5, 2), Assert.Single(box.ListPoint).Tempobj.AvgTemp, 2);
                box.SaveVideoBmp(hir, IRCustomerType.Default);
                box.CloseImage();
            }

            IRPictureBoxLibrary still = new IRPictureBoxLibrary();
            using (Form form = Host(still))
            {
                Open(still, hir);
                IRPointObj p = Assert.Single(still.ListPoint);
                Assert.Equal(new[] { 10.5f, 5.5f }, new[] { p.PointX, p.PointY });
                Assert.Equal(Temp(10, 5, 2), p.Tempobj.AvgTemp, 2);
                Assert.Equal(Temp(31, 23, 2), still.IRImageLibrary.RectMaxTemp, 2);
                still.CloseImage();
            }
        }
    }
}
