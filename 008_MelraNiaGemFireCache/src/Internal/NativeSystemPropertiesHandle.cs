using System;

namespace MelraNia.GemFire.Cache.Internal
{
  public struct SystemPropertiesPtr
  {
    private unsafe gemfire.SystemProperties* m_nativePtr;
    private NativeSystemPropertiesHandle m_mgObj;

    public unsafe SystemPropertiesPtr(gemfire.SystemProperties* nativePtr, NativeSystemPropertiesHandle mgObj)
    {
      m_nativePtr = nativePtr;
      m_mgObj = mgObj;
    }

    [System.Runtime.CompilerServices.SpecialName]
    public unsafe gemfire.SystemProperties* op_MemberSelection()
    {
      return m_nativePtr;
    }
  }

  public class NativeSystemPropertiesHandle
      : IDisposable
  {
    private unsafe gemfire.SystemProperties* m_nativeptr;

    private bool m_own;

    private unsafe void CleanupNative()
    {
      if (m_own)
      {
        gemfire.SystemProperties* nativeptr = m_nativeptr;
        if (nativeptr != null)
        {
          NativeMethods.DestroySystemProperties(nativeptr);
          NativeMethods.Delete(nativeptr);
          m_nativeptr = null;
        }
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

    internal unsafe NativeSystemPropertiesHandle(gemfire.SystemProperties* nativeptr, bool own)
    {
      m_nativeptr = nativeptr;
      m_own = own;
      if (!own)
      {
        GC.SuppressFinalize(this);
      }
    }

    #endregion

    #region Private members

    internal unsafe SystemPropertiesPtr NativePtr
    {
      get
      {
        SystemPropertiesPtr tmp = new SystemPropertiesPtr(m_nativeptr, this);
        return tmp;
      }
    }

    /// <summary>
    /// Returns the underlying unmanaged object address; used on unmanaged side.
    /// </summary>
    internal unsafe gemfire.SystemProperties* _NativePtr
    {
      get
      {
        return m_nativeptr;
      }
    }

    /// <summary>
    /// False to prevent deletion of allocated pointer, when wrapping a native
    /// pointer provided by users.
    /// </summary>
    protected bool Own
    {
      get
      {
        return m_own;
      }
      set
      {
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
        }

        m_own = value;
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
    /// This function deletes the unmanaged object if it is owned.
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

    /// <summary>
    /// Default constructor
    /// </summary>
    internal unsafe NativeSystemPropertiesHandle()
    {
      m_nativeptr = null;
      m_own = true;
    }

    /// <summary>
    /// Protected method for derived classes to set the member data.
    /// </summary>
    protected unsafe void SetPtr(gemfire.SystemProperties* nativeptr, bool own)
    {
      m_nativeptr = nativeptr;
      m_own = own;
    }
  }
}
