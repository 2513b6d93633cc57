/*
 * Key-press (SOS) alarms (PressKeyAlarmEntity), written in the background.
 */
namespace TorsaLin.DataProvider.Buffer
{
    /// <summary>
    /// 后台自动更新按键报警记录缓冲区
    /// </summary>
    public class PressKeyAlarmBuffer : DbEntityBuffer
    {
        private static PressKeyAlarmBuffer _instance;

        public static PressKeyAlarmBuffer Create()
        {
            // The first call constructs the buffer, whose base constructor sets IsRunning and
            // starts the loop that drains pushed rows into DbProvider.Write; later calls return
            // the stored instance.
            return _instance ?? (_instance = new PressKeyAlarmBuffer());
        }

        public override string Name
        {
            get { return "后台自动更新按键报警记录缓冲区"; }
        }

        public override string Description
        {
            get { return "后台自动更新按键报警记录缓冲区"; }
        }
    }
}
