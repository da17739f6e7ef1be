/*
 * Drives the two IR image controls through their own event handlers in a shown 320 x 240 form and
 * checks what they measure, draw, save and play against the temperatures TestFiles gives each IR
 * pixel and frame. Host shows a control, Open loads a .hir, and Drag, Key and Raise call the
 * protected OnMouse and OnKeyDown overrides by reflection, so control pixel (px, py) lands on IR
 * (px / 10, py / 10): a click at (105, 55) becomes the spot (10.5, 5.5). Differs and Near compare
 * rendered bitmaps, Pump runs the message loop until a condition holds, and the video tests
 * collect shown frames through events into lists locked on each access.
 */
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
        /// <summary>
        /// xUnit builds a new instance for each test, so each test writes its .hir and .vir files
        /// into a directory of its own.
        /// </summary>
        private readonly string dir = TestFiles.NewDir();

        /// <summary>
        /// The expected temperature of IR pixel (x, y) in a frame: the raw value TestFiles.Ad gives
        /// for it, converted by TestFiles.TableTemp; readings in these tests are compared with it
        /// to two decimals.
        /// </summary>
        private static double Temp(int x, int y, int frame = 0)
        {
            return TestFiles.TableTemp(TestFiles.Ad(x, y, frame));
        }

        /// <summary>
        /// Position and size are set before the control joins the form, whose client area is the
        /// same 320 x 240, so the control fills it and the 10-pixel-per-IR-pixel scale holds.
        /// DoEvents lets the pending show, layout and paint messages run before the test reads
        /// anything; the caller disposes the form, and with it the control.
        /// </summary>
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
            // A failed load fails the test here rather than leaving later assertions to read an
            // empty control; DoEvents then lets the repaint the load causes happen.
            Assert.True(box.OpenImage(path));
            Application.DoEvents();
            return box;
        }

        private static void Raise(Control c, string method, EventArgs e)
        {
            // Looks the handler up on Control by name and by the exact runtime type of e, so a
            // KeyEventArgs finds OnKeyDown(KeyEventArgs); invoking through the base-class
            // MethodInfo still dispatches to the control's override.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(c, new object[] { e });
        }

        private static MouseEventArgs Left(int x, int y)
        {
            // One click and no wheel delta; the same arguments serve for down, move and up.
            return new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
        }

        /// <summary>Presses the left button at (x1, y1), moves to (x2, y2) and releases (control pixels).</summary>
        private static void Drag(Control c, int x1, int y1, int x2, int y2)
        {
            // With equal start and end points this is a click, used to place a spot or select an
            // object; the single move event means the control sees the whole drag as one step.
            Raise(c, "OnMouseDown", Left(x1, y1));
            Raise(c, "OnMouseMove", Left(x2, y2));
            Raise(c, "OnMouseUp", Left(x2, y2));
        }

        private static void Key(Control c, Keys key)
        {
            // Modifiers travel in the same value, so Keys.Right | Keys.Shift reaches OnKeyDown as
            // a shifted arrow.
            Raise(c, "OnKeyDown", new KeyEventArgs(key));
        }

        private static bool Differs(Bitmap a, Bitmap b, int cx, int cy)
        {
            // Checks the 13 x 13 square centred on (cx, cy); GetPixel throws outside the bitmap,
            // so callers keep the centre at least 6 pixels from each edge, as (310, 230) gives x
            // 304 to 316 and y 224 to 236 inside 320 x 240.
            for (int y = cy - 6; y <= cy + 6; y++)
                for (int x = cx - 6; x <= cx + 6; x++)
                    if (a.GetPixel(x, y) != b.GetPixel(x, y))
                        return true;
            return false;
        }

        /// <summary>Calls a protected member of the control: the unit conversions it labels with.</summary>
        private static object Call(Control c, string method, params object[] args)
        {
            // Looks the method up by name alone on the control's runtime type, so protected
            // members of base classes are found, while an overloaded name would make GetMethod
            // throw AmbiguousMatchException.
            return c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, args);
        }

        private static bool Near(Color a, Color b, int tolerance = 6)
        {
            // Alpha is ignored and each of red, green and blue may be off by up to tolerance, room
            // for rounding in scaling and blending.
            return Math.Abs(a.R - b.R) <= tolerance && Math.Abs(a.G - b.G) <= tolerance && Math.Abs(a.B - b.B) <= tolerance;
        }

        /// <summary>A video control of a .vir: frames gets the index of each frame shown and times its time; stopped[0] turns true when playing ends.</summary>
        private static IRVideoPictureBox Video(string path, List<long> frames, List<DateTime> times, bool[] stopped)
        {
            // The handlers are attached here, before the caller starts playing with
            // InitVideoControl, so even the first frame shown is recorded; times shares the lock
            // on frames, so the two lists grow together.
            IRVideoPictureBox box = new IRVideoPictureBox(IRVideoPictureBox.VideoTypeEnum.File, path);
            box.IrVideoProgressUpdata += (f, time, count, index, length) => { lock (frames) { frames.Add(index); times.Add(DateTime.Now); } };
            // stopped is an array so the lambda can set an element that the caller then polls.
            box.IrVideoStopEnvnt += f => stopped[0] = true;
            return box;
        }

        private static void Pump(Func<bool> done)
        {
            // Waits at most 20 seconds, pumping messages every 10 ms so events raised on the UI
            // thread are dispatched meanwhile; the final assertion turns a timeout into a test
            // failure instead of a hang.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Draws one spot, line, rectangle and point pair with the mouse and checks each lands at
        /// control pixel / 10 and reads the extremes of the pixels it covers; in these assertions
        /// temperature rises with x and y, so a rectangle's maximum is its bottom-right pixel and
        /// its minimum its top-left.
        /// </summary>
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
                // A click in point mode: (105, 55) / 10 gives the spot (10.5, 5.5) on IR pixel
                // (10, 5).
                Drag(box, 105, 55, 105, 55);
                box.DrawMode = IRObjType.Line;
                // From (25, 25) to (205, 25): the line runs along IR row 2 from x 2.5 to x 20.5.
                Drag(box, 25, 25, 205, 25);
                box.DrawMode = IRObjType.Rect;
                Drag(box, 45, 105, 155, 205);
                box.DrawMode = IRObjType.PointToPoint;
                Drag(box, 55, 165, 255, 215);
                // After a drawing DrawMode is back at None, which is why the test sets the mode
                // again before each object.
                Assert.Equal(IRObjType.None, box.DrawMode);
                Assert.Equal(4, drawn.Count);

                IRPointObj p = Assert.Single(box.ListPoint);
                Assert.Equal(new PointF(10.5f, 5.5f), new PointF(p.PointX, p.PointY));
                // A spot reads the temperature of the IR pixel it lies on, the integer part of
                // (10.5, 5.5).
                Assert.Equal(Temp(10, 5), p.Tempobj.AvgTemp, 2);

                IRLineObj l = Assert.Single(box.ListLine);
                Assert.Equal(new[] { 2.5f, 2.5f, 20.5f, 2.5f }, new[] { l.StartX, l.StartY, l.EndX, l.EndY });
                Assert.Equal(Temp(20, 2), l.Tempobj.MaxTemp, 2);
                Assert.Equal(Temp(2, 2), l.Tempobj.MinTemp, 2);

                IRRectObj r = Assert.Single(box.ListRect);
                Assert.Equal(new[] { 4.5f, 10.5f, 15.5f, 20.5f }, new[] { r.Left, r.Top, r.Right, r.Bottom });
                Assert.Equal(Temp(15, 20), r.Tempobj.MaxTemp, 2);
                Assert.Equal(Temp(4, 10), r.Tempobj.MinTemp, 2);
                // The expected average is the temperature of the mean raw value of the two corner
                // pixels, not the mean of their temperatures.
                Assert.Equal(TestFiles.TableTemp((TestFiles.Ad(4, 10) + TestFiles.Ad(15, 20)) / 2), r.Tempobj.AvgTemp, 2);
                // MaxTempPoint is given in the object's half-pixel coordinates, here its
                // bottom-right corner (15.5, 20.5).
                Assert.Equal(new PointF(15.5f, 20.5f), r.Tempobj.MaxTempPoint);

                IRPointToPointObj d = Assert.Single(box.ListPointToPoint);
                // (55, 165) to (255, 215) gives (5.5, 16.5) to (25.5, 21.5); the pair reads its
                // maximum at its second point and its minimum at its first.
                Assert.Equal(new[] { 5.5f, 16.5f, 25.5f, 21.5f }, new[] { d.StartX, d.StartY, d.EndX, d.EndY });
                Assert.Equal(Temp(25, 21), d.Tempobj.MaxTemp, 2);
                Assert.Equal(Temp(5, 16), d.Tempobj.MinTemp, 2);

                // each object is painted where it was drawn: spot, line end, rectangle corner, both points of the pair
                Bitmap after = box.GetIRDrawImage();
                // Control pixels of the spot, the line's end, the rectangle's bottom-right corner
                // and the pair's two points; before was captured ahead of any drawing.
                foreach (Point at in new[] { new Point(105, 55), new Point(205, 25), new Point(155, 205), new Point(55, 165), new Point(255, 215) })
                    Assert.True(Differs(before, after, at.X, at.Y), "nothing drawn at " + at);
                // (290, 90) is IR pixel (29, 9), away from every object, so the image must be
                // unchanged there.
                Assert.False(Differs(before, after, 290, 90));

                box.DrawMode = IRObjType.PointToPoint;            // a level pair is labelled below its line too
                // Both points lie on control row 135, IR row 13.5; the label is looked for at
                // (130, 150), 15 pixels below the line, comparing against the image holding the
                // first four objects.
                Drag(box, 55, 135, 255, 135);
                Assert.True(Differs(after, box.GetIRDrawImage(), 130, 150), "no label under a level pair");
            }
        }

        /// <summary>
        /// Covers editing a rectangle drawn from (4.5, 4.5) to (12.5, 10.5): a drag inside moves
        /// it, a drag from its bottom-right corner resizes it, a double-click toggles its lock,
        /// arrows nudge it and Delete removes it, with moves and deletions counted through
        /// onDrawMoveObj and onDrawDeleteObj.
        /// </summary>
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
                // Reads the live edges each time it is called, so later assertions see every
                // change made to r.
                Func<float[]> at = () => new[] { r.Left, r.Top, r.Right, r.Bottom };
                Assert.Equal(new[] { 4.5f, 4.5f, 12.5f, 10.5f }, at());

                Drag(box, 85, 75, 115, 95);                       // grab inside: move by (3, 2)
                Assert.Same(r, box.ClickObj);
                // Both corners shift by the same (3, 2): 4.5 + 3 = 7.5, 4.5 + 2 = 6.5, 12.5 + 3 =
                // 15.5 and 10.5 + 2 = 12.5.
                Assert.Equal(new[] { 7.5f, 6.5f, 15.5f, 12.5f }, at());
                // The maximum follows the bottom-right corner, now on pixel (15, 12).
                Assert.Equal(Temp(15, 12), r.Tempobj.MaxTemp, 2);
                Drag(box, 155, 125, 205, 165);                    // grab the bottom-right corner: resize
                // The grab point (155, 125) is the corner (15.5, 12.5); only Right and Bottom
                // follow the 50 x 40 pixel drag, to 20.5 and 16.5, while Left and Top stay.
                Assert.Equal(new[] { 7.5f, 6.5f, 20.5f, 16.5f }, at());
                Assert.Equal(Temp(20, 16), r.Tempobj.MaxTemp, 2);

                // Down, double-click and up in the order the platform raises them for a second
                // click; (105, 95) is inside the rectangle.
                Raise(box, "OnMouseDown", Left(105, 95));         // double-click locks
                Raise(box, "OnMouseDoubleClick", Left(105, 95));
                Raise(box, "OnMouseUp", Left(105, 95));
                Assert.True(r.Islock);
                // A drag of (4, 2) IR pixels on the locked rectangle, which must leave it where it
                // was.
                Drag(box, 105, 95, 145, 115);
                Assert.Equal(new[] { 7.5f, 6.5f, 20.5f, 16.5f }, at());
                Raise(box, "OnMouseDown", Left(105, 95));         // and unlocks
                Raise(box, "OnMouseDoubleClick", Left(105, 95));
                Raise(box, "OnMouseUp", Left(105, 95));
                Assert.False(r.Islock);

                // Right moves 1 pixel and Shift+Right 10, so Left and Right grow by 11 (7.5 to
                // 18.5, 20.5 to 31.5); Up lowers Top and Bottom by 1 (6.5 to 5.5, 16.5 to 15.5).
                // The right edge ends at 31.5, still on the 32-pixel-wide image.
                Key(box, Keys.Right);
                Key(box, Keys.Right | Keys.Shift);
                Key(box, Keys.Up);
                Assert.Equal(new[] { 18.5f, 5.5f, 31.5f, 15.5f }, at());
                Assert.Equal(Temp(31, 15), r.Tempobj.MaxTemp, 2);
                Assert.Equal(5, moved);

                Key(box, Keys.Delete);
                Assert.Empty(box.ListRect);
                Assert.Equal(1, deleted);
                Key(box, Keys.Delete);                            // the deleted object is no longer selected
                Key(box, Keys.Left);
                // Neither the second Delete nor Left found an object, so the counts stay at 5 and
                // 1.
                Assert.Equal(new[] { 5, 1 }, new[] { moved, deleted });

                box.DrawMode = IRObjType.Rect;                    // Clear (ClearAllObj) drops the selection with the objects
                Drag(box, 45, 45, 125, 105);
                // A click inside the new rectangle selects it, so ClearAllObj has a selection to
                // drop.
                Drag(box, 85, 75, 85, 75);
                Assert.NotNull(box.ClickObj);
                box.ClearAllObj();
                moved = deleted = 0;
                // With the selection gone these keys must touch nothing, leaving both freshly
                // reset counts at 0.
                Key(box, Keys.Left);
                Key(box, Keys.Delete);
                Assert.Equal(new[] { 0, 0 }, new[] { moved, deleted });
            }
        }

        /// <summary>
        /// Saves four drawn objects, a line lock and a palette into a.hir, reopens the file in a
        /// new control and checks each comes back at its place with its lock state and reading;
        /// then checks that a stored spot with no humidity takes the image's.
        /// </summary>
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
                string nowhere = Path.Combine(dir, "none", "a.hir");      // a failed save is not taken for done
                // The directory named none does not exist, so the save must report false.
                Assert.False(box.SaveImage(nowhere));
                Assert.False(box.SaveImage(nowhere));
                // (105, 25) is IR (10.5, 2.5), on the line from (2.5, 2.5) to (20.5, 2.5).
                Raise(box, "OnMouseDown", Left(105, 25));        // lock the line
                Raise(box, "OnMouseDoubleClick", Left(105, 25));
                Raise(box, "OnMouseUp", Left(105, 25));
                box.ColorType = 3;
                // Without a path the save goes back to the file that was opened, which the second
                // control then reads.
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

                // A user block holding one spot at (10.5, 5.5) with only Eess set, serialised by
                // UserObjToBytes and written into b.hir, so the spot's humidity is left at its
                // default.
                var noHumidity = new IRMeterLibrary.IRObject.ReadUserIRObject { PointListData = new List<IRMeterLibrary.IRObject.IR_Point_Struct> { new IRMeterLibrary.IRObject.IR_Point_Struct { PointX = 10.5f, PointY = 5.5f, Eess = 100 } } };
                Open(again, TestFiles.WriteHir(Path.Combine(dir, "b.hir"), IRMeterLibrary.IRObject.IR_UserData_tools.UserObjToBytes(noHumidity)));
                Assert.Equal(50, Assert.Single(again.ListPoint).Tempobj.Humid, 2);   // the image's humidity, in %
                again.CloseImage();
            }
        }

        /// <summary>
        /// Shift+Left on a selected rectangle near the image top moves it a full 10 pixels left and
        /// leaves its vertical position alone.
        /// </summary>
        [Fact]
        public void ShiftLeftMovesARectangleAtTheTopTenPixelsLeft()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                box.DrawMode = IRObjType.Rect;
                // (155, 15) to (255, 45) gives (15.5, 1.5) to (25.5, 4.5), a rectangle three
                // pixels tall on IR rows 1 to 4.
                Drag(box, 155, 15, 255, 45);
                IRRectObj r = Assert.Single(box.ListRect);
                Drag(box, 205, 35, 205, 35);                      // select it
                Key(box, Keys.Left | Keys.Shift);                 // its bottom (4.5) is nearer the top than 10 px
                // Left 15.5 - 10 = 5.5 and Right 25.5 - 10 = 15.5; Top and Bottom keep 1.5 and
                // 4.5, and the maximum moves to pixel (15, 4).
                Assert.Equal(new[] { 5.5f, 1.5f, 15.5f, 4.5f }, new[] { r.Left, r.Top, r.Right, r.Bottom });
                Assert.Equal(Temp(15, 4), r.Tempobj.MaxTemp, 2);
            }
        }

        /// <summary>
        /// Checks the unit conversion and label text for °F, K and °C, then that changing one
        /// spot's emissivity re-reads that spot alone.
        /// </summary>
        [Fact]
        public void UnitsChangeTheLabelsAndAnObjectsOwnEmissivityChangesItAlone()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                // Called before any object exists or is selected; the test only needs it to return
                // without throwing.
                box.setClickObjParameter(0.5f);                   // nothing clicked: nothing to change
                box.DrawMode = IRObjType.Point;
                Drag(box, 105, 55, 105, 55);
                box.DrawMode = IRObjType.Point;
                Drag(box, 255, 185, 255, 185);
                // ListPoint keeps drawing order: index 0 is the spot on (10, 5) and index 1 the
                // one on (25, 18).
                IRPointObj cold = box.ListPoint[0], hot = box.ListPoint[1];
                float t = hot.Tempobj.AvgTemp;
                Assert.Equal(Temp(25, 18), t, 2);
                // For a reading t, F = 1.8 t + 32 and K = t + 273.15; at 30 °C that is 86 °F and
                // 303.15 K. Celsius comes last so the control is back on it afterwards.
                foreach (var unit in new (TempType type, double value, string suffix)[] { (TempType.F, t * 1.8 + 32, "°F"), (TempType.K, t + 273.15, "K"), (TempType.C, t, "°C") })
                {
                    box.IrTempType = unit.type;
                    float value = (float)Call(box, "Temp2TempUnit", t);
                    Assert.Equal(unit.value, value, 2);
                    // The label is the converted value with one decimal followed by the unit's
                    // suffix, as in 86.0°F.
                    Assert.Equal(value.ToString("F1") + unit.suffix, (string)Call(box, "tempToString", t));
                }

                // Every parameter but emissivity is passed back from the spot's own Tempobj, so
                // only emissivity changes, to 0.5.
                box.setObjParameter(hot, 0.5f, hot.Tempobj.Dist, hot.Tempobj.Offset, hot.Tempobj.Env, hot.Tempobj.Humid, hot.Tempobj.Reflec);
                // The expected reading is the library's own spot calculation for pixel (25, 18)
                // with emissivity 0.5 and the fixed remaining arguments; at half the emissivity it
                // must lie more than 5 degrees above t.
                Assert.Equal(box.IRImageLibrary.getSpotTemp_para(new Point(25, 18), 0.5f, 2, 0, 20, 0.5f, 20), hot.Tempobj.AvgTemp, 2);
                Assert.True(hot.Tempobj.AvgTemp > t + 5);
                // The other spot keeps its reading at the image's parameters.
                Assert.Equal(Temp(10, 5), cold.Tempobj.AvgTemp, 2);
            }
        }

        /// <summary>
        /// Checks that the image-wide extremes sit at (31, 23) and (0, 0), that the maximum and
        /// minimum markers are painted there, and that a mouse move with no button stores that
        /// pixel's reading in the control's mouseTemp.
        /// </summary>
        [Fact]
        public void MaxMinMarkersSitOnTheHottestAndColdestPixelsAndTheMouseReadsItsPixel()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                RectMaxMinObj m = box.ImageRectMaxMinObj;
                Assert.Equal(new Point(31, 23), m.MaxTempPoint);
                Assert.Equal(Temp(31, 23), m.MaxTemp, 2);
                Assert.Equal(new Point(0, 0), m.MinTempPoint);
                Assert.Equal(Temp(0, 0), m.MinTemp, 2);
                Bitmap plain = box.GetIRDrawImage();
                box.ShowRectMaxTemp = true;
                box.ShowRectMinTemp = true;
                Bitmap marked = box.GetIRDrawImage();
                // (310, 230) is the centre of IR pixel (31, 23) and (6, 6) lies on pixel (0, 0);
                // the middle (160, 120) must stay unmarked.
                Assert.True(Differs(plain, marked, 310, 230));
                Assert.True(Differs(plain, marked, 6, 6));
                Assert.False(Differs(plain, marked, 160, 120));

                // (255, 185) is IR pixel (25, 18); with no button pressed nothing is drawn or
                // moved.
                Raise(box, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 255, 185, 0));
                // mouseTemp is a private field of BaseEditView, read by reflection; its label has
                // one decimal and °C, the unit the control starts in.
                ShowTempObj mouse = (ShowTempObj)typeof(BaseEditView).GetField("mouseTemp", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
                Assert.Equal(Temp(25, 18).ToString("F1") + "°C", mouse.MouseTemp);
            }
        }

        /// <summary>
        /// Sets the image emissivity from 1 to 0.5 and checks the setting reads back, the image
        /// extremes are recomputed with it and a spot drawn afterwards uses it.
        /// </summary>
        [Fact]
        public void ImageParametersComeBackAndRuleTheImageReadingsAndNewObjects()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                IR160struct._IR_Para_Setup para = box.getIrImageParameter();
                Assert.Equal(1f, para.Emiss, 3);
                para.Emiss = 0.5f;
                box.setIrImageParameter(para);
                Assert.Equal(para, box.getIrImageParameter());
                // The library's spot reading at pixel (x, y) with emissivity 0.5 and the same
                // fixed remaining arguments as in the emissivity test.
                Func<int, int, float> at = (x, y) => box.IRImageLibrary.getSpotTemp_para(new Point(x, y), 0.5f, 2, 0, 20, 0.5f, 20);
                Assert.Equal(at(31, 23), box.ImageRectMaxMinObj.MaxTemp, 2);
                Assert.Equal(at(0, 0), box.ImageRectMaxMinObj.MinTemp, 2);
                // At half the emissivity the hottest pixel must read more than 5 degrees above its
                // table temperature, so the change is visible.
                Assert.True(at(31, 23) > Temp(31, 23) + 5);
                box.DrawMode = IRObjType.Point;
                Drag(box, 255, 185, 255, 185);
                Assert.Equal(at(25, 18), Assert.Single(box.ListPoint).Tempobj.AvgTemp, 2);
            }
        }

        /// <summary>
        /// Checks the show types against a .hir whose visible image is plain blue: IR, the visible
        /// image alone, IR blended over it, and picture in picture.
        /// </summary>
        [Fact]
        public void VisibleFusionAndPipShowTheVisibleImage()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "v.hir"), visible: Color.Blue));
                // Switches the show type, renders and samples one control pixel.
                Func<int, int, int, Color> shown = (type, x, y) => { box.ImageShowType = type; return box.GetIRDrawImage().GetPixel(x, y); };
                Color ir = shown((int)ImageType.IR, 105, 55);
                Assert.True(Near(Color.Blue, shown((int)ImageType.VISIBLE, 105, 55)));
                box.IrTransparency = 100;                          // IR over the visible image at 100 / 255
                Color fused = shown((int)ImageType.SYNTHESIS, 105, 55);
                // Each channel is IR × 100 / 255 plus blue × 155 / 255; blue has 0 red and green
                // and 255 blue, hence the 255 × 155 term in the blue channel only.
                Assert.True(Near(Color.FromArgb(ir.R * 100 / 255, ir.G * 100 / 255, (ir.B * 100 + 255 * 155) / 255), fused), fused.ToString());
                Assert.True(Near(Color.Blue, shown((int)ImageType.PIP, 20, 20)));    // outside the middle 60 %: visible
                // The middle 60 % of 320 x 240 spans x 64 to 256 and y 48 to 192, so the centre
                // (160, 120) shows IR rather than blue.
                Assert.False(Near(Color.Blue, shown((int)ImageType.PIP, 160, 120)));
            }
        }

        /// <summary>
        /// Rotates the image right, then left twice, checks two pixels of known palette colour land
        /// where each rotation puts them, and checks the spot keeps its image coordinates and is
        /// picked at its rotated place.
        /// </summary>
        [Fact]
        public void RotatingTurnsTheImageAndKeepsEachObjectOnItsPixel()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                box.IRImageLibrary.SetLevel_Span((float)Temp(12, 0), (float)Temp(20, 0));   // (3, 2) and around it at palette 0, (25, 12) at 255
                Application.DoEvents();
                box.DrawMode = IRObjType.Point;
                Drag(box, 105, 55, 105, 55);
                IRPointObj p = Assert.Single(box.ListPoint);
                // The palette's first and last entries, the colours the level and span give pixels
                // (3, 2) and (25, 12).
                int[,] iron = Colordata.getColorData(0);
                Color cold = Color.FromArgb(iron[0, 0], iron[0, 1], iron[0, 2]), hot = Color.FromArgb(iron[255, 0], iron[255, 1], iron[255, 2]);

                box.ImageRotateRight();                           // 90 degrees clockwise: 24 x 32 pixels of 7.5, from x = 70
                Bitmap right = box.GetIRDrawImage();
                // Turned to 24 x 32 pixels, the image fits the 240 control height at 240 / 32 =
                // 7.5 pixels each, 180 wide, centred from (320 - 180) / 2 = 70. Clockwise, IR (x,
                // y) goes to (70 + 7.5 (24 - y), 7.5 x): the centre (3.5, 2.5) of pixel (3, 2)
                // lands at (231, 26).
                Assert.True(Near(cold, right.GetPixel(70 + (int)((24 - 2.5) * 7.5), (int)(3.5 * 7.5))));
                Assert.True(Near(hot, right.GetPixel(70 + (int)((24 - 12.5) * 7.5), (int)(25.5 * 7.5))));
                // Two left turns from 90 degrees clockwise give 270: the centre of pixel (3, 2)
                // lands at (88, 213) and that of (25, 12) at (163, 48).
                box.ImageRotateLeft();
                box.ImageRotateLeft();                            // 270: (x, y) lands at (70 + 7.5 y, 7.5 (32 - x))
                Bitmap left = box.GetIRDrawImage();
                Assert.True(Near(cold, left.GetPixel(70 + (int)(2.5 * 7.5), (int)((32 - 3.5) * 7.5))));
                Assert.True(Near(hot, left.GetPixel(70 + (int)(12.5 * 7.5), (int)((32 - 25.5) * 7.5))));

                // Objects keep their unrotated image coordinates; only the drawing turns.
                Assert.Equal(new[] { 10.5f, 5.5f }, new[] { p.PointX, p.PointY });
                Assert.Equal(Temp(10, 5), p.Tempobj.AvgTemp, 2);
                // By the 270 degree mapping the spot (10.5, 5.5) is drawn at control (111, 161).
                Point spot = new Point(70 + (int)(5.5 * 7.5), (int)((32 - 10.5) * 7.5));
                Drag(box, spot.X, spot.Y, spot.X, spot.Y);        // a click where the spot now lies picks it
                Assert.Same(p, box.ClickObj);
            }
        }

        /// <summary>
        /// Fills one spot, one area and two lines of the camera parameter block and checks
        /// AddDeviceData turns them into objects reading the pixels they cover.
        /// </summary>
        [Fact]
        public void SpotsAreasAndLinesStoredByTheCameraAreImported()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                IR160struct.IR_Para_t para = box.IRImageLibrary.IR_Para;
                // Opened_Flag marks each entry this test imports; spot 0 sits on pixel (10, 5).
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
                // Camera areas come in on whole pixel numbers, unlike the half-pixel corners of
                // mouse-drawn rectangles.
                Assert.Equal(new[] { 3f, 4f, 12f, 9f }, new[] { r.Left, r.Top, r.Right, r.Bottom });
                Assert.Equal(Temp(12, 9), r.Tempobj.MaxTemp, 2);
                Assert.Equal(2, box.ListLine.Count);
                // Row 7 becomes a line across the full width, x 0 to 31, and column 20 one over
                // the full height, y 0 to 23; each reads its maximum at its far end.
                Assert.Equal(new[] { 0f, 7f, 31f, 7f }, new[] { box.ListLine[0].StartX, box.ListLine[0].StartY, box.ListLine[0].EndX, box.ListLine[0].EndY });
                Assert.Equal(Temp(31, 7), box.ListLine[0].Tempobj.MaxTemp, 2);
                Assert.Equal(new[] { 20f, 0f, 20f, 23f }, new[] { box.ListLine[1].StartX, box.ListLine[1].StartY, box.ListLine[1].EndX, box.ListLine[1].EndY });
                Assert.Equal(Temp(20, 23), box.ListLine[1].Tempobj.MaxTemp, 2);
                box.CloseImage();
            }
        }

        /// <summary>
        /// Checks that the level and span set on the library and the palette chosen by ColorType
        /// decide the colours drawn.
        /// </summary>
        [Fact]
        public void PaletteAndLevelSpanChangeTheDrawnImage()
        {
            IRPictureBoxLibrary box = new IRPictureBoxLibrary();
            using (Form form = Host(box))
            {
                Open(box, TestFiles.WriteHir(Path.Combine(dir, "a.hir")));
                // Samples the centre of IR pixel (x, y), at control pixel (10 x + 5, 10 y + 5).
                Func<int, int, Color> drawn = (x, y) => box.GetIRDrawImage().GetPixel(x * 10 + 5, y * 10 + 5);
                Func<int, int, Color> palette = (type, i) => Color.FromArgb(255, Colordata.getColorData(type)[i, 0], Colordata.getColorData(type)[i, 1], Colordata.getColorData(type)[i, 2]);
                // Before the level and span are set these pixels are not at the palette's ends, so
                // the later equalities show a change.
                Assert.NotEqual(palette(0, 255), drawn(25, 12));
                Assert.NotEqual(palette(0, 0), drawn(3, 2));

                // level/span from pixel (12, 0) to pixel (20, 0): (3, 2) and its neighbours lie below, (25, 12) and its neighbours above
                box.IRImageLibrary.SetLevel_Span((float)Temp(12, 0), (float)Temp(20, 0));
                Application.DoEvents();
                Assert.Equal(palette(0, 255), drawn(25, 12));
                Assert.Equal(palette(0, 0), drawn(3, 2));

                // The clipping stays, so the same pixels now show the ends of palette 2; the last
                // assertion makes sure the two palettes differ there, so the check proves the
                // switch.
                box.ColorType = 2;
                Application.DoEvents();
                Assert.Equal(palette(2, 255), drawn(25, 12));
                Assert.Equal(palette(2, 0), drawn(3, 2));
                Assert.NotEqual(palette(0, 255), palette(2, 255));
                box.CloseImage();
            }
        }

        /// <summary>
        /// Plays a 13-frame .vir to its end and checks each frame is shown once in order, twelve 32
        /// x 24 thumbnails arrive, and the last frame is left on screen.
        /// </summary>
        [Fact]
        public void VirPlaysEveryFrameAndDeliversTwelveThumbnails()
        {
            var frames = new List<long>();
            var thumbnails = new List<int>();
            long[] start = new long[2];
            bool[] stopped = new bool[1];
            // WriteVir gets 13 frames and 50; the start event must report 50 as fps and 13 as the
            // length.
            IRVideoPictureBox box = Video(TestFiles.WriteVir(Path.Combine(dir, "a.vir"), 13, 50), frames, new List<DateTime>(), stopped);
            using (Form form = Host(box))
            {
                box.IrVideoStartEnvnt += (f, fps, time, length) => { start[0] = fps; start[1] = length; };
                // Only bitmaps of the IR image size, 32 x 24, are counted as thumbnails.
                box.IrVideoThumbnailEnvnt += (f, index, length, bmp) => { lock (thumbnails) if (bmp.Size == new Size(32, 24)) thumbnails.Add(index); };
                Assert.True(box.InitVideoControl(IRVideoPictureBox.VideoTypeEnum.File));   // opening a .vir starts playing
                // Waits for both the end of playing and the twelfth thumbnail.
                Pump(() => stopped[0] && thumbnails.Count == 12);
                Assert.Equal(new long[] { 50, 13 }, start);
                Assert.Equal(new long[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12 }, frames);
                Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 }, thumbnails);
                Assert.Equal(13, box.VideoFrameCount);
                // After playing ends the readings are those of frame 12, the last.
                Assert.Equal(Temp(31, 23, 12), box.ImageRectMaxMinObj.MaxTemp, 2);
                Assert.Equal(Temp(0, 0, 12), box.ImageRectMaxMinObj.MinTemp, 2);
                box.CloseImage();
            }
        }

        /// <summary>
        /// Plays a 24-frame .vir, pauses it and checks that stepping, seeking, a fourfold speed
        /// setting, Stop and Play each show the expected frame next.
        /// </summary>
        [Fact]
        public void PauseStepSeekSpeedAndStopLandOnTheExpectedFrames()
        {
            var frames = new List<long>();
            var times = new List<DateTime>();
            bool[] stopped = new bool[1];
            IRVideoPictureBox box = Video(TestFiles.WriteVir(Path.Combine(dir, "a.vir"), 24, 20), frames, times, stopped);
            using (Form form = Host(box))
            {
                // Notes how many frames were shown, runs the action, waits for one more and
                // returns the first frame shown after it; the library's current reading at (31,
                // 23) must match that frame, so the picture and the reported index agree.
                Func<Action, long> step = act =>                  // the next frame shown after an action (its hottest pixel checked)
                {
                    int seen;
                    lock (frames) seen = frames.Count;
                    act();
                    Pump(() => { lock (frames) return frames.Count > seen; });
                    long shown;
                    lock (frames) shown = frames[seen];
                    Assert.Equal(Temp(31, 23, (int)shown), box.IRImageLibrary.getPointTemp(31, 23), 2);
                    return shown;
                };
                Assert.True(box.InitVideoControl(IRVideoPictureBox.VideoTypeEnum.File));
                Pump(() => { lock (frames) return frames.Count > 0; });
                // After Pause, 300 ms let a frame already under way land; k is the last frame by
                // then, and 200 ms more must show nothing new.
                box.Pause();
                Assert.False(box.isPlay());
                Thread.Sleep(300);
                long k;
                lock (frames) k = frames[frames.Count - 1];
                Thread.Sleep(200);
                lock (frames) Assert.Equal(k, frames[frames.Count - 1]);
                // Next and previous frame go one either side of k; seek and setPlayPosition go
                // straight to the given frame.
                Assert.Equal(k + 1, step(box.NextFrame));
                Assert.False(box.isPlay());                       // a step leaves it paused
                Assert.Equal(k, step(box.PreviousFrame));
                Assert.Equal(20, step(() => box.VideoFrameSeek(20)));
                Assert.Equal(0, step(() => box.setPlayPosition(0)));

                // At four times the 50 ms interval frames come about 200 ms apart; the check below
                // allows 150 to 1000 ms between the last two frames for timer and scheduling
                // jitter.
                box.IRImageLibrary.VideoSpeed = 4;                 // four times the 50 ms frame interval
                // Play continues from frame 0, where setPlayPosition left it, so frame 1 is next;
                // the empty action then just waits for frame 2.
                Assert.Equal(1, step(box.Play));
                Assert.True(box.isPlay());
                Assert.Equal(2, step(() => { }));
                lock (frames) Assert.InRange((times[times.Count - 1] - times[times.Count - 2]).TotalMilliseconds, 150, 1000);
                box.Stop();
                Pump(() => stopped[0]);
                Assert.False(box.isPlay());
                Assert.Equal(0, step(box.Play));                   // after Stop, Play starts again at the first frame
                box.CloseImage();
            }
        }

        /// <summary>
        /// Draws a spot on a .vir after it has played out, saves it into the video and as a .hir
        /// snapshot of the frame, and checks both reopen with the spot.
        /// </summary>
        [Fact]
        public void ObjectsDrawnOnAVideoComeBackFromItsSnapshotAndFromTheSavedVir()
        {
            string path = TestFiles.WriteVir(Path.Combine(dir, "a.vir"), 3, user: new byte[8]);
            string hir = Path.Combine(dir, "frame.hir");
            bool[] stopped = new bool[1];
            IRVideoPictureBox box = Video(path, new List<long>(), new List<DateTime>(), stopped);
            using (Form form = Host(box))
            {
                Assert.True(box.InitVideoControl(IRVideoPictureBox.VideoTypeEnum.File));
                // Playing stops on frame 2, the last, which the spot then reads.
                Pump(() => stopped[0]);
                Application.DoEvents();
                box.DrawMode = IRObjType.Point;
                Drag(box, 105, 55, 105, 55);
                Assert.Equal(Temp(10, 5, 2), Assert.Single(box.ListPoint).Tempobj.AvgTemp, 2);
                Assert.True(box.SaveImage());                     // into the .vir's own user block
                Assert.Equal(new[] { path }, Directory.GetFiles(dir));   // a .vir gets no .hir/.jpg twin
                // Writes the frame on screen, frame 2, with the spot into frame.hir.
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
                // The snapshot holds frame 2's data: its maximum is that frame's hottest pixel
                // (31, 23).
                Assert.Equal(Temp(31, 23, 2), still.IRImageLibrary.RectMaxTemp, 2);
                still.CloseImage();
            }
            IRVideoPictureBox video = new IRVideoPictureBox(IRVideoPictureBox.VideoTypeEnum.File, path);
            using (Form form = Host(video))
            {
                // Opening starts playing, yet the spot is there at once, read from the .vir
                // without waiting for a frame.
                Assert.True(video.InitVideoControl(IRVideoPictureBox.VideoTypeEnum.File));
                IRPointObj p = Assert.Single(video.ListPoint);
                Assert.Equal(new[] { 10.5f, 5.5f }, new[] { p.PointX, p.PointY });
                video.CloseImage();
            }
        }
    }
}
