// Stand-in for the camera maker's native temperature library (the older entry points behind FPGAFuntionClass).
// Irimage_data only reaches these when OldLibType is set, which nobody does; they share the files, parameters and
// formula of FPGAFuntionClass966 (see the comment at the top of FPGAFuntionClass966.cs: Temp_Tab_t.temp in tenths
// of a degree C, radiometric emissivity/reflected correction on T^4 in Kelvin, offset added, Dist in metres).
// The body-temperature map (IR_USERDAT) is not supported: setImageMap answers false, so getIrMapTemp/CloseIrMap stay off.
namespace IRMeterLibrary
{
    public static class FPGAFuntionClass
    {
        public static uint FPGA_open(string file)
        {
            return FPGAFuntionClass966.FPGA_open(file);
        }

        public static int FPGA_close(uint handle)
        {
            return FPGAFuntionClass966.FPGA_close(handle);
        }

        public static bool setImageMap(uint handle, byte[] map, int length)
        {
            return false;
        }

        public static float getIrMapTemp(uint handle, float ad)
        {
            IR160struct._IR_Para_Setup p = FPGAFuntionClass966.getIRParaSetup(handle);//no map: the plain temperature of the AD
            return FPGAFuntionClass966.CalculateGetSpotTemp(handle, (int)ad, p.Emiss, p.Dist, p.Offset, p.Env, p.Humid, p.Reflec);
        }

        public static void CloseIrMap(uint handle)
        {
        }

        public static IR160struct._IR_Para_Setup getIRParaSetup(uint handle)
        {
            return FPGAFuntionClass966.getIRParaSetup(handle);
        }

        public static void setIRParaSetup(uint handle, IR160struct._IR_Para_Setup para)
        {
            FPGAFuntionClass966.setIRParaSetup(handle, para);
        }

        public static float getSpotTemp_para(uint handle, int ad, float emiss, float dist, float offset, float env, float humid, float reflec)
        {
            return FPGAFuntionClass966.CalculateGetSpotTemp(handle, ad, emiss, dist, offset, env, humid, reflec);
        }

        public static int getAD(uint handle, float temp)
        {
            return FPGAFuntionClass966.getAD(handle, temp);
        }

        public static int saveas(uint handle, string file, byte[] jpeg, int jpegLen, byte[] user, int userLen)
        {
            return FPGAFuntionClass966.saveas(handle, file, jpeg, jpegLen, user, userLen);
        }
    }
}
