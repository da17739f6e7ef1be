// Stand-in for the maker's meter protocol (Talk.CMD): builds the command frames written to the
// meter. The frame here is the stand-in's own: 0xA5, command code, 0x00, checksum (sum of the bytes before).
namespace Talk
{
    public static class CMD
    {
        public enum CMDType : byte
        {
            /// <summary>
            /// take a picture and send it
            /// </summary>
            CAMERAVALUE = 0x01,
        }

        public static byte[] GetMeterCMD(CMDType type)
        {
            byte[] frame = new byte[] { 0xA5, (byte)type, 0x00, 0x00 };
            frame[3] = (byte)(frame[0] + frame[1] + frame[2]);
            return frame;
        }
    }
}
