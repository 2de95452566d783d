/*
 * Reads and writes policy and agent records through SqlHelper on the connection string
 * CnSettings.cnString1. The data methods build statement text by joining the table, field and
 * condition strings they are given. They catch every exception, show its message in a MessageBox,
 * and return null, false or whatever value they have so far. TableMapping copies the matched
 * columns from a mapping table into the shared CnSettings.dt and binds that table to a grid. The
 * datainsertion methods then walk that table, or CnSettings.full_detail_dt or dt1, skip policy
 * numbers already stored in policies or customer_mas, insert the rest into customer_mas and colour
 * each inserted grid row red. agentinsert adds agents from CnSettings.agdt that AGMAST lacks and
 * then shows the agencygrid dialog.
 */
using System;
using System.Linq;
using System.Data;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.Data;
using System.Drawing;
using System.Data.OleDb;
using System.Globalization;

namespace Policies_UpdationModule
{
    class queryfn
    {
        /// <summary>
        /// Passes Field as the whole command text with CommandType.TableDirect and returns the
        /// first table of the result. Any exception, including a result with no tables, shows its
        /// message and returns null.
        /// </summary>
        public DataTable Dsecond(string Field)
        {
           DataSet dtTable = null;
           try
           {

               // dtTable stays null if this call throws, so the catch below always returns null.
               dtTable = SqlHelper.ExecuteDataset(CnSettings.cnString1, System.Data.CommandType.TableDirect,  Field);
            
                return dtTable.Tables[0];
            }
            catch (Exception er)
            {
                // Show error
                MessageBox.Show(er.Message);
                return null;
            }
        }

        // values: those of the ? marks in fldvalue, in order
        public bool insert(string table, string fields, string fldvalue, params object[] values)
        {
            string sSQLt;
            try
            {
                // Builds "insert into T (fields) values(fldvalue)". fldvalue normally holds ?
                // marks that SqlHelper binds to values in order, and it may mix in literals:
                // agentinsert sends "?,?,?,?,?,?,'A'" with six values.
                sSQLt = "insert into " + table + " (" + fields + ") values" + "(" + fldvalue + ")";
                SqlHelper.ExecuteNonQuery(CnSettings.cnString1, System.Data.CommandType.Text, sSQLt, values);
                return true;
            }
            catch (Exception er)
            {
                // Show error
                MessageBox.Show(er.Message);
                // Callers test this false to skip their success branch, so a failed insert leaves
                // no grid colour or count change.
                return false;
            }
        }

        /// <summary>
        /// Builds "Select Field from Table where Condition" and returns ExecuteScalar's first
        /// column of the first row. On an exception it returns null, because str is still null at
        /// that point.
        /// </summary>
        public object DFirst(string Field, string Table, string Condition)
        {
            string sSQLt;
            object str = null;
            try
            {
                sSQLt = "Select " + Field + " from " + Table;
                sSQLt = sSQLt + " where " + Condition;

                str = SqlHelper.ExecuteScalar(CnSettings.cnString1, System.Data.CommandType.Text, sSQLt);
                return str;
            }
            catch (Exception er)
            {
                // Show error
                MessageBox.Show(er.Message);
                return str;
            }
        }

        /// <summary>
        /// Field must hold the whole set clause, for example "col = value", because it is placed
        /// straight after " set ". Errors are shown and swallowed, so the caller cannot tell
        /// whether any row changed.
        /// </summary>
        public void DFourth(string Field, string Table, string Condition)
        {
            string sSQLt = "";
            try
            {
                sSQLt = "Update " + Table + " set " + Field;
                sSQLt = sSQLt + " where " + Condition;
                SqlHelper.ExecuteNonQuery(CnSettings.cnString1, System.Data.CommandType.Text, sSQLt);
                return;
            }
            catch (Exception er)
            {
                // Show error
                MessageBox.Show(er.Message);              
            }
        }

