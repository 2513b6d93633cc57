/*
 * Fetches the variable names of a terminal's DBC (the file its MD5 names) from the terminal: Push
 * asks for the first page with a parameter query F21 (MD5, start and end index), each answer
 * (RequestParameterDBC) keeps its names and asks for the next page, and once all count names are
 * there they go to DBCVarinameBuffer and the DBC counts as complete. A request left unanswered
 * for the terminal's Interval seconds is asked again by the next Push.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using TorsaLin.Core.TerminalSend;
using TorsaLin.DataProvider.Buffer;
using TorsaLin.Entities.DataEntities;
using TorsaLin.Entities.UnitEntities;
using TorsaLin.Utilities;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Core.DBCVariable
{
    /// <summary>
    /// 从终端获取DBC变量名
    /// </summary>
    public class VariableDBCToGetUpdates
    {
        private static readonly VariableDBCToGetUpdates instance = new VariableDBCToGetUpdates();

        public static VariableDBCToGetUpdates Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// 每次请求的变量条数
        /// </summary>
        public const int PageSize = 20;

        /// <summary>
        /// 变量已完整的DBC [MD5, 变量总数]
        /// </summary>
        private readonly ConcurrentDictionary<string, int> integrated = new ConcurrentDictionary<string, int>();

        /// <summary>
        /// 正在接收的DBC变量 [MD5, [序号, 变量]]
        /// </summary>
        private readonly Dictionary<string, SortedDictionary<int, DBCVariableEntity>> receiving = new Dictionary<string, SortedDictionary<int, DBCVariableEntity>>();

        /// <summary>
        /// DBC 的变量是否已完整
        /// </summary>
        public bool DBCVaribableIsIntegrated(string md5, int count)
        {
            int total;
            return integrated.TryGetValue(md5.ToLower(), out total) && total == count;
        }

        /// <summary>
        /// 开始向终端请求 DBC 变量
        /// </summary>
        public void Push(string md5, uint terminalCode, TerminalEntity terminal, int count, DateTime time)
        {
            if (terminal.IsCustomeVariableRequst && terminal.DBCCurrentChangeTime.AddSeconds(terminal.Interval) > time)
            {
                return;
            }
            terminal.IsCustomeVariableRequst = true;
            terminal.DBCVariableTotalCount = count;
            terminal.DBCCurrentVariableIndex = 0;
            terminal.DBCCurrentChangeTime = time;
            lock (receiving)
            {
                receiving[md5.ToLower()] = new SortedDictionary<int, DBCVariableEntity>();
            }
            Request(md5, terminalCode, terminal, 1, count);
        }

        /// <summary>
        /// 终端应答的一页 DBC 变量
        /// </summary>
        /// <param name="parameter">参数查询F21应答</param>
        /// <param name="md5">终端当前DBC的MD5</param>
        /// <param name="terminal">终端</param>
        /// <param name="count">变量总数</param>
        public void RequestParameterDBC(ParameterEntityF21 parameter, string md5, TerminalEntity terminal, int count)
        {
            if (string.IsNullOrEmpty(md5) || parameter.VariableNames == null)
            {
                return;
            }
            md5 = md5.ToLower();
            List<DBCVariableEntity> complete = null;
            int next;
            lock (receiving)
            {
                SortedDictionary<int, DBCVariableEntity> variables;
                if (!receiving.TryGetValue(md5, out variables))
                {
                    variables = new SortedDictionary<int, DBCVariableEntity>();
                    receiving.Add(md5, variables);
                }
                foreach (var name in parameter.VariableNames)
                {
                    variables[name.Serial] = new DBCVariableEntity
                    {
                        TerminalCode = terminal.TerminalCode,
                        MD5Code = md5,
                        Serial = name.Serial,
                        DataType = name.DataType,
                        VariableName = name.VariableName
                    };
                }
                next = variables.Count > 0 ? variables.Keys.Max() + 1 : 1;
                if (variables.Count >= count)
                {
                    complete = variables.Values.ToList();
                    receiving.Remove(md5);
                }
            }
            terminal.DBCCurrentChangeTime = DateTime.Now;
            terminal.DBCCurrentVariableIndex = next - 1;
            if (complete == null)
            {
                if (parameter.VariableNames.Count > 0)
                {
                    Request(md5, terminal.TerminalCode, terminal, next, count);
                }
                return;
            }
            foreach (var variable in complete)
            {
                DBCVarinameBuffer.Create().Push(variable);
            }
            integrated[md5] = count;
            terminal.IsCustomeVariableRequst = false;
            terminal.DBCVariableInitDBTotalCount = count;
        }

        /// <summary>
        /// 请求一页变量(参数查询F21)
        /// </summary>
        private void Request(string md5, uint terminalCode, TerminalEntity terminal, int start, int count)
        {
            var protocol = new BaseUdpProtocolEntity
            {
                Afn = 0x0A,
                TerminalCode = terminalCode,
                Seq = terminal.SEQ
            };
            protocol.Units.Add(new ParameterEntityF21
            {
                Md5 = md5,
                DBCParameterNameStartIndex = (ushort)start,
                DBCParameterNameEndIndex = (ushort)Math.Min(count, start + PageSize - 1)
            });
            TerminalSendBuffer.Instance.Push(protocol, terminal, terminal.RemoteIpEP);
        }
    }
}
