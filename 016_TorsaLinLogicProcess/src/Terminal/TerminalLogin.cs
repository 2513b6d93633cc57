/*
 * Handles a terminal login packet. Each unit goes to the plugin handler for its AFN and FN, along
 * with the terminal found in the online list, and any unit without a handler is logged as an
 * error.
 */
using TorsaLin.Core;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.Terminal
{
  public class TerminalLogin : IUdpLogic
  {
    private static string summary = "终端登录";
    private IBaseUdpProtocolEntityMethod protocolEntityMethod;
    private IPluginRefrectionManager pluginRefrectionManager;

    public byte Afn
    {
      get
      {
        return 2;
      }
    }

    public string Summary
    {
      get
      {
        return TerminalLogin.summary;
      }
    }

    public void BeginWork(WaitUdpProcessEntity sourceEntity)
    {
      BaseUdpProtocolEntity protocolEntity = sourceEntity.ProtocolEntity;
      // A packet that was not parsed is ignored.
      if (protocolEntity == null)
        return;
      // The lookup result is not checked, so when the terminal is not online the unit handlers
      // receive null.
      TerminalEntity terminalEntity = OnlineTerminalManager.Instance.Find(protocolEntity.TerminalCode);
      foreach (IUnitEntity unit in protocolEntity.Units)
      {
        // Requires PluginRefrectionManager to be assigned beforehand.
        IUdpUnitLogic logicUnitMethod = this.PluginRefrectionManager.GetLogicUnitMethod(unit.AFN, unit.FN);
        if (logicUnitMethod != null)
        {
          logicUnitMethod.Process(protocolEntity, terminalEntity, sourceEntity);
        }
        else
        {
          LogProvider.Create().Write(EventType.Error, string.Format("系统没有找到对应的 数据单元处理逻辑,请确认是否添加 AFN:{0},FN:{1}", (object) unit.AFN, (object) unit.FN));
        }
      }
    }

    public int Ver
    {
      get
      {
        return 0;
      }
    }

    public IBaseUdpProtocolEntityMethod ProtocolEntityMethod
    {
      get
      {
        return this.protocolEntityMethod;
      }
      set
      {
        this.protocolEntityMethod = value;
      }
    }

    public IPluginRefrectionManager PluginRefrectionManager
    {
      get
      {
        return this.pluginRefrectionManager;
      }
      set
      {
        this.pluginRefrectionManager = value;
      }
    }
  }
}