        /// <summary>
        /// Same statement shape as DFirst, but it returns the full DataSet through ExecuteDataset
        /// with CommandType.TableDirect. It returns null on an exception.
        /// </summary>
        public DataSet Dsecond1(string Field, string Table, string Condition)
        {
            string sSQLt;
            DataSet dtTable = null;
            try
            {
                sSQLt = "Select " + Field + " from " + Table;
                sSQLt = sSQLt + " where " + Condition;
                dtTable = SqlHelper.ExecuteDataset(CnSettings.cnString1, System.Data.CommandType.TableDirect, sSQLt);
                return dtTable;
            }
            catch (Exception er)
            {
                // Show error
                MessageBox.Show(er.Message);
                return dtTable;
            }
        }

        /// <summary>
        /// Overload that selects Field from every row of Table with no condition. datainsertion and
        /// agentinsert use it to load all existing keys in one call. It returns null on an
        /// exception.
        /// </summary>
        public DataSet Dsecond(string Field, string Table)
        {
            string sSQLt;
            DataSet dtTable = null;
            try
            {
                sSQLt = "Select " + Field + " from " + Table;
                dtTable = SqlHelper.ExecuteDataset(CnSettings.cnString1, System.Data.CommandType.TableDirect, sSQLt);
               return dtTable;
            }
            catch (Exception er)
            {
                // Show error
                MessageBox.Show(er.Message);
                return dtTable;
            }
        }

        /// <summary>
        /// Splits on '/' and joins the second and third parts with no separator: "15/08/2020" gives
        /// "082020". Input with fewer than three parts throws IndexOutOfRange, which is caught and
        /// becomes the text "NULL" that sqlvalue later maps to null.
        /// </summary>
        public string GetMonthYear(string dt)
        {
            string[] sLine = dt.Split('/');
            try
            {
                return sLine[1] + sLine[2];
            }
            catch
            {
                return "NULL";
            }
        }


        // a statement's value for the "NULL" that the code writes where it has none
        private static object sqlvalue(object value)
        {
            // Only the exact string "NULL" becomes null. Any other value, DBNull included, is
            // passed to the statement unchanged.
            return "NULL".Equals(value) ? null : value;
        }

        // a dd/MM/yyyy date as a statement's value; null where it is none
        private static object sqldate(string dt)
        {
            DateTime date;
            // "d/M/yyyy" accepts one- or two-digit day and month, so "5/3/2019" and "05/03/2019"
            // both give 5 March 2019. Surrounding spaces are allowed. Empty text, a two-digit year
            // or any other shape yields null, which is stored as a missing date.
            return DateTime.TryParseExact(dt, "d/M/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date) ? (object)date : null;
        }

        /// <summary>
        /// Swaps the first two parts when the first is 12 or less: "05/11/2020" becomes
        /// "11/05/2020". "25/11/2020" comes back unchanged because 25 cannot be a month. A
        /// non-numeric first part or fewer than three parts returns "NULL".
        /// </summary>
        public string GetMonthDayYear(string dt)
        {
            string[] sLine = dt.Split('/');
            try
            {
                if (Convert.ToInt32(sLine[0]) <= 12)
                {
                    // instead of Date in format Month/Day/Year
                    return sLine[1] + "/" + sLine[0] + "/" + sLine[2];
                }
                else
                {
                    return dt;
                }

            }
            catch
            {
                return "NULL";
            }
        }


        /// <summary>
        /// One helper instance that every method here uses to set status text on the form and the
        /// list and to bind tables to grids.
        /// </summary>
        commanclass comcl = new commanclass();


