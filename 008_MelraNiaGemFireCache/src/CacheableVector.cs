using System;
using System.Collections.Generic;

namespace MelraNia.GemFire.Cache
{
  /// <summary>
  /// This is not meant to be used directly with put/get on the region but 
  /// rather to pass a vector of <see cref="IGFSerializable"/> objects as 
  /// the parameter to various queries.
  /// </summary>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  [System.Reflection.DefaultMember("Item")]
  public class CacheableVector : List<IGFSerializable>, IGFSerializable
  {
    public CacheableVector(int capacity)
      : base(capacity)
    {
    }

    public CacheableVector(IEnumerable<IGFSerializable> collection)
      : base(collection)
    {
    }

    public CacheableVector()
    {
    }

    /// <summary>
    /// Construct a new <c>CacheableVector</c> with the given capacity.
    /// </summary>
    /// <param name="capacity">
    /// The initial capacity to reserve for this vector.
    /// </param>
    public static CacheableVector Create(int capacity)
    {
      return new CacheableVector(capacity);
    }

    /// <summary>
    /// Construct a new <c>CacheableVector</c> by copying the given objects.
    /// </summary>
    /// <param name="collection">
    /// A collection of objects which is copied into this vector.
    /// </param>
    public static CacheableVector Create(IEnumerable<IGFSerializable> collection)
    {
      return new CacheableVector(collection);
    }

    /// <summary>
    /// Construct a new empty <c>CacheableVector</c>.
    /// </summary>
    public static CacheableVector Create()
    {
      return new CacheableVector();
    }

    #region IGFSerializable Members

    /// <summary>
    /// Serialize this object
    /// </summary>
    /// <param name="output">
    /// The <c>DataOutput</c> object to use for serializing the object.
    /// </param>
    public virtual void ToData(DataOutput output)
    {
      output.WriteArrayLen(this.Count);
      foreach (IGFSerializable obj in this)
      {
        output.WriteObject(obj);
      }
    }

    /// <summary>
    /// Deserialize this object.
    /// </summary>
    /// <param name="input">
    /// The <c>DataInput</c> stream to use for reading the object data.
    /// </param>
    public virtual IGFSerializable FromData(DataInput input)
    {
      int arrayLen = input.ReadArrayLen();
      if (arrayLen > 0)
      {
        for (int index = arrayLen; index > 0; index--)
        {
          this.Add(input.ReadObject());
        }
      }
      return this;
    }

    /// <summary>
    /// Return the classId of the instance being serialized.
    /// This is used by deserialization to determine what instance
    /// type to create and deserialize into.
    /// </summary>
    public virtual uint ClassId
    {
      get
      {
        return 0x80000047;
      }
    }

    #endregion

    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableVector();
    }
  }

  /// <summary>
  /// This is not meant to be used directly with put/get on the region but 
  /// rather to pass a vector of <see cref="IGFSerializable"/> objects as 
  /// the parameter to various queries.
  /// </summary>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  [System.Reflection.DefaultMember("Item")]
  public class CacheableArrayList : CacheableVector
  {
    public CacheableArrayList(int capacity)
      :  base (capacity)
    {
    }

    public CacheableArrayList(IEnumerable<IGFSerializable> collection)
      : base(collection)
    {
    }

    public CacheableArrayList()
    {
    }

    /// <summary>
    /// Construct a new <c>CacheableArrayList</c> with the given capacity.
    /// </summary>
    /// <param name="capacity">
    /// The initial capacity to reserve for this vector.
    /// </param>
    public static CacheableArrayList Create(int capacity)
    {
      return new CacheableArrayList(capacity);
    }

    /// <summary>
    /// Construct a new <c>CacheableArrayList</c> by copying the given objects.
    /// </summary>
    /// <param name="collection">
    /// A collection of objects which is copied into this vector.
    /// </param>
    public static CacheableArrayList Create(IEnumerable<IGFSerializable> collection)
    {
      return new CacheableArrayList(collection);
    }

    /// <summary>
    /// Construct a new empty <c>CacheableArrayList</c>.
    /// </summary>
    public static CacheableArrayList Create()
    {
      return new CacheableArrayList();
    }

    #region IGFSerializable Members

    /// <summary>
    /// Return the classId of the instance being serialized.
    /// This is used by deserialization to determine what instance
    /// type to create and deserialize into.
    /// </summary>
    public override uint ClassId
    {
      get
      {
        return 0x80000041;
      }
    }

    #endregion
    
    new public static IGFSerializable CreateDeserializable()
    {
      return new CacheableArrayList();
    }
  }

  /// <summary>
  /// This is not meant to be used directly with put/get on the region but 
  /// rather to pass a vector of <see cref="IGFSerializable"/> objects as 
  /// the parameter to various queries.
  /// </summary>
  [Obsolete("Use classes and APIs from the MelraNia.GemFire.Cache.Generic namespace")]
  public class CacheableStack : Stack<IGFSerializable>, IGFSerializable
  {
    public CacheableStack(int capacity)
      : base(capacity)
    {
    }

    public CacheableStack(IEnumerable<IGFSerializable> collection)
      : base(collection)
    {
    }

    public CacheableStack()
    {
    }

    /// <summary>
    /// Construct a new <c>CacheableStack</c> with given capacity.
    /// </summary>
    /// <param name="capacity">
    /// The initial capacity to reserve for this stack.
    /// </param>
    public static CacheableStack Create(int capacity)
    {
      return new CacheableStack(capacity);
    }

    /// <summary>
    /// Construct a new <c>CacheableStack</c> by copying the given objects.
    /// </summary>
    /// <param name="collection">
    /// A collection of objects which is copied into this stack.
    /// </param>
    public static CacheableStack Create(IEnumerable<IGFSerializable> collection)
    {
      return new CacheableStack(collection);
    }

    /// <summary>
    /// Construct a new empty <c>CacheableStack</c>.
    /// </summary>
    public static CacheableStack Create()
    {
      return new CacheableStack();
    }

    #region IGFSerializable Members

    /// <summary>
    /// Serialize this object
    /// </summary>
    /// <param name="output">
    /// The <c>DataOutput</c> object to use for serializing the object.
    /// </param>
    public virtual void ToData(DataOutput output)
    {
      output.WriteArrayLen(this.Count);
      foreach (IGFSerializable obj in this)
      {
        output.WriteObject(obj);
      }
    }

    /// <summary>
    /// Deserialize this object.
    /// </summary>
    /// <param name="input">
    /// The <c>DataInput</c> stream to use for reading the object data.
    /// </param>
    public virtual IGFSerializable FromData(DataInput input)
    {
      int arrayLen = input.ReadArrayLen();
      if (arrayLen > 0)
      {
        IGFSerializable[] items = new IGFSerializable[arrayLen];
        for (int index = 0; index < arrayLen; index++)
        {
          items[index] = input.ReadObject();
        }
        for (int index = arrayLen - 1; index >= 0; index--)
        {
          this.Push(items[index]);
        }
      }
      return this;
    }

    /// <summary>
    /// Return the classId of the instance being serialized.
    /// This is used by deserialization to determine what instance
    /// type to create and deserialize into.
    /// </summary>
    public virtual uint ClassId
    {
      get
      {
        return 0x8000004A;
      }
    }

    #endregion

    public static IGFSerializable CreateDeserializable()
    {
      return new CacheableStack();
    }
  }
}
