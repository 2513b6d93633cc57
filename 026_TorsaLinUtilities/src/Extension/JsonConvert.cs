/*
 * Streams a JSON string token by token and collects one ExpressionEntity for each object
 * encountered. It fills Name, Rule and Where from string-valued properties.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace TorsaLin.Utilities.Extension
{
    public static class JsonConvert
    {
        /// <summary>
        /// 转换为List集合
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static List<ExpressionEntity> ConvertToLst(this string str)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(str));
            ExpressionEntity entity = null;
            var rLst = new List<ExpressionEntity>();

            //读取数据的方法
            while (reader.Read())
            {
                // Objects are recognised at any depth, so both a top-level array of objects and a
                // single object produce entities.
                if (reader.TokenType == JsonToken.StartObject)
                {
                    entity = new ExpressionEntity();
                    // 读取单个对象
                    while (reader.Read())
                    {
                        if (reader.TokenType == JsonToken.EndObject)
                        {
                            // An object with none of the three properties is still added, with
                            // default values.
                            rLst.Add(entity);
                            break;
                        } // 读取属性的名字
                        else if (reader.TokenType == JsonToken.PropertyName)
                        {
                            // 属性值的名字
                            object value = reader.Value;
                            // 向下读取 属性内容
                            reader.Read();
                            // 再次判断是否为属性值的 值
                            if (reader.TokenType == JsonToken.String)
                            {
                                // Property names are upper-cased before matching, so "name" and
                                // "Name" both set Name. Values are trimmed, non-string values are
                                // skipped and unknown properties are ignored.
                                switch (value.ToString().ToUpper())
                                {
                                    case "NAME": entity.Name = reader.Value.ToString().Trim(); break;
                                    case "RULE": entity.Rule = reader.Value.ToString().Trim(); break;
                                    case "WHERE": entity.Where = reader.Value.ToString().Trim(); break;
                                    default:break;
                                }
                            }
                        }
                    }
                }
            }
            
            reader.Close();
            return rLst;
        }
    }
}
