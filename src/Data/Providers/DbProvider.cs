/*
 * Wraps an IProvider behind a lazily created shared instance and passes insert, update, delete and
 * get calls to it. Each call runs under the static lock, so calls from any instance run one at a
 * time, and Get casts the provider's object result back to the caller's type.
 */
using System.Web;

namespace Nebulosa.Data.Providers
{
    public class DbProvider
    {
        protected static DbProvider instance;
        // One lock for every instance, since they share Trace and the store's file.
        protected static object sync = new object();
        public static string Trace;
        protected IProvider provider;
        public static DbProvider Instance {
            get
            {
                // Checking and creating under the lock keeps two threads from each building their
                // own instance.
                lock (sync)
                {
                    if (instance == null)
                    {
                        instance = new DbProvider();
                    }
                    return instance;
                }
            }
        }
        public DbProvider()
        {
            // Each constructor sets a NebulosaProvider, whatever arguments it is given.
            this.provider = new NebulosaProvider();
        }
        public DbProvider(string connectionName)
        {
            this.provider = new NebulosaProvider();
        }

        public DbProvider(string connectionString, string provider)
        {
            this.provider = new NebulosaProvider();
        }
        
        #region CRUD methods

        public void Insert<T>(T model)
        {
            lock (sync)
            {
                provider.Insert(model);
            }
        }

        public void Update<T>(T model)
        {
            lock (sync)
            {
                provider.Update(model);
            }
        }

        public void Delete<T>(T model)
        {
            lock (sync)
            {
                provider.Delete(model);
            }
        }

        public T Get<T>(T model)
        {
            lock (sync)
            {
                // The provider returns an object, and the cast throws InvalidCastException when
                // that is not a T; a null result also throws when T is a value type.
                return Cast<T>( provider.Get(model) );
            }
        }

        #endregion

        #region Helper Methods

        protected T Cast<T> ( object o ) { return (T)o; }

        #endregion

    }

}
