/*
 * The tests call queryfn's insert, DFourth, DFirst and Dsecond1 directly against a database built
 * from schema.sql, with no portal process. Each result is read back through the Harness helpers.
 */
using Xunit;

namespace Policies_UpdationModule.Tests
{
    // queryfn's calls against a database made from schema.sql, through the SqlHelper stand-in.
    public class DatabaseTests
    {
        [Theory]
        [InlineData("25/03/1980", "1980-03-25")]
        [InlineData("05/03/1980", "1980-03-05")]
        public void DFourth_stores_a_date_passed_through_GetMonthDayYear_day_first(string portalDate, string stored)
        {
            using (Harness db = new Harness())
            {
                queryfn query = new queryfn();
                Assert.True(query.insert("POLICIES", "POLICY_NO,FAMILYCODE,PERSCODE", "'501','F1','001'"));
                // The formatted date is wrapped in # delimiters inside the SET text that DFourth
                // receives, and the stored column is then read back as yyyy-MM-dd.
                query.DFourth("NEXTPREM=#" + query.GetMonthDayYear(portalDate) + "#", "POLICIES", "POLICY_NO='501'");
                Assert.Equal(stored, db.Value("SELECT NEXTPREM FROM POLICIES WHERE POLICY_NO = @p0", "501"));
            }
        }

        [Fact]
        public void DFirst_gives_null_for_a_missing_row_and_DBNull_for_an_empty_value()
        {
            using (Harness db = new Harness())
            {
                queryfn query = new queryfn();
                query.insert("POLICIES", "POLICY_NO", "'501'");
                // A WHERE clause that matches nothing makes DFirst return null, while a matched
                // row whose column was never set gives DBNull.Value.
                Assert.Null(query.DFirst("NEXTPREM", "POLICIES", "POLICY_NO='502'"));
                Assert.Equal(System.DBNull.Value, query.DFirst("NEXTPREM", "POLICIES", "POLICY_NO='501'"));
                Assert.Single(query.Dsecond1("POLICY_NO", "POLICIES", "POLICY_NO='501'").Tables[0].Rows);
            }
        }
    }
}
