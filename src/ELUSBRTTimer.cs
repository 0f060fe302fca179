namespace ELUSBRT
{
    /// <summary>
    /// Type of the tray form's elusbrtTimerForm field, which nothing creates.
    /// </summary>
    public class ELUSBRTTimer
    {
    }
}
