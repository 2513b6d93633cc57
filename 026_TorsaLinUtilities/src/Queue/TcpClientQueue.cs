/*
 * Holds client entries keyed by ClientID in a dictionary, shared through Create. The list field is
 * only created, never filled, and serves as the lock object for every dictionary access. Push adds
 * or replaces, GetClient looks up by id, and GetTcpClients copies the values. The Remove overloads
 * delete by client id or by connection id.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using TorsaLin.Utilities.BaseSocket;
using System.Collections.Concurrent;

namespace TorsaLin.Utilities.Queue
{
    /// <summary>
    /// TCP客户端队列
    /// </summary>
    public class TcpClientQueue
    {
        private static TcpClientQueue _instance;
        private readonly List<ClientEntity> _asyncUserTokenList;
        /// <summary>
        /// 构造方法
        /// </summary>
        public static TcpClientQueue Create()
        {
            return _instance ?? (_instance = new TcpClientQueue());
        }
        Dictionary<string, ClientEntity> dics = null;
        /// <summary>
        /// 构造函数
        /// </summary>
        public TcpClientQueue()
        {
            if (_asyncUserTokenList == null)
            {
                _asyncUserTokenList = new List<ClientEntity>(CoreConfig.Create().TcpPoolSize);
                dics = new Dictionary<string, ClientEntity>(CoreConfig.Create().TcpPoolSize);
            }
        }
        /// <summary>
        /// 推送一个线程到待执行列表
        /// </summary>
        public void Push(ClientEntity token)
        {
            lock (_asyncUserTokenList)
            {
                // An existing ClientID is overwritten, so the latest entry for an id wins.
                if (dics.ContainsKey(token.ClientID))
                {
                    dics[token.ClientID] = token;
                }
                else
                {
                    dics.Add(token.ClientID, token);
                }
            }
        }
        /// <summary>
        /// 获取连接
        /// </summary>
        public ClientEntity GetClient(string clientid)
        {
            ClientEntity client;
            lock (_asyncUserTokenList)
            {
                // client stays null when the id is absent.
                dics.TryGetValue(clientid, out client);
            }
            return client;
        }
        /// <summary>
        /// 获取所有连接
        /// </summary>
        public List<ClientEntity> GetTcpClients()
        {
            lock (_asyncUserTokenList)
            {
                // ToList copies the values under the lock, so the caller's list doesn't change
                // with later pushes or removals.
                return dics.Values.ToList();
            }
        }
        /// <summary>
        /// 移除指定等待线程
        /// </summary>
        public bool Remove(string clientid)
        {
            lock (_asyncUserTokenList)
            {
                if (dics.ContainsKey(clientid))
                {
                    dics.Remove(clientid);
                }
                return true;
            }
        }
        /// <summary>
        /// 移除连接
        /// </summary>
        public bool Remove(int connectid)
        {
            // The loop walks a copied snapshot, so removing from dics inside it doesn't disturb
            // the enumeration. Every client with a matching ConnectID is removed, and the method
            // returns true even when none matched.
            List<ClientEntity> Clients = GetTcpClients();
            lock (_asyncUserTokenList)
            {
                foreach (ClientEntity client in Clients)
                {
                    if (client.ConnectID == connectid)
                        dics.Remove(client.ClientID);
                }
            }
            return true;

        }
    }
}
