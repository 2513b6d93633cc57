/*
 * Handles a terminal's reply to a parameter query. For an online terminal it updates the last
 * receive time and Seq and runs the plugin handler of each unit. It then drops the pending
 * commands that match the reply's Seq and hands the reply, with those commands, to
 * SyncDataInteractiveSupervise.
 */
using System.Collections.Generic;
using TorsaLin.Core;
using TorsaLin.Core.SyncInteractive;
using TorsaLin.Utilities;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.Terminal
{
  internal class TerminalQuery : IUdpLogic
  {
    private static string summary = " 终端参数查询功能";
    private IBaseUdpProtocolEntityMethod protocolEntityMethod;
    private IPluginRefrectionManager pluginRefrectionManager;

    public byte Afn
    {
      get
      {
        return 10;
      }
    }

    public string Summary
    {
      get
      {
        return TerminalQuery.summary;
      }
    }

    public void BeginWork(WaitUdpProcessEntity sourceEntity)
    {
      BaseUdpProtocolEntity udpData = sourceEntity.ProtocolEntity;
      // Unparsed packets and terminals not in the online list are ignored without logging.
      if (udpData == null)
        return;
      TerminalEntity terminalEntity = OnlineTerminalManager.Instance.Find(udpData.TerminalCode);
      if (terminalEntity == null)
        return;
      terminalEntity.LastReciveOrSendTime = System.DateTime.Now;
      terminalEntity.LastReciveSEQ = udpData.Seq;
      foreach (IUnitEntity unitEntity in udpData.Units)
      {
        // Units without a handler are skipped silently, unlike in the login and real-time data
        // handlers.
        IUdpUnitLogic logicUnitMethod = this.PluginRefrectionManager.GetLogicUnitMethod(unitEntity.AFN, unitEntity.FN);
        if (logicUnitMethod != null)
        {
          logicUnitMethod.Process(udpData, terminalEntity, sourceEntity);
        }
      }
      BaseUdpProtocolEntity protocolEntity = sourceEntity.ProtocolEntity;
      // Removing the matching commands returns them; null or an empty list means no command was
      // waiting on this Seq.
      List<CommandEntity> list = TerminalCmmmandManager.Instance.RemoveCommandBySEQ(protocolEntity.TerminalCode, protocolEntity.Seq);
      // A reply with a key-528 unit is synchronized only when it answers a pending command, while
      // any other reply is synchronized even with no commands.
      if (protocolEntity.UnitsDictionary.ContainsKey((ushort) 528) && (list == null || list.Count == 0))
        return;
      SyncDataInteractiveSupervise.Instance.SyncDataInteractive(udpData, terminalEntity, list);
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
