using MelraNia.GemFire.Cache.Generic;


namespace MelraNia.GemFire.Cache.Generic
{
  ///<summary>
  ///User need to implement the ResultCollector to handle the results from the server.
  ///This interface expose the methods to be implemented to consume the function
  ///results (in the <c>IGFSerializable</c> form) coming from the server.
  ///</summary>
  public interface ResultCollectorG
  {
    /// <summary>
    /// This method is a callback provided by GemFire system that a function execution
    /// can use to add results one-by-one that are collected by ResultCollector.
    /// </summary>
    /// <param name="result">
    /// one of the result from the server as a <c>IGFSerializable</c> object.
    /// </param>
    void AddResult( object result );

    /// <summary>
    /// This method is a callback that informs ResultCollector that execution is
    /// complete and no further results are expected.
    /// </summary>
    void EndResults();

    /// <summary>
    /// This method is a callback that informs ResultCollector to cleanup the temporary
    /// results.
    /// </summary>
    void ClearResults();
  }
}
