/*
 * Pairs a native DataOutput pointer with a managed handle that releases it only when it owns it.
 * The ownership flag is tied to finalization: a non-owning handle never finalizes, and flipping
 * Own re-registers or suppresses the finalizer. Release goes through Dispose or InternalCleanup,
 * which call doneBuffer and then Delete on the pointer and null it, so a second release does
 * nothing.
 */
using System;

namespace MelraNia.GemFire.Cache.Internal
{
  /// <summary>
  /// Carries the managed handle next to the raw pointer, so the handle stays reachable while the
  /// struct is in use.
  /// </summary>
  public struct NativeOutputPointer
  {
    public unsafe NativeOutputPointer(gemfire.DataOutput * nativePtr, NativeDataOutputHandle mgObj)
    {
      m_nativePtr = nativePtr;
      m_mgObj = mgObj;
    }

    public unsafe gemfire.DataOutput* op_MemberSelection()
    {
      return m_nativePtr;
    }

    unsafe gemfire.DataOutput* m_nativePtr;
    NativeDataOutputHandle m_mgObj;
  }

  public partial class NativeDataOutputHandle : IDisposable
  {

    #region Private members

    private unsafe gemfire.DataOutput * m_nativeptr;
    private bool m_own;

    #endregion

    #region Protected members

    protected bool Own
    {
      get
      {
        return m_own;
      }
      set
      {
        // Assigning the current value is a no-op, so the finalizer registration is only changed on
        // a real ownership change.
        if (m_own != value)
        {
          if (value)
          {
            GC.ReRegisterForFinalize(this);
          }
          else
          {
            GC.SuppressFinalize(this);
          }
          m_own = value;
        }
      }
    }

    /// <summary>
    /// Cleanup function to be called by derived class Dispose(bool)
    /// implementations to release the unmanaged resources.
    /// </summary>
    protected unsafe void InternalCleanup()
    {
      // Nulling the pointer after release makes repeated cleanup calls harmless.
      if (m_own)
      {
        gemfire.DataOutput* nativeptr = m_nativeptr;
        if (nativeptr != null)
        {
          gemfire.DataOutputHelper.doneBuffer(nativeptr);
          Delete(nativeptr);
          m_nativeptr = null;
        }
      }
    }

    #endregion

    #region Internal constructor and members

    internal unsafe NativeDataOutputHandle(gemfire.DataOutput* nativeptr, bool own)
    {
      m_nativeptr = nativeptr;
      m_own = own;
      // A borrowed pointer has nothing to release, so its finalizer is suppressed from the start.
      if (!own)
      {
        GC.SuppressFinalize(this);
      }
    }

    internal unsafe NativeOutputPointer NativePtr
    {
      get
      {
        NativeOutputPointer doout = new NativeOutputPointer(m_nativeptr, this);
        return doout;
      }
    }

    internal unsafe gemfire.DataOutput* _NativePtr
    {
      get
      {
        return m_nativeptr;
      }
    }

    #endregion

    #region IDisposable Members

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]    
      protected virtual unsafe void Dispose(bool disposing)
    {
      // Both branches release the pointer only when it is owned, so the disposing flag does not
      // change the result.
      if(disposing)
      {
        if (m_own)
        {
          gemfire.DataOutput* nativeptr = m_nativeptr;
          if (nativeptr != null)
          {
            gemfire.DataOutputHelper.doneBuffer(nativeptr);
            Delete(nativeptr);
            m_nativeptr = null;
          }
        }
      }
      else
      {
        InternalCleanup();
      }
    }

    /// <summary>
    /// Basic dispose method to reclaim/unregister resources. The derived classes
    /// have complete control on implementation of this method.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    ~NativeDataOutputHandle()
    {
      // Passing false routes finalization through InternalCleanup.
      Dispose(false);
    }

    #endregion
  }
}
