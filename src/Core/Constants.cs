/*
 * Holds shared string constants: two session key names and the default culture code.
 */
using System.Web;

namespace Nebulosa.Core
{
    public class Constants
    {
        public const string SessionCulture = "nebulosa-culture";
        public const string SessionConnectionString = "nebulosa-connection-string";

        public const string DefaultCulture = "en";
    }
}
