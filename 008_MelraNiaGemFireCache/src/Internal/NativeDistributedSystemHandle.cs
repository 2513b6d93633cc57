using System;

namespace MelraNia.GemFire.Cache.Internal
{
  public struct DistributedSystemPtr
  {
    private unsafe gemfire.DistributedSystem* m_nativePtr;
    private NativeDistributedSystemHandle m_mgObj;

    public unsafe DistributedSystemPtr(gemfire.DistributedSystem* nativePtr, NativeDistributedSystemHandle mgObj)
    {
      m_nativePtr = nativePtr;
      m_mgObj = mgObj;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public unsafe gemfire.DistributedSystem* op_MemberSelection()
    {
      return m_nativePtr;
    }
  }

  public class NativeDistributedSystemHandle
      : IDisposable
  {
    private unsafe gemfire.DistributedSystem* m_nativeptr;

    private unsafe void CleanupNative()
    {
      gemfire.DistributedSystem* nativeptr = m_nativeptr;
      if (nativeptr != null)
      {
        NativeMethods.ReleaseSharedBase((gemfire.SharedBase*)nativeptr);
        m_nativeptr = null;
      }
    }

    /// <summary>
    /// Releases the native object when disposed explicitly.
    /// </summary>
    private void DisposeNative()
    {
      CleanupNative();
    }

    /// <summary>
    /// Releases the native object when finalized.
    /// </summary>
    private void FinalizeNative()
    {
      CleanupNative();
    }

    #region Private members

    internal unsafe DistributedSystemPtr NativePtr
    {
      get
      {
        DistributedSystemPtr tmp = new DistributedSystemPtr(m_nativeptr, this);
        return tmp;
      }
    }

    /// <summary>
    /// Returns the underlying unmanaged object address; used on unmanaged side.
    /// </summary>
    internal unsafe gemfire.DistributedSystem* _NativePtr
    {
      get
      {
        return m_nativeptr;
      }
    }

    /// <summary>
    /// Release unmanaged resources when this object goes out of scope
    /// </summary>
    protected void InternalCleanup()
    {
      CleanupNative();
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Implements the <c>IDisposable.Dispose(bool)</c> function.
    /// </summary>
    /// <remarks>
    /// This function releases the reference to the unmanaged object.
    /// </remarks>
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
      if (disposing)
      {
        CleanupNative();
      }
      else
      {
        FinalizeNative();
      }
    }

    /// <summary>
    /// Disposes of this instance.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region Internal constructor/factory functions

    internal unsafe NativeDistributedSystemHandle(gemfire.DistributedSystem* nativeptr)
    {
      m_nativeptr = nativeptr;
      if (nativeptr != null)
      {
        NativeMethods.PreserveSharedBase((gemfire.SharedBase*)nativeptr);
      }
    }

    #endregion
  }

}
