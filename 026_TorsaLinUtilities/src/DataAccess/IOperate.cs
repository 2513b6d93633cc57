/*
 * Contract for a data handler identified by InterfaceId that writes, queries and updates
 * BaseDataEntity records, singly or as lists.
 */
using System.Collections.Generic;

namespace TorsaLin.Utilities.DataAccess
{
    public interface IOperate
    {
        /// <summary>
        /// 处理接口ID:1/2/3/4/5/6
        /// </summary>
        ushort InterfaceId { get; }

        bool Write(BaseDataEntity entity);

        bool Write(List<BaseDataEntity> entities);

        List<BaseDataEntity> Query(BaseDataEntity entity);

        bool Update(BaseDataEntity entity);

        bool Update(List<BaseDataEntity> entity);
    }
}
