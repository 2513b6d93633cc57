/*
 * Handles a terminal's answer packet. It refreshes the online terminal's last receive time, socket
 * and remote endpoint. If commands are pending for that terminal, every unit handler runs once per
 * pending command while that command is exposed in the packet's ContextDictionary. The commands
 * matching the reply's Seq are then removed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TorsaLin.Core;
using torsaLin.Logs;
using TorsaLin.Utilities;
using TorsaLin.Utilities.LogicInterface;
using TorsaLin.Utilities.Pool;
using TorsaLin.Utilities.Protocol;

namespace TorsaLin.Logic.Process.Terminal
{
  public class TerminalResoned : IUdpLogic
  {
    private static string summary = "终端应答";
    private IBaseUdpProtocolEntityMethod protocolEntityMethod;
    private IPluginRefrectionManager pluginRefrectionManager;

    public byte Afn
    {
      get
      {
        return 0;
      }
    }

    public string Summary
    {
      get
      {
        return TerminalResoned.summary;
      }
    }

    public void BeginWork(WaitUdpProcessEntity sourceEntity)
    {
      BaseUdpProtocolEntity protocolEntity = sourceEntity.ProtocolEntity;
      if (protocolEntity == null)
        return;
      TerminalEntity terminalEntity = OnlineTerminalManager.Instance.Find(protocolEntity.TerminalCode);
      // Answers from terminals not in the online list are ignored.
      if (terminalEntity == null)
        return;
      terminalEntity.LastReciveOrSendTime = DateTime.Now;
      // Each answer records the socket and endpoint it arrived on, so the terminal entity tracks
      // where it last answered from.
      terminalEntity.CurrentSocket = sourceEntity.Handler;
      terminalEntity.RemoteIpEP = sourceEntity.Point;
      List<CommandEntity> commandEntityList = (List<CommandEntity>) null;
      // Without pending commands, no unit handler runs at all.
      if (TerminalCmmmandManager.Instance.TryGetCommands(protocolEntity.TerminalCode, out commandEntityList) && commandEntityList != null && commandEntityList.Count > 0)
      {
        if (sourceEntity.ContextDictionary == null)
          sourceEntity.ContextDictionary = new Dictionary<string, object>();
        // Iterating over a copy keeps the loop independent of later changes to the list returned
        // by the manager.
        List<CommandEntity> commandEntityList1 = new List<CommandEntity>();
        if (commandEntityList != null)
          commandEntityList1.AddRange((IEnumerable<CommandEntity>) commandEntityList);
        foreach (CommandEntity commandEntity in commandEntityList1)
        {
          object obj = null;
          bool lockTaken = false;
          try
          {
            // The command is stored under its Afn followed by "cmd", e.g. Afn 4 gives "4cmd",
            // while the dictionary's monitor is held, so handlers can read it during their Process
            // call.
            Monitor.Enter(obj = sourceEntity.ContextDictionary, ref lockTaken);
            sourceEntity.ContextDictionary.Add(string.Concat((object) commandEntity.ProtocolEntity.Afn, (object) "cmd"), (object) commandEntity);
          }
          finally
          {
            if (lockTaken)
              Monitor.Exit(obj);
          }
          // All units are handled once per pending command, so two commands and three units mean
          // six Process calls; handlers are looked up with the packet's Afn and the unit's FN.
          foreach (IUnitEntity unitEntity in protocolEntity.Units)
          {
            IUdpUnitLogic logicUnitMethod = this.PluginRefrectionManager.GetLogicUnitMethod(protocolEntity.Afn, unitEntity.FN);
            if (logicUnitMethod != null)
            {
              logicUnitMethod.Process(protocolEntity, terminalEntity, sourceEntity);
            }
            else
            {
              LogProvider.Create().Write(EventType.Error, string.Format("TerminalResoned Logic没有找到对应的 数据单元处理逻辑,请确认是否添加 AFN:{0},FN:{1}", (object) protocolEntity.Afn, (object) unitEntity.FN));
            }
          }
          bool lockTaken1 = false;
          try
          {
            Monitor.Enter(obj = sourceEntity.ContextDictionary, ref lockTaken1);
            // Removing the entry after each pass lets the next command with the same Afn be added
            // without a duplicate-key exception.
            sourceEntity.ContextDictionary.Remove(string.Concat((object) commandEntity.ProtocolEntity.Afn, (object) "cmd"));
          }
          finally
          {
            if (lockTaken1)
              Monitor.Exit(obj);
          }
        }
        // After all passes, pending commands are removed by the reply's Seq.
        TerminalCmmmandManager.Instance.RemoveCommandBySEQ(protocolEntity.TerminalCode, protocolEntity.Seq);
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
