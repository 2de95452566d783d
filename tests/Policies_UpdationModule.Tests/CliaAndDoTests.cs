/*
 * Two scenarios are built on a shared portal dataset. In the first, a CLIA picks one agency in
 * agencygrid and downloads only that agency's policies. In the second, a development officer's run
 * covers every agency listed for the officer. Each test gets a new Harness with a new database and
 * portal process, runs one or two modes through AGENT's Start button, and then checks the rows
 * left in AGMAST, customer_mas, POLICIES and NBFUP, along with any message boxes shown.
 */
using System.Collections.Generic;
using Xunit;
using static Policies_UpdationModule.Tests.Harness;

namespace Policies_UpdationModule.Tests
{
    // A CLIA's download for the agency chosen in agencygrid, and a development officer's over all
    // of the officer's agencies.
    public class CliaAndDoTests
    {
        /// <summary>
        /// CL001 (role clia) holds AG002 and AG003, and DO001 (role do) holds AG001 and AG002, so
        /// the officer's runs never reach AG003. The AG003 club name carries an apostrophe, and the
        /// CLIA test expects it stored intact in AGMAST.
        /// </summary>
        static object Portal(IEnumerable<object> policies)
        {
            return new
            {
                users = new[] { User("CL001", "clia@123", "clia", "AG002", "AG003"), User("DO001", "do@123", "do", "AG001", "AG002") },
                agencies = new[] { Agency("AG001", "12/05/2010"), Agency("AG002", "23/08/2015"), Agency("AG003", "04/02/2019", "CM's Club") },
                policies
            };
        }

        static List<object> Policies()
        {
            List<object> policies = new List<object>();
            // The policy number is "10" plus the two-digit counter, so i = 1 gives 1001 and i = 8
            // gives 1008. The FUP day is i + 12, so policy 1003 falls due on the fifteenth of
            // April.
            for (int i = 1; i <= 8; i++) policies.Add(Policy("10" + i.ToString("D2"), "AG001", "01/01/1980", i.ToString("D2") + "/03/2025", (i + 12) + "/04/2026"));
            // The same pattern gives 2001 to 2005 for AG002 with monthly mode and 3001 to 3003 for
            // AG003 with quarterly mode; their FUP day equals the counter.
            for (int i = 1; i <= 5; i++) policies.Add(Policy("20" + i.ToString("D2"), "AG002", "01/01/1980", i.ToString("D2") + "/07/2025", i.ToString("D2") + "/05/2026", "Monthly"));
            for (int i = 1; i <= 3; i++) policies.Add(Policy("30" + i.ToString("D2"), "AG003", "01/01/1980", i.ToString("D2") + "/08/2025", i.ToString("D2") + "/06/2026", "Quarterly"));
            // Policy 1009 is lapsed, and the officer's download still expects to insert it with
            // the other AG001 policies.
            policies.Add(Policy("1009", "AG001", "01/01/1980", "09/09/2025", "09/09/2025", lapsed: true));
            return policies;
        }

        [Fact]
        public void CLIANB_adds_missing_agencies_once_and_downloads_only_the_chosen_one()
        {
            // ChosenAgency makes Answer select the AG003 row when agencygrid opens.
            using (Harness h = new Harness(Portal(Policies())) { ChosenAgency = "AG003" })
            {
                // AG002 is seeded with only a code and a name, to see whether the run overwrites
                // or duplicates an agency already present.
                h.Exec("INSERT INTO AGMAST (AGENCY_CD, name) VALUES ('AG002', 'Agency AG002')");

                h.Run("CLIANB", "CL001", "clia@123", "01/04/2026", "30/06/2026", "", "", true);
                // The second identical run checks that neither the agency nor its policies are
                // added twice.
                h.Run("CLIANB", "CL001", "clia@123", "01/04/2026", "30/06/2026", "", "", true);

                // In SQLite, || with a NULL gives NULL, so IFNULL turns the detail part to an
                // empty string for any row with a NULL column. The bare "AG002" therefore shows
                // the seeded row was left as it was, while AG003 arrived once with every column
                // filled and day-first portal dates stored as yyyy-MM-dd.
                Assert.Equal(new[] { "AG002", "AG003|Agency AG003|2019-02-04|48A|CM's Club|2028-05-11|A" }, h.Column("SELECT AGENCY_CD||IFNULL('|'||name||'|'||AG_SINCE||'|'||BRN||'|'||CLUB||'|'||REN_DT||'|'||AFLAG, '') FROM AGMAST ORDER BY AGENCY_CD").ToArray());
                // Only the chosen agency's three policies are expected, with mode shortened to its
                // first letter and the agency code as agent_code.
                Assert.Equal(new[] { "3001|Q|AG003", "3002|Q|AG003", "3003|Q|AG003" }, h.Column("SELECT policy_no||'|'||mode||'|'||agent_code FROM customer_mas ORDER BY policy_no").ToArray());
            }
        }

