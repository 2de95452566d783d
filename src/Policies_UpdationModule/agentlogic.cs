/*
 * Turns HTML result pages, passed in as strings, into DataTable rows, binds them to a grid, copies
 * some values into database tables and colours chosen grid rows red. Each entry point cuts the
 * page down to the text from a heading-row marker to the next </table>. A parser then reads that
 * text line by line, takes the first displayTableData span on a line as one cell, and fills row
 * columns using a cell counter that cycles. CnSettings.returnvalue[1] decides which pages are
 * parsed and which database checks run. The parsers record the row indices to highlight in polistr
 * as a comma-separated string, and the callers read it back after binding the grid.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Globalization;
namespace Policies_UpdationModule
{
    /// <summary>
    /// An instance keeps polistr and the two query helpers between calls. Universal and
    /// UniversalCalander are static, so every instance shares the same two tables.
    /// </summary>
    class agentlogic
    {
        private int totaldata1;
        queryfn queryobj = new queryfn();
        commanclass cmfn = new commanclass();
        /// <summary>
        /// Comma-separated grid row indices to colour red. Parsers append ",n", so the string
        /// starts with a comma: ",0,3" splits into "", "0" and "3", and the readers skip the empty
        /// entry. The parsers never clear it, so indices from earlier calls stay unless a caller
        /// resets it, as the calendar path does on its first page.
        /// </summary>
        public string polistr = "";
        /// <summary>
        /// Rebuilt from polistr each time rows are coloured; it holds only the most recent split.
        /// </summary>
        private string[] arrRed = null;
        private DataTable dt = null;
        /// <summary>
        /// AddDataToDataTableForPolicySearch replaces this table on every call, so it holds only
        /// the rows of the last search page parsed.
        /// </summary>
        public static DataTable Universal;
        /// <summary>
        /// AddDataToDataTableForPolicyCalendar replaces this table on every call, so it holds only
        /// the rows of the last calendar page parsed.
        /// </summary>
        public static DataTable UniversalCalander;

        /// <summary>
        /// Doubles each single quote so the text can sit inside a '...' SQL literal built by
        /// concatenation: it's becomes it''s. A null value becomes an empty string through
        /// Convert.ToString.
        /// </summary>
        private static string SqlText(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// Removes every # so the text cannot close the #...# date literal that the update
        /// statements wrap around it.
        /// </summary>
        private static string SqlDate(object value)
        {
            return Convert.ToString(value).Replace("#", string.Empty);
        }

        #region Date as Month/Day/Year
        /// <summary>
        /// Swaps the first two slash-separated parts when the first part is 12 or less. For
        /// example, "05/08/2020" becomes "08/05/2020", while "25/08/2020" comes back unchanged
        /// because its first part exceeds 12. Callers put the result between # delimiters.
        /// </summary>
        private string GetMonthDayYear(string dt)
        {
            // If the first part is not a number, Convert.ToInt32 throws FormatException. If there
            // is no slash and the lone part is 12 or less, values[1] throws
            // IndexOutOfRangeException. Both go to the catch below.
            string[] values = dt.Split('/');
            try
            {
                int firstindex = Convert.ToInt32(values[0]);
                if (firstindex <= 12)
                {
                    string date = values[1] + "/" + values[0] + "/" + values[2];
                    return date;
                }
                else
                {
                    return dt;
                }
            }
            catch (Exception ex)
            {
                // The error is shown to the user and the input text is returned unchanged, so the
                // update still runs with the unswapped text.
                MessageBox.Show(ex.Message);
                return dt;
            }
        }
        #endregion

        #region datatable for birthday
        /// <summary>
        /// Slices the page from the first tableHeadingBG row to the following &lt;/table&gt;,
        /// removes &amp;nbsp; entities and appends the parsed rows to CnSettings.dt. finalinsertion
        /// then writes their DOB values to the database. Only agentstr is read; a null page does
        /// nothing.
        /// </summary>
        public void AddDataToDataTableBD(string agentstr, string dostr, string cliastr, Form frm, DataGridView dgt, ListBox lst)
        {
            int indexloc;
            int indextable;
            string renewwebpage = null;

            if (agentstr != null)
            {
                renewwebpage = agentstr;
                // If the heading marker is missing, IndexOf returns -1 and Substring throws
                // ArgumentOutOfRangeException. Nothing in this method catches it, so the exception
                // reaches the caller.
                indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                indextable = renewwebpage.IndexOf("</table>");
                renewwebpage = renewwebpage.Substring(0, indextable);
                renewwebpage = renewwebpage.Replace("&nbsp;", "");
                // Parsed rows are appended to whatever CnSettings.dt already holds. finalinsertion
                // walks the whole table, so rows from earlier calls are written again.
                CnSettings.dt = AddDataforbirthday(CnSettings.dt, renewwebpage);
                finalinsertion(frm,dgt,lst);
            }
        }
        #endregion

        #region datatable for CLIA birthday
        /// <summary>
        /// Slices and parses the page exactly as AddDataToDataTableBD does. The difference is the
        /// write: finalinsertionCLIA stores the DOB in POLICIES instead of CLIENT and FAMILY.
        /// </summary>
        public void AddDataToDataTableCLIABD(string agentstr, string dostr, string cliastr, Form frm, DataGridView dgt, ListBox lst)
        {
            int indexloc;
            int indextable;
            string renewwebpage = null;

            if (agentstr != null)
            {
                renewwebpage = agentstr;
                indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                indextable = renewwebpage.IndexOf("</table>");
                renewwebpage = renewwebpage.Substring(0, indextable);
                renewwebpage = renewwebpage.Replace("&nbsp;", "");
                CnSettings.dt = AddDataforbirthday(CnSettings.dt, renewwebpage);
                finalinsertionCLIA(frm, dgt,lst);
            }
        }
        #endregion
        /// <summary>
        /// Reads the sliced text one line at a time, and each line with a displayTableData span
        /// yields one cell. A counter cycling 0..3 maps cells to columns: cell 0 only starts a new
        /// row, 1 is Name, 2 is DOB, and 3 is POLICY-NO and adds the row. A null line or an empty
        /// line stops reading, so a blank line inside the table ends the parse early.
        /// </summary>
        private DataTable AddDataforbirthday(DataTable dt, string results)
        {
            string webpage;
            string strValue = null;
            int intStartPos;
            int intEndPos;
            int intColCount = 0;
            DataRow newrow = null;
            try
            {
                StringReader colreader = new StringReader(results);
                do
                {
                    webpage = colreader.ReadLine();
                    if (!string.IsNullOrEmpty(webpage))
                    {
                        intStartPos = webpage.IndexOf("span class=\"displayTableData\"");
                        if (intStartPos < 0)
                            intStartPos = webpage.IndexOf("<span class=\"displayTableData\">");
                        if (!(intStartPos < 0))
                        {
                            // Worked through for the line <td><span
                            // class="displayTableData">123</span>: the cut starts at the text span
                            // class=, the part up to </span> ends in ">123", and skipping past the
                            // first > leaves 123. Only the first span on a line is read.
                            webpage = webpage.Substring(intStartPos, webpage.Length - intStartPos);
                            intEndPos = webpage.IndexOf("</span>");
                            // A span without a closing </span> on the same line gives -1 here, and
                            // Substring throws. The catch shows the message and returns the rows
                            // added so far.
                            strValue = webpage.Substring(0, intEndPos);
                            intStartPos = strValue.IndexOf(">");
                            strValue = strValue.Substring(intStartPos, strValue.Length - intStartPos);
                            strValue = strValue.Substring(1, strValue.Length - 1);
                            switch (intColCount)
                            {
                                case 0:
                                    // The first cell of each row is read, but its text is not
                                    // stored.
                                    newrow = dt.NewRow();
                                    break;
                                case 1:
                                    newrow["Name"] = strValue;
                                    break;
                                case 2:
                                    newrow["DOB"] = strValue;
                                    break;
                                case 3:
                                    newrow["POLICY-NO"] = strValue;
                                    // A row joins dt only when its fourth cell is read, so a
                                    // partial row at the end of the text is dropped.
                                    dt.Rows.Add(newrow);
                                    break;
                                case 4:
                                    break;
                            }
                            // After cell 3 the counter returns to 0, giving four cells per row.
                            if (intColCount < 3)
                                intColCount++;
                            else
                                intColCount = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                } while (true);
                return dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return dt;
            }
        }

        /// <summary>
        /// Binds the grid to CnSettings.dt, then walks the same table in order and treats rowno - 1
        /// as the grid row of the current record. Each record whose POLICY-NO exists in POLICIES
        /// gets its page DOB written to the database, after the GetMonthDayYear swap. Its grid row
        /// is then coloured red.
        /// </summary>
        private void finalinsertion(Form frm, DataGridView dgt, ListBox lst)
        {
            DataSet ds = new DataSet();
            int rowno = 0;
            cmfn.gridbindmethod(dgt,CnSettings.dt,false);
            foreach (DataRow dr in CnSettings.dt.Rows)
            {
                rowno++;
                // Column 0 of the result is FAMILYCODE and column 1 is PERSCODE, following the
                // order of the field list; only the first matching row is used.
                ds = queryobj.Dsecond1("FAMILYCODE,PERSCODE", "POLICIES", "POLICY_NO='" + SqlText(dr["POLICY-NO"].ToString().Trim())+ "'");
                // A null result or no matching policy skips both the updates and the red colour
                // for that record.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    // When PERSCODE is "001", the FAMILY row's DOB is also updated; any other code
                    // touches only CLIENT.
                    if (ds.Tables[0].Rows[0][1].ToString().Trim() == "001")
                    {
                        queryobj.DFourth("DOB_R=#" + SqlDate(GetMonthDayYear(dr["DOB"].ToString().Trim())) + "#", "CLIENT", "FAMILYCODE='" + SqlText(ds.Tables[0].Rows[0][0].ToString().Trim()) + "' and PERSCODE='" + SqlText(ds.Tables[0].Rows[0][1].ToString().Trim()) + "'");
                        // The DOB_A Is Null condition fills DOB_A only where it is still empty.
                        // DOB_R, by contrast, is overwritten every time.
                        queryobj.DFourth("DOB_A=#" + SqlDate(GetMonthDayYear(dr["DOB"].ToString().Trim())) + "#", "CLIENT", "DOB_A Is Null and FAMILYCODE='" + SqlText(ds.Tables[0].Rows[0][0].ToString().Trim()) + "' and PERSCODE='" + SqlText(ds.Tables[0].Rows[0][1].ToString().Trim()) + "'");
                        queryobj.DFourth("DOB=#" + SqlDate(GetMonthDayYear(dr["DOB"].ToString().Trim())) + "#", "FAMILY", "FAMILYCODE='" + SqlText(ds.Tables[0].Rows[0][0].ToString().Trim()) + "'");
                    }
                    else
                    {
                        queryobj.DFourth("DOB_R=#" + SqlDate(GetMonthDayYear(dr["DOB"].ToString().Trim())) + "#", "CLIENT", "FAMILYCODE='" + SqlText(ds.Tables[0].Rows[0][0].ToString().Trim()) + "' and PERSCODE='" + SqlText(ds.Tables[0].Rows[0][1].ToString().Trim()) + "'");
                        queryobj.DFourth("DOB_A=#" + SqlDate(GetMonthDayYear(dr["DOB"].ToString().Trim())) + "#", "CLIENT", "DOB_A Is Null and FAMILYCODE='" + SqlText(ds.Tables[0].Rows[0][0].ToString().Trim()) + "' and PERSCODE='" + SqlText(ds.Tables[0].Rows[0][1].ToString().Trim()) + "'");
                    }
                    // Takes grid row rowno - 1 as the record just processed. This holds as long as
                    // the grid rows follow the order of CnSettings.dt.
                    dgt.Rows[rowno - 1].DefaultCellStyle.ForeColor = Color.Red;
                }
            }
        }
        /// <summary>
        /// Works like finalinsertion but per policy. The DOB query only tests whether the POLICY-NO
        /// exists; if it does, POLICIES.DOB for that policy gets the page's DOB after the same
        /// GetMonthDayYear swap, and the grid row turns red.
        /// </summary>
        private void finalinsertionCLIA(Form frm, DataGridView dgt, ListBox lst)
        {
            DataSet ds = new DataSet();
            int rowno = 0;
            cmfn.gridbindmethod(dgt, CnSettings.dt, false);
            foreach (DataRow dr in CnSettings.dt.Rows)
            {
                rowno++;
                ds = queryobj.Dsecond1("DOB", "POLICIES", "POLICY_NO='" + SqlText(dr["POLICY-NO"].ToString().Trim()) + "'");
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    queryobj.DFourth("DOB=#" + SqlDate(GetMonthDayYear(dr["DOB"].ToString().Trim())) + "#", "POLICIES", "POLICY_NO='" + SqlText(dr["POLICY-NO"].ToString().Trim()) + "'");
                    dgt.Rows[rowno - 1].DefaultCellStyle.ForeColor = Color.Red;
                }
            }
        }
        #region Calendar for Grid
        /// <summary>
        /// Dispatches on CnSettings.returnvalue[1]. The NB group (NB, DONBS, CLIANBS, DONB, CLIANB,
        /// OTHAG) parses pSearch into CnSettings.dt, then breaks out of the switch so pCalendar and
        /// plapsed are handled after it. The FUP group (FUP, DOFUPS, CLIAFUPS, DOFUP, CLIAFUP,
        /// OTHAGFUP) parses only pCalendar into CnSettings.dt1 and returns. Any other value returns
        /// without doing anything.
        /// </summary>
        public void AddDataToDataTableC(string pSearch, string pCalendar, string plapsed, Form frm, DataGridView dgt, ListBox lst)
        {
            int indexloc;
            int indextable;
            string renewwebpage;
            switch (CnSettings.returnvalue[1])
            {
                case "NB":
                case "DONBS":
                case "CLIANBS":
                case "DONB":
                case "CLIANB":
                case "OTHAG":
                    try
                    {
                        if (pSearch != null)
                        {
                            // An empty search page ends the whole call, so the calendar and lapsed
                            // pages are not read either. A null pSearch instead skips straight to
                            // them.
                            if (pSearch == "")
                            {
                                return;
                            }
                            
                            renewwebpage = pSearch;
                            indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                            renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                            indextable = renewwebpage.IndexOf("</table>");
                            renewwebpage = renewwebpage.Substring(0, indextable);
                            cmfn.SetTextforlist(lst, "Data Retrival From Policy Searching");
                            Universal = null;
                            CnSettings.dt = AddDataToDataTableForPolicySearch(CnSettings.dt, renewwebpage);
                            cmfn.gridbindmethod(dgt, CnSettings.dt,false);
                            // Colouring comes after the bind because the indices in polistr refer
                            // to rows of the table just bound. For the search page these are
                            // policies with no match in Policies.
                            if (polistr != null)
                            {
                                arrRed = polistr.Split(',');
                                
                                foreach (string st in arrRed)
                                {
                                    
                                    // An index above 32767 makes Convert.ToInt16 throw, and an
                                    // index past the grid's last row makes Rows throw. The empty
                                    // catch swallows either one, and the remaining listed rows
                                    // stay uncoloured.
                                    if (!string.IsNullOrEmpty(st))
                                        dgt.Rows[Convert.ToInt16(st)].DefaultCellStyle.ForeColor = Color.Red;
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                    break;
                case "FUP":
                case "DOFUPS":
                case "CLIAFUPS":
                case "DOFUP":
                case "CLIAFUP":
                case "OTHAGFUP":
                    try
                    {
                        if (pCalendar != null)
                        {
                            renewwebpage = pCalendar;
                            indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                            renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                            indextable = renewwebpage.IndexOf("</table>");
                            renewwebpage = renewwebpage.Substring(0, indextable);
                            // &nbsp; entities are removed from calendar and lapsed pages only;
                            // search pages keep them.
                            renewwebpage = renewwebpage.Replace("&nbsp;", "");
                            CnSettings.dt1 = AddDataToDataTableForPolicyCalendar(CnSettings.dt1, renewwebpage, frm, lst);
                            cmfn.gridbindmethod(dgt, CnSettings.dt1,false);
                            cmfn.SetTextforlist(lst, (dgt.Rows.Count - 1) + " Record Insert Into Grid");
                            if (polistr != null)
                            {
                                arrRed = polistr.Split(',');
                                foreach (string st in arrRed)
                                {
                                   
                                    if (!string.IsNullOrEmpty(st))
                                    {
                                        dgt.Rows[Convert.ToInt16(st)].DefaultCellStyle.ForeColor = Color.Red;
                                        cmfn.gridbindmethod(dgt,CnSettings.dt1,true);
                                    }

                                }
                              
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                    // The FUP group returns here, so it never reaches the calendar and lapsed
                    // handling after the switch.
                    return;
                default:
                    return;
            }
                // Only the NB group reaches this point. Its calendar rows take the branch in
                // AddDataToDataTableForPolicyCalendar that highlights policies missing from
                // POLICIES.
                if (pCalendar != null)
                {
                    try
                    {
                        renewwebpage = pCalendar;
                        indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                        renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                        indextable = renewwebpage.IndexOf("</table>");
                        renewwebpage = renewwebpage.Substring(0, indextable);
                        renewwebpage = renewwebpage.Replace("&nbsp;", "");
                        UniversalCalander = null;
                        // the calendar's first page: the rows to colour are the calendar's alone
                        if (CnSettings.dt1.Rows.Count == 0)
                            polistr = "";
                        // Rows are appended to CnSettings.dt1, and the indices added to polistr
                        // count from the start of dt1, so they match grid rows after the bind
                        // below.
                        CnSettings.dt1 = AddDataToDataTableForPolicyCalendar(CnSettings.dt1, renewwebpage, frm, lst);
                        cmfn.SetTextforlist(lst, CnSettings.dt1.Rows.Count + " Data retrieved From Policy Calendar");
                        cmfn.gridbindmethod(dgt, CnSettings.dt1,false);
                        if (polistr != null)
                        {
                           arrRed =  polistr.Split(',');
                            foreach (string st in arrRed)
                            {
                                
                                if (!string.IsNullOrEmpty(st))
                                    dgt.Rows[Convert.ToInt16(st)].DefaultCellStyle.ForeColor = Color.Red;
                            }
                        }
                    }
                    catch (Exception)
                    {

                    }
                }
                // The lapsed page is sliced outside any try block, so a plapsed without the
                // heading marker throws to the caller.
                if (plapsed != null)
                {
                    renewwebpage = plapsed;
                    indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                    renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                    indextable = renewwebpage.IndexOf("</table>");
                    renewwebpage = renewwebpage.Substring(0, indextable);
                    renewwebpage = renewwebpage.Replace("&nbsp;", "");
                    // BeginInvoke posts the list update to the thread that owns lst and returns at
                    // once. The row count is read when the delegate runs, not when it is queued.
                    lst.BeginInvoke((MethodInvoker)delegate
                    {
                        lst.Items.Add(CnSettings.dt1.Rows.Count + " Data retrieved From Policy Calendar");
                    });
                    // Lapsed rows are appended to CnSettings.dt2 but are not bound to dgt here.
                    CnSettings.dt2 = AddDataToDataTableForlapsedpolicy(CnSettings.dt2, renewwebpage, frm, lst);
                }
            
        
        }
        #endregion

        /// <summary>
        /// Dispatches like AddDataToDataTableC but recognises fewer modes: OTHAG and OTHAGFUP fall
        /// to default and return. For the NB group, a non-empty or null pSearch breaks out to
        /// handle all three pages, each in its own try, so a failure in one does not stop the next.
        /// The FUP group parses only the calendar and shows any error in a MessageBox.
        /// </summary>
        public void AddDataToDataTable(string pSearch, string pCalendar, string plapsed, Form frm, DataGridView dgt, ListBox lst)
        {
            int indexloc;
            int indextable;
            string renewwebpage = null;
            switch (CnSettings.returnvalue[1])
            {
                case "NB":
                case "DONBS":
                case "CLIANBS":
                case "DONB":
                case "CLIANB":
                    if (pSearch != null)
                    {
                        if (pSearch == "")
                        {
                            // An empty search string ends the call before any page is read.
                            return;
                        }
                    }
                    
                        break;
                case "FUP":
                case "DOFUPS":
                case "CLIAFUPS":
                case "DOFUP":
                case "CLIAFUP":
                        try
                        {
                            if (pCalendar != null)
                            {
                                renewwebpage = pCalendar;
                                indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                                renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                                indextable = renewwebpage.IndexOf("</table>");
                                renewwebpage = renewwebpage.Substring(0, indextable);
                                renewwebpage = renewwebpage.Replace("&nbsp;", "");
                                CnSettings.dt1 = AddDataToDataTableForPolicyCalendar(CnSettings.dt1, renewwebpage, frm, lst);
                                cmfn.gridbindmethod(dgt, CnSettings.dt1,false);
                                // The count message goes both to the form's controls and to the
                                // list.
                                cmfn.SetTextforcontrols(frm, (dgt.Rows.Count - 1) + "  Record Insert Into Grid");
                                cmfn.SetTextforlist(lst, (dgt.Rows.Count - 1) + " Record Insert Into Grid");
                              
                                if (polistr != null)
                                {
                                    arrRed = polistr.Split(',');
                                        foreach (string st in arrRed)
                                        {
                                          
                                                if (!string.IsNullOrEmpty(st))
                                                {
                                                    dgt.Rows[Convert.ToInt16(st)].DefaultCellStyle.ForeColor = Color.Red;
                                                    cmfn.gridbindmethod(dgt, CnSettings.dt1,true);
                                                }
                                        }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                        return;
                default:
                        return;
            }
          // Search rows are appended to CnSettings.dt and bound to the grid. Calendar and lapsed
          // rows below are parsed into dt1 and dt2 but not bound here.
          if (pSearch != null)
              {
                  try
                  {
                      renewwebpage = pSearch;
                      indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                      renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                      indextable = renewwebpage.IndexOf("</table>");
                      renewwebpage = renewwebpage.Substring(0, indextable);
                      CnSettings.dt = AddDataToDataTableForPolicySearch(CnSettings.dt, renewwebpage);
                      cmfn.gridbindmethod(dgt, CnSettings.dt,false);
                      if (polistr != null)
                      {
                          arrRed = polistr.Split(',');
                          foreach (string st in arrRed)
                          {
                              if (!string.IsNullOrEmpty(st))
                                  dgt.Rows[Convert.ToInt16(st)].DefaultCellStyle.ForeColor = Color.Red;
                          }
                      }
                  }
                  catch
                  {
                  }
              }
              if (pCalendar != null)
              {
                  try
                  {
                      renewwebpage = pCalendar;
                      indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                      renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                      indextable = renewwebpage.IndexOf("</table>");
                      renewwebpage = renewwebpage.Substring(0, indextable);
                      renewwebpage = renewwebpage.Replace("&nbsp;", "");
                      CnSettings.dt1 = AddDataToDataTableForPolicyCalendar(CnSettings.dt1, renewwebpage, frm, lst);
                  }
                  catch (Exception)
                  {

                  }
              }
              if (plapsed != null)
              {
                  try
                  {
                      renewwebpage = plapsed;
                      indexloc = renewwebpage.IndexOf("<tr class=\"tableHeadingBG\">");
                      renewwebpage = renewwebpage.Substring(indexloc, renewwebpage.Length - indexloc);
                      indextable = renewwebpage.IndexOf("</table>");
                      renewwebpage = renewwebpage.Substring(0, indextable);
                      renewwebpage = renewwebpage.Replace("&nbsp;", "");
                      CnSettings.dt2 = AddDataToDataTableForlapsedpolicy(CnSettings.dt2, renewwebpage, frm, lst);
                  }
                  catch
                  {
                  }
              }
           
        }
        /// <summary>
        /// Parses a calendar page with a ten-cell cycle, appending rows to dt1 and to a fresh
        /// static UniversalCalander. Cell 0 starts both rows; cells 1 to 9 are POLICY-NO, Name,
        /// PLAN-NO, PlanTerm, SUM-ASSURED, premium, fupdate, doc and MODE. On cell 9 both rows are
        /// added and the policy is checked against the database, and polistr gets its dt1 index
        /// when it needs highlighting. dt1 is returned even after an error, holding the rows added
        /// so far.
        /// </summary>
        public DataTable AddDataToDataTableForPolicyCalendar(DataTable dt1, string results, Form frm, ListBox lst)
        {
            string webpage;
            string strValue = null;
            int intStartPos;
            int intEndPos;
            int intColCount = 0;
            try
            {
                #region NEW

                totaldata1 = dt1.Rows.Count;
                object rmndate1;

                DataRow newrow = null;
                DataRow UNIVERSALROW = null;

                // Column lookups below use names such as "Name" and "PlanTerm". The DataTable
                // column collection matches these to NAME and PLANTERM because its lookup falls
                // back to a case-insensitive match.
                UniversalCalander = new DataTable();

                UniversalCalander.Columns.Add("POLICY-NO");
                UniversalCalander.Columns.Add("NAME");
                UniversalCalander.Columns.Add("PLAN-NO");
                UniversalCalander.Columns.Add("PLANTERM");
                UniversalCalander.Columns.Add("PPT");
                UniversalCalander.Columns.Add("SUM-ASSURED");
                UniversalCalander.Columns.Add("PREMIUM");
                UniversalCalander.Columns.Add("DOC");
                UniversalCalander.Columns.Add("FUPDATE");
                UniversalCalander.Columns.Add("MODE");

                StringReader colreader = new StringReader(results);
                do
                {
                    webpage = colreader.ReadLine();
                    string perstr;
                    #region FOR STORING DATA INTO DATATABLE
                    if (!string.IsNullOrEmpty(webpage))
                    {
                        intStartPos = webpage.IndexOf("span class=\"displayTableData\"");
                        if (intStartPos < 0)
                            intStartPos = webpage.IndexOf("<span class=\"displayTableData \">");
                        if (!(intStartPos < 0))
                        {
                            webpage = webpage.Substring(intStartPos, webpage.Length - intStartPos);
                            perstr = webpage;
                            intEndPos = webpage.IndexOf("</span>");
                            strValue = webpage.Substring(0, intEndPos);
                            intStartPos = strValue.IndexOf(">");
                            strValue = strValue.Substring(intStartPos, strValue.Length - intStartPos);
                            strValue = strValue.Substring(1, strValue.Length - 1);

                            intStartPos = webpage.IndexOf("<br><span class=\"displayTableData\">");
                            if (intStartPos < 0)
                                intStartPos = webpage.IndexOf("<br><span class=\"displayTableData \">");
                            if (intStartPos > 0)
                            {
                                perstr = perstr.Substring(intStartPos, perstr.Length - intStartPos);
                                intEndPos = perstr.IndexOf("</span>");
                                perstr = perstr.Substring(0, intEndPos);
                                intStartPos = perstr.IndexOf("<span class=\"displayTableData\">");
                                if (intStartPos < 0)
                                    intStartPos = perstr.IndexOf("<span class=\"displayTableData \">");
                                perstr = perstr.Substring(intStartPos, perstr.Length - intStartPos);
                            }



                            switch (intColCount)
                            {
                                case 0:
                                    // As in the other parsers, the text of cell 0 is not stored.
                                    newrow = dt1.NewRow();
                                    UNIVERSALROW = UniversalCalander.NewRow();
                                    break;
                                case 1:
                                    newrow["POLICY-NO"] = strValue;
                                    UNIVERSALROW["POLICY-NO"] = strValue;
                                    break;
                                case 2:
                                    newrow["Name"] = strValue;
                                    UNIVERSALROW["Name"] = strValue;
                                    break;
                                case 3:
                                    newrow["PLAN-NO"] = strValue;
                                    UNIVERSALROW["PLAN-NO"] = strValue;
                                    break;
                                case 4:
                                    newrow["PlanTerm"] = strValue;
                                    UNIVERSALROW["PlanTerm"] = strValue;
                                    // The single plan-term cell fills both PlanTerm and PPT in
                                    // UniversalCalander.
                                    UNIVERSALROW["PPT"] = strValue;
                                    break;
                                case 5:
                                    newrow["SUM-ASSURED"] = strValue;
                                    UNIVERSALROW["SUM-ASSURED"] = strValue;
                                    break;
                                case 6:
                                    newrow["premium"] = strValue;



                                    UNIVERSALROW["premium"] = strValue;
                                    break;
                                case 7:
                                    newrow["fupdate"] = strValue;
                                    UNIVERSALROW["fupdate"] = strValue;
                                    break;
                                case 8:
                                    newrow["doc"] = strValue;
                                    UNIVERSALROW["doc"] = strValue;
                                    
                                    break;
                                case 9:
                                    try
                                    {

                                        UNIVERSALROW["MODE"] = "";
                                        newrow["MODE"] = strValue;
                                  
                                        // Rows are added before the database check, so a failed
                                        // check still leaves the row in both tables.
                                        dt1.Rows.Add(newrow);
                                        UniversalCalander.Rows.Add(UNIVERSALROW);
                                        
                                        // Only these five modes sync the premium date. OTHAGFUP
                                        // reaches this parser from AddDataToDataTableC but takes
                                        // the else branch, as the NB modes do.
                                        if (CnSettings.returnvalue[1] == "FUP" || CnSettings.returnvalue[1] == "DOFUPS" || CnSettings.returnvalue[1] == "CLIAFUPS" || CnSettings.returnvalue[1] == "DOFUP" || CnSettings.returnvalue[1] == "CLIAFUP")
                                        {
                                            rmndate1 = queryobj.DFirst("NEXTPREM", "POLICIES", "POLICY_NO='" + SqlText(newrow["POLICY-NO"]) + "'");
                                            if (rmndate1 != null)
                                            {
                                                if(!string.IsNullOrEmpty(rmndate1.ToString()))
                                                 if (newrow["fupdate"].ToString() != Convert.ToDateTime(rmndate1).ToString("dd/MM/yyyy", CultureInfo.InvariantCulture))
                                                {
                                                 // Writes the page's date into NEXTPREM, then logs
                                                 // the change in NBFUP with today's date as
                                                 // dd/MM/yyyy and the tag FUP. A DBNull POLICY-NO is
                                                 // written as NULL.
                                                 queryobj.DFourth("NEXTPREM=#" + SqlDate(queryobj.GetMonthDayYear( newrow["fupdate"].ToString())) + "#", "POLICIES", "POLICY_NO='" + SqlText(newrow["POLICY-NO"]) + "'");
                                                    queryobj.insert("NBFUP", "POLICY_NO,[DATE],NBFUP", (object.ReferenceEquals(newrow["POLICY-NO"], System.DBNull.Value) ? "NULL" : "'" + SqlText(newrow["POLICY-NO"]) + "'") + ",'" + System.DateTime.Now.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "'" + ",'" + "FUP" + "'");
                                                    // dt1.Rows.Count - 1 is the index of the row just
                                                    // added, counted over the whole appended table.
                                                    polistr = polistr + "," + (dt1.Rows.Count - 1);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Outside the five FUP modes, a row is highlighted
                                            // only when its POLICY-NO has no match in POLICIES.
                                            rmndate1 = queryobj.DFirst("POLICY_NO", "POLICIES", "POLICY_NO='" + SqlText(newrow["POLICY-NO"]) + "'");
                                            if (rmndate1 == null)
                                            {
                                                polistr = polistr + "," + (dt1.Rows.Count - 1);
                                            }}
                                    }
                                    catch (Exception ex)
                                    {
                                        MessageBox.Show(ex.Message);
                                    }

                                    break;

                            }
                            // The counter resets after cell 9, giving ten cells per row.
                            if (intColCount < 9)
                                intColCount++;
                            else
                                intColCount = 0;
                         }
                        }
                else
                    {
                        break;
                    }
                #endregion
                } while (true);
               
#endregion
            
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return dt1;
        }
        #region Policy Searching DataTable
        /// <summary>
        /// Parses a search page with a six-cell cycle, appending rows to dt and to a fresh static
        /// Universal. Cell 0 starts both rows; then come POLICY-NO, PLAN-NO, SUM-ASSURED, mode and
        /// doc, and both rows are added. A row whose Policy_No is not found in Policies adds its dt
        /// index to polistr.
        /// </summary>
        public DataTable AddDataToDataTableForPolicySearch(DataTable dt, string results)
        {
            string webpage;
            string strValue = null;
            int intStartPos;
            int intEndPos;
            int intColCount = 0;
            DataRow newrow = null;
            DataRow UNIVERSALROW = null;
            Universal = new DataTable();
          
            Universal.Columns.Add("POLICY-NO");
            Universal.Columns.Add("PLAN-NO");
            Universal.Columns.Add("SUM-ASSURED");
            Universal.Columns.Add("NAME");
            Universal.Columns.Add("mode");
            Universal.Columns.Add("PLANTERM");
            Universal.Columns.Add("PREMIUM");
            Universal.Columns.Add("doc");
            Universal.Columns.Add("FUPDATE");

            try
            {
              
                StringReader colreader = new StringReader(results);
                do
                {
                    webpage = colreader.ReadLine();
                    if (!string.IsNullOrEmpty(webpage))
                    {
                        intStartPos = webpage.IndexOf("span class=\"displayTableData\"");
                        // This fallback has no closing >, so it matches a span whose class value
                        // ends with a space even when further attributes follow.
                        if (intStartPos < 0)
                            intStartPos = webpage.IndexOf("<span class=\"displayTableData \"");
                        if (!(intStartPos < 0))
                        {
                            webpage = webpage.Substring(intStartPos, webpage.Length - intStartPos);
                            intEndPos = webpage.IndexOf("</span>");
                            strValue = webpage.Substring(0, intEndPos);
                            intStartPos = strValue.IndexOf(">");
                            strValue = strValue.Substring(intStartPos, strValue.Length - intStartPos);
                            strValue = strValue.Substring(1, strValue.Length - 1);

                            switch (intColCount)
                            {
                                case 0:
                                    newrow = dt.NewRow();
                                    UNIVERSALROW = Universal.NewRow();
                                    break;
                                case 1:
                                    newrow["POLICY-NO"] = strValue;
                                    UNIVERSALROW["POLICY-NO"] = strValue;
                                    break;
                                case 2:
                                    newrow["PLAN-NO"] = strValue;
                                    UNIVERSALROW["PLAN-NO"] = strValue;
                                    break;
                                case 3:
                                    newrow["SUM-ASSURED"] = strValue;
                                    UNIVERSALROW["SUM-ASSURED"] = strValue;
                                    break;
                                case 4:
                                    newrow["mode"] = strValue;
                                    UNIVERSALROW["mode"] = strValue;
                                    break;
                                case 5:
                                    newrow["doc"] = strValue;
                                    UNIVERSALROW["doc"] = strValue;
                                    dt.Rows.Add(newrow);
                                    Universal.Rows.Add(UNIVERSALROW);
                                    // The lookup runs after the row is added, so dt.Rows.Count - 1
                                    // is that row's index in the appended table.
                                    if (queryobj.DFirst("Policy_No", "Policies", "Policy_No='" + SqlText(newrow["POLICY-NO"]) + "'") == null)
                                        polistr = polistr + "," + (dt.Rows.Count - 1);

                                    break;
                            }
                            if (intColCount < 5)
                                intColCount++;
                            else
                                intColCount = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                } while (true);
                return dt;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return dt;
            }
        }
        #endregion
        /// <summary>
        /// Parses a lapsed-policy page into dt2, appending rows with a nine-cell cycle. Cell 0
        /// starts the row; cells 1 to 7 are POLICY-NO, Name, PREMIUM, FUPDATE, MODE, Total-Premium
        /// and Lost-Comm. Cell 8 only adds the row, and its text is unused. Lines must carry the
        /// full opening span tag, with or without a trailing space in the class value.
        /// </summary>
        public DataTable AddDataToDataTableForlapsedpolicy(DataTable dt2, string results, Form frm, ListBox lst)
        {
            try
            {
                totaldata1 = dt2.Rows.Count;
                string webpage;
                string strValue = null;
                int intStartPos, intEndPos;
                int intColCount = 0;
                DataRow newrow = null;
                StringReader colreader = new StringReader(results);
                do
                {
                    webpage = colreader.ReadLine();
                    if (!string.IsNullOrEmpty(webpage))
                    {
                        intStartPos = webpage.IndexOf("<span class=\"displayTableData\">");
                        if (intStartPos < 0)
                            intStartPos = webpage.IndexOf("<span class=\"displayTableData \">");
                        if (!(intStartPos < 0))
                        {
                            webpage = webpage.Substring(intStartPos, webpage.Length - intStartPos);
                            string perstr = webpage;
                            intEndPos = webpage.IndexOf("</span>");
                            strValue = webpage.Substring(0, intEndPos);
                            intStartPos = strValue.IndexOf(">");
                            strValue = strValue.Substring(intStartPos, strValue.Length - intStartPos);
                            strValue = strValue.Substring(1, strValue.Length - 1);
                            intStartPos = webpage.IndexOf("<br><span class=\"displayTableData\">");
                            if (intStartPos < 0)
                                intStartPos = webpage.IndexOf("<BR><SPAN class=\"displayTableData \">");
                            if (intStartPos > 0)
                            {
                                perstr = perstr.Substring(intStartPos, perstr.Length - intStartPos);
                                intEndPos = perstr.IndexOf("</SPAN>", StringComparison.OrdinalIgnoreCase);
                                perstr = perstr.Substring(0, intEndPos);
                                intStartPos = perstr.IndexOf("<SPAN class=displayTableData>");
                                if (intStartPos < 0)
                                    intStartPos = perstr.IndexOf("<SPAN class=\"displayTableData", StringComparison.OrdinalIgnoreCase);
                                perstr = perstr.Substring(intStartPos, perstr.Length - intStartPos);
                            }
                            switch (intColCount)
                            {
                                case 0:
                                    newrow = dt2.NewRow();
                                    break;
                                case 1:
                                    newrow["POLICY-NO"] = strValue;
                                    break;
                                case 2:
                                    newrow["Name"] = strValue;
                                    break;
                                case 3:
                                    newrow["PREMIUM"] = strValue;
                                    break;
                                case 4:
                                    newrow["FUPDATE"] = strValue;
                                    break;
                                case 5:
                                    newrow["MODE"] = strValue;
                                    break;
                                case 6:
                                    newrow["Total-Premium"] = strValue;
                                    break;
                                case 7:
                                    newrow["Lost-Comm"] = strValue;
                                    break;
                                case 8:
                                    // A row is stored only when its ninth cell arrives; if reading
                                    // stops early, the partial row is dropped.
                                    dt2.Rows.Add(newrow);
                                    break;
                            }
                            if (intColCount < 8)
                                intColCount++;
                            else
                                intColCount = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                } while (true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            return dt2;
        }
        /// <summary>
        /// Reads an agency table with a six-cell cycle: Agency-Code from the &lt;span&gt; in the
        /// first cell, then Name, App.Date, Branch-Code, Club-Code and License-Exp-Date, after
        /// which the row is added. Rows are added to CnSettings.agdt, while agentdt is what is
        /// returned. When called from AddDataToAgencyDataTable, both refer to the same table.
        /// </summary>
        private DataTable AddDataToDataTableForAgencyCode(DataTable agentdt, string results)
        {
            string webpage;
            string strValue = null;
            int intStartPos;
            int intEndPos;
            int intColCount = 0;
            DataRow newrow = null;
            try
            {
                StringReader colreader = new StringReader(results);

                do
                {
                    webpage = colreader.ReadLine();
                    if (!string.IsNullOrEmpty(webpage))
                    {
                        // A line counts as a cell when it contains "<td". A line holding only a
                        // dashed header placeholder has none and is passed over.
                        intStartPos = webpage.IndexOf("<td");
                        // Lines with <td> or a link are checked again. If nothing remains after
                        // removing <td> and all spaces, as with a bare <td> line, the line is
                        // skipped without advancing the counter.
                        if (webpage.IndexOf("<td>") >= 0 || webpage.IndexOf("<a href=") >= 0)
                        {
                            strValue = webpage;
                            strValue = strValue.Trim();
                            strValue = strValue.Replace("<td>", string.Empty);
                            strValue = strValue.Replace(" ", string.Empty);
                            if (string.IsNullOrEmpty(strValue))
                            {
                                continue;
                            }
                            else
                            {
                                // Makes a line that carries only a link, with no <td, count as a
                                // cell.
                                intStartPos = 2;
                            }
                        }
                        if (!(intStartPos < 0))
                        {
                            // Removes the cell tags so the remaining text is the value. The
                            // centred-cell opening tag is removed only when a space precedes it.
                            webpage = webpage.Replace("</td>", "").Replace("<td>", "").Replace(" <td align=\"center\">", "");
                            switch (intColCount)
                            {
                                case 0:
                                    newrow = CnSettings.agdt.NewRow();
                                    intStartPos = webpage.IndexOf("<span>");
                                    webpage = webpage.Substring(intStartPos, webpage.Length - intStartPos);
                                   
                                    intEndPos = webpage.IndexOf("</span>");
                                    // 6 is the length of "<span>", so "<span>AB12</span>" gives an
                                    // end index of 10, and Substring(6, 4) yields AB12. A first
                                    // cell with no <span> makes IndexOf return -1, and Substring
                                    // throws into the catch.
                                    strValue = webpage.Substring(6, intEndPos-6);
                                    newrow["Agency-Code"] = strValue.Trim();
                                    break;
                                case 1:
                                    // Only leading whitespace is removed; trailing spaces stay in
                                    // these cells.
                                    strValue = webpage.TrimStart();
                                    newrow["Name"] = strValue;
                                    break;
                                case 2:
                                    strValue = webpage.TrimStart();
                                    newrow["App.Date"] = strValue;
                                    break;
                                case 3:
                                    strValue = webpage.TrimStart();
                                    newrow["Branch-Code"] = strValue;
                                    break;
                                case 4:
                                    strValue = webpage.TrimStart();
                                    newrow["Club-Code"] = strValue;
                                    break;
                                case 5:
                                    // The last cell also has </TR> and every space removed before
                                    // it is stored.
                                    strValue = webpage.Replace("</TR>", "").Replace(" ", "");
                                    newrow["License-Exp-Date"] = strValue;
                                    CnSettings.agdt.Rows.Add(newrow);
                                    break;
                            }
                            if (intColCount < 5)
                                intColCount++;
                            else
                                intColCount = 0;
                        }
                    }
                    else
                    {
                        break;
                    }
                } while (true);
                return agentdt;
            }
            catch (Exception ex)
            {
                // Any error shows a MessageBox and returns agentdt with the rows added so far.
                MessageBox.Show(ex.Message);
                return agentdt;
            }
        }
        /// <summary>
        /// Slices the page from the first &lt;table width="600"&gt; to the next &lt;/table&gt;. It
        /// strips the header row's opening tag in two spellings and replaces each header cell with
        /// a dash placeholder, then parses the rest into CnSettings.agdt. A page without that table
        /// tag makes Substring throw, and nothing here catches it.
        /// </summary>
        public void AddDataToAgencyDataTable(string agentstr)
        {
            int intStartPos;
            int intEndPos;
            string renewwebpage = agentstr;
            intStartPos = renewwebpage.IndexOf("<table width=\"600\">");
            renewwebpage = renewwebpage.Substring(intStartPos, renewwebpage.Length - intStartPos);
            intEndPos = renewwebpage.IndexOf("</table>");
            renewwebpage = renewwebpage.Substring(0, intEndPos);
            renewwebpage = renewwebpage.Replace("<TR style='FONT-SIZE: 9pt; COLOR: #ffff99; FONT-FAMILY: Arial,Courier; BACKGROUND-COLOR: #000066'>'", "");
            renewwebpage = renewwebpage.Replace("<tr style=\"background-color=;background-color:#000066;color:#ffff99;font-family:Arial,Courier;font-size:9pt;\">", "");
            renewwebpage = renewwebpage.Replace("<td>Agency Code</td>", "--------");
            renewwebpage = renewwebpage.Replace("<td align=\"center\">Name</td>", "----------");
            renewwebpage = renewwebpage.Replace("<td align=middle>Name</td>", "----");
            renewwebpage = renewwebpage.Replace("<td>App. Date</td>", "----");
            renewwebpage = renewwebpage.Replace("<td>Branch Code</td>", "-----");
            renewwebpage = renewwebpage.Replace("<td>Club Code</td>", "-----");
            renewwebpage = renewwebpage.Replace(" <td>License Exp Date</td>", "-----");
            // The returned table is ignored because the parser fills CnSettings.agdt directly.
            AddDataToDataTableForAgencyCode(CnSettings.agdt, renewwebpage);
        }

    }
}
