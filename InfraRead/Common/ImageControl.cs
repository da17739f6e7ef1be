/*
 * A bindable list entry: each setter stores the value and raises PropertyChanged with that
 * property's name, so WPF bindings to Ico, FileName, Path or Index refresh when code assigns them.
 * The event fires even when the new value equals the old one.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace TelmeRa
{
    /// <summary>
    /// One entry of a file or report list: thumbnail, file name, path and 1-based index.
    /// </summary>
    public class ImageControl : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private ImageSource ico;
        private string fileName;
        private string path;
        private int index;

        public ImageSource Ico
        {
            get { return ico; }
            set { ico = value; OnPropertyChanged("Ico"); }
        }

        public string FileName
        {
            get { return fileName; }
            set { fileName = value; OnPropertyChanged("FileName"); }
        }

        public string Path
        {
            get { return path; }
            set { path = value; OnPropertyChanged("Path"); }
        }

        public int Index
        {
            get { return index; }
            set { index = value; OnPropertyChanged("Index"); }
        }

        private void OnPropertyChanged(string name)
        {
            // The null-conditional call skips raising when nothing has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
