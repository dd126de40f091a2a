/*
 * Database connection settings stored as a model and keyed by DatabaseType alone, so HalCore
 * treats two configs with equal DatabaseType as one record.
 */
using Nebulosa.Data.Orm;
using System.ComponentModel.DataAnnotations;
using System.Web;

namespace Nebulosa.Models
{
    public class DatabaseConfigModel : Model
    {
        [Required]
        [PrimaryKey(true)]
        public string DatabaseType { get; set; }

        [Required]
        public string DatabaseServer { get; set; }

        [Required]
        public string DatabaseName { get; set; }

        public string DatabaseUser { get; set; }

        [DataType(DataType.Password)]
        [StringLength(100, MinimumLength = 4)]
        public string DatabasePassword { get; set; }

        /// <summary>
        /// Nullable, so an unset value stays null and HalCore.Get skips it when matching.
        /// </summary>
        public bool? IntegratedSecurity { get; set; }
    }
}
