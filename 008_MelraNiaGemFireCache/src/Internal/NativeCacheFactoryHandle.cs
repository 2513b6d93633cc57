using System;

namespace MelraNia.GemFire.Cache.Internal
{
  /// <summary>
  /// Holds a reference to the native cache factory and releases it when disposed.
  /// </summary>
  public class NativeCacheFactoryHandle
      : IDisposable
  {
    private unsafe gemfire.CacheFactory* m_nativeptr;

    private unsafe void CleanupNative()
    {
      gemfire.CacheFactory* nativeptr = m_nativeptr;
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

    internal unsafe NativeCacheFactoryHandle(gemfire.CacheFactory* nativeptr)
    {
      m_nativeptr = nativeptr;
      if (nativeptr != null)
      {
        NativeMethods.PreserveSharedBase((gemfire.SharedBase*)nativeptr);
      }
    }

    #endregion

    #region Private members

    internal unsafe CacheFactoryPtr NativePtr
    {
      get
      {
        CacheFactoryPtr tmp = new CacheFactoryPtr(m_nativeptr, this);
        return tmp;
      }
    }

    /// <summary>
    /// Returns the underlying unmanaged object address; used on unmanaged side.
    /// </summary>
    internal unsafe gemfire.CacheFactory* _NativePtr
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
