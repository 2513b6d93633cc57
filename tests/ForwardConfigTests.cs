/*
 * 转发平台配置加载：ConfigCaching 经 AccessvechileService（Oracle.DataAccess 替身 → SQLite）读
 * 020_part/forward.sql 中的协议配置、接入信息、车辆、变量表和映射表。连接串在 tests/App.config。
 */
using System;
using System.Linq;
using TorsaLin.Forward.Caching;
using TorsaLin.Forward.DAL;
using Xunit;

namespace TorsaLin.Tests
{
    public class ForwardConfigTests
    {
        [Fact]
        public void StartLoadsEveryTableThroughTheDal()
        {
            var cache = ConfigCaching.Instance;
            // Start fills this singleton from the database. Every assertion below reads what it
            // loaded, and ForwardPipelineTests calls Start on the same Instance.
            cache.Start();

            var protocol = Assert.Single(cache.ProtocolConfigList);
            Assert.Equal("TorsaLin.Forward.Protocols.SH.dll", protocol.PROTOCOLMODE);
            // VER is cast to double, so the check compares against 0.4 as a double.
            Assert.Equal(0.4, (double)protocol.VER.Value);
            Assert.Equal("SH", cache.ProtocolConfigureEntityDic[1].PROTOCOLID);

            Assert.Equal(12, protocol.VarTableList.Count);
            Assert.Equal("n-40;(n<-40||n>210)?0xFF:n", protocol.VarTableList.Single(v => v.VARIABLENAME == "电机控制器温度").VALUERANGE);

            Assert.Equal(3, protocol.VarMd5List.Count);
            // Mappings are keyed by MD5 value. DynamicColunms maps a variable name to its position
            // as a string, e.g. "21" and "101".
            var mapping = protocol.VarMd5TableItemEntityDic["202cb962ac59075b964b07152d234b71"];
            Assert.Equal(12, mapping.DynamicColunms.Count);
            Assert.Equal("21", mapping.DynamicColunms["高压电池电流"]);
            Assert.Equal("101", mapping.DynamicColunms["电机控制器温度"]);

            var access = Assert.Single(cache.AccessinformationList);
            Assert.Equal(0m, access.ACCESSTYPE);
            Assert.Equal("127.0.0.1", access.HOSTNAME);
            Assert.Equal(60001m, access.HOSTPORT);
            Assert.Equal("SH", access.ProtocolConfigEntity.PROTOCOLID);

            // Three vehicles are loaded; vehicle 8000001 has three entries in its DicVehicle.
            Assert.Equal(3, cache.AccessvechileDic.Count);
            Assert.Equal("沪A00002", cache.AccessvechileDic[8000001].LICENSEPLATE);
            Assert.Equal(3, cache.AccessvechileDic[8000001].DicVehicle.Count);
        }

        [Fact]
        public void TableNameFromConfigurationMustBePlain()
        {
            var service = new AccessvechileService();
            // A name carrying ';' and a second statement must be rejected with ArgumentException
            // rather than run.
            Assert.Throws<ArgumentException>(() => service.GetVarTableItemEntityByTableName("CONFIGUREVARIABLE;DROP TABLE ACCESSINFORMATION"));
        }
    }
}
