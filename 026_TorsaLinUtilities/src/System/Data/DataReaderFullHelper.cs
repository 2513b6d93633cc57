/*
 * 把 IDataReader 的每一行按列名填到 T 的公共可写属性或字段上（可忽略大小写），
 * DBNull 跳过，值转换为目标类型（Nullable 取其基础类型）。
 */
using System.Collections.Generic;
using System.Reflection;

namespace System.Data
{
    public class DataReaderFullHelper
    {
        /// <summary>
        /// Columns are matched to members once per reader, then each row becomes a new T. When
        /// autoDisposeReader is set, the finally block disposes the reader even if mapping throws.
        /// </summary>
        public List<T> FullListFromList<T>(IDataReader reader, bool autoDisposeReader, bool ignoreCase) where T : new()
        {
            var list = new List<T>();
            try
            {
                var flags = BindingFlags.Public | BindingFlags.Instance | (ignoreCase ? BindingFlags.IgnoreCase : 0);
                var members = new MemberInfo[reader.FieldCount];
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string name = reader.GetName(i);
                    // A writable public property wins; otherwise a public field of the same name
                    // is used, and a column matching neither stays null. With ignoreCase, two
                    // properties that differ only in case make GetProperty throw
                    // AmbiguousMatchException.
                    PropertyInfo p = typeof(T).GetProperty(name, flags);
                    if (p != null && p.CanWrite)
                        members[i] = p;
                    else
                        members[i] = typeof(T).GetField(name, flags);
                }
                while (reader.Read())
                {
                    T item = new T();
                    for (int i = 0; i < members.Length; i++)
                    {
                        // A skipped column leaves the member at the value new T gave it.
                        if (members[i] == null || reader.IsDBNull(i))
                            continue;
                        var p = members[i] as PropertyInfo;
                        Type type = p != null ? p.PropertyType : ((FieldInfo)members[i]).FieldType;
                        // For a Nullable type the value is converted to the underlying type and
                        // then boxed into the member, so an int? property takes a long column
                        // value as int.
                        object value = ChangeType(reader.GetValue(i), Nullable.GetUnderlyingType(type) ?? type);
                        if (p != null)
                            p.SetValue(item, value, null);
                        else
                            ((FieldInfo)members[i]).SetValue(item, value);
                    }
                    list.Add(item);
                }
            }
            finally
            {
                if (autoDisposeReader)
                    reader.Dispose();
            }
            return list;
        }

        static object ChangeType(object value, Type type)
        {
            // A value already of the target type is returned as is. Enums need an integral value,
            // and Guid takes either a 16-byte array or its string form. Everything else goes
            // through Convert.ChangeType, which throws InvalidCastException, FormatException or
            // OverflowException when it cannot convert.
            if (type.IsInstanceOfType(value))
                return value;
            if (type.IsEnum)
                return Enum.ToObject(type, value);
            if (type == typeof(Guid))
                return value is byte[] ? new Guid((byte[])value) : new Guid(value.ToString());
            return Convert.ChangeType(value, type);
        }
    }
}
