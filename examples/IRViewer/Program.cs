/*
 * Shows one thermal image, .vir video or live camera named on the command line in a window. A
 * still file goes to an IRPictureBoxLibrary, while a .vir file or --camera builds an
 * IRVideoPictureBox that is also the view, so the shared toolbar and key handlers drive it too.
 * Still images get a Save button; videos get playback, Snapshot, and either Stop or Record. The
 * file or camera is opened once the form is shown and closed when the form closes.
 */
using System;
using System.IO;
using System.Windows.Forms;
using IRImageView;
using IRMeterLibrary;

namespace IRViewer
{
    /// <summary>
    /// A short host of the IRImageView controls:
    ///   IRViewer file.hir|file.jpg|file.vir
    ///   IRViewer --camera      (the camera stand-in replays the .vir named by IRCAMERA_VIR)
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            // With no argument or more than one, the usage line is printed and Main returns 1
            // before any window exists.
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: IRViewer <file.hir|file.jpg|file.vir> | IRViewer --camera");
                return 1;
            }
            bool camera = args[0] == "--camera";
            // The extension test ignores case, so clip.VIR plays as video. Any other name goes to
            // the still view, where OpenImage decides whether it loads.
            bool video = camera || Path.GetExtension(args[0]).ToLowerInvariant() == ".vir";
            IRVideoPictureBox player = video ? new IRVideoPictureBox(camera ? IRVideoPictureBox.VideoTypeEnum.Camera : IRVideoPictureBox.VideoTypeEnum.File, camera ? null : args[0]) : null;
            IRPictureBoxLibrary view = player ?? new IRPictureBoxLibrary();
            view.Dock = DockStyle.Fill;

            Form form = new Form { Text = "IRViewer - " + args[0], Width = 960, Height = 720, KeyPreview = true };
            ToolStrip bar = new ToolStrip();
            string[] modes = { "Select", "Point", "Line", "Rect", "PointToPoint" };
            for (int i = 0; i < modes.Length; i++)
            {
                // All iterations share the for variable, so it is copied into mode for each
                // lambda. Button i sets the IRObjType whose value is i, so the names must follow
                // the enum's order.
                IRObjType mode = (IRObjType)i;
                bar.Items.Add(modes[i], null, (s, e) => view.DrawMode = mode);
            }
            bar.Items.Add(new ToolStripSeparator());
            ToolStripComboBox palette = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, ToolTipText = "Palette", Width = 100 };
            palette.Items.AddRange(new object[] { "Iron", "Rainbow", "Grey", "Grey inverted", "Sepia", "Blue-Red", "Hot-Cold", "Feather" });
            // Palette and image-type entries map by index straight onto ColorType and
            // ImageShowType, so each list's order must match the values those properties take.
            palette.SelectedIndexChanged += (s, e) => view.ColorType = palette.SelectedIndex;
            bar.Items.Add(palette);
            ToolStripComboBox imageType = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList, ToolTipText = "Image type", Width = 70 };
            imageType.Items.AddRange(new object[] { "IR", "Visible", "Fusion", "PIP" });
            imageType.SelectedIndexChanged += (s, e) => view.ImageShowType = imageType.SelectedIndex;
            bar.Items.Add(imageType);
            bar.Items.Add("Rotate left", null, (s, e) => view.ImageRotateLeft());
            bar.Items.Add("Rotate right", null, (s, e) => view.ImageRotateRight());
            if (player == null)
            {
                bar.Items.Add("Save", null, (s, e) => form.Text = (view.SaveImage(args[0], false) ? "Saved " : "Not saved ") + args[0]);
            }
            else
            {
                bar.Items.Add(new ToolStripSeparator());
                bar.Items.Add("Play", null, (s, e) => player.Play());
                bar.Items.Add("Pause", null, (s, e) => player.Pause());
                if (!camera)
                    bar.Items.Add("Stop", null, (s, e) => player.Stop());
                else
                {
                    // CheckOnClick flips Checked on each click. One click starts recording into a
                    // time-stamped .vir in the working directory, and the next click stops it.
                    ToolStripButton record = new ToolStripButton("Record") { CheckOnClick = true };
                    record.CheckedChanged += (s, e) =>
                    {
                        if (record.Checked)
                            player.StartRecording("record_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".vir");
                        else
                            player.StopRecording();
                    };
                    bar.Items.Add(record);
                }
                bar.Items.Add("Snapshot", null, (s, e) =>
                {
                    string path = "snapshot_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".hir";
                    player.SaveVideoBmp(path, IRCustomerType.Default);
                    form.Text = "Saved " + Path.GetFullPath(path);
                });
            }

            // a PictureBox takes no keyboard focus: the host passes Delete and the arrows on (Shift = 10 px)
            form.KeyDown += (s, e) =>
            {
                int step = e.Shift ? 10 : 1;
                switch (e.KeyCode)
                {
                    case Keys.Delete: view.RemoveDrawObj(view.ClickObj); break;
                    case Keys.Left: view.updataSelectObjPos(-step, 0); break;
                    case Keys.Right: view.updataSelectObjPos(step, 0); break;
                    case Keys.Up: view.updataSelectObjPos(0, -step); break;
                    case Keys.Down: view.updataSelectObjPos(0, step); break;
                    // Other keys leave Handled false, so they still reach the focused toolbar
                    // control.
                    default: return;
                }
                e.Handled = true;
            };

            form.Controls.Add(view);
            form.Controls.Add(bar);
            form.Shown += (s, e) =>
            {
                // A failed open shows a message over the now visible form and closes it. Main
                // still returns 0 once Application.Run ends.
                bool opened = player != null ? player.InitVideoControl(player.VideoType) : view.OpenImage(args[0]);
                if (!opened)
                {
                    MessageBox.Show(form, "Cannot open " + args[0], "IRViewer");
                    form.Close();
                    return;
                }
                // Setting SelectedIndex fires the handlers above, which write the view's own
                // values back. A value outside a list's range makes this setter throw.
                palette.SelectedIndex = view.ColorType;
                imageType.SelectedIndex = view.ImageShowType;
            };
            form.FormClosing += (s, e) =>
            {
                // Only the live camera goes through CloseVideo. A .vir file, like a still image,
                // is closed with CloseImage.
                if (camera)
                    player.CloseVideo();
                else
                    view.CloseImage();
            };
            Application.Run(form);
            return 0;
        }
    }
}
