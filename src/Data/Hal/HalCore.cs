using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nebulosa.Data.Orm;
using System.Web;
using System.Web.UI;
using System.IO;
using System.Web.Script.Serialization;
using Nebulosa.Data.Providers;

namespace Nebulosa.Data.Hal
{
    /// <summary>
    /// JSON file store kept in memory; maps full type names to lists of models, and each list is
    /// serialized as its own JSON string.
    /// </summary>
    public class HalCore
    {
        protected string path;
        protected Dictionary<string, List<object>> entities;

        public HalCore()
        {
            // Needs a live HTTP request, since the path is resolved through HttpContext.Current.
            path = HttpContext.Current.Server.MapPath("~/App_Data/nebulosa.ndb");

            entities = new Dictionary<string, List<object>>();

            LoadEntitiesDatabase();
        }
        
        protected void LoadEntitiesDatabase()
        {
            // With no file the store starts empty; Save creates the file later.
            if (!File.Exists(path)) return;            

            string serial = File.ReadAllText(path);

            DbProvider.Trace += "#####" + serial.Length + "#####";

            JavaScriptSerializer ser = new JavaScriptSerializer();

            // The outer JSON holds one serialized list per type name, so each list is deserialized
            // again below with its real element type.
            Dictionary<string, string> serials = ser.Deserialize<Dictionary<string, string>>(serial);
            
            foreach (string key in serials.Keys)
            {
                // Type.GetType resolves a bare full name only for types in this assembly or
                // mscorlib; a type it cannot find yields null and MakeGenericType then throws.
                Type type = Type.GetType(key);

                Type genericType = typeof(List<>);

                Type constructedListType = genericType.MakeGenericType(type);

                MethodInfo method = ser.GetType().
                    GetMethod("Deserialize", new Type[] { typeof(string) }).
                    MakeGenericMethod(constructedListType);

                // Deserialize returns a typed List, which is read as IEnumerable of object so it
                // can sit in the shared dictionary.
                List<object> list = ((IEnumerable<object>)method.Invoke(ser, 
                     new object[] { serials[key] })).Cast<object>().ToList();

                entities.Add(key, list);
            }     
        }

        public void Save()
        {
            Dictionary<string, string> serials = new Dictionary<string, string>();

            JavaScriptSerializer ser = new JavaScriptSerializer();

            foreach (string key in entities.Keys)
            {
                serials.Add(key, ser.Serialize(entities[key]));
            }
            
            // The whole file is rewritten on every save; nothing merges with other writers.
            File.WriteAllText(path, ser.Serialize(serials));
        }
        
        /// <summary>
        /// Adds the model only when no stored record of its type matches its primary key values; a
        /// duplicate is silently skipped.
        /// </summary>
        public void Insert<T> (T model)
        {
            if (!entities.ContainsKey(model.GetType().ToString()))
            {
                entities.Add(model.GetType().ToString(), new List<object>());
            }

            // Unique indexes are collected but never checked.
            List<PropertyInfo> uniques = ((Model)(object)model).GetIndexes(true);

            // With no primary keys Get compares nothing, finds nothing, and the model is always
            // added.
            if (GetByKey(model) != null) return;

            entities[typeof(T).ToString()].Add(model);     
        }
        
        /// <summary>
        /// Replaces the stored record of the model's type whose primary key values equal the
        /// model's; nothing if none does.
        /// </summary>
        public void Update<T> (T model)
        {
            Model stored = GetByKey(model);

            if (stored == null) return;

            List<object> list = entities[typeof(T).ToString()];

            list[list.IndexOf(stored)] = model;
        }
        
        /// <summary>
        /// Removes the stored record of the model's type whose primary key values equal the
        /// model's; nothing if none does.
        /// </summary>
        public void Delete<T> (T model)
        {
            Model stored = GetByKey(model);

            if (stored == null) return;

            entities[typeof(T).ToString()].Remove(stored);
        }

        /// <summary>
        /// Returns the stored record of the model's type whose primary key values equal the
        /// model's; null if none.
        /// </summary>
        protected Model GetByKey<T> (T model)
        {
            List<PropertyInfo> pks = ((Model)(object)model).GetPrimaryKeys();

            Type modelType = typeof(T);

            // Model types need a public parameterless constructor, or ctor is null here.
            var ctor = modelType.GetConstructor(new Type[] { });

            // A blank probe holding the key values; its value-type fields keep their defaults, so
            // Get is handed the keys to compare alone.
            T test = (T)ctor.Invoke(new object[] { });
            
            for (int i = 0; i < pks.Count; i++)
            {
                test.GetType().GetProperty(pks[i].Name).SetValue(test, pks[i].GetValue(model, null), null);
            }

            return Get(test, pks);
        }
        
        /// <summary>
        /// Returns the first stored record whose values equal every non-null property of the probe,
        /// or only of the given properties; null if none.
        /// </summary>
        public Model Get<T> (T model, List<PropertyInfo> properties = null)
        {
            if (!entities.ContainsKey(model.GetType().ToString()))
            {
                entities.Add(model.GetType().ToString(), new List<object>());
            }

            List<Model> ret = new List<Model>();

            PropertyInfo[] reflected = properties == null ? model.GetType().GetProperties() : properties.ToArray();

            for (int i = 0; i < entities[model.GetType().ToString()].Count; i++)
            {
                Model trg = (Model)entities[model.GetType().ToString()][i];

                bool compared = false;
                bool match = true;

                // Null properties are ignored. Non-nullable value types are never null, so their
                // default values also count; for example an int left at 0 only matches records
                // holding 0.
                for (int j = 0; j < reflected.Length; j++)
                {
                    if (reflected[j].GetValue(model, null) != null)
                    {
                        DbProvider.Trace += reflected[j].Name + " - " + trg.GetType().GetProperty(reflected[j].Name);

                        DbProvider.Trace += "#####" + reflected[j].Name + "####";

                        if (reflected[j].GetValue(model, null).Equals(trg.GetType().GetProperty(reflected[j].Name).GetValue(trg, null)))
                        {
                            compared = true;
                            DbProvider.Trace += "TRUE_____";
                        } else
                        {
                            match = false;
                            DbProvider.Trace += "FALSE_____";
                        }
                    }
                }

                // A record counts only if at least one property was compared and all compared ones
                // were equal, so a probe with nothing set matches nothing.
                if (compared)
                {
                    if (match)
                    {
                        ret.Add(trg);
                    }
                }
            }

            DbProvider.Trace += "#####" + ret.Count + "####";
            
            if (ret.Count > 0)
            {
                return ret[0];
            }

            return null;
        }

        protected T Cast<T>(object o)
        {
            return (T)o;
        }
    }
}
