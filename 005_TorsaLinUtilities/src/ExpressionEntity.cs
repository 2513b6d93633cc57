/*
 * Stores three strings as a mutable record; each property reads and writes its own field with no
 * checks, so null and empty values pass through and unset values stay null.
 */
namespace TorsaLin.Utilities
{
    public class ExpressionEntity
    {
        private string name;
        private string rule;
        private string where;

        public string Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        public string Rule
        {
            get
            {
                return this.rule;
            }
            set
            {
                this.rule = value;
            }
        }

        /// <summary>
        /// Rule and Where are kept apart, and nothing here checks them against each other.
        /// </summary>
        public string Where
        {
            get
            {
                return this.where;
            }
            set
            {
                this.where = value;
            }
        }
    }
}
