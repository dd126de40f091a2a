/*
 * Base class for stored records: each operation hands the model itself to a DbProvider, by default
 * DbProvider.Instance, and key and index properties are read by reflection. Insert, Update and
 * Delete reach the provider's public generic method of the same name, closed over the runtime
 * subclass. Get instead calls the provider's Get with Model as the type argument. Hidrate uses
 * this model as the search probe and copies each public property of the record found back onto
 * itself.
 */
using Nebulosa.Data.Providers;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Nebulosa.Data.Orm
{
    public class Model
    {
        public void Insert()
        {
            Insert(DbProvider.Instance);
        }

        public void Insert(DbProvider provider)
        {
            Call("Insert", provider);
        }

        private void Call(string operation, DbProvider provider)
        {
            Type type = this.GetType();

            // Resolved by name, so the provider type must expose exactly one public method named
            // after the operation, or GetMethod throws.
            MethodInfo generic = provider.GetType().GetMethod(operation);

            // The runtime type, for example DatabaseConfigModel, becomes T inside the provider;
            // HalCore keys its lists both by typeof(T) and by the model's runtime type, so the two
            // must agree.
            MethodInfo method = generic.MakeGenericMethod(type);

            method.Invoke(provider, new object[] { this });
        }
        
        public void Update()
        {
            Call("Update", DbProvider.Instance);
        }

        public void Delete()
        {
            Call("Delete", DbProvider.Instance);
        }

        public Model Get ()
        {
            return Get(DbProvider.Instance);
        }

        public Model Get (DbProvider provider)
        {
            return provider.Get<Model>(this);
        }

        /// <summary>
        /// Fills this model's properties from the record Get finds for it; unchanged if none.
        /// </summary>
        public void Hidrate()
        {
            Model stored = Get();

            if (stored == null) return;

            foreach (PropertyInfo property in GetType().GetProperties())
            {
                property.SetValue(this, property.GetValue(stored, null), null);
            }
        }
        
        /// <summary>
        /// Returns the public properties carrying PrimaryKeyAttribute, in GetProperties order, or
        /// an empty list if none do; HalCore.GetByKey matches on these alone.
        /// </summary>
        public List<PropertyInfo> GetPrimaryKeys()
        {
            List<PropertyInfo> pks = new List<PropertyInfo>();

            PropertyInfo[] properties = GetType().GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                PrimaryKeyAttribute[] pk = (PrimaryKeyAttribute[]) properties[i].GetCustomAttributes(typeof(PrimaryKeyAttribute), true);

                if (pk.Length > 0)
                {
                    pks.Add(properties[i]);
                }
            }

            return pks;
        }

        public List<PropertyInfo> GetIndexes()
        {
            return GetIndexes(false);
        }

        public List<PropertyInfo> GetIndexes(bool unique)
        {
            List<PropertyInfo> indexes = new List<PropertyInfo>();

            PropertyInfo[] properties = GetType().GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                IndexAttribute[] index = (IndexAttribute[]) properties[i].GetCustomAttributes(typeof(IndexAttribute), true);

                if (index.Length > 0)
                {
                    // Passing false takes every indexed property; true keeps only those whose
                    // first IndexAttribute has Unique set, so an [Index] and an [Index(true)]
                    // property give two and one respectively.
                    if (!unique || (unique && index[0].Unique))
                    {
                        indexes.Add(properties[i]);
                    }
                }
            }                                    

            return indexes;
        }

        public void GetFields()
        {

        }
    }
}
