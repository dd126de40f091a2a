/*
 * Declares the class Reflection in the ORM namespace, with no members.
 */
using System.Web;

namespace Nebulosa.Data.Orm
{
    public class Reflection
    {
    }
}
