using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using IRImageView;
using UVCService;
using Xunit;
using static IRImageView.IRVideoPictureBox;

namespace InfraRead.Tests
{
    /// <summary>
    /// The USB camera path (find the device, show its frames, record them) with the stand-in camera: IRCAMERA_VIR names a synthetic .vir whose frames it replays.
    /// </summary>
    [Collection("WinForms")]
    public class IRVideoCameraTests
    {
        private readonly string dir = TestFiles.NewDir();
        private Form form;
        private int frames;//camera frames the control has taken in

        private static double Temp(int x, int y, int frame)
        {
            return TestFiles.TableTemp(TestFiles.Ad(x, y, frame));
        }

        private static Form Host(Control box)
        {
            box.Size = new Size(320, 240);
            Form form = new Form { ClientSize = box.Size };
            form.Controls.Add(box);
            form.Show();
            return form;
        }

        private static void Pump(Func<bool> done)
        {
            // Gives up after 20 seconds and fails on the assert instead of hanging the run.
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>the live camera of a 3-frame .vir in a shown control</summary>
        private IRVideoPictureBox Camera()
        {
            // Set before the control is built, since device lookup reads this variable.
            Environment.SetEnvironmentVariable("IRCAMERA_VIR", TestFiles.WriteVir(Path.Combine(dir, "camera.vir"), 3));
            IRVideoPictureBox box = new IRVideoPictureBox(VideoTypeEnum.Camera, null);
            form = Host(box);
            // Counted with Interlocked because the event may fire off the test thread.
            box.IrRawEvent += () => Interlocked.Increment(ref frames);
            Assert.True(box.InitVideoControl(VideoTypeEnum.Camera));
            return box;
        }

        [Fact]
        public void CameraFramesShowInTheVideoControlWithTheirTemperatures()
        {
            IRVideoPictureBox box = Camera();
            Pump(() => frames >= 5);//more frames than the file holds: the camera loops
            // Pause, a short sleep and one more message pump let the shown frame's measurements
            // settle before they are read.
            box.Pause();
            Thread.Sleep(200);
            Application.DoEvents();
            // Frames differ by 10 AD, so the hottest pixel reads 45.0 C in frame 0 and 45.4 C in
            // frame 2, and the coldest reads -10 C and -9.8 C. 0.01 allows rounding.
            Assert.InRange(box.ImageRectMaxMinObj.MaxTemp, Temp(31, 23, 0) - 0.01, Temp(31, 23, 2) + 0.01);
            Assert.InRange(box.ImageRectMaxMinObj.MinTemp, Temp(0, 0, 0) - 0.01, Temp(0, 0, 2) + 0.01);
            box.CloseVideo();
            form.Dispose();

            USBCamTools camera = new USBCamTools(VideoMode.YUY2);   // closed and opened again, the camera sends again
            int sent = 0;
            camera.IrRawEvent += (s, bytes) => Interlocked.Increment(ref sent);
            camera.openDevice(0, out bool open);
            // open comes from the out argument; at least one frame must then arrive.
            Pump(() => open && sent > 0);
            camera.CloseInterfaces();
            int closed = sent;
            camera.openDevice(0, out open);
            // Needs at least two frames beyond the count at close, so the first session's frames
            // alone cannot satisfy it.
            Pump(() => open && sent > closed + 1);
            camera.CloseInterfaces();
        }

        [Fact]
        public void CameraRecordingReopensAsVirWithItsFrames()
        {
            IRVideoPictureBox box = Camera();
            Pump(() => frames >= 1);
            string record = Path.Combine(dir, "record.vir");
            box.StartRecording(record);
            int start = frames;
            Pump(() => frames >= start + 4);
            box.Pause();
            Thread.Sleep(200);
            // Read while paused and before StopRecording; frameCount is static.
            long recorded = IRVideoPictureBox.frameCount;
            box.StopRecording();
            box.CloseVideo();
            form.Dispose();
            // Four frames were pumped after recording began; the upper bound allows frames that
            // arrived before the pause took effect.
            Assert.InRange(recorded, 4, 10);

            IRVideoPictureBox video = new IRVideoPictureBox(VideoTypeEnum.File, record);
            using (Form host = Host(video))
            {
                bool stopped = false;
                video.IrVideoStopEnvnt += f => stopped = true;
                Assert.True(video.InitVideoControl(VideoTypeEnum.File));
                Pump(() => stopped);
                Application.DoEvents();
                // Playback must find exactly the frames counted during recording.
                Assert.Equal(recorded, video.VideoFrameCount);
                Assert.InRange(video.ImageRectMaxMinObj.MaxTemp, Temp(31, 23, 0) - 0.01, Temp(31, 23, 2) + 0.01);
                video.CloseImage();
            }
        }

        [Fact]
        public void FindeDeviceTellsWhetherACameraIsConnected()
        {
            Environment.SetEnvironmentVariable("IRCAMERA_VIR", null);
            Assert.Equal(-1, new USBCamTools(VideoMode.RGB565).FindeDevice());
            Environment.SetEnvironmentVariable("IRCAMERA_VIR", TestFiles.WriteVir(Path.Combine(dir, "camera.vir"), 1));
            Assert.Equal(0, new USBCamTools(VideoMode.RGB565).FindeDevice());
        }
    }
}