        /// <summary>
        /// Writes showstatus to the form and the list first, then writes it again with the agent
        /// name and code when returnvalue[1] is "DONB". For each row of CnSettings.dt it copies
        /// Name, premium and fupdate, plus PlanTerm when planflag is set, from the first maptable
        /// row with the same POLICY-NO. Rows with no match keep their values.
        /// </summary>
        public void TableMapping(Form frm, DataGridView dgt, ListBox lst, DataTable maptable, string showstatus, bool planflag, string agentname = "", string agencycode = "")
        {
            comcl.SetTextforcontrols(frm, showstatus);
            comcl.SetTextforlist(lst, showstatus);

            if (CnSettings.returnvalue[1] == "DONB")
            {
                comcl.SetTextforcontrols(frm, showstatus + agentname + " (" + agencycode + ")");
                comcl.SetTextforlist(lst, showstatus + agentname + " (" + agencycode + ")");
            }

            //#################### Reload table for the policies which are belongs to particular agent code 
            DataRow[] foundrows = null;
            DataRow dr = null;


            try
            {
                foreach (DataRow dr1 in CnSettings.dt.Rows)
                {
                    // When maptable holds duplicates of a policy number, only foundrows[0] is
                    // used.
                    foundrows = maptable.Select(" [POLICY-NO] = '" + dr1["POLICY-NO"].ToString() + "'");
                    if (foundrows.Length > 0)
                    {
                        if (planflag)
                        {
                            dr1["PlanTerm"] = foundrows[0]["PlanTerm"];
                        }

                        dr1["Name"] = foundrows[0]["Name"];
                        dr1["premium"] = foundrows[0]["premium"];
                        dr1["fupdate"] = foundrows[0]["fupdate"];
                        // Marks the copied values as the row's original values, so the row state
                        // stays Unchanged after the copy.
                        dr1.AcceptChanges();

                        if (CnSettings.returnvalue[8] == "true")
                        {
                            dr = CnSettings.full_detail_dt.NewRow();
                            dr["POLICY-NO"] = dr1["POLICY-NO"];
                            dr["NAME"] = dr1["NAME"];
                            dr["MODE"] = dr1["MODE"];
                            dr["PLAN-NO"] = dr1["PLAN-NO"];
                            dr["PLANTERM"] = dr1["PLANTERM"];
                            dr["PPT"] = dr1["PPT"];
                            dr["SUM-ASSURED"] = dr1["SUM-ASSURED"];
                            dr["PREMIUM"] = dr1["PREMIUM"];
                            dr["DOC"] = dr1["DOC"];
                            dr["FUPDATE"] = dr1["FUPDATE"];
                            dr["Agcode"] = dr1["Agcode"];
                        }
                    }
                }

                //Accepts changes sine row columns value which are updated after readomg file by using openpdf
                CnSettings.dt.AcceptChanges();

                // here covering all PDF's which are either in table i-e (customer_mas,policies) are load in our new full table for running updated purpose
                if (CnSettings.returnvalue[8] == "true")
                {
                    // Assigns a reference, not a copy: from here full_detail_dt and dt are the
                    // same DataTable. datainsertion1 therefore walks exactly the rows bound to the
                    // grid below.
                    CnSettings.full_detail_dt = CnSettings.dt;
                }
              
                #region Notes:
                //we could copy and overright the colmn values with some matched policy no,
                // but in this case we have only two matached colum we have to update nad other
                //are an additonal, therefore it's better way to load records through select statement
                // in a newly created dataset
                #endregion


                comcl.gridbindmethod(dgt, CnSettings.dt);

                if (CnSettings.returnvalue[1] == "DONB")
                {
                    // The count shown is the grid's row count minus one, so 11 grid rows report 10
                    // records.
                    comcl.SetTextforcontrols(frm, dgt.Rows.Count - 1 + " Record Insert Into Grid For Agent " + agentname + " (" + agencycode + ")");
                    comcl.SetTextforlist(lst, dgt.Rows.Count - 1 + " Record Insert Into Grid For Agent " + agentname + " (" + agencycode + ")");
                }

            }
            catch (Exception ex)
            {
                // An exception anywhere in the loop skips the grid binding and the final status
                // text.
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// Takes its source from full_detail_dt when returnvalue[8] is "true" and rebinds the grid
        /// only in the other case. The grid must therefore already show the same rows in the same
        /// order, because cntrowindex colours grid rows by position.
        /// </summary>
        public void datainsertion1(Form frm, DataGridView dgt, ListBox lst, string agencycode, ProgressBar mybar, string dostring = "")
        {
            int numbering = 1;
            int cntrowindex = 0;
            DataTable newdt = null;// this implementation is neccessary merely because of no of policies reconilation so we can sent perticular dataset
            Boolean Pol_Flag = false;
            Boolean Cust_Flag = false;
            DataSet Dpolicies = new DataSet();
            DataSet Dcust = new DataSet();

            if (CnSettings.returnvalue[8] == "true")
            {
                newdt = CnSettings.full_detail_dt;
            }
            else
            {
                newdt = CnSettings.dt;
                comcl.gridbindmethod(dgt, newdt);
            }

            // cntrows counts every source row, skipped ones included, so the status reads "n of
            // cntrows" even when some rows are never inserted.
            int cntrows = newdt.Rows.Count;

            //Execute here so that cont. load will be improved rather than executing in foreach loop
            Dpolicies = Dsecond("POLICY_NO", "policies");
            // Both result sets must load, because the loops below read Tables[0] of each for every
            // source row.
            Dcust = Dsecond("policy_no", "customer_mas");
            foreach (DataRow dr in newdt.Rows)
            {
                cntrowindex++;
                Pol_Flag = false;
                Cust_Flag = false;
                // Linear scan that sets the flag on any match without stopping, so the cost per
                // row grows with the number of stored policies. Numbers are compared as plain
                // strings.
                for (int cntpolicies = 0; cntpolicies <= Dpolicies.Tables[0].Rows.Count - 1; cntpolicies++)
                {
                    if (dr["POLICY-NO"].ToString() == Dpolicies.Tables[0].Rows[cntpolicies][0].ToString())
                    {
                        Pol_Flag = true;
                    }
                }

                for (int cntcust = 0; cntcust <= Dcust.Tables[0].Rows.Count - 1; cntcust++)
                {
                    if (dr["POLICY-NO"].ToString() == Dcust.Tables[0].Rows[cntcust][0].ToString())
                    {
                        Cust_Flag = true;
                    }
                }


                // Only policy numbers found in neither policies nor customer_mas are inserted.
                if (Cust_Flag == false && Pol_Flag == false)//if record has not been updated previously.
                {
                    string premium;
                    // Strips thousands separators, so "1,234.50" becomes "1234.50". Blank premium
                    // becomes "NULL", which sqlvalue turns into a null parameter.
                    premium = dr["PREMIUM"].ToString().Trim() != string.Empty ? dr["PREMIUM"].ToString().Replace(",", "") : "NULL";

                    // here is the condition which use where new policy insertion comes in use

                    if (CnSettings.returnvalue[8] == "true")
                    {  //here updating policies for different agent code.
                        string depicttable = "customer_mas";
                        string depictfields = "policy_no,add1,mode,plan,term, pp_term,sum_assd,instl_prem,fup,doc,agent_code";
                        // Values follow the field list. The first character of mode is sent;
                        // PlanTerm goes to both term and pp_term; SUM-ASSURED has its commas
                        // removed; fupdate becomes month and year, so "15/08/2020" is sent as
                        // "082020"; doc becomes a DateTime or null. DBNull inputs become "NULL"
                        // and then null.
                        if (insert(depicttable, depictfields, "?,?,?,?,?,?,?,?,?,?,?", dr["POLICY-NO"], dr["Name"], dr["mode"].ToString().Substring(0, 1), dr["PLAN-NO"], dr["PlanTerm"], dr["PlanTerm"], sqlvalue(dr["SUM-ASSURED"] is DBNull ? "NULL" : dr["SUM-ASSURED"].ToString().Replace(",", "")), sqlvalue(premium), sqlvalue(dr["fupdate"] is DBNull ? "NULL" : GetMonthYear(dr["fupdate"].ToString())), sqldate(dr["doc"].ToString()), agencycode))
                        {

                            comcl.SetTextforcontrols(frm, "Updating Policies..    " + numbering + "  of  " + cntrows + dostring);
                            comcl.SetTextforlist(lst, "Updating Policies..    " + numbering + "  of  " + cntrows + dostring);
                            // changing color when record is inserted 
                            dgt.Rows[cntrowindex - 1].DefaultCellStyle.ForeColor = Color.Red;
                            dgt.Refresh(); dgt.Update(); dgt.Refresh(); dgt.Refresh(); dgt.Update(); dgt.Refresh();

                            // numbering counts only successful inserts and supplies the "n" in the
                            // status text.
                            numbering = numbering + 1;
                            Cust_Flag = false;
                            Pol_Flag = false;
                        }
                    }
                    else//when UAT column is not there
                    {
                        // Sends the same statement and values as the branch above, so in this
                        // method the flag changes only which table is walked.
                        string depicttable = "customer_mas";
                        string depictfields = "policy_no,add1,mode,plan,term, pp_term,sum_assd,instl_prem,fup,doc,agent_code";
                        if (insert(depicttable, depictfields, "?,?,?,?,?,?,?,?,?,?,?", dr["POLICY-NO"], dr["Name"], dr["mode"].ToString().Substring(0, 1), dr["PLAN-NO"], dr["PlanTerm"], dr["PlanTerm"], sqlvalue(dr["SUM-ASSURED"] is DBNull ? "NULL" : dr["SUM-ASSURED"].ToString().Replace(",", "")), sqlvalue(premium), sqlvalue(dr["fupdate"] is DBNull ? "NULL" : GetMonthYear(dr["fupdate"].ToString())), sqldate(dr["doc"].ToString()), agencycode))
                        {
                            comcl.SetTextforcontrols(frm, "Updating Policies..    " + numbering + "  of  " + cntrows + dostring);
                            comcl.SetTextforlist(lst, "Updating Policies..    " + numbering + "  of  " + cntrows + dostring);
                            dgt.Rows[cntrowindex - 1].DefaultCellStyle.ForeColor = Color.Red;
                            dgt.Refresh(); dgt.Update(); dgt.Refresh(); dgt.Refresh(); dgt.Update(); dgt.Refresh();

                            numbering = numbering + 1;
                            Cust_Flag = false;
                            Pol_Flag = false;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Works like datainsertion1, with these differences: the flagged source is CnSettings.dt1,
        /// progress goes only to the list with "out of" wording, dostring defaults to ".", and a
        /// non-empty CnSettings.CurrentAgency replaces agencycode.
        /// </summary>
        public void datainsertion(Form frm, DataGridView dgt, ListBox lst, string agencycode, ProgressBar mybar, string dostring = ".")
        {
            int numbering = 1;
            int cntrowindex = 0;
            DataTable newdt = null;// this implementation is neccessary merely because of no of policies reconilation so we can sent perticular dataset
            Boolean Pol_Flag = false;
            Boolean Cust_Flag = false;
            DataSet Dpolicies = new DataSet();
            DataSet Dcust = new DataSet();

            if (CnSettings.returnvalue[8] == "true")
            {
                // With this source the grid is not rebound, so grid rows must line up with dt1's
                // rows for the colouring by position to hit the right record.
                newdt = CnSettings.dt1;
            }
            else
            {
                newdt = CnSettings.dt;
                comcl.gridbindmethod(dgt, newdt);
            }

            int cntrows = newdt.Rows.Count;

            //Execute here so that cont. load will be improved rather than executing in foreach loop
            Dpolicies = Dsecond("POLICY_NO", "policies");
            Dcust = Dsecond("policy_no", "customer_mas");
            foreach (DataRow dr in newdt.Rows)
            {
                cntrowindex++;
                Pol_Flag = false;
                Cust_Flag = false;
                for (int cntpolicies = 0; cntpolicies <= Dpolicies.Tables[0].Rows.Count - 1; cntpolicies++)
                {
                    if (dr["POLICY-NO"].ToString() == Dpolicies.Tables[0].Rows[cntpolicies][0].ToString())
                    {
                        Pol_Flag = true;
                    }
                }

                for (int cntcust = 0; cntcust <= Dcust.Tables[0].Rows.Count - 1; cntcust++)
                {
                    if (dr["POLICY-NO"].ToString() == Dcust.Tables[0].Rows[cntcust][0].ToString())
                    {
                        Cust_Flag = true;
                    }
                }


                if (Cust_Flag == false && Pol_Flag == false)//if record has not been updated previously.
                {
                    string premium;
                    premium = dr["PREMIUM"].ToString().Trim() != string.Empty ? dr["PREMIUM"].ToString().Replace(",", "") : "NULL";

                    // here is the condition which use where new policy insertion comes in use

                    if (CnSettings.returnvalue[8] == "true")
                    {  //here updating policies for different agent code.
                        // Because the parameter itself is reassigned, the override holds for every
                        // later row of the loop as well.
                        if (!string.IsNullOrEmpty(CnSettings.CurrentAgency))
                            agencycode = CnSettings.CurrentAgency;

                        string depicttable = "customer_mas";
                        string depictfields = "policy_no,add1,mode,plan,term, pp_term,sum_assd,instl_prem,fup,doc,agent_code";
                        if (insert(depicttable, depictfields, "?,?,?,?,?,?,?,?,?,?,?", dr["POLICY-NO"], dr["Name"], dr["mode"].ToString().Substring(0, 1), dr["PLAN-NO"], dr["PlanTerm"], dr["PlanTerm"], sqlvalue(dr["SUM-ASSURED"] is DBNull ? "NULL" : dr["SUM-ASSURED"].ToString().Replace(",", "")), sqlvalue(premium), sqlvalue(dr["fupdate"] is DBNull ? "NULL" : GetMonthYear(dr["fupdate"].ToString())), sqldate(dr["doc"].ToString()), agencycode))
                        {
                            comcl.SetTextforlist(lst, "Updating Policies " + numbering + "  out of  " + cntrows + dostring);

                            // changing color when record is inserted 
                            dgt.Rows[cntrowindex - 1].DefaultCellStyle.ForeColor = Color.Red;
                            dgt.Refresh(); dgt.Update(); dgt.Refresh(); dgt.Refresh(); dgt.Update(); dgt.Refresh();

                            numbering = numbering + 1;
                            Cust_Flag = false;
                            Pol_Flag = false;
                        }
                    }
                    else//when UAT column is not there
                    {
                        string depicttable = "customer_mas";
                        string depictfields = "policy_no,add1,mode,plan,term, pp_term,sum_assd,instl_prem,fup,doc,agent_code";
                        if (insert(depicttable, depictfields, "?,?,?,?,?,?,?,?,?,?,?", dr["POLICY-NO"], dr["Name"], dr["mode"].ToString().Substring(0, 1), dr["PLAN-NO"], dr["PlanTerm"], dr["PlanTerm"], sqlvalue(dr["SUM-ASSURED"] is DBNull ? "NULL" : dr["SUM-ASSURED"].ToString().Replace(",", "")), sqlvalue(premium), sqlvalue(dr["fupdate"] is DBNull ? "NULL" : GetMonthYear(dr["fupdate"].ToString())), sqldate(dr["doc"].ToString()), agencycode))
                        {
                            comcl.SetTextforlist(lst, "Updating Policies " + numbering + "  out of  " + cntrows + dostring);

                            // changing color when record is inserted 
                            dgt.Rows[cntrowindex - 1].DefaultCellStyle.ForeColor = Color.Red;
                            dgt.Refresh(); dgt.Update(); dgt.Refresh(); dgt.Refresh(); dgt.Update(); dgt.Refresh();

                            numbering = numbering + 1;
                            Cust_Flag = false;
                            Pol_Flag = false;
                        }
                    }
                    
                }
            }
        }

        /// <summary>
        /// policydetails holds nine '!'-separated fields in this order: name, mode, plan number,
        /// term, premium-paying term, premium, sum assured, FUP, DOC. For example
        /// "X!Yearly!814!20!16!NA!100000!15/08/2020!15/08/2000" gives premium 0, mode "Y" and fup
        /// "082020". The Convert calls run outside any try, so non-numeric text throws to the
        /// caller.
        /// </summary>
        public void datainsertion_new(string policyno, string agencycode, string policydetails)
        {            
            #region Fetched Values & Insert into Customer_mas

            int PolicyNumber = Convert.ToInt32(policyno);
            string Name = policydetails.Split('!')[0];
            string Mode = policydetails.Split('!')[1];
            int Plan_no = Convert.ToInt32(policydetails.Split('!')[2]);
            int PlanTerm = Convert.ToInt32(policydetails.Split('!')[3]);
            int PlanPPT = Convert.ToInt32(policydetails.Split('!')[4]);
            double PREMIUM = 0;
                  // A premium of "NA" is stored as 0, not as null.
                  if (policydetails.Split('!')[5] != "NA")
                  {
                      PREMIUM = Convert.ToDouble(policydetails.Split('!')[5]);
                  }
            double SUM_ASSURED = Convert.ToDouble(policydetails.Split('!')[6]);
            string FUP = policydetails.Split('!')[7];
            string DOC = policydetails.Split('!')[8];

            // here is the condition which use where new policy insertion comes in use

                if (FUP != "")
                {  //here updating policies for different agent code.
                    string depicttable = "customer_mas";
                    string depictfields = "policy_no,add1,mode,plan,term, pp_term,sum_assd,instl_prem,fup,doc,agent_code";
                    // The insert result is not used, so a failure shows only the message box from
                    // insert.
                    if (insert(depicttable, depictfields, "?,?,?,?,?,?,?,?,?,?,?", PolicyNumber, Name, Mode.Substring(0, 1), Plan_no, PlanTerm, PlanPPT, SUM_ASSURED, PREMIUM, sqlvalue(GetMonthYear(FUP)), sqldate(DOC), agencycode))
                    {
                    }
                }
                else//when UAT column is not there
                {
                    string depicttable = "customer_mas";
                    string depictfields = "policy_no,add1,mode,plan,term, pp_term,sum_assd,instl_prem,doc,agent_code";
                    if (insert(depicttable, depictfields, "?,?,?,?,?,?,?,?,?,?", PolicyNumber, Name, Mode.Substring(0, 1), Plan_no, PlanTerm, PlanPPT, SUM_ASSURED, PREMIUM, sqldate(DOC), agencycode))
                    {
                    }
                }

            #endregion


        }

        /// <summary>
        /// Loads all AGENCY_CD values once, then inserts each CnSettings.agdt agent whose trimmed
        /// code matches none of them. The agencygrid dialog opens modally afterwards in every case,
        /// including when the load failed and no insert was tried.
        /// </summary>
        public void agentinsert()
        {
            DataSet agdt = new DataSet();
            Boolean flag=false;
            agdt = Dsecond("AGENCY_CD", "AGMAST");
            if (agdt != null)
            {
                foreach (DataRow dr in CnSettings.agdt.Rows)
                {
                    flag = false;

                    //#################### Checking row already present 
                    for (int cntrowindex = 0; cntrowindex <= agdt.Tables[0].Rows.Count - 1; cntrowindex++)
                    {
                        // Both sides are trimmed, so codes that differ only in surrounding spaces
                        // count as the same agent. The loop stops at the first match.
                        if (dr["Agency-Code"].ToString().Trim() == agdt.Tables[0].Rows[cntrowindex][0].ToString().Trim())
                        {
                            flag = true;
                            break;
                        }
                    }
                    if (!flag)
                    { //block here to resolve error: String or Binary Dta would be truncated 
                        string clubcode = null;
                        // Club codes longer than eight characters are cut to their first nine:
                        // "ABCDEFGHIJK" is sent as "ABCDEFGHI".
                        if (dr["Club-Code"].ToString().Length > 8)
                        {
                            clubcode = dr["Club-Code"].ToString().Substring(0, 9);
                        }
                        else
                        {
                            clubcode = dr["Club-Code"].ToString();
                        }
                        // AFLAG is the literal 'A' in the values text, so six values fill the six
                        // ? marks. A DBNull agency code is passed through as DBNull and any other
                        // code is trimmed. App.Date and License-Exp-Date go through sqldate, so
                        // unparsable dates are stored as null.
                        insert("AGMAST", "AGENCY_CD,name,AG_SINCE,BRN,CLUB,REN_DT,AFLAG", "?,?,?,?,?,?,'A'", dr["Agency-Code"] is DBNull ? dr["Agency-Code"] : dr["Agency-Code"].ToString().Trim(), dr["NAME"], sqldate(dr["App.Date"].ToString()), dr["Branch-Code"], clubcode, sqldate(dr["License-Exp-Date"].ToString()));
                    }
                }
            }
            agencygrid ago = new agencygrid();
            ago.ShowDialog();

        }


    }
}
