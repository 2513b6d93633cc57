/*
 * Vehicle faults (FaultEntity), written in the background.
 */
namespace TorsaLin.DataProvider.Buffer
{
    /// <summary>
    /// 后台自动更新车辆故障记录缓冲区
    /// </summary>
    public class FaultBuffer : DbEntityBuffer
    {
        /// <summary>
        /// Held after the first Create so that later calls reuse one queue and one writer task
        /// instead of starting another loop.
        /// </summary>
        private static FaultBuffer _instance;

        public static FaultBuffer Create()
        {
            return _instance ?? (_instance = new FaultBuffer());
        }

        /// <summary>
        /// Name prefixes the row count in the log written when a batch fails.
        /// </summary>
        public override string Name
        {
            get { return "后台自动更新车辆故障记录缓冲区"; }
        }

        public override string Description
        {
            get { return "后台自动更新车辆故障记录缓冲区"; }
        }
    }
}
