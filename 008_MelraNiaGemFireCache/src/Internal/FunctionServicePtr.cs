/*
 * Pairs a native function service pointer with its managed handle object, so both pass around as
 * one value.
 */
namespace MelraNia.GemFire.Cache.Internal
{
  public struct FunctionServicePtr
  {
    private unsafe gemfire.FunctionService* m_nativePtr;
    /// <summary>
    /// Holding the managed handle here keeps it reachable for as long as this struct is.
    /// </summary>
    private FunctionServiceHandle m_mgObj;

    public unsafe FunctionServicePtr(gemfire.FunctionService* nativePtr, FunctionServiceHandle mgObj)
    {
      m_nativePtr = nativePtr;
      m_mgObj = mgObj;
    }
  }
}
