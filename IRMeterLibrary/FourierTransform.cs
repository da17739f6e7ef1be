namespace IRMeterLibrary
{
    /// <summary>
    /// 傅里叶变换
    /// </summary>
    public class FourierTransform
    {
    }
}
