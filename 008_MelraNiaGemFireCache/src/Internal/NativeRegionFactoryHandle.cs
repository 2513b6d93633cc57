using System;

namespace MelraNia.GemFire.Cache.Internal
{
  public struct RegionFactoryPtr
  {
    private unsafe gemfire.RegionFactory* m_nativePtr;
    private NativeRegionFactoryHandle m_mgObj;

    public unsafe RegionFactoryPtr(gemfire.RegionFactory* nativePtr, NativeRegionFactoryHandle mgObj)
    {
      m_nativePtr = nativePtr;
      m_mgObj = mgObj;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public unsafe gemfire.RegionFactory* op_MemberSelection()
    {
      return m_nativePtr;
    }
  }

  public class NativeRegionFactoryHandle
      : IDisposable
  {
    private unsafe gemfire.RegionFactory* m_nativeptr;

    private unsafe void CleanupNative()
    {
      gemfire.RegionFactory* nativeptr = m_nativeptr;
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

    #region Internal constructor/factory functions

    internal unsafe NativeRegionFactoryHandle(gemfire.RegionFactory* nativeptr)
    {
      m_nativeptr = nativeptr;
      if (nativeptr != null)
      {
        NativeMethods.PreserveSharedBase((gemfire.SharedBase*)nativeptr);
      }
    }

    #endregion

    #region Private members

    internal unsafe RegionFactoryPtr NativePtr
    {
      get
      {
        RegionFactoryPtr tmp = new RegionFactoryPtr(m_nativeptr, this);
        return tmp;
      }
    }

    /// <summary>
    /// Returns the underlying unmanaged object address; used on unmanaged side.
    /// </summary>
    internal unsafe gemfire.RegionFactory* _NativePtr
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
  }

}
