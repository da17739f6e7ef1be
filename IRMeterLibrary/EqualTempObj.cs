/*
 * Holds the settings of one isotherm band: an enable switch, two temperature limits with their AD
 * counterparts, a display color and an Above, Less or Between mode. The setters of Enable, Temp1,
 * Temp2, Color and Mode raise isUpdata. Reading any of those same properties lowers it again, so
 * the flag reports a change only until the next read of one of them. Temp1AD, Temp2AD and Index
 * never touch the flag.
 */
using System;
using System.Drawing;

namespace IRMeterLibrary
{
    /// <summary>
    /// 等温线对象区域
    /// </summary>
    public class EqualTempObj : ICloneable
    {

        /// <summary>
        /// 序号
        /// </summary>
        public int Index { get; set; }
        /// <summary>
        /// 是否有更新
        /// </summary>
        public bool isUpdata { get; private set; }

        private bool enable = true;

        public bool Enable
        {
            get
            {
                // Every read clears the flag, so a caller polling isUpdata must check it before
                // reading any of these values; for example, after setting Temp1 = 30 and then
                // reading Color, isUpdata is already false.
                isUpdata = false;
                return enable;
            }
            set
            {
                enable = value;
                isUpdata = true;
            }
        }

        private float temp1;

        public float Temp1
        {
            get
            {
                isUpdata = false;
                return temp1;
            }
            set
            {
                temp1 = value;
                isUpdata = true;
            }
        }

        /// <summary>
        /// The two AD properties are plain storage, and setting them leaves isUpdata unchanged.
        /// </summary>
        private int temp1AD;

        /// <summary>
        /// 温度1的AD
        /// </summary>
        public int Temp1AD
        {
            get { return temp1AD; }
            set { temp1AD = value; }
        }

        private float temp2;

        public float Temp2
        {
            get
            {
                isUpdata = false;
                return temp2;
            }
            set
            {
                temp2 = value;
                isUpdata = true;
            }
        }

        private int temp2AD;

        /// <summary>
        /// 温度2的AD
        /// </summary>
        public int Temp2AD
        {
            get { return temp2AD; }
            set { temp2AD = value; }
        }

        private Color color;
        public Color Color
        {
            get
            {
                isUpdata = false;
                return color;
            }
            set
            {
                color = value;
                isUpdata = true;
            }
        }

        private EqualMode mode;


        public EqualMode Mode
        {
            get
            {
                isUpdata = false;
                return mode;
            }
            set
            {
                mode = value;
                isUpdata = true;
            }
        }

        public enum EqualMode
        {
            Above,
            Less,
            Between,
        }
        /// <summary>
        /// 克隆
        /// </summary>
        public Object Clone()
        {

            // The copy writes the backing fields directly instead of going through the setters.
            // The clone therefore starts with isUpdata false whatever the source's flag is, and
            // the source's flag is not cleared by the copying.
            EqualTempObj tempObj = new EqualTempObj();
            tempObj.color = this.color;
            tempObj.enable = this.enable;
            tempObj.mode = this.mode;
            tempObj.temp1 = this.temp1;
            tempObj.temp2 = this.temp2;
            tempObj.temp1AD = this.temp1AD;
            tempObj.temp2AD = this.temp2AD;
            tempObj.Index = this.Index;
            return tempObj;
        }
    }
}
