namespace MelraNia.GemFire.Cache.Generic
{
  ///<summary> 
  ///A delegate to register for pdx auto serialization. 
  ///</summary>
  public delegate IPdxSerializable PdxTypeFactoryMethod();
}
