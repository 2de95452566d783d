/*
 * xUnit tests that run whole downloads through a Harness built from the given portal data. They
 * then check the database rows written, the grid's red rows, and the status and message output.
 * Portal builds the data for one agent, and Table builds HTML rows that are fed straight to
 * agentlogic's parsers.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Xunit;
using static Policies_UpdationModule.Tests.Harness;

namespace Policies_UpdationModule.Tests
{
    // Modes NB and FUP for an agent: policy search, the captcha-guarded policy calendar and lapsed
    // policies reach customer_mas, POLICIES and NBFUP.
    public class AgentDownloadTests
    {
        /// <summary>
        /// Portal data with one login, AG001 with password agent@123, and the agency AG001, plus
        /// the policies given.
        /// </summary>
        static object Portal(IEnumerable<object> policies)
        {
            return new { users = new[] { User("AG001", "agent@123", "agent", "AG001") }, agencies = new[] { Agency("AG001", "12/05/2010") }, policies };
        }

        [Fact]
        public void NB_inserts_the_searched_policies_that_the_database_lacks()
        {
            List<object> policies = new List<object>();
            // Policies 8001 to 8010 have DOC 11/03 to 20/03/2025 and FUP 01/05 to 10/05/2026, with
            // even numbers half-yearly and odd ones quarterly. The DOC of 8013 falls in 2024,
            // outside the 2025 range passed to Run.
            for (int i = 1; i <= 10; i++) policies.Add(Policy("80" + i.ToString("D2"), "AG001", "01/01/1980", (i + 10) + "/03/2025", i.ToString("D2") + "/05/2026", i % 2 == 0 ? "Half-Yearly" : "Quarterly"));
            policies.Add(Policy("8011", "AG001", "01/01/1980", "05/03/2025", "10/06/2026", "Monthly"));
            policies.Add(Policy("8012", "AG001", "01/01/1980", "06/03/2025", "10/08/2025", "Yearly", lapsed: true));
            policies.Add(Policy("8013", "AG001", "01/01/1980", "06/03/2024", "10/06/2026"));
            using (Harness h = new Harness(Portal(policies)))
            {
                // 8001, already in POLICIES, is skipped. 8002, already in customer_mas, keeps its
                // OLD agent code and is not marked red.
                h.Exec("INSERT INTO POLICIES (POLICY_NO) VALUES ('8001')");
                h.Exec("INSERT INTO customer_mas (policy_no, agent_code) VALUES ('8002', 'OLD')");

                h.Run("NB", "AG001", "agent@123", "01/01/2025", "31/12/2025", "01/04/2026", "30/06/2026", false);

                Assert.Equal(new[] { "8002", "8003", "8004", "8005", "8006", "8007", "8008", "8009", "8010", "8011", "8012" }, h.Column("SELECT policy_no FROM customer_mas ORDER BY policy_no").ToArray());
                // FUP is stored as month then year without a leading zero, so 10/06/2026 becomes
                // 62026; DOC is stored as yyyy-MM-dd, and Monthly becomes M.
                Assert.Equal("Holder 8011|M|814|20|20|100000|5000|62026|2025-03-05|AG001", h.Value("SELECT add1||'|'||mode||'|'||plan||'|'||term||'|'||pp_term||'|'||sum_assd||'|'||instl_prem||'|'||fup||'|'||doc||'|'||agent_code FROM customer_mas WHERE policy_no = '8011'"));
                // 8003 is i = 3, so its DOC is 13/03/2025.
                Assert.Equal("2025-03-13", h.Value("SELECT doc FROM customer_mas WHERE policy_no = '8003'"));
                // The lapsed policy 8012 is inserted too, with its FUP of 10/08/2025 stored as
                // 82025.
                Assert.Equal("Holder 8012|82025", h.Value("SELECT add1||'|'||fup FROM customer_mas WHERE policy_no = '8012'"));
                Assert.Equal("OLD", h.Value("SELECT agent_code FROM customer_mas WHERE policy_no = '8002'"));
                Assert.Equal(new[] { "8003", "8004", "8005", "8006", "8007", "8008", "8009", "8010", "8011", "8012" }, h.RedRows());
            }
        }

        [Fact]
        public void FUP_moves_changed_premium_dates_and_asks_again_after_a_wrong_captcha()
        {
            // Database NEXTPREM against portal FUP: 9001 moves from 2026-04-05 to 2026-05-05, 9002
            // from 2026-03-25 to 2026-04-25, and 9003 is equal and stays.
            List<object> policies = new List<object>
            {
                Policy("9001", "AG001", "01/01/1980", "05/03/2020", "05/05/2026"),
                Policy("9002", "AG001", "01/01/1980", "05/03/2020", "25/04/2026"),
                Policy("9003", "AG001", "01/01/1980", "05/03/2020", "20/04/2026")
            };
            // Nine half-yearly policies, 9004 to 9012, fall due in June; the count of mode H rows
            // below checks that all of them arrive.
            for (int i = 4; i <= 12; i++) policies.Add(Policy("90" + i.ToString("D2"), "AG001", "01/01/1980", "05/03/2020", i.ToString("D2") + "/06/2026", "Half-Yearly"));
            // WrongFirstCaptcha makes the first captcha answer fail, so the run must show the
            // retry status and ask again.
            using (Harness h = new Harness(Portal(policies)) { WrongFirstCaptcha = true })
            {
                h.Exec("INSERT INTO POLICIES (POLICY_NO, NEXTPREM) VALUES ('9001', '2026-04-05'), ('9002', '2026-03-25'), ('9003', '2026-04-20')");

                h.Run("FUP", "AG001", "agent@123", "01/04/2026", "30/06/2026", "", "", true);

                Assert.Contains("Captcha verification failed. retrying.. please wait!", h.Status);
                Assert.Equal("2026-05-05", h.Value("SELECT NEXTPREM FROM POLICIES WHERE POLICY_NO = '9001'"));
                Assert.Equal("2026-04-25", h.Value("SELECT NEXTPREM FROM POLICIES WHERE POLICY_NO = '9002'"));
                Assert.Equal("2026-04-20", h.Value("SELECT NEXTPREM FROM POLICIES WHERE POLICY_NO = '9003'"));
                // Only the two moved policies are logged in NBFUP as FUP, dated today as
                // dd/MM/yyyy.
                Assert.Equal(new[] { "9001", "9002" }, h.Column("SELECT POLICY_NO FROM NBFUP WHERE NBFUP = 'FUP' AND [DATE] = @p0 ORDER BY POLICY_NO", System.DateTime.Now.ToString("dd/MM/yyyy")).ToArray());
                Assert.Equal(9, h.Column("SELECT policy_no FROM customer_mas WHERE mode = 'H' AND agent_code = 'AG001'").Count);
            }
        }

        [Fact]
        public void NB_with_a_wrong_password_stops_at_login()
        {
            using (Harness h = new Harness(Portal(new[] { Policy("8001", "AG001", "01/01/1980", "11/03/2025", "01/05/2026") })))
            {
                // The wrong password must stop the run after the login status, with no message box
                // and nothing in customer_mas.
                h.Run("NB", "AG001", "wrong", "01/01/2025", "31/12/2025", "01/04/2026", "30/06/2026", false);

                Assert.Equal("Login Failed. Invalid Id And Password.", h.Status[h.Status.Count - 1]);
                Assert.Empty(h.Messages);
                Assert.Null(h.Value("SELECT policy_no FROM customer_mas"));
            }
        }

        // A cell may hold a second value after <br>, its span's class with or without the trailing
        // space; the row is read all the same.
        [Fact]
        public void Calendar_and_lapsed_rows_with_a_second_value_in_a_cell_are_read()
        {
            using (Harness h = new Harness())
            using (h.Answer())
            {
                // Settings are in place before the parsers run: mode NB at index 1, AG001 at index
                // 2 and "true" at index 8.
                CnSettings.returnvalue = new[] { "", "NB", "AG001", "", "", "", "", "", "true" };
                agentlogic logic = new agentlogic();
                DataTable calendar = logic.AddDataToDataTableForPolicyCalendar(new creattable().policycalandarTB(), Table("8001", "Holder 8001</span><br><span class=\"displayTableData \">Joint", "814", "20", "100000", "5000", "05/05/2026", "05/03/2020", "Yearly"), null, null);
                DataTable lapsed = logic.AddDataToDataTableForlapsedpolicy(new creattable().lapsedpolicyTB(), Table("8002", "Holder 8002</span><br><span class=\"displayTableData\">Joint", "5000", "10/08/2025", "Yearly", "15000", "450", "06/03/2024"), null, null);

                // Only the text before the first </span> is kept as NAME, so "Joint" after the
                // <br> is dropped in both tables.
                Assert.Equal("8001|Holder 8001|Yearly", string.Join("|", calendar.Rows.Cast<DataRow>().Select(r => r["POLICY-NO"] + "|" + r["NAME"] + "|" + r["MODE"])));
                Assert.Equal("8002|Holder 8002|450", string.Join("|", lapsed.Rows.Cast<DataRow>().Select(r => r["POLICY-NO"] + "|" + r["NAME"] + "|" + r["Lost-Comm"])));
                Assert.Empty(h.Messages);
            }
        }

        // a listing's table from its heading on, one row, in the lines that agentlogic reads
        static string Table(params string[] cells)
        {
            // Table("8001", "X") gives the heading row, a <tr> line, one <td><span
            // class="displayTableData"> line each for 1, 8001 and X, and then the closing </tr>.
            return "<tr class=\"tableHeadingBG\"><th>S.No</th></tr>\n<tr>\n" + string.Join("\n", new[] { "1" }.Concat(cells).Select(c => "<td><span class=\"displayTableData\">" + c + "</span></td>")) + "\n</tr>\n";
        }
    }
}