        [Fact]
        public void DONBS_inserts_new_policies_of_all_the_officers_agencies_under_the_officers_code()
        {
            using (Harness h = new Harness(Portal(Policies())))
            {
                // Marking 1001 as already in POLICIES makes the run skip it.
                h.Exec("INSERT INTO POLICIES (POLICY_NO) VALUES ('1001')");

                h.Run("DONBS", "DO001", "do@123", "01/01/2025", "31/12/2025", "01/04/2026", "30/06/2026", false);

                List<string> inserted = h.Column("SELECT policy_no||'|'||add1||'|'||agent_code FROM customer_mas ORDER BY policy_no");
                // AG001 has nine policies (1001 to 1009), less the skipped 1001, which leaves
                // eight; AG002 adds five, for thirteen. Ordered by number, index 0 is 1002, index
                // 7 is 1009 and index 12 is 2005, all stored under DO001 rather than under their
                // agency.
                Assert.Equal(13, inserted.Count);
                Assert.Equal("1002|Holder 1002|DO001", inserted[0]);
                Assert.Equal("1009|Holder 1009|DO001", inserted[7]);
                Assert.Equal("2005|Holder 2005|DO001", inserted[12]);
                Assert.Equal(new[] { "Record have been added successfully." }, h.Messages);
            }
        }

        [Fact]
        public void DONBS_with_no_policy_in_the_range_only_says_so()
        {
            using (Harness h = new Harness(Portal(Policies())))
            {
                h.Run("DONBS", "DO001", "do@123", "01/01/2030", "31/12/2030", "01/04/2026", "30/06/2026", false);

                Assert.Equal(new[] { "Record Not found Under This Time Period" }, h.Messages);
                // Value returns null when no row comes back, so this asserts that customer_mas
                // stayed empty.
                Assert.Null(h.Value("SELECT policy_no FROM customer_mas"));
            }
        }

        [Fact]
        public void DONBS_with_a_wrong_password_stops_at_login()
        {
            using (Harness h = new Harness(Portal(Policies())))
            {
                h.Run("DONBS", "DO001", "wrong", "01/01/2025", "31/12/2025", "01/04/2026", "30/06/2026", false);

                // The last status line shows the refusal, and the empty message list shows no
                // later stage opened a message box.
                Assert.Equal("Login Failed. Invalid Id And Password.", h.Status[h.Status.Count - 1]);
                Assert.Empty(h.Messages);
            }
        }

        [Fact]
        public void DOFUPS_moves_changed_premium_dates_without_a_captcha()
        {
            using (Harness h = new Harness(Portal(Policies())))
            {
                // Policy 1003's stored premium date is a year behind the portal's FUP for it,
                // while 2004's already equals the portal's value.
                h.Exec("INSERT INTO POLICIES (POLICY_NO, NEXTPREM) VALUES ('1003', '2025-04-15'), ('2004', '2026-05-04')");

                h.Run("DOFUPS", "DO001", "do@123", "01/01/2025", "31/12/2025", "01/04/2026", "30/06/2026", false);

                // Only the changed policy is moved to the portal's date and logged in NBFUP; 2004
                // keeps its date and gets no NBFUP row.
                Assert.Equal("2026-04-15", h.Value("SELECT NEXTPREM FROM POLICIES WHERE POLICY_NO = '1003'"));
                Assert.Equal("2026-05-04", h.Value("SELECT NEXTPREM FROM POLICIES WHERE POLICY_NO = '2004'"));
                Assert.Equal(new[] { "1003" }, h.Column("SELECT POLICY_NO FROM NBFUP").ToArray());
                // The FUP mode adds no new-business rows, so customer_mas stays empty.
                Assert.Null(h.Value("SELECT policy_no FROM customer_mas"));
            }
        }
    }
}
