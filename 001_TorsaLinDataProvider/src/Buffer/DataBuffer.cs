/*
 * Buffers realtime packets sent up by terminals and turns each into a history row plus the latest
 * status, coordinate and data record for its terminal, then writes them to the database in timed
 * batches. Push copies each packet into a pooled wrapper and queues it. The Distribution task
 * takes it off the queue, and Add converts it into a history row and into entries in three lists
 * sorted by TerminalCode. The constructor also starts the CommitHistory and CommitReal tasks.
 * Under each buffer's lock they take out its contents, write them through DbProvider and return
 * the objects to their pools. History batches that fail to write are saved to files, and
 * ErrorHistoryProcess retries saved files on every history cycle.
 */
namespace TorsaLin.DataProvider.Buffer
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Linq;

    using TorsaLin.DataProvider.Cache;
    using TorsaLin.Entities.DataEntities;
    using TorsaLin.Entities.UnitEntities;
    using torsaLin.Logs;
    using TorsaLin.Utilities;
    using TorsaLin.Utilities.DataAccess;
    using TorsaLin.Utilities.Pool;
    using TorsaLin.Utilities.Protocol;

    using System.Threading.Tasks;
    using System.Threading;
    using System.IO;
    using System.Diagnostics;
    
    /// <summary>
    /// 数据缓冲区.
    /// </summary>
    public class DataBuffer : IBackWoker
    {
        /// <summary>
        /// Singleton field that Create fills on its first call. The constructor it runs starts the
        /// three background tasks.
        /// </summary>
        private static DataBuffer _instance;

        /// <summary>
        /// 数据报协议数据.
        /// </summary>
        private readonly Queue<BuffEntityForPool> _realtimeUpEntities;

        /// <summary>
        /// History rows waiting for the next CommitHistory pass. Add spills the whole list to a
        /// file once it holds more than 200000 rows.
        /// </summary>
        private readonly List<BuffEntityForPool<HistoryDataEntity>> _historyBuffer;

        /// <summary>
        /// Latest coordinate entry per terminal, kept in ascending TerminalCode order. Add inserts
        /// at the position GetIndexOf finds, or replaces an entry IndexOf finds. The binary
        /// searches rely on that order.
        /// </summary>
        private readonly List<BaseDataEntity> _realCoordinateQueue;

        /// <summary>
        /// Latest realtime data entry per terminal, sorted and updated the same way as the
        /// coordinate list. BufferSize reports its count.
        /// </summary>
        private readonly List<BaseDataEntity> _realDataQueue;

        /// <summary>
        /// Latest status entry per terminal, sorted and updated the same way as the coordinate
        /// list.
        /// </summary>
        private readonly List<BaseDataEntity> _realStatusQueue;

        /// <summary>
        /// 对象池,降低GC的压力.
        /// </summary>
        private BasePool<BuffEntityForPool<HistoryDataEntity>> poolHistory = new BasePool<BuffEntityForPool<HistoryDataEntity>>(CoreConfig.Create().MaxTerminalCount * 5, 250000, false);
        /// <summary>
        /// Reuse pools for the three realtime entity types. Add pops from them and CommitRealDetail
        /// gives objects back after writing. When a pool is empty, Pop returns null and the caller
        /// creates a new object.
        /// </summary>
        private BasePool<RealCoordinateEntity> poolrealCoordinate = new BasePool<RealCoordinateEntity>(2000);
        private BasePool<RealDataEntity> poolrealData = new BasePool<RealDataEntity>(2000);
        private BasePool<RealStatusEntity> poolrealStatus = new BasePool<RealStatusEntity>(2000);

        /// <summary>
        /// Wrappers that carry packets from Push to Distribution. DistributionDetail gives each one
        /// back with its RealtimeUpEntity still attached, so the next Push can refill it.
        /// </summary>
        private BasePool<BuffEntityForPool> pool = new BasePool<BuffEntityForPool>(200);

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBuffer"/> class.
        /// </summary>
        public DataBuffer()
        {
            // The flag must be true before the tasks below start, because each of their loops
            // exits as soon as it reads false.
            this.IsWroking = true;

            // Readonly fields are still null here, so each of these checks creates its collection.
            // The queue starts with room for five entries per configured terminal.
            if (this._realtimeUpEntities == null)
                this._realtimeUpEntities = new Queue<BuffEntityForPool>(CoreConfig.Create().MaxTerminalCount * 5);

            if (this._historyBuffer == null)
                this._historyBuffer = new List<BuffEntityForPool<HistoryDataEntity>>(5000);

            if (this._realCoordinateQueue == null)
                this._realCoordinateQueue = new List<BaseDataEntity>();

            if (this._realDataQueue == null)
                this._realDataQueue = new List<BaseDataEntity>();

            if (this._realStatusQueue == null)
                this._realStatusQueue = new List<BaseDataEntity>();

            // 启动作业.
            Task.Factory.StartNew(this.CommitHistory);
            // Realtime state writer. It paces itself by RealBufferRefresh.
            Task.Factory.StartNew(this.CommitReal);
            // Consumer of the queue that Push fills.
            Task.Factory.StartNew(this.Distribution);
        }
        /// <summary>
        /// 生成数据缓冲实列.
        /// </summary>
        /// <returns></returns>
        public static DataBuffer Create()
        {
            // The first call builds the instance and with it starts the background tasks. Later
            // calls return the same object.
            return _instance ?? (_instance = new DataBuffer());
        }
        /// <summary>
        /// 是否正在工作.
        /// </summary>
        public bool IsWroking { get; set; }
        #region Private Methods
        /// <summary>
        /// 添加标识.
        /// </summary>
        /// <param name="entity">数据实体.</param>
        public void Push(RealtimeUpEntity entity)
        {
            // A null from the pool means no spare wrapper is free, so a fresh one is made.
            var data = pool.Pop();

            if (data is null)
            {
                data = new BuffEntityForPool();
            }

            // 得到一个实时数据对象.
            var realdataent = this.GetRealtimeUpFromPool(entity, data);
            // The copy is attached to the wrapper, so the caller's entity is not held by the
            // queue.
            data.BaseUdpProtocolEntity = realdataent;

            // Distribution dequeues from this queue on another thread, so both sides lock the
            // queue itself.
            lock (this._realtimeUpEntities)
            {
                this._realtimeUpEntities.Enqueue(data);
            }
        }

        /// <summary>
        /// Reuses the RealtimeUpEntity already attached to a pooled wrapper, or creates one, then
        /// has the public overload copy the incoming values onto it.
        /// </summary>
        private RealtimeUpEntity GetRealtimeUpFromPool(RealtimeUpEntity entity, BuffEntityForPool poolent)
        {
            RealtimeUpEntity ent = null;

            if (poolent == null || poolent.BaseUdpProtocolEntity == null)
            {
                ent = new RealtimeUpEntity();
            }
            else
            {
                ent = (RealtimeUpEntity)poolent.BaseUdpProtocolEntity;
            }

            // Plain property assignment: reference-typed members such as Units end up shared with
            // the caller's entity, not duplicated.
            ent = this.GetRealtimeUpFromPool(entity, ent);

            return ent;
        }
        /// <summary>
        /// 通过池来得到一个RealtimeUpEntity实列.
        /// </summary>
        /// <param name="entity">预期一个新的实时数据源.</param>
        /// <param name="ent">弹处池中的一个对象.</param>
        /// <returns></returns>
        public RealtimeUpEntity GetRealtimeUpFromPool(RealtimeUpEntity entity, RealtimeUpEntity ent)
        {
            // Copies each listed property from entity onto ent and returns ent. A property added
            // to RealtimeUpEntity but left out of this list will not reach the buffer or anything
            // built from it.
            ent.Switching = entity.Switching;
            ent.TravelTime = entity.TravelTime;
            ent.Voltage1 = entity.Voltage1;
            ent.ResetNumber = entity.ResetNumber;
            ent.GPSCarSpeed = entity.GPSCarSpeed;
            ent.IsGPSPosition = entity.IsGPSPosition;
            ent.IsCache = entity.IsCache;
            ent.GPSMileage = entity.GPSMileage;
            ent.ClientDBCMD5Value = entity.ClientDBCMD5Value;
            ent.Longitude = entity.Longitude;
            ent.Latitude = entity.Latitude;
            ent.AccelerometerX = entity.AccelerometerX;
            ent.AccelerometerY = entity.AccelerometerY;
            ent.AccelerometerZ = entity.AccelerometerZ;
            ent.Afn = entity.Afn;
            ent.AlarmBeginTime = entity.AlarmBeginTime;
            ent.AlarmType = entity.AlarmType;
            ent.Altitude = entity.Altitude;
            ent.Answer = entity.Answer;
            ent.AutoID = entity.AutoID;
            ent.BaseStationid = entity.BaseStationid;
            ent.CANError = entity.CANError;
            ent.ChargeDischarge = entity.ChargeDischarge;
            ent.Data = entity.Data;
            ent.DBCVariableNameCount = entity.DBCVariableNameCount;
            ent.Destination = entity.Destination;
            ent.DiagnosisResult = entity.DiagnosisResult;
            ent.Driverid = entity.Driverid;
            ent.DynamicData = entity.DynamicData;
            ent.ErrorCode = entity.ErrorCode;
            ent.GPRSSignalStrength = entity.GPRSSignalStrength;
            ent.GPSData = entity.GPSData;
            ent.GPSDirection = entity.GPSDirection;
            ent.IsCanHasData = entity.IsCanHasData;
            ent.IsHasDynamic = entity.IsHasDynamic;
            ent.IsHypervelocity = entity.IsHypervelocity;
            ent.IsLock = entity.IsLock;
            ent.IsMainPowerExists = entity.IsMainPowerExists;
            ent.IsRealtimeCoordinate = entity.IsRealtimeCoordinate;
            ent.IsSlopOver = entity.IsSlopOver;
            ent.IsTravel = entity.IsTravel;
            ent.IsTriedDrive = entity.IsTriedDrive;
            ent.IsVehicleHasFault = entity.IsVehicleHasFault;
            ent.Length = entity.Length;
            ent.LockCarEquipmentState = entity.LockCarEquipmentState;
            ent.PassthroughContext = entity.PassthroughContext;
            ent.PassthroughMode = entity.PassthroughMode;
            ent.PassthroughSeq = entity.PassthroughSeq;
            ent.PassthroughVersion = entity.PassthroughVersion;
            ent.SDCardError = entity.SDCardError;
            ent.Seq = entity.Seq;
            ent.SleepMode = entity.SleepMode;
            ent.StateParameters = entity.StateParameters;
            ent.StatusData = entity.StatusData;
            ent.Terminal_CIR_Temp = entity.Terminal_CIR_Temp;
            ent.TerminalCode = entity.TerminalCode;
            ent.TerminalState = entity.TerminalState;
            ent.Units = entity.Units;
            ent.Voltage2 = entity.Voltage2;
            ent.AerialStatus = entity.AerialStatus;
            ent.TotalRunningTime = entity.TotalRunningTime;

            return ent;
        }

        private void Distribution()
        {
            // Runs until IsWroking turns false. Each pass handles at most one queued packet.
            while (this.IsWroking)
            {
                this.DistributionDetail();
            }
        }

        private void DistributionDetail()
        {
            BuffEntityForPool bufent = null;
            RealtimeUpEntity entity = null;

            try
            {
                // Only the dequeue happens under the lock. Conversion runs outside it, so Push is
                // not blocked while Add works.
                lock (this._realtimeUpEntities)
                {
                    if (this._realtimeUpEntities.Count > 0)
                        bufent = this._realtimeUpEntities.Dequeue();
                }

                if (bufent == null)
                {
                    // A 2 ms pause when the queue is empty keeps the loop from spinning a core.
                    Thread.Sleep(2);
                    return;
                }

                if (bufent.BaseUdpProtocolEntity != null)
                {
                    entity = (RealtimeUpEntity)bufent.BaseUdpProtocolEntity;
                    this.Add(entity);
                }
                
            }
            catch (Exception ex)
            {
                // Exceptions from Add are logged. The wrapper below is still reset and returned.
                LogProvider.Create().Write(EventType.Error, ex);
            }

            // Reset step: the UDP entity stays on the wrapper for reuse, but its identity, time,
            // position, Units and Data are cleared. This stops the pooled object from holding the
            // previous packet's references.
            if (bufent != null)
            {
                bufent.BaseTcpProtocolEntity = null;

                var reuplink = (RealtimeUpEntity)bufent.BaseUdpProtocolEntity;
                reuplink.TerminalCode = 0;
                reuplink.TravelTime = DateTime.MinValue;
                reuplink.Latitude = 0;
                reuplink.Longitude = 0;
                reuplink.Units = null;
                reuplink.Data = null;

                this.pool.GaveBack(bufent);
            }
        }

        /// <summary>
        /// 添加一个数据行.
        /// </summary>
        /// <param name="entity">PackageDataEntity刚好的是一个数据库的一行数据.</param>
        private void Add(RealtimeUpEntity entity)
        {
            // 得到一个历史数据对象.
            var poolrow = poolHistory.Pop();

            // A null means the history pool has nothing spare, so a new wrapper is made.
            if (poolrow == null)
            {
                poolrow = new BuffEntityForPool<HistoryDataEntity>();
            }

            // 从当前设往数据库对象
            var row = this.GetRow(entity, poolrow);

            // GetRow returns null when the packet lacks a qualifying unit or its terminal is not
            // in BaseTerminalCache. In that case the wrapper goes straight back to the pool below.
            if (row != null)
            {
                poolrow.Entity = row;

                // 将row已当前设备放入列表中.
                BuffEntityForPool<HistoryDataEntity>[] historys = null;
                lock (this._historyBuffer)
                {
                    // Overflow guard: above 200000 pending rows, the whole buffer is taken out and
                    // cleared under the lock, and the current row then starts the emptied buffer.
                    // The slow file write happens after the lock is released.
                    if (this._historyBuffer.Count > 200000)
                    {
                        historys = this._historyBuffer.ToArray();
                        this._historyBuffer.Clear();
                    }

                    this._historyBuffer.Add(poolrow);
                }

                if (historys != null)
                {
                    // 把超出的部分写入文件.
                    BinarySerialize.Create().Serialize(
                        historys.Select(p => p.Entity).ToArray(), "History");

                    // After serialization the rows are no longer needed in memory, so every
                    // wrapper returns to the pool.
                    foreach (var p in historys)
                    {
                        this.poolHistory.GaveBack(p);
                    }

                    historys = null;
                    Console.WriteLine("历史数据超过,队列最大值20万.将超过的历史数据写入文件");
                }
            }
            else
            {
                this.poolHistory.GaveBack(poolrow);
            }

            // A status entity is taken for every packet, but it is queued only when IsCache is 1.
            var poolrealstatus = poolrealStatus.Pop();
            if (poolrealstatus == null)
            {
                poolrealstatus = new RealStatusEntity();
            }

            var statusEntity = this.GetStatusEntity(entity, poolrealstatus);
            if (statusEntity == null)
            {
                this.poolrealStatus.GaveBack(poolrealstatus);
            }

            // Status is kept only for packets with IsCache equal to 1.
            if (entity.IsCache == 1)
            {
                // 得到一个当前需要更新的实时状态的实体对象.

                // 对当前队列进行操作.
                lock (this._realStatusQueue)
                {
                    // Look up the terminal's existing entry. If there is none, insert at the
                    // sorted position. If there is one, replace it only when the new TravelTime is
                    // later. Example: a stored time of 10:00:05 keeps its place against an
                    // incoming 10:00:03, so an out-of-order packet cannot roll state back.
                    var index = this.IndexOf(entity.TerminalCode, this._realStatusQueue);
                    if (index == -1)
                    {
                        index = this.GetIndexOf(entity.TerminalCode, this._realStatusQueue);
                        this._realStatusQueue.Insert(index, statusEntity);
                    }
                    else if (entity.TravelTime > ((RealStatusEntity)this._realStatusQueue[index]).TravelTime)
                    {
                        this._realStatusQueue[index] = statusEntity;
                    }
                }
            }

            // Coordinates are updated whenever IsRealtimeCoordinate is 1, independent of IsCache.
            if (entity.IsRealtimeCoordinate == 1)
            {
                // 得到一个当前需要更新的实时坐标的实体对象.
                var poolcoordinate = poolrealCoordinate.Pop();
                if (poolcoordinate == null)
                {
                    poolcoordinate = new RealCoordinateEntity();
                }

                var realCoordinateEntity = this.GetRealCoordinateEntity(entity, poolcoordinate);
                if (realCoordinateEntity == null)
                {
                    this.poolrealCoordinate.GaveBack(poolcoordinate);
                }

                // Same rule as the status list: insert if absent, otherwise replace only with a
                // later TravelTime.
                lock (this._realCoordinateQueue)
                {
                    var index = this.IndexOf(entity.TerminalCode, this._realCoordinateQueue);
                    if (index == -1)
                    {
                        index = this.GetIndexOf(entity.TerminalCode, this._realCoordinateQueue);
                        this._realCoordinateQueue.Insert(index, realCoordinateEntity);
                    }
                    else if (entity.TravelTime > ((RealCoordinateEntity)this._realCoordinateQueue[index]).TravelTime)
                    {
                        this._realCoordinateQueue[index] = realCoordinateEntity;
                    }
                }
            }

            // Realtime data, like status, is kept only for IsCache equal to 1.
            if (entity.IsCache != 1)
            {
                return;
            }

            // 得到一个当前需要更新的实时数据的实体对象.
            var poolreal = poolrealData.Pop();
            if (poolreal == null)
            {
                poolreal = new RealDataEntity();
            }

            var realDataEntity = this.GetRealDataEntity(entity, poolreal);
            if (realDataEntity == null)
            {
                this.poolrealData.GaveBack(poolreal);
            }

            if (realDataEntity == null)
            {
                return;
            }

            // Same insert-or-newer-replace rule, applied to the data list.
            lock (this._realDataQueue)
            {
                var index = this.IndexOf(entity.TerminalCode, this._realDataQueue);
                if (index == -1)
                {
                    index = this.GetIndexOf(entity.TerminalCode, this._realDataQueue);
                    this._realDataQueue.Insert(index, realDataEntity);
                }
                else if (entity.TravelTime > ((RealDataEntity)this._realDataQueue[index]).TravelTime)
                {
                    this._realDataQueue[index] = realDataEntity;
                }
            }
        }

        #region
        /// <summary>
        /// 历史数据作业.
        /// </summary>
        private void CommitHistory()
        {
            // Exceptions from a cycle are logged and the loop carries on, so one failed commit
            // does not end the task.
            while (this.IsWroking)
            {
                try
                {
                    this.CommitHistoryDetail();
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("提交实时数据失败,{0}", ex));
                }
            }
        }

        private void CommitHistoryDetail()
        {
            // Cycle start time. It is used at the end to sleep only for whatever remains of the
            // HistoryBufferRefresh interval.
            DateTime start = DateTime.Now;

            BuffEntityForPool<HistoryDataEntity>[] historys = null;
            // The buffer is copied out and cleared under the lock, so Add can keep appending while
            // the database write runs.
            lock (this._historyBuffer)
            {
                if (this._historyBuffer.Count > 0)
                {
                    var bufferCount = this._historyBuffer.Count; 
                    
                    historys = this._historyBuffer.ToArray();

                    this._historyBuffer.Clear();

                    Console.WriteLine(string.Format(" .....{0}条,历史数据开始提交,历史数据池大小{1}", historys.Length, poolHistory.PoolCount));
                }
            }

            DateTime start1 = DateTime.Now;
            
            try
            {
                if (historys != null)
                {
                    if (historys.Length > 0)
                    {
                        // 按批次(10000)写入数据.
                        var count = this.GetCount(historys.Length, 10000);

                        for (var i = 0; i < count; i++)
                        {
                            var val = historys.Skip(i * 10000).Take(10000).ToArray();
                            var val1 = val.Select(p => p.Entity).ToArray();

                            // A failed batch is serialized to a "History" file so
                            // ErrorHistoryProcess can retry it. The wrappers are returned either
                            // way, because the rows are now in the database or in that file.
                            var writeResult = this.WriteErrorHistoryData(val1);
                            if (!writeResult)
                            {
                                BinarySerialize.Create().Serialize(val1, "History");

                                Console.WriteLine(string.Format("   ......提交历史数据 [失败] {0}条,时间:{1}", val.Length, DateTime.Now));
                            }

                            // 返还给对象池.
                            foreach (var a in val)
                            {
                                // TerminalCode is cleared, but the entity stays attached, so
                                // GetRow refills the same object next time.
                                if (a.Entity != null)
                                {
                                    a.Entity.TerminalCode = 0;
                                }

                                this.poolHistory.GaveBack(a);
                            }
                        }
                    }

                    // Seconds spent writing. The rows-per-second figure in the summary is derived
                    // from it.
                    var allTime = (DateTime.Now - start1).TotalSeconds;

                    var result = string.Format("   {0}条,历史数据提交完成用时:{1}秒;{2}/s", historys.Length, allTime, (historys.Length / allTime).ToString("f2"));
                    Console.WriteLine(result);
                    try
                    {
                        // The summary is also sent over UDP. Any exception from that send is
                        // swallowed so it cannot abort the commit.
                        UDPGroup.SendStrGB2312(result);
                    }
                    catch (Exception errEx)
                    {
                    }

                    historys = null;
                }

                // Saved failure files are retried every cycle, even when no new rows arrived.
                this.ErrorHistoryProcess();
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "DataBuffer.CommitHistory() 执行失败," + ex);
            }

            // Pacing: with a 30-second refresh and a 12-second cycle, the thread sleeps 18
            // seconds. A cycle longer than the interval skips the sleep.
            var timespan = start.AddSeconds(CoreConfig.Create().OptionConfig.HistoryBufferRefresh) - DateTime.Now;
            if (timespan.TotalSeconds > 0)
                Thread.Sleep((int)(timespan.TotalSeconds * 1000));
        }
        #endregion

        #region 实时数据写入任务.

        /// <summary>
        /// 数据实时更新作业.
        /// 三大块数据库数据改动写入的数据作业.
        /// </summary>
        private void CommitReal()
        {
            // Same pattern as CommitHistory: log any exception and keep looping while IsWroking is
            // true.
            while (this.IsWroking)
            {
                try
                {
                    this.CommitRealDetail();
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("提交实时数据失败,{0}", ex));
                }
            }
        }

        /// <summary>
        /// 数据实时更新作业.
        /// 三大块数据库数据改动写入的数据作业.
        /// </summary>
        private void CommitRealDetail()
        {
            // Start time for the RealBufferRefresh pacing at the end of this method.
            var start = DateTime.Now;

            BaseDataEntity[] realstatus = null;
            // Copy and clear under the lock, then write outside it. Each of the three kinds has
            // its own try block, so a failure writing one kind does not stop the other two.
            lock (this._realStatusQueue)
            {
                if (this._realStatusQueue.Count > 0)
                {
                    realstatus = new BaseDataEntity[this._realStatusQueue.Count];
                    this._realStatusQueue.CopyTo(realstatus);
                    this._realStatusQueue.Clear();
                }
            }

            try
            {
                if (realstatus != null && realstatus.Length > 0)
                {
                    // After a successful write each entity is reset and pooled. If Write throws,
                    // this snapshot is only logged: its rows are not re-queued, and Add allocates
                    // new objects as the pool runs dry.
                    DbProvider.Create().Write(realstatus.ToList());

                    // 回到池里,并且在归队之前可以给他初始化.
                    foreach (var val in realstatus)
                    {
                        var ent = (RealStatusEntity)val;
                        ent.TerminalCode = 0;
                        this.poolrealStatus.GaveBack(ent);
                    }
                }
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "DataBuffer.CommitReal() RealStatus 执行失败," + ex);
            }

            BaseDataEntity[] realCoordinates = null;
            lock (this._realCoordinateQueue)
            {
                if (this._realCoordinateQueue.Count > 0)
                {
                    realCoordinates = new BaseDataEntity[this._realCoordinateQueue.Count];
                    this._realCoordinateQueue.CopyTo(realCoordinates);
                    this._realCoordinateQueue.Clear();
                }
            }

            try
            {
                if (realCoordinates != null && realCoordinates.Length > 0)
                {
                    // Coordinates follow the same snapshot, write, reset and give-back sequence as
                    // status.
                    DbProvider.Create().Write(realCoordinates.ToList());

                    // 回到池里,并且在归队之前可以给他初始化.
                    foreach (var val in realCoordinates)
                    {
                        var ent = (RealCoordinateEntity)val;
                        ent.TerminalCode = 0;
                        this.poolrealCoordinate.GaveBack(ent);
                    }
                }
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "DataBuffer.CommitReal() RealCoordinate 执行失败," + ex);
            }

            BaseDataEntity[] real = null;
            lock (this._realDataQueue)
            {
                if (this._realDataQueue.Count > 0)
                {
                    real = new BaseDataEntity[this._realDataQueue.Count];
                    this._realDataQueue.CopyTo(real);
                    this._realDataQueue.Clear();
                }
            }

            try
            {
                if (real != null && real.Length > 0)
                {
                    //将数据放在一起提交.
                    DbProvider.Create().Write(real.ToList());

                    // 回到池里,并且在归队之前可以给他初始化.
                    foreach (var val in real)
                    {
                        var ent = (RealDataEntity)val;
                        ent.TerminalCode = 0;
                        this.poolrealData.GaveBack(ent);
                    }
                }
            }
            catch (Exception ex)
            {
                LogProvider.Create().Write(EventType.Error, "DataBuffer.CommitReal() RealData 执行失败," + ex);
            }

            // Sleeps for whatever remains of RealBufferRefresh, measured from the start of this
            // cycle.
            var timespan = start.AddSeconds(CoreConfig.Create().OptionConfig.RealBufferRefresh) - DateTime.Now;
            if (timespan.TotalSeconds > 0)
                Thread.Sleep((int)(timespan.TotalSeconds * 1000));
        }

        /// <summary>
        /// 实时传输协议数据转换成实时状态.
        /// </summary>
        /// <param name="entity">传输协议数据.</param>
        /// <returns>state</returns>
        public RealStatusEntity GetStatusEntity(RealtimeUpEntity entity, BaseDataEntity PopEntity = null)
        {
            // Reuses PopEntity when given, otherwise creates a new status object. A PopEntity that
            // is not a RealStatusEntity makes the cast throw. TerminalCode and TravelTime drive
            // Add's sorted lookup and its newer-time check.
            RealStatusEntity state = null;

            if (PopEntity == null)
            {
                state = new RealStatusEntity();
            }
            else
            {
                state = (RealStatusEntity)PopEntity;
            }

            state.TerminalCode = entity.TerminalCode;
            state.TravelTime = entity.TravelTime;
            
            state.CanError = entity.CANError;
            state.Destination = entity.Destination;
            state.IsCache = entity.IsCache;
            state.IsCanHasData = entity.IsCanHasData;
            state.IsGPSPosition = entity.IsGPSPosition;
            state.IsHypervelocity = entity.IsHypervelocity;
            state.IsLock = entity.IsLock;
            state.IsMainPowerExists = entity.IsMainPowerExists;
            state.IsRealtimeCoordinate = entity.IsRealtimeCoordinate;
            state.IsSlopOver = entity.IsSlopOver;
            state.IsTravel = entity.IsTravel;
            state.IsTriedDrive = entity.IsTriedDrive;
            state.IsVehicleHasFault = entity.IsVehicleHasFault;
            state.LockCarEquipmentState = entity.LockCarEquipmentState;
            state.SDCardError = entity.SDCardError;
            state.SleepMode = entity.SleepMode;
            state.TerminalState = entity.TerminalState;
            state.Voltage1 = entity.Voltage1;
            state.Voltage2 = entity.Voltage2;
            state.GprsSignalStrength = entity.GPRSSignalStrength;
            state.ResetNumber = entity.ResetNumber;
            state.TotalRunningTime = entity.TotalRunningTime;
            
            return state;
        }

        /// <summary>
        /// 从实时数据实体得到历史实体.
        /// </summary>
        /// <param name="entity"> The SRC. </param>
        /// <param name="PopEntity">The pool .</param>
        /// <returns></returns>
        private HistoryDataEntity GetRow(RealtimeUpEntity entity, BuffEntityForPool<HistoryDataEntity> PopEntity = null)
        {
            // Only packets that carry a unit whose FN is one of these four values produce a
            // history row. Any other packet returns null and is left out of history.
            if (!entity.Units.Exists(fn => (fn.FN == 0x101 || fn.FN == 0x210 || fn.FN == 0x280 || fn.FN == 0x301)))
            {
                return null;
            }

            // The terminal must be in BaseTerminalCache. Its cached DbSeq is copied onto the row.
            var basicConfigEntity = BaseTerminalCache.Create().Query(entity.TerminalCode);
            if (basicConfigEntity == null)
            {
                return null;
            }

            HistoryDataEntity newRow = null;

            if (PopEntity == null || PopEntity.Entity == null)
            {
                newRow = new HistoryDataEntity();
            }
            else
            {
                newRow = PopEntity.Entity;
            }


            // SEQID is the current local time written as 17 digits, from year through
            // milliseconds, and parsed as a number. It fits in a ulong, but rows made in the same
            // millisecond share a value.
            newRow.SEQID = ulong.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff"));

            // Numeric protocol fields are cast to double for the history row.
            newRow.Altitude = (double)entity.Altitude;
            newRow.BaseStationid = entity.BaseStationid;
            newRow.Data = entity.Data;

            newRow.DbSeq = basicConfigEntity.DbSeq;
            newRow.GPRSSignalStrength = entity.GPRSSignalStrength;
            newRow.Driverid = entity.Driverid;
            newRow.Direction = (double)entity.GPSDirection;
            newRow.Latitude = (double)entity.Latitude;
            newRow.Longitude = (double)entity.Longitude;
            newRow.MD5Code = entity.ClientDBCMD5Value;
            newRow.Mileage = (double)entity.GPSMileage;
            newRow.Speed = (double)entity.GPSCarSpeed;
            newRow.ResetNumber = entity.ResetNumber;
            newRow.TerminalCode = entity.TerminalCode;
            newRow.Voltage1 = entity.Voltage1;
            newRow.TravelTime = entity.TravelTime;
            newRow.TotalRunningTime = entity.TotalRunningTime;
            newRow.AccelerometerX = (double)entity.AccelerometerX;
            newRow.AccelerometerY = (double)entity.AccelerometerY;
            newRow.AccelerometerZ = (double)entity.AccelerometerZ;
            newRow.TerminalCirTemp = (double)entity.Terminal_CIR_Temp;
            
            return newRow;
        }

        /// <summary>
        /// 从一个DataRow转成协议值.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        private HistoryDataEntity GetHistoryItem(DataRow row, Dictionary<string, DataColumn> cols)
        {
            // A DataRow with a null TerminalCode yields no history item.
            if (row["TerminalCode"] == DBNull.Value)
            {
                return null;
            }

            // Values are turned back into types through ToString and Parse, so they are parsed
            // with the current culture's formatting.
            var terminalCode = uint.Parse(row["TerminalCode"].ToString());
            var configEntry = BaseTerminalCache.Create().Query(terminalCode);

            // Defaults for null columns: DbSeq is 1 when the terminal is not cached, TravelTime is
            // the current time, strings are empty and numbers are zero.
            var newRow = new HistoryDataEntity
            {
                TerminalCode = terminalCode,
                MD5Code = row["MD5Value"] == DBNull.Value ? string.Empty : row["MD5Value"].ToString(),
                DbSeq = configEntry == null ? 1 : configEntry.DbSeq,
                TravelTime = row["TravelTime"] == DBNull.Value ? DateTime.Now : DateTime.Parse(row["TravelTime"].ToString()),
                Latitude = row["Latitude"] == DBNull.Value ? 0 : double.Parse(row["Latitude"].ToString()),
                Longitude = row["Longitude"] == DBNull.Value ? 0 : double.Parse(row["Longitude"].ToString()),
                Speed = row["GPSSpeed"] == DBNull.Value ? 0 : double.Parse(row["GPSSpeed"].ToString()),
                Direction = row["GPSDirection"] == DBNull.Value ? 0 : double.Parse(row["GPSDirection"].ToString()),
                Mileage = row["GPSMileage"] == DBNull.Value ? 0 : double.Parse(row["GPSMileage"].ToString()),
                Voltage1 = row["Voltage1"] == DBNull.Value ? 0 : double.Parse(row["Voltage1"].ToString()),
                Altitude = row["GPSAltitude"] == DBNull.Value ? 0 : double.Parse(row["GPSAltitude"].ToString()),
                ResetNumber = row["ResetNumber"] == DBNull.Value ? 0 : int.Parse(row["ResetNumber"].ToString()),
                GPRSSignalStrength = row["GPRSSignalStrength"] == DBNull.Value ? 0 : int.Parse(row["GPRSSignalStrength"].ToString()),
                Driverid = row["Driverid"] == DBNull.Value ? string.Empty : row["Driverid"].ToString(),
                BaseStationid = row["BaseStationid"] == DBNull.Value ? string.Empty : row["BaseStationid"].ToString(),
                TotalRunningTime = row["TotalRunningTime"] == DBNull.Value ? 0UL : ulong.Parse(row["TotalRunningTime"].ToString()),
                AccelerometerX = row["AccelerometerX"] == DBNull.Value ? 0 : double.Parse(row["AccelerometerX"].ToString()),
                AccelerometerY = row["AccelerometerY"] == DBNull.Value ? 0 : double.Parse(row["AccelerometerY"].ToString()),
                AccelerometerZ = row["AccelerometerZ"] == DBNull.Value ? 0 : double.Parse(row["AccelerometerZ"].ToString()),
                TerminalCirTemp = row["TerminalCirTemp"] == DBNull.Value ? 0 : double.Parse(row["TerminalCirTemp"].ToString()),
                SEQID = ulong.Parse(DateTime.Now.ToString("yyyyMMddHHmmssfff"))
            };

            // Channel values come from columns Data1 to DataN. Example: a Channel of 3 reads
            // Data1, Data2 and Data3 into indices 0 to 2, and any missing column leaves its slot
            // at 0.
            if (cols != null)
            {
                var channel = CoreConfig.Create().OptionConfig.Channel;
                newRow.Data = new decimal[channel];

                for (var i = 1; i <= channel; i++)
                {
                    var name = "Data" + i.ToString(CultureInfo.InvariantCulture);
                    if (cols.ContainsKey(name))
                    {
                        newRow.Data[i - 1] = decimal.Parse(row[name].ToString());
                    }
                }
            }

            return newRow;
        }

        #region 将UDP协议转换成对应的实体.
        /// <summary>
        /// 从数据包数据中得到实时上传协议的经纬度值
        /// </summary>
        /// <param name="entity">The info.</param>
        /// <returns></returns>
        private RealCoordinateEntity GetRealCoordinateEntity(RealtimeUpEntity entity, BaseDataEntity popEnt = null)
        {
            // Reuses popEnt when given, otherwise creates a coordinate object. It copies the
            // terminal, time and GPS position fields.
            RealCoordinateEntity basic = null;
            if (popEnt == null)
            {
                basic = new RealCoordinateEntity();
            }
            else
            {
                basic = (RealCoordinateEntity)popEnt;
            }

            basic.TerminalCode = entity.TerminalCode;
            basic.TravelTime = entity.TravelTime;

            basic.Altitude = entity.Altitude;
            basic.GPSDirection = entity.GPSDirection;
            basic.Latitude = entity.Latitude;
            basic.Longitude = entity.Longitude;
            basic.GPSMileage = entity.GPSMileage;
            basic.GpsSpeed = entity.GPSCarSpeed;
            return basic;
        }

        /// <summary>
        /// Same reuse rule. It fills the per-terminal realtime data record, converting numeric
        /// fields to double.
        /// </summary>
        private RealDataEntity GetRealDataEntity(RealtimeUpEntity entity, BaseDataEntity popEntity)
        {
            RealDataEntity real = null;
            if (popEntity==null)
            {
                real = new RealDataEntity();
            }
            else
            {
                real = (RealDataEntity)popEntity;
            }

            real.TerminalCode = entity.TerminalCode;
            real.TravelTime = entity.TravelTime;
            real.MD5Code = entity.ClientDBCMD5Value;
            real.Data = entity.Data;
            real.Altitude = (double)entity.Altitude;
            real.Direction = (double)entity.GPSDirection;
            real.Longitude = (double)entity.Longitude;
            real.Latitude = (double)entity.Latitude;
            real.Mileage = (double)entity.GPSMileage;
            real.Speed = (double)entity.GPSCarSpeed;
            real.BaseStationid = entity.BaseStationid;
            real.Driverid = entity.Driverid;
            real.AccelerometerX = (double)entity.AccelerometerX;
            real.AccelerometerY = (double)entity.AccelerometerY;
            real.AccelerometerZ = (double)entity.AccelerometerZ;
            real.TerminalCirTemp = (double)entity.Terminal_CIR_Temp;

            return real;
        }
        #endregion

        #region 二分法应用.
        /// <summary>
        /// 使用二分法查找匹配的项,并且按0->100排序.
        /// </summary>
        /// <param name="terminalCode">The terminal code.</param>
        /// <param name="lst">The LST.</param>
        /// <returns></returns>
        public virtual int IndexOf(uint terminalCode, List<BaseDataEntity> lst)
        {
            // Binary search over a list sorted ascending by TerminalCode, returning the index or
            // -1. Each pass checks both ends and a midpoint that rounds up. Example: in codes
            // [3,7,9,12], 9 is hit at midpoint 2. A search for 8 narrows to [3,7] and returns -1.
            int low = 0;
            int high = lst.Count - 1;

            while (low <= high)
            {
                if (lst[low].TerminalCode == terminalCode)
                    return low;
                if (lst[high].TerminalCode == terminalCode)
                    return high;

                var mid = (low + high) % 2 == 0 ? (low + high) / 2 : (low + high) / 2 + 1;
                if (lst[mid].TerminalCode == terminalCode)
                    return mid;

                if (terminalCode < lst[mid].TerminalCode)
                    high = mid - 1;
                else
                    low = mid + 1;
            }

            return -1;
        }

        /// <summary>
        /// Indexes the of.
        /// 找到最后一个匹配TerminalCode的地址,如果没有找到匹配的地址,则在在最贴近它的位置上添加一个位置.
        /// 以确保不会有两个匹配的.
        /// </summary>
        /// <param name="terminalCode">The terminal code.</param>
        /// <param name="lst">The LST.</param>
        /// <returns></returns>
        private int GetIndexOf(uint terminalCode, IList<BaseDataEntity> lst)
        {
            // Returns the insertion index that keeps ascending TerminalCode order, and 0 for an
            // empty list. Example: for 8 in [3,7,9,12], the midpoint 9 sends high to 1, then 8 is
            // greater than 7, so 2 is returned, giving [3,7,8,9,12].
            if (lst.Count == 0)
                return 0;

            int low = 0;
            int high = lst.Count - 1;

            while (low <= high)
            {
                if (terminalCode < lst[low].TerminalCode)
                    return low;
                if (terminalCode > lst[high].TerminalCode)
                    return high + 1;

                var mid = (low + high) % 2 == 0 ? (low + high) / 2 : (low + high) / 2 + 1;
                if (terminalCode < lst[mid].TerminalCode)
                    high = mid - 1;
                else
                    low = mid + 1;
            }

            return low;
        }
        #endregion

        /// <summary>
        /// 写历史数据.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool WriteHistoryData(HistoryDataEntity[] obj)
        {
            // Null or empty input returns false without calling the database. Otherwise rows are
            // moved into a List<BaseDataEntity> for DbProvider, and its result is returned.
            // Exceptions are logged and mapped to false.
            var result = false;

            if (obj != null && obj.Length > 0)
            {
                try
                {
                    List<BaseDataEntity> list = new List<BaseDataEntity>();

                    foreach (var val in obj)
                    {
                        list.Add(val);
                    }

                    result = DbProvider.Create().Write(list);
                }
                catch (Exception ex)
                {
                    LogProvider.Create().Write(EventType.Error, string.Format("{0},写历史数据失败,Error:{1},{2}", 101, ex.Message, ex));
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// 错误之后,继续提交历史记录.
        /// 不需要再归队了.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool WriteErrorHistoryData(HistoryDataEntity[] obj)
        {
            // Used by both the normal history commit and the file retry path. It forwards to
            // WriteHistoryData unchanged.
            return this.WriteHistoryData(obj);
        }

        #region Errors of the history data operation.[历史数据未提交成功,文件保存控制.]
        /// <summary>
        /// 错误历史数据处理.
        /// </summary>
        private void ErrorHistoryProcess()
        {
            // 还原上次历史数据.
            var files = ErrorHistoryManager.Create().GetFiles();
            // Replays each saved failure file in 10000-row batches. A file is deleted only when
            // result ends true.
            foreach (var file in files)
            {
                var obj = ErrorHistoryManager.Create().ReadHistoryError(file);
                // When reading gives null, the file is neither replayed nor deleted.
                if (obj != null)
                {
                    var result = true;

                    // The read object is expected to be a List<HistoryDataEntity>. Any other type
                    // makes this cast throw.
                    var histories = (List<HistoryDataEntity>)obj;
                    // An empty list leaves result true, so the file is deleted.
                    if (histories.Count > 0)
                    {
                        // 按批次(10000)写入数据.
                        var count = this.GetCount(histories.Count, 10000);

                        for (var i = 0; i < count; i++)
                        {
                            var val = histories.Skip(i * 10000).Take(10000).ToArray();
                            result = this.WriteErrorHistoryData(val);

                            // 还原失败
                            if (!result)
                            {
                                Console.WriteLine(string.Format("   从上次错误中.提交历史数据[失败]共{0}条,时间:{1}", val.Length, DateTime.Now)); 
                                // If a later batch fails, the rows from that batch on are saved to
                                // a new file, and result takes the outcome of that save. Example:
                                // with 25000 rows and batch 1 failing, rows 10000 to 24999 are
                                // re-saved, and the old file is deleted if saving succeeded. When
                                // batch 0 fails, result stays false and the file is kept.
                                if (i > 0)
                                {
                                    // 已提交的批次不再保留,剩余部分另存文件.
                                    result = BinarySerialize.Create().Serialize(histories.Skip(i * 10000).ToArray(), "History");
                                }

                                break;
                            }
                            else
                            {
                                Console.WriteLine(string.Format("   从上次错误中.提交历史数据成功共{0}条,时间:{1}", val.Length, DateTime.Now));
                            }
                        }
                    }

                    if (result)
                    {
                        // 删除该文件.
                        ErrorHistoryManager.Create().DeleteFile(file);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <param name="leng">The leng.</param>
        /// <param name="sp">The sp.</param>
        /// <returns></returns>
        public int GetCount(int leng, int sp = 10000)
        {
            // Ceiling of leng divided by sp. Example: 0 gives 0, 20000 gives 2, and 20001 gives 3.
            var min = (double)leng / (double)sp;

            if (Math.Floor(min) < min)
            {
                return (int)Math.Floor(min) + 1;
            }

            return (int)Math.Floor(min);
        }

        #endregion

        #endregion

        #region 后台更新状态.

        #region Procedure to help the background thread to start.

        /// <summary>
        /// Gets or sets a value indicating whether this instance is running.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is running; otherwise, <c>false</c>.
        /// </value>
        public bool IsRunning { get; set; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name 
        {
            get 
            { 
                // Name and Description return the same text.
                return "后台自动更新设备实时状态缓冲区";
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description 
        {
            get 
            {
                return "后台自动更新设备实时状态缓冲区";
            }
        }

        /// <summary>
        /// Gets the buffer size.
        /// </summary>
        public int BufferSize 
        {
            get 
            {
                // Reports only the realtime data list's size, read under its lock. The history
                // buffer and the other two lists are not counted.
                lock (this._realDataQueue)
                {
                    return this._realDataQueue.Count;
                }
            }
        }
        #endregion

        #endregion
    }
}
