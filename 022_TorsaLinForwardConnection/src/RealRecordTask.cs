using System.Threading.Tasks;
using System.Collections.Concurrent;
using TorsaLin.Utilities;

namespace TorsaLin.Forward.Connection
{
   /// <summary>
    /// 数据通讯任务
   /// </summary>
   /// <typeparam name="T"></typeparam>
   public class RealRecordTask<T>
   {
       /// <summary>
       /// 发送数据队列
       /// </summary>
       internal ConcurrentQueue<T> Queuedata = new ConcurrentQueue<T>();
        /// <summary>
       /// 一些辅助的T
        /// </summary>
       private object _userToKen;
       /// <summary>
       /// 任务标记
       /// </summary>
       private string _tagName;
       /// <summary>
       /// 任务
       /// </summary>
       private TaskEx _task;

       /// <summary>
       /// 任务的分区
       /// </summary>
       private int _splict;

       /// <summary>
       /// 通用token
       /// </summary>
       public object UserToKen { get => _userToKen; set => _userToKen = value; }

       /// <summary>
       /// 任务标记
       /// </summary>
       public string TagName { get => _tagName; set => _tagName = value; }

       /// <summary>
       /// 任务
       /// </summary>
       public TaskEx Task { get => _task; set => _task = value; }

       /// <summary>
       /// 任务的分区
       /// </summary>
       public int Splict { get => _splict; set => _splict = value; }
    }
}
