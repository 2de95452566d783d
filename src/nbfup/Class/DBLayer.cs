/*
 * Runs one text SQL command through SqlHelper's non-query call on the connection string
 * CnSettings.cnString1.
 */
using System.Data;
using Microsoft.ApplicationBlocks.Data;
using Policies_UpdationModule;

namespace nbfup.Class
{
    class DBLayer
    {
        public void AddValuesInPolicyTable()
        {
            string strSql = null;

            int i = SqlHelper.ExecuteNonQuery(CnSettings.cnString1, CommandType.Text, strSql);
        }
    }
}
