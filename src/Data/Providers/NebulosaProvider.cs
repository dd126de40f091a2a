/*
 * Storage provider that keeps models in a HalCore file store. Each write delegates to HalCore and
 * then saves the whole store to disk, while Get only reads the in-memory lists. Insert and Get
 * also append notes to DbProvider.Trace.
 */
using Nebulosa.Data.Hal;
using Nebulosa.Data.Orm;
using System.Collections.Generic;
using System.Web;
using System.Reflection;

namespace Nebulosa.Data.Providers
{
    public class NebulosaProvider : IProvider
    {
        protected HalCore hal;

        public NebulosaProvider()
        {
            // HalCore's constructor maps and loads its file through HttpContext.Current, so a
            // provider can only be built during a web request.
            hal = new HalCore();
        }

        public void Insert<T>(T model)
        {
            // Clearing first makes each insert begin a fresh trace; Get only appends.
            DbProvider.Trace = "";

            DbProvider.Trace += "<br/>Nebulosa insert  " + model.GetType();

            List<PropertyInfo> pks = Cast<Model>(model).GetPrimaryKeys();
                        
            DbProvider.Trace += "<br/>PKS";

            for (int i = 0; i < pks.Count; i++)
            {
                DbProvider.Trace += "<br/>" + pks[i].Name;
            }

            hal.Insert(model);

            hal.Save();
        }

        public void Update<T>(T model)
        {
            hal.Update(model);

            hal.Save();
        }

        public void Delete<T>(T model)
        {
            hal.Delete(model);

            hal.Save();
        }

        public Model Get<T>(T model)
        {            
            DbProvider.Trace += "Nebulosa get ";

            return hal.Get<T>(model);
        }

        protected T Cast<T>(object o)
        {
            return (T)o;
        }
    }
}
