/*
 * HTTP helpers for the portal, plus updates of the form's controls from any thread. Every request
 * goes through POSTmethCaptcha, which returns the raw body bytes. POSTmethod_nobrowser decodes
 * them as UTF-8 and can record the page count, and GETmethod and POSTmethod can also show the HTML
 * in a WebBrowser. All instances share one cookie container, so POSTmethodLogin must run before
 * any request that needs a session. Control updates go through oncontrol, so the download thread
 * can call them.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Data;
using System.Windows.Forms;

namespace Policies_UpdationModule
{
    class commanclass
    {
        // one portal session for the whole program
        private static CookieContainer cookies = new CookieContainer();

        /// <summary>
        /// Returns "200" when the request completes without an exception, the numeric status of an
        /// HTTP error response such as "401", or the WebException status name when no response
        /// came; the body is not examined. Credentials are percent-escaped, so agent@123 is sent as
        /// agent%40123.
        /// </summary>
        public string POSTmethodLogin()
        {
            try
            {
                POSTmethod_nobrowser("https://" + CnSettings.licURL + "/LICEPS/login", "userid=" + Uri.EscapeDataString(CnSettings.returnvalue[2]) + "&password=" + Uri.EscapeDataString(CnSettings.returnvalue[3]), "https://" + CnSettings.licURL + "/epslogin.htm", "POST", false);
                return "200";
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                return response != null ? ((int)response.StatusCode).ToString() : ex.Status.ToString();
            }
        }

        public string GETmethod(string url, string referer, WebBrowser browser, bool countPages, bool showInBrowser)
        {
            string html = POSTmethod_nobrowser(url, null, referer, "GET", countPages);
            if (showInBrowser)
            {
                showpage(browser, html);
            }
            return html;
        }

        public string POSTmethod(string url, string postData, string referer, string method, WebBrowser browser, bool countPages)
        {
            string html = POSTmethod_nobrowser(url, postData, referer, method, countPages);
            showpage(browser, html);
            return html;
        }

        public string POSTmethod_nobrowser(string url, string postData, string referer, string method, bool countPages)
        {
            string html = Encoding.UTF8.GetString(POSTmethCaptcha(url, postData, referer, method, false));
            if (countPages)
            {
                // Takes the last number of the first "Page n of m", so "Page 1 of 4" sets
                // noofpages to 4; a page without that text counts as 1.
                Match pager = Regex.Match(html, @"Page\s+\d+\s+of\s+(\d+)");
                CnSettings.noofpages = pager.Success ? Convert.ToInt32(pager.Groups[1].Value) : 1;
            }
            return html;
        }

        /// <summary>
        /// Only the exact method string "POST" writes a body, form-encoded as UTF-8, and any other
        /// method sends none. GetResponse throws a WebException on an HTTP error status, and only
        /// POSTmethodLogin catches it.
        /// </summary>
        public byte[] POSTmethCaptcha(string url, string postData, string referer, string method, bool countPages)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.CookieContainer = cookies;
            request.Referer = referer;
            request.Method = method;
            if (method == "POST")
            {
                byte[] data = Encoding.UTF8.GetBytes(postData);
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;
                using (Stream body = request.GetRequestStream())
                {
                    body.Write(data, 0, data.Length);
                }
            }
            using (WebResponse response = request.GetResponse())
            using (MemoryStream page = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(page);
                return page.ToArray();
            }
        }

        private void showpage(WebBrowser browser, string html)
        {
            oncontrol(browser, delegate { browser.DocumentText = html; });
        }

        /// <summary>
        /// Invoke blocks the calling thread until the UI thread has run the change; on the UI
        /// thread itself the change runs at once.
        /// </summary>
        private void oncontrol(Control control, MethodInvoker change)
        {
            if (control.InvokeRequired)
            {
                control.Invoke(change);
            }
            else
            {
                change();
            }
        }

        public void SetTextforlist(ListBox lst, string text)
        {
            oncontrol(lst, delegate
            {
                lst.Items.Add(text);
                // Selecting the new last item scrolls the list so that the latest line is visible.
                lst.SelectedIndex = lst.Items.Count - 1;
            });
        }

        public void SetTextforcontrols(Form frm, string text)
        {
            // TopLevelControl is the window that holds frm, so the caption changes there even when
            // frm is hosted inside another form.
            oncontrol(frm, delegate { frm.TopLevelControl.Text = text; });
        }

        public void gridbindmethod(DataGridView dgt, DataTable table, bool refreshOnly = false)
        {
            oncontrol(dgt, delegate
            {
                // Repaints the rows already bound without taking a new copy of the table.
                if (refreshOnly)
                {
                    dgt.Refresh();
                }
                else
                {
                    // a copy, so that the download thread's later changes to the table don't
                    // reach the grid while it paints
                    dgt.DataSource = table.Copy();
                }
            });
        }
    }
}
