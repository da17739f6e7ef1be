namespace IRMeterLibrary
{
    /// <summary>
    /// 快速傅里叶变换
    /// </summary>
    public class FastFourierTransform
    {
    }
}
