/*
 * Builds the empty DataTables that hold each kind of portal listing; the column names are the ones
 * the tests read, such as POLICY-NO, NAME and Lost-Comm.
 */
using System.Data;

namespace Policies_UpdationModule
{
    class creattable
    {
        /// <summary>
        /// Columns added by name alone are string columns, and a repeated name throws
        /// DuplicateNameException.
        /// </summary>
        public static DataTable newtable(params string[] columns)
        {
            DataTable table = new DataTable();
            foreach (string column in columns)
            {
                table.Columns.Add(column);
            }
            return table;
        }

        public DataTable agentBDTB()
        {
            return newtable("Name", "DOB", "POLICY-NO");
        }

        public DataTable policysearchTB()
        {
            return newtable("POLICY-NO", "PLAN-NO", "SUM-ASSURED", "NAME", "MODE", "PLANTERM", "PPT", "PREMIUM", "DOC", "FUPDATE", "Agcode");
        }

        public DataTable policycalandarTB()
        {
            return newtable("POLICY-NO", "NAME", "PLAN-NO", "PLANTERM", "PPT", "SUM-ASSURED", "PREMIUM", "DOC", "FUPDATE", "MODE");
        }

        public DataTable lapsedpolicyTB()
        {
            return newtable("POLICY-NO", "NAME", "PREMIUM", "FUPDATE", "MODE", "Total-Premium", "Lost-Comm");
        }

        public DataTable tableforfulldetail()
        {
            return newtable("POLICY-NO", "NAME", "MODE", "PLAN-NO", "PLANTERM", "PPT", "SUM-ASSURED", "PREMIUM", "DOC", "FUPDATE", "Agcode");
        }
    }
}
