/*
 * xUnit tests of the birthday modes BD and CLIABD. Each runs a Harness on a fixed portal day, then
 * checks which dates of birth reach POLICIES, CLIENT and FAMILY, which grid rows turn red and
 * which messages appear.
 */
using System.Collections.Generic;
using Xunit;
using static Policies_UpdationModule.Tests.Harness;

namespace Policies_UpdationModule.Tests
{
    // Modes BD and CLIABD: the birthday reminder's dates of birth reach the database.
    public class BirthdayTests
    {
        // On 28/03/2026 the seven days run to 03/04, so birthdays with days above 12 and at or below it.
        static object Portal(params object[] policies)
        {
            return new
            {
                today = "28/03/2026",
                users = new[] { User("AG001", "agent@123", "agent", "AG001"), User("CL001", "clia@123", "clia", "AG002", "AG003") },
                agencies = new[] { Agency("AG001", "12/05/2010"), Agency("AG002", "23/08/2015"), Agency("AG003", "04/02/2019") },
                policies
            };
        }

        [Fact]
        public void BD_writes_each_found_holders_birth_date_over_every_page()
        {
            List<object> policies = new List<object> { Policy("601", "AG001", "30/03/1980", "05/03/2025", "05/05/2026") };
            // The nine holders born 29/03, together with 601 (born 30/03) and 611 (born 02/04),
            // give eleven policies in the window; 612, born 15/08, falls outside it.
            for (int i = 2; i <= 10; i++) policies.Add(Policy("60" + i, "AG001", "29/03/1970", "05/03/2025", "05/05/2026"));
            policies.Add(Policy("611", "AG001", "02/04/1975", "05/03/2025", "05/05/2026"));
            policies.Add(Policy("612", "AG001", "15/08/1979", "05/03/2025", "05/05/2026"));
            using (Harness h = new Harness(Portal(policies.ToArray())))
            {
                // Only 601, 611 and 612 exist in POLICIES, each linked through FAMILYCODE and
                // PERSCODE to a CLIENT row.
                h.Exec("INSERT INTO POLICIES (POLICY_NO, FAMILYCODE, PERSCODE) VALUES ('601', 'F1', '001'), ('611', 'F2', '002'), ('612', 'F3', '001')");
                h.Exec("INSERT INTO CLIENT (FAMILYCODE, PERSCODE, DOB_A) VALUES ('F1', '001', NULL), ('F2', '002', '1975-01-01'), ('F3', '001', NULL)");
                h.Exec("INSERT INTO FAMILY (FAMILYCODE) VALUES ('F1'), ('F2'), ('F3')");

                h.Run("BD", "AG001", "agent@123", "", "", "", "", false);

                // Rows.Count includes the grid's empty new row, hence the minus one.
                Assert.Equal(11, h.Grid.Rows.Count - 1);
                Assert.Equal(new[] { "601", "611" }, h.RedRows());
                // F1 had no DOB_A, so the date of birth fills DOB_R, DOB_A and FAMILY.DOB.
                Assert.Equal("1980-03-30", h.Value("SELECT DOB_R FROM CLIENT WHERE FAMILYCODE = 'F1'"));
                Assert.Equal("1980-03-30", h.Value("SELECT DOB_A FROM CLIENT WHERE FAMILYCODE = 'F1'"));
                Assert.Equal("1980-03-30", h.Value("SELECT DOB FROM FAMILY WHERE FAMILYCODE = 'F1'"));
                // F2, with PERSCODE 002 and DOB_A already 1975-01-01, gets only DOB_R; DOB_A keeps
                // its value and FAMILY.DOB stays empty.
                Assert.Equal("1975-04-02", h.Value("SELECT DOB_R FROM CLIENT WHERE FAMILYCODE = 'F2'"));
                Assert.Equal("1975-01-01", h.Value("SELECT DOB_A FROM CLIENT WHERE FAMILYCODE = 'F2'"));
                Assert.Equal("", h.Value("SELECT DOB FROM FAMILY WHERE FAMILYCODE = 'F2'"));
                // 612 is outside the birthday window, so F3 is left untouched.
                Assert.Equal("", h.Value("SELECT DOB_R FROM CLIENT WHERE FAMILYCODE = 'F3'"));
                Assert.Equal(new[] { "Record Updataed Successfully" }, h.Messages);
            }
        }

        [Fact]
        public void BD_with_a_wrong_password_stops_at_login()
        {
            using (Harness h = new Harness(Portal(Policy("601", "AG001", "30/03/1980", "05/03/2025", "05/05/2026"))))
            {
                h.Run("BD", "AG001", "wrong", "", "", "", "", false);

                // The login failure must be the last status line, and no message box may appear.
                Assert.Equal("Login Failed. Invalid Id And Password.", h.Status[h.Status.Count - 1]);
                Assert.Empty(h.Messages);
            }
        }

        [Fact]
        public void CLIABD_writes_the_policys_date_of_birth()
        {
            // CL001 covers agencies AG002 and AG003, so 701 and 702 are found, but 703 under AG001
            // is not.
            using (Harness h = new Harness(Portal(Policy("701", "AG002", "01/04/1982", "05/03/2025", "05/05/2026"), Policy("702", "AG003", "31/03/1969", "05/03/2025", "05/05/2026"), Policy("703", "AG001", "31/03/1969", "05/03/2025", "05/05/2026"))))
            {
                h.Exec("INSERT INTO POLICIES (POLICY_NO) VALUES ('701'), ('702'), ('703')");

                h.Run("CLIABD", "CL001", "clia@123", "", "", "", "", false);

                // The portal's dd/MM/yyyy date of birth is stored as yyyy-MM-dd, so 01/04/1982
                // becomes 1982-04-01.
                Assert.Equal("1982-04-01", h.Value("SELECT DOB FROM POLICIES WHERE POLICY_NO = '701'"));
                Assert.Equal("1969-03-31", h.Value("SELECT DOB FROM POLICIES WHERE POLICY_NO = '702'"));
                Assert.Equal("", h.Value("SELECT DOB FROM POLICIES WHERE POLICY_NO = '703'"));
                Assert.Equal(new[] { "701", "702" }, h.RedRows());
            }
        }
    }
}
