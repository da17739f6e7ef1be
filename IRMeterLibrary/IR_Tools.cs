/*
 * Converts a Celsius temperature into the unit picked by an integer code and formats it with one
 * decimal and a unit suffix; any code other than 1 or 2 stays Celsius.
 */
namespace IRMeterLibrary
{
    /// <summary>
    /// 温度单位转换，unit: 0 摄氏度, 1 华氏度, 2 开尔文
    /// </summary>
    public static class IR_Tools
    {
        public static float Temp2TempUint(float temp, int unit)
        {
            switch (unit)
            {
                case 1:
                    return temp * 1.8f + 32f;
                case 2:
                    return temp + 273.15f;
                default:
                    return temp;
            }
        }

        public static string TempToString(float temp, int unit)
        {
            // Conversion runs before formatting, so 25 with unit 1 gives "77.0°F".
            string value = Temp2TempUint(temp, unit).ToString("F1");
            switch (unit)
            {
                case 1:
                    return value + "°F";
                case 2:
                    return value + "K";
                default:
                    return value + "°C";
            }
        }
    }
}
