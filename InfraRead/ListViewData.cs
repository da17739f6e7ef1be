/*
 * Holds one row of the measurement object table as a bindable model. Every setter stores the value
 * and then raises PropertyChanged with the property's name, so bound views refresh. Temperatures
 * are stored as text that already includes the unit. Reflected temperature and distance are each
 * kept three ways: as a number, as a unit string and as report text. Humidity is kept as a number
 * and as report text.
 */
using System.ComponentModel;

namespace TelmeRa
{
    /// <summary>
    /// 测温对象列表的一行 (PageImg listView1, PageRpt2 对象表)
    /// </summary>
    public class ListViewData : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after every set, even when the new value equals the old one.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check makes a set without subscribers do nothing more. Each passed name must
        /// match its property name exactly, or bindings will not refresh.
        /// </summary>
        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Typed as object, so any value is accepted and callers must cast it back.
        /// </summary>
        private object irDrawObj;
        /// <summary>
        /// 列表对应的测温对象 (IRDrawBaseObj)
        /// </summary>
        public object IrDrawObj
        {
            get { return irDrawObj; }
            set { irDrawObj = value; OnPropertyChanged("IrDrawObj"); }
        }

        /// <summary>
        /// The object's key, as opposed to its display name.
        /// </summary>
        private int index;
        /// <summary>
        /// 对象 Key
        /// </summary>
        public int Index
        {
            get { return index; }
            set { index = value; OnPropertyChanged("Index"); }
        }

        private string name;
        /// <summary>
        /// 名称 P1/L1/R1/D1
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        }

        /// <summary>
        /// Stored as a plain int, so any value is accepted without a range check.
        /// </summary>
        private int type;
        /// <summary>
        /// 对象类型 (IRObjType)
        /// </summary>
        public int Type
        {
            get { return type; }
            set { type = value; OnPropertyChanged("Type"); }
        }

        /// <summary>
        /// AvgTemp, MaxTemp and MinTemp are preformatted strings, so changing the temperature unit
        /// means setting them again.
        /// </summary>
        private string avgTemp;
        /// <summary>
        /// 平均温 (带单位)
        /// </summary>
        public string AvgTemp
        {
            get { return avgTemp; }
            set { avgTemp = value; OnPropertyChanged("AvgTemp"); }
        }

        private string maxTemp;
        /// <summary>
        /// 最高温 (带单位)
        /// </summary>
        public string MaxTemp
        {
            get { return maxTemp; }
            set { maxTemp = value; OnPropertyChanged("MaxTemp"); }
        }

        private string minTemp;
        /// <summary>
        /// 最低温 (带单位)
        /// </summary>
        public string MinTemp
        {
            get { return minTemp; }
            set { minTemp = value; OnPropertyChanged("MinTemp"); }
        }

        /// <summary>
        /// No range is enforced on emissivity here.
        /// </summary>
        private float emis;
        /// <summary>
        /// 发射率
        /// </summary>
        public float Emis
        {
            get { return emis; }
            set { emis = value; OnPropertyChanged("Emis"); }
        }

        /// <summary>
        /// This number and RefTempUnit are separate fields; nothing here keeps them consistent with
        /// Show_RefTemp.
        /// </summary>
        private float refTemp;
        /// <summary>
        /// 反射温度 (显示单位)
        /// </summary>
        public float RefTemp
        {
            get { return refTemp; }
            set { refTemp = value; OnPropertyChanged("RefTemp"); }
        }

        private string refTempUnit;
        /// <summary>
        /// 反射温度单位
        /// </summary>
        public string RefTempUnit
        {
            get { return refTempUnit; }
            set { refTempUnit = value; OnPropertyChanged("RefTempUnit"); }
        }

        private string show_RefTemp;
        /// <summary>
        /// 反射温度文字 (报告)
        /// </summary>
        public string Show_RefTemp
        {
            get { return show_RefTemp; }
            set { show_RefTemp = value; OnPropertyChanged("Show_RefTemp"); }
        }

        /// <summary>
        /// DistNum, DistNumUnit and Distance follow the same split as the reflected temperature: a
        /// number, its unit and report text, each set on its own.
        /// </summary>
        private float distNum;
        /// <summary>
        /// 距离 (显示单位)
        /// </summary>
        public float DistNum
        {
            get { return distNum; }
            set { distNum = value; OnPropertyChanged("DistNum"); }
        }

        private string distNumUnit;
        /// <summary>
        /// 距离单位
        /// </summary>
        public string DistNumUnit
        {
            get { return distNumUnit; }
            set { distNumUnit = value; OnPropertyChanged("DistNumUnit"); }
        }

        private string distance;
        /// <summary>
        /// 距离文字 (报告)
        /// </summary>
        public string Distance
        {
            get { return distance; }
            set { distance = value; OnPropertyChanged("Distance"); }
        }

        /// <summary>
        /// Whole percent only. Hum holds the matching report text and is not derived from it.
        /// </summary>
        private int humNum;
        /// <summary>
        /// 湿度 %
        /// </summary>
        public int HumNum
        {
            get { return humNum; }
            set { humNum = value; OnPropertyChanged("HumNum"); }
        }

        private string hum;
        /// <summary>
        /// 湿度文字 (报告)
        /// </summary>
        public string Hum
        {
            get { return hum; }
            set { hum = value; OnPropertyChanged("Hum"); }
        }
    }
}
