/*
 * Marks a model property as an index; Model.GetIndexes collects the marked properties and, when
 * asked, only those whose Unique is set.
 */
using System;

namespace Nebulosa.Data.Orm
{
    public class IndexAttribute : System.Attribute
    {        
        protected bool unique;

        public bool Unique
        {
            get { return unique; }
            set { unique = value; }
        }

        public IndexAttribute() { }
        
        public IndexAttribute(bool unique)
        {
            this.unique = unique;
        }       
    }
}
