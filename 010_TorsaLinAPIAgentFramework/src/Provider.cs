/*
 * Runs typed queries against a remote agent server over one shared connection and turns each reply
 * into a result object. The constructor reads the server address and port from application
 * settings and connects the static AgentSDKNet, so a connection exists before any query runs. Each
 * public query method stamps the caller's condition with a fresh ActionID, hands it to
 * ExecuteMethod and copies that ID onto the returned result. ExecuteMethod sends the condition
 * together with the expected result type, then converts the AgentResult text to bytes, gunzips
 * them and deserializes the XML with a serializer chosen by the result type's name. When there is
 * no result text, it returns an empty result carrying the protocol's error info instead.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using TorsaLin.API.Agent.Framework.Communication;
using TorsaLin.API.Agent.Framework.Entities;
using TorsaLin.API.Agent.Protocol;

namespace TorsaLin.API.Agent.Framework
{
    /// <summary>
    /// Callers normally reach it through Instance, but the constructor is public too, and every
    /// Provider constructed calls Connect again on the one shared sdknet.
    /// </summary>
    public class Provider
    {

        /// <summary>
        /// Created by Instance on first access and reused after that; it stays null until a
        /// constructor call succeeds.
        /// </summary>
        private static Provider instance = null;

        /// <summary>
        /// Static, so the connection and its Serializer lookup are shared by every Provider object
        /// and every query below.
        /// </summary>
        static AgentSDKNet sdknet = new AgentSDKNet();


        public static Provider Instance
        {
            get
            {
                // The first access builds the Provider, which connects at once. If a setting is
                // missing or malformed, the exception surfaces here and instance stays null, so a
                // later access tries again from scratch.
                if (null == instance)
                {
                    instance = new Provider();
                }

                return instance;
            }
        }

        BinaryFormatter formatterSerializer = new BinaryFormatter();

        public Provider()
        {
            // Both keys must be present to continue. A value that is present but malformed is not
            // caught here and fails in the parsing below instead.
            if (System.Configuration.ConfigurationManager.AppSettings.AllKeys.Contains("TorsaLin.API.AgentServer")
                && System.Configuration.ConfigurationManager.AppSettings.AllKeys.Contains("TorsaLin.API.AgentPort"))
            {

                // IPAddress.Parse accepts only a literal IPv4 or IPv6 address, not a host name.
                // int.Parse throws FormatException on non-numeric text, and IPEndPoint throws
                // ArgumentOutOfRangeException for a port outside 0 to 65535.
                IPEndPoint target = new IPEndPoint(IPAddress.Parse(System.Configuration.ConfigurationManager.AppSettings["TorsaLin.API.AgentServer"]),
                                                   int.Parse(System.Configuration.ConfigurationManager.AppSettings["TorsaLin.API.AgentPort"]));

                // The queries below never connect on their own; they all rely on this connection
                // made during construction.
                sdknet.Connect(target);
            }
            else
            {
                // Raised when either key is absent, so no Provider, and therefore no Instance, can
                // exist without a target endpoint.
                throw new NotSupportedException("请在配置文件中配置 SDK联接服务器地址,与端口 ");
            }
        }

        /// <summary>
        /// 实时数据查询
        /// </summary>
        /// <param name="agentCondition">实时数据查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public RealDataExecuteResult QueryRealData(RealDataCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            // The label becomes the first segment of the ActionID built on the next line.
            string moduleName = "实时数据查询";
            // Overwrites the caller's ActionID in place. For a caller ID of job1 the result is
            // label;current time;new GUID;job1, and with a null ID the trailing segment is left
            // off. DateTime.Now is formatted with the current culture. Reusing the same condition
            // object nests the whole previous ID at the end on each call.
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            // Captured before the query so that the exact ID that was sent can be put back on the
            // result.
            string actionID = agentCondition.ActionID;
            RealDataExecuteResult result = this.ExecuteMethod<RealDataExecuteResult, RealDataCondition>(agentCondition, moduleName, CallBackQueryProcess);
            // Replaces any ActionID the deserialized result carried, so the returned object always
            // holds the ID generated above.
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        /// 历史数据查询
        /// </summary>
        /// <param name="agentCondition">历史数据查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public QueryHistoryExecuteResult QueryHistory(HistoryDataCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            // Tagging and execution work as in QueryRealData. HistoryDataCondition is shared with
            // GetHistoryDataCount, and only the result type, which picks the deserializer, tells
            // the two queries apart.
            string moduleName = "历史数据查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            QueryHistoryExecuteResult result = this.ExecuteMethod<QueryHistoryExecuteResult, HistoryDataCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        /// 历史数据查询总记录数
        /// </summary>
        /// <param name="agentCondition">历史数据查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public QueryHistoryDataTotalCountExecuteResult GetHistoryDataCount(HistoryDataCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史数据总记录数查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // The count result type selects a different serializer entry, even though the
            // condition type is the same one QueryHistory uses.
            QueryHistoryDataTotalCountExecuteResult result = this.ExecuteMethod<QueryHistoryDataTotalCountExecuteResult, HistoryDataCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        /// 下载历史数据(Txt)
        /// </summary>
        /// <param name="agentCondition">历史数据查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public HistoryDataDownloadExecuteResult GetHistoryDataDownloadToTxt(HistoryDataDownloadTxtCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史数据下载Txt";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // All three download methods return HistoryDataDownloadExecuteResult, so they share
            // one serializer entry; only the condition type sent differs.
            HistoryDataDownloadExecuteResult result = this.ExecuteMethod<HistoryDataDownloadExecuteResult, HistoryDataDownloadTxtCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        ///  下载历史数据(Excel)
        /// </summary>
        /// <param name="agentCondition">历史数据查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public HistoryDataDownloadExecuteResult DownHistoryDataExcel(HistoryDataDownloadExcelCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史数据下载Excel";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // The Excel download uses the same result type as the Txt download;
            // HistoryDataDownloadExcelCondition is the only difference passed to the SDK.
            HistoryDataDownloadExecuteResult result = this.ExecuteMethod<HistoryDataDownloadExecuteResult, HistoryDataDownloadExcelCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        ///  下载历史数据(Inr)
        /// </summary>
        /// <param name="agentCondition">历史数据查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public HistoryDataDownloadExecuteResult DownHistoryDataInr(HistoryDataDownloadInrCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史数据下载Inr";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // The Inr download differs from the other two downloads only in its condition type.
            HistoryDataDownloadExecuteResult result = this.ExecuteMethod<HistoryDataDownloadExecuteResult, HistoryDataDownloadInrCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        ///  历史轨迹数据查询(按采样方式)
        /// </summary>
        /// <param name="agentCondition">历史数据采样查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public QueryHistoryTrailSampleExecuteResult QueryHistoryTrailSampleData(HistoryTrailDataSampleCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史轨迹采样数据查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // Three methods share HistoryTrailDataSampleCondition, and the result type given here
            // decides which of the three replies is deserialized.
            QueryHistoryTrailSampleExecuteResult result = this.ExecuteMethod<QueryHistoryTrailSampleExecuteResult, HistoryTrailDataSampleCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }


        /// <summary>
        ///  历史轨迹数据查询GPS纠偏(按采样方式)
        /// </summary>
        /// <param name="agentCondition">历史数据采样查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>

        public QueryHistoryTrailSampleGpsExecuteResult QueryHistoryTrailSampleDataGps(HistoryTrailDataSampleCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史轨迹采样Gps数据查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // The Gps result type picks its own serializer, although the condition is the same
            // kind QueryHistoryTrailSampleData sends.
            QueryHistoryTrailSampleGpsExecuteResult result = this.ExecuteMethod<QueryHistoryTrailSampleGpsExecuteResult, HistoryTrailDataSampleCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        /// 历史轨迹采样总记录数查询
        /// </summary>
        /// <param name="agentCondition">历史数据采样查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>

        public QueryHistorySampleDataCountExecuteResult QueryHistorySampleCount(HistoryTrailDataSampleCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史轨迹采样总记录数查询";
            // Same ActionID rule as the other methods, written without spaces around the
            // operators.
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid()+ (null==agentCondition.ActionID?string.Empty:";"+agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            QueryHistorySampleDataCountExecuteResult result = this.ExecuteMethod<QueryHistorySampleDataCountExecuteResult, HistoryTrailDataSampleCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        ///  历史里程数据查询(按统计方式)
        /// </summary>
        /// <param name="agentCondition">历史数据查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public QueryHistoryMileageExecuteResult QueryHistoryMileageData(HistoryMileageCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史里程数据查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // Like every pairing passed to ExecuteMethod, both types must be classes with public
            // parameterless constructors that implement the agent interfaces.
            QueryHistoryMileageExecuteResult result = this.ExecuteMethod<QueryHistoryMileageExecuteResult, HistoryMileageCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        /// 历史轨迹状态数据查询
        /// </summary>
        /// <param name="agentCondition">查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调处理方法</param>
        /// <returns>查询结果</returns>
        public QueryHistoryTrailDataStatusExecuteResult QueryHistoryTrailStatusData(HistoryTrailDataStatusCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史轨迹状态数据查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // The status data query and its total-count query both take
            // HistoryTrailDataStatusCondition and differ only in result type.
            QueryHistoryTrailDataStatusExecuteResult result = this.ExecuteMethod<QueryHistoryTrailDataStatusExecuteResult, HistoryTrailDataStatusCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        /// 历史轨迹状态数据查询(总记录数)
        /// </summary>
        /// <param name="agentCondition">查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调处理方法</param>
        /// <returns>查询结果</returns>
        public QueryHistoryTrailDataStatusTotalCountExecuteResult QueryHistoryTrailStatusDataTotalCount(HistoryTrailDataStatusCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "历史轨迹状态数据总记录数查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // The count variant sends the same condition type; its result type selects the count
            // serializer.
            QueryHistoryTrailDataStatusTotalCountExecuteResult result = this.ExecuteMethod<QueryHistoryTrailDataStatusTotalCountExecuteResult, HistoryTrailDataStatusCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        ///  参数基本统计查询
        /// </summary>
        /// <param name="agentCondition">查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调处理方法</param>
        /// <returns>查询结果</returns>
        public CarStatisticsExecuteResult GetCarStatistics(CarStatisticsCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "参数基本统计查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // The statistics query follows the same tag, execute and copy-back steps as every
            // other query method.
            CarStatisticsExecuteResult result = this.ExecuteMethod<CarStatisticsExecuteResult, CarStatisticsCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }

        /// <summary>
        /// 里程和车速统计查询
        /// </summary>
        /// <param name="agentCondition">里程和车速统计查询条件</param>
        /// <param name="CallBackQueryProcess">查询进度回调</param>
        /// <returns>查询结果</returns>
        public MileageAndSpeedStatisticsExecuteResult GetMileageAndSpeedStatistics(MileageAndSpeedStatisticsCondition agentCondition, Action<QueryProcessBar> CallBackQueryProcess = null)
        {
            string moduleName = "里程和车速统计查询";
            agentCondition.ActionID = moduleName + ";" + DateTime.Now + ";" + Guid.NewGuid() + (null == agentCondition.ActionID ? string.Empty : ";" + agentCondition.ActionID);
            string actionID = agentCondition.ActionID;
            // The mileage and speed statistics query uses its own condition and result pair
            // through the shared ExecuteMethod.
            MileageAndSpeedStatisticsExecuteResult result = this.ExecuteMethod<MileageAndSpeedStatisticsExecuteResult, MileageAndSpeedStatisticsCondition>(agentCondition, moduleName, CallBackQueryProcess);
            result.ActionID = actionID;
            return result;
        }


        /// <summary>
        /// 查询处理
        /// </summary>
        /// <typeparam name="TResult">返回类型</typeparam>
        /// <typeparam name="TCondition">参数类型</typeparam>
        /// <param name="agentCondition">参数类型实例</param>
        /// <param name="moduleName">模块名称</param>
        /// <param name="CallBackQueryProcess">执行进度处理方法(选填)</param>
        /// <returns>返回处理结果</returns>
        protected TResult ExecuteMethod<TResult, TCondition>(TCondition agentCondition, string moduleName, Action<QueryProcessBar> CallBackQueryProcess = null) where TResult : class, IAgentExecuteResult, new()
                                                                                                                                                         where TCondition : class, IAgentCondition, new()
        {
            // The default of a class type is null. It stays null when no serializer is registered
            // under the result type's name.
            TResult resultExecuteResult = default(TResult);
            string actionID = agentCondition.ActionID;
            // Passes the result Type so the SDK knows which reply is expected; the progress
            // callback, which may be null, is handed on unchanged.
            ResultProtocol result = sdknet.ExecuteQuery(agentCondition, typeof(TResult), CallBackQueryProcess);
            // A reply whose AgentResult is null or empty takes the error branch below instead of
            // being decoded.
            if (null != result && !string.IsNullOrEmpty(result.AgentResult))
            {
                XmlSerializer serializerResult = null;
                // The lookup key is the short type name, such as QueryHistoryExecuteResult, not
                // the namespace-qualified name. TryGetValue leaves serializerResult null when
                // there is no entry.
                sdknet.Serializer.TryGetValue(typeof(TResult).Name, out serializerResult);
                if (null!=serializerResult)
                {
                    // The bytes must be gzip data, because they go straight into a decompressing
                    // GZipStream; anything else makes Read throw.
                    byte[] bytes = AgentProtocolHelper.ToBytes(result.AgentResult);
                    using (MemoryStream ms = new MemoryStream(bytes))
                    using (GZipStream gzipdecompress = new GZipStream(ms, CompressionMode.Decompress))
                    using (MemoryStream mss = new MemoryStream())
                    {
                        // Decompresses in 2048-byte chunks. For 5000 decompressed bytes, the reads
                        // might return 2048, 2048 and 904, and then 0, which ends the loop.
                        byte[] uncompess = new byte[2048];
                        int lenght = 0;
                        while ((lenght = gzipdecompress.Read(uncompess, 0, uncompess.Length)) > 0)
                        {
                            mss.Write(uncompess, 0, lenght);
                        }
                        // Rewinding is needed because writing left the position at the end; without
                        // it, Deserialize would find no data.
                        mss.Position = 0;
                        // The cast succeeds only if the serializer registered under this name was
                        // built for TResult; otherwise it throws InvalidCastException.
                        resultExecuteResult = (TResult)serializerResult.Deserialize(mss);
                        ms.Close();
                        ms.Dispose();
                        mss.Close();
                        mss.Dispose();
                    }
                }
            }
            else
            {
                // Gives the caller an object rather than null when there is no result text,
                // carrying ErrorInfo from the protocol reply.
                resultExecuteResult = new TResult();
                if (null != result)
                {
                    resultExecuteResult.ErrorInfo = result.ErrorInfo;
                }
            }
            return resultExecuteResult;
        }
    }
}
