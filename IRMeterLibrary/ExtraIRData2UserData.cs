/*
 * Builds the user measurement object from the extended parameter block of an image file. The
 * single static method walks the spot, line and area arrays of IR_Para_ext_t in that order and
 * keeps only entries whose Opened_Flag is 1. It copies their position and calculation settings
 * into new point, line and rectangle structs. It then packs the three lists, plus an empty
 * point-to-point list, into one ReadUserIRObject.
 */
using IRMeterLibrary.IRObject;
using System.Collections.Generic;

namespace IRMeterLibrary
{
    /// <summary>
    /// 转换IR_Para_ext中的数据到CIR_Header的用户数据
    /// </summary>
    public class ExtraIRData2UserData
    {
        public static ReadUserIRObject IRDataToUserObj(IR160struct.IR_Header_t IR_head, IR160struct.IR_Para_ext_t IR_Para_ext)
        {

            IR_UserBasic_Struct userBasic = new IR_UserBasic_Struct();

            List<IR_Line_Struct> lines = new List<IR_Line_Struct>();
            List<IR_Point_Struct> points = new List<IR_Point_Struct>();
            List<IR_Rect_Struct> rects = new List<IR_Rect_Struct>();
            List<IR_PointToPoint_Struct> pointToPoints = new List<IR_PointToPoint_Struct>();

            // Only Reserved is set on the basic block; its other fields keep their default values.
            userBasic.Reserved = 255;

            //点
            for (int i = 0; i < IR_Para_ext.Spot.Length; i++)
            {
                IR160struct.Spot_Para_ext_t tmpData = IR_Para_ext.Spot[i];
                // Any Opened_Flag other than 1 skips the entry, so closed slots in the fixed-size
                // array leave no gap in the output list.
                if (tmpData.Opened_Flag == 1)
                {
                    // Only spot modes 0 and 1 produce a point; an open spot with any other Mode is
                    // dropped.
                    switch (tmpData.Mode)
                    {
                        case 0:
                        case 1:
                            IR_Point_Struct Max_point = new IR_Point_Struct();
                            Max_point.Eess = tmpData.Emiss;
                            Max_point.PointX = tmpData.Posx;
                            Max_point.PointY = tmpData.Posy;
                            Max_point.Temp = tmpData.Temp;
                            Max_point.Dist = tmpData.Dist;
                            // Env and Ref_Temp are stored as tenths offset by 100: a stored 1250
                            // becomes 1250 / 10 - 100 = 25, and a stored 0 becomes -100. Lines and
                            // areas below use the same decoding.
                            Max_point.Env = tmpData.Env / 10f - 100f;
                            Max_point.humd = tmpData.Humid;
                            Max_point.Reflec = tmpData.Ref_Temp / 10f - 100f;
                            Max_point.Offset = tmpData.Offset_Temp;
                            Max_point.Lock = tmpData.Lock;
                            // IDs are numbered 1, 2, 3 in output order from the current list count
                            // rather than taken from the stored Id, so if only spots 0 and 2 are
                            // open they get IDs 1 and 2.
                            Max_point.ID = (ushort)(points.Count + 1);
                            points.Add(Max_point);
                            break;
                    }
                }
            }

            //线
            for (int i = 0; i < IR_Para_ext.Line.Length; i++)
            {
                IR160struct.Line_Para_ext_t tmpData = IR_Para_ext.Line[i];
                if (tmpData.Opened_Flag == 1)
                {
                    IR_Line_Struct LineInfo = new IR_Line_Struct();
                    LineInfo.Eess = tmpData.Emiss;
                    LineInfo.StartPointX = tmpData.Posx1;
                    LineInfo.StartPointY = tmpData.Posy1;
                    LineInfo.EndPointX = tmpData.Posx2;
                    LineInfo.EndPointY = tmpData.Posy2;
                    LineInfo.Dist = tmpData.Dist;
                    LineInfo.Env = tmpData.Env / 10f - 100f;
                    LineInfo.humd = tmpData.Humid;
                    LineInfo.Reflec = tmpData.Ref_Temp / 10f - 100f;
                    LineInfo.Offset = tmpData.Offset_Temp;
                    LineInfo.Lock = tmpData.Lock;
                    LineInfo.ID = (ushort)(lines.Count + 1);

                    // Every converted line shows its mark, minimum and maximum and hides the
                    // average, whatever the stored Max_Switch, Min_Switch and Averg_Switch hold.
                    LineInfo.ShowMark = 1;
                    LineInfo.ShowMin = 1;
                    LineInfo.ShowMax = 1;
                    LineInfo.ShowAvg = 0;
                    lines.Add(LineInfo);
                }
            }

            //区域
            for (int i = 0; i < IR_Para_ext.Area.Length; i++)
            {
                IR160struct.Area_Para_ext_t tmpData = IR_Para_ext.Area[i];
                if (tmpData.Opened_Flag == 1)
                {
                    IR_Rect_Struct RectInfo = new IR_Rect_Struct();
                    RectInfo.Eess = tmpData.Emiss;
                    // Posx1/Posy1 become the left-top and Posx2/Posy2 the right-bottom corner
                    // exactly as stored; the order is neither checked nor swapped.
                    RectInfo.Left = tmpData.Posx1;
                    RectInfo.Top = tmpData.Posy1;
                    RectInfo.Right = tmpData.Posx2;
                    RectInfo.Bottom = tmpData.Posy2;
                    RectInfo.Dist = tmpData.Dist;
                    RectInfo.Env = tmpData.Env / 10f - 100f;
                    RectInfo.humd = tmpData.Humid;
                    RectInfo.Reflec = tmpData.Ref_Temp / 10f - 100f;
                    RectInfo.Offset = tmpData.Offset_Temp;
                    RectInfo.Lock = tmpData.Lock;
                    RectInfo.ID = (ushort)(rects.Count + 1);

                    RectInfo.ShowMark = 1;
                    RectInfo.ShowMin = 1;
                    RectInfo.ShowMax = 1;
                    RectInfo.ShowAvg = 0;
                    rects.Add(RectInfo);
                }
            }

            ReadUserIRObject data = new ReadUserIRObject();
            data.IRBaseData = userBasic;
            data.PointListData = points;
            // No source array feeds point-to-point items, so this list is always empty.
            data.PointToPointListData = pointToPoints;
            data.LineListData = lines;
            data.RectListData = rects;
            return data;
        }
    }
}
