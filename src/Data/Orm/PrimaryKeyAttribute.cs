/*
 * Marks a model property as part of its primary key, collected by Model.GetPrimaryKeys;
 * AutoIncrement holds a flag that is false unless set.
 */
using System;

namespace Nebulosa.Data.Orm
{
    public class PrimaryKeyAttribute : System.Attribute
    {
        protected bool autoincrement;

        public bool AutoIncrement
        {
            get { return autoincrement; }
            set { autoincrement = value; }
        }

        public PrimaryKeyAttribute() { }
        
        public PrimaryKeyAttribute(bool autoincrement)
        {
            this.autoincrement = autoincrement;
        }        
    }
}
