/*
 * Contract for storage providers: generic insert, update, delete and lookup of models.
 */
using Nebulosa.Data.Orm;
using System.Web;

namespace Nebulosa.Data.Providers
{
    public interface IProvider
    {
        void Insert<T>(T model);

        void Update<T>(T model);

        void Delete<T>(T model);

        Model Get<T>(T model);
    }
}
