/*
 * commanclass is driven directly against a portal process from Harness, by setting
 * CnSettings.returnvalue as a run would. The tests check the status code POSTmethodLogin returns
 * for a wrong and then a right password, and the page count GETmethod records in
 * CnSettings.noofpages for a paged report and for one that shows no pager.
 */
using Xunit;
using static Policies_UpdationModule.Tests.Harness;

namespace Policies_UpdationModule.Tests
{
    // commanclass's session against the portal stand-in.
    public class PortalSessionTests
    {
        static object Portal()
        {
            return new
            {
                today = "28/03/2026",
                users = new[] { User("AG001", "agent@123", "agent", "AG001") },
                agencies = new[] { Agency("AG001", "12/05/2010") },
                policies = new[] { Policy("501", "AG001", "30/03/1980", "05/03/2025", "05/05/2026") }
            };
        }

        [Fact]
        public void Login_answers_the_portals_refusal_code_and_200_on_success()
        {
            using (new Harness(Portal()))
            {
                commanclass session = new commanclass();
                // Index 2 holds the user id and index 3 the password; the test then changes index
                // 3 in place and logs in again through the same session.
                CnSettings.returnvalue = new[] { "", "BD", "AG001", "wrong", "", "", "", "", "false" };
                Assert.Equal("401", session.POSTmethodLogin());
                CnSettings.returnvalue[3] = "agent@123";
                Assert.Equal("200", session.POSTmethodLogin());
            }
        }

        [Fact]
        public void Page_count_is_read_from_the_pager_and_is_one_without_one()
        {
            object[] policies = new object[12];
            // Twelve holders whose birthdays fall the day after the portal's today fill the
            // birthday reminder report, which the test expects to span two pages.
            for (int i = 0; i < 12; i++) policies[i] = Policy("50" + i, "AG001", "29/03/1980", "05/03/2025", "05/05/2026");
            using (new Harness(new { today = "28/03/2026", users = new[] { User("AG001", "agent@123", "agent", "AG001") }, agencies = new[] { Agency("AG001", "12/05/2010") }, policies }))
            {
                commanclass session = new commanclass();
                CnSettings.returnvalue = new[] { "", "BD", "AG001", "agent@123", "", "", "", "", "false" };
                session.POSTmethodLogin();
                string home = "https://" + CnSettings.licURL + "/LICEPS/appmanager/Agent/AgentHome?_nfpb=true&_windowLabel=agentCustomerTrackingToolsPortletInstance1&_cuid=RC_t_810066&_pagechange=";
                session.GETmethod(home + "AgtPolHolderBirthdayReminder", "", null, true, false);
                Assert.Equal(2, CnSettings.noofpages);
                // With no lapsed policies, the page shows only the notice and has no pager, so
                // noofpages is expected to fall back to 1 even after the earlier value of 2.
                string lapsed = session.GETmethod(home + "AgtLapsedPolicyDetails", "", null, true, false);
                Assert.Contains("There are no lapsed policies under this agency code.", lapsed);
                Assert.Equal(1, CnSettings.noofpages);
            }
        }
    }
}
