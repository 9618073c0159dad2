/*
 * Query and mail helpers for car-rental booking data. Each method builds one SQL statement, binds
 * its arguments as parameters with null turned into an empty string, and passes the command to the
 * single DataAccessLayer in da, which opens and closes the connection around each call. Existence
 * checks turn a COUNT(*) result of "0" into false, counters return the count as text, and lookups
 * return Tables[0] of the filled DataSet. MultiOperation and a few checks place caller-given names
 * or conditions straight into the SQL text. The mail methods report failure by return value, not
 * by exception.
 */
using System;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using System.Collections;
using System.Configuration;
using System.Net.Mail;
using System.Net;

public class BusinessLayer
{
    /// <summary>
    /// One data layer per BusinessLayer instance; it keeps a single connection and command object,
    /// so calls on the same instance must not overlap.
    /// </summary>
    DataAccessLayer da = new DataAccessLayer();

        public BusinessLayer()
        {

        }



        /// <summary>
        /// True when at least one booking with a Completed transaction covers the given day for car
        /// cid, with pickup and drop days both included by BETWEEN. Style 103 reads text as
        /// dd/mm/yyyy, so date must be day-first; a month-first string either fails to convert or
        /// is read as a different day.
        /// </summary>
        public bool checkCarStatus(string date, string cid)
        {

            string SqlStr = "select COUNT(*) from VWbookingdetaillist " +
                             " where    CONVERT(smalldatetime,@date,103) between CONVERT(smalldatetime,PickupDate,103) and CONVERT(smalldatetime,DropDate,103)" +
                             "and pkCarId=@cid and TransactionStatus='Completed'";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@date", date ?? "");
            cmd.Parameters.AddWithValue("@cid", cid ?? "");
            // COUNT(*) always yields one row, so ExecuteScalar is not null here and ToString gives
            // the count as digits, which is compared with "0".
            string Result = da.ExecuteScalar(cmd).ToString();
            if (Result.Equals("0"))
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// All view rows for one transaction id; an unknown id gives an empty table, not null.
        /// </summary>
        public DataTable getBookingDetailByTranId(string id)
        {
            string SqlStr = "select * from VWbookingdetaillist where pkTransactionId=@id";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@id", id ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;

        }

        /// <summary>
        /// Map rows whose State equals the given text; a null state searches for an empty string.
        /// </summary>
        public DataTable getMapdata(string state)
        {
            string SqlStr = "select * from tblMap " + 
                            "where State=@state";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@state", state ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }


        /// <summary>
        /// Sends a contact-form message to the site's own mailbox: sender and recipient are the
        /// same address, and the visitor's name, email, phone and text are joined into an HTML body
        /// separated by &lt;br /&gt; breaks. Any exception, from bad settings to an SMTP error, is
        /// caught and turned into false.
        /// </summary>
        public bool contactusmail(string name, string subject, string emailid, string mobileno, string msg)
        {
              try
             {
                 string Frommail = "carrental@mail.example";
                 MailMessage objMsg = new MailMessage(Frommail, Frommail);

                 objMsg.Subject = subject; 
                                          
                 
                                  objMsg.Body = "Name: "+name+"<br /><br />Email: "+emailid+
                  "<br /><br />Contact no.:"+mobileno+"<br /><br />"+msg; 
                     objMsg.IsBodyHtml = true;
             // The parameterless SmtpClient takes host and port from the application's mail
             // configuration; only the credentials are set here, from the SmtpUserName and
             // SmtpPassword app settings.
             SmtpClient smtp = new SmtpClient();
             NetworkCredential NetworkCred = new NetworkCredential();
             NetworkCred.UserName = ConfigurationManager.AppSettings["SmtpUserName"];
             NetworkCred.Password = ConfigurationManager.AppSettings["SmtpPassword"];
             // Order matters: setting UseDefaultCredentials replaces Credentials, so it is set to
             // false first and the configured account assigned afterwards.
             smtp.UseDefaultCredentials = false;
             smtp.Credentials = NetworkCred;

             smtp.Send(objMsg);
             return true;           
             }
             catch(Exception e)
             {
                 return false;
             }
        }



        /// <summary>
        /// True when booking bid has Status 2; a missing booking or any other status gives false.
        /// </summary>
        public bool checkIsCancelBooking(string bid)
        {

            string SqlStr = "select count(*) from tblBooking where pkBookingId=@bid and Status=2";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@bid", bid ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            if (Result.Equals("0"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when any payment row for the booking has TransactionStatus Completed; several
        /// completed rows still give true.
        /// </summary>
        public bool checkPaymentStatus(string id)
        {

            string SqlStr = "select count(*) from tblPayment where fkBookingId=@id and TransactionStatus='Completed'";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@id", id ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            if (Result.Equals("0"))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True only when the booking exists and its customer's EmailId equals emailid; a correct
        /// id paired with another email gives false.
        /// </summary>
        public bool checkMyBooking(string emailid, string bookingid)
        {

            string SqlStr = "select count(*) from tblBooking inner join tblCustomer on fkCustomerId=pkCustomerId where EmailId=@emailid and pkBookingId=@bookingid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@emailid", emailid ?? "");
            cmd.Parameters.AddWithValue("@bookingid", bookingid ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            if (Result.Equals("0"))
            {
                return false;
            }
            return true;
        }



        /// <summary>
        /// Count of every row in the booking view, with no status filter, returned as text.
        /// </summary>
        public string TotalBookingCount()
        {

            string SqlStr = "select Count(*) from VWbookingdetaillist ";
            string Result = da.ExecuteScalar(SqlStr).ToString();
            return Result;
        }


        /// <summary>
        /// Uses the same WHERE clause as SearchBooking, so the count matches the rows that method
        /// returns. s is wrapped in % on both sides, so "98" matches any booking id, first name,
        /// email, pickup date or mobile number containing 98; an empty s gives %%, which matches
        /// any row where one of those columns is not null.
        /// </summary>
        public string SearchedBookingCount(string s)
        {

            string SqlStr = "select Count(*) from VWbookingdetaillist where  pkBookingId like '%' + @s + '%' OR " +
                "  FName like '%' + @s + '%' OR  EmailId like '%' + @s + '%' OR PickupDate like '%' + @s + '%' OR  MobileNo like '%' + @s + '%'";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@s", s ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            return Result;
        }


        /// <summary>
        /// Returns the rows counted by SearchedBookingCount; both WHERE clauses must stay identical
        /// for the count and list to agree.
        /// </summary>
        public DataTable SearchBooking(string s)
        {
            string SqlStr = "select * from VWbookingdetaillist where  pkBookingId like '%' + @s + '%' OR " +
                "  FName like '%' + @s + '%' OR  EmailId like '%' + @s + '%' OR PickupDate like '%' + @s + '%' OR  MobileNo like '%' + @s + '%'";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@s", s ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;

        }



        /// <summary>
        /// All view rows for one booking id; an empty table when the id is unknown.
        /// </summary>
        public DataTable getBookingDetailById(string pkid)
        {
            string SqlStr = "select * from VWbookingdetaillist where pkBookingId=@pkid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@pkid", pkid ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;

        }


        /// <summary>
        /// "All" returns every booking whose Status is not 0, sorted by first name; any other value
        /// is matched against Status and sorted by BookingDate. status is not null-coalesced here,
        /// so a null status throws NullReferenceException at Equals.
        /// </summary>
        public DataTable getBookingDetail(string status)
        {
            DataTable Result;
            if (status.Equals("All"))
            {
                string SqlStr = "select * from VWbookingdetaillist where Status!=0 order by FName ";
                Result = da.FillDataTable(SqlStr);
                return Result;
            }
            
                string SqlStr1 = "select * from VWbookingdetaillist where Status=@status order by BookingDate ";
                SqlCommand cmd = new SqlCommand(SqlStr1);
                cmd.Parameters.AddWithValue("@status", status);
                 Result = da.FillDataSet(cmd).Tables[0];
                return Result;
            
         
        }


        /// <summary>
        /// Cars in city cid with the given IsDeleted flag that have no booking in tblBooking
        /// covering date, whatever that booking's state; unlike checkCarStatus, which counts only
        /// Completed transactions, any overlapping booking excludes the car. date must be day-first
        /// for style 103.
        /// </summary>
        public DataTable searchCarByDate(string date, string cid, string isdeleted)
        {

            string SqlStr = "select * from VWcardetaillist where pkCarid not in"+
            "(select fkCarId from tblBooking where CONVERT(smalldatetime,@date,103) between CONVERT(smalldatetime,PickupDate,103) and CONVERT(smalldatetime,DropDate,103))"+
            " and fkCityId=@cid and IsDeleted=@isdeleted";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@date", date ?? "");
            cmd.Parameters.AddWithValue("@cid", cid ?? "");
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }

        /// <summary>
        /// Cars in one city with the given IsDeleted value, without looking at bookings.
        /// </summary>
        public DataTable searchCarCollection(string cid, string isdeleted)
        {
            string SqlStr = "select * from VWcardetaillist where fkCityId=@cid and  IsDeleted=@isdeleted";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@cid", cid ?? "");
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;

        }

        public DataTable getCityByState(int stateID)
        {
            // stateID is an int and goes into the text as its decimal digits, so 7 gives where
            // fkStateId=7.
            string str = "select * from tblCity where fkStateId=" + stateID;
            DataTable Result = da.FillDataTable(str);
            return Result;
        }

        public string TotalCarsCount()
        {

            // Count of cars with IsDeleted=0, as text; SearchedCarsCount narrows the same set.
            string SqlStr = "select Count(*) from VWcardetaillist where IsDeleted=0";
            string Result = da.ExecuteScalar(SqlStr).ToString();
            return Result;
        }

        /// <summary>
        /// Same filter as SearchCar. The parentheses keep IsDeleted=0 applied to all three OR
        /// branches; without them a deleted car matching on model or type would be counted.
        /// </summary>
        public string SearchedCarsCount(string s)
        {

            string SqlStr = "select Count(*) from VWcardetaillist " +
                            "where IsDeleted=0 and (PlateNumber like '%' + @s + '%' " +
                            "OR ModelName like '%' + @s + '%'  OR  CarType like '%' + @s + '%')";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@s", s ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            return Result;
        }

        public DataTable SearchCar(string s)
        {
            string SqlStr = "select * from VWcardetaillist where IsDeleted=0 and (PlateNumber like '%' + @s + '%' OR ModelName like '%' + @s + '%'  OR  CarType like '%' + @s + '%')";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@s", s ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;

        }

        /// <summary>
        /// A deleted car is not returned even when pkid exists, so the caller gets an empty table
        /// for it.
        /// </summary>
        public DataTable getCarById(string pkid)
        {
            string SqlStr = "select * from VWcardetaillist where IsDeleted=0 and pkCarId=@pkid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@pkid", pkid ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;

        }

        /// <summary>
        /// All cars whose IsDeleted equals the given flag text; "0" returns the set TotalCarsCount
        /// counts.
        /// </summary>
        public DataTable carCollection(string isdeleted)
        {

            string SqlStr = "select * from VWcardetaillist where IsDeleted=@isdeleted";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }

    


        /// <summary>
        /// IDENT_CURRENT gives the last identity value generated for the named table in any
        /// session, so an insert by someone else between the caller's insert and this call changes
        /// the answer. For an unknown table or one without an identity column SQL Server returns
        /// NULL, which ToString turns into an empty string.
        /// </summary>
        public string getIdent(string tblname)
        {
            string SqlStr = "select IDENT_CURRENT (@tblname)";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@tblname", tblname ?? "");
            return da.ExecuteScalar(cmd).ToString();
        }

        /// <summary>
        /// Profile columns of the admin with this email and IsDeleted flag; the password column is
        /// left out.
        /// </summary>
        public DataTable getAccountDetail(string isdeleted, string emailid)
        {
            string SqlStr = " select pkAdminId,FName,LName,EmailId,MobileNo From tblAdmin where isdeleted=@isdeleted and EmailId=@emailid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            cmd.Parameters.AddWithValue("@emailid", emailid ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }


        /// <summary>
        /// Emails the reference number in value to toId. Any failure, including a null or malformed
        /// toId rejected by the MailMessage constructor, returns false.
        /// </summary>
        public bool SendMail(string toId, string value)
        {
            try
            {
                string Frommail = "carrental@mail.example";
                MailMessage objMsg = new MailMessage(Frommail, toId);//sender email, recipiant email

                objMsg.Subject = "Reference No.";
                objMsg.Body = "You Reference Number Is : " + value;
                objMsg.IsBodyHtml = true;
                SmtpClient smtp = new SmtpClient();
                NetworkCredential NetworkCred = new NetworkCredential();
                NetworkCred.UserName = ConfigurationManager.AppSettings["SmtpUserName"];
                NetworkCred.Password = ConfigurationManager.AppSettings["SmtpPassword"];
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = NetworkCred;

                smtp.Send(objMsg);
                return true;

            }
            catch (Exception e)
            {
                return false;
            }
        
        }

        /// <summary>
        /// Same message and settings as SendMail, but returns "Ok" on success and the exception's
        /// message on failure, so callers compare the result against "Ok".
        /// </summary>
        public string SendMailReg(string toId, string value)
        {
            
            try
            {
                string Frommail = "carrental@mail.example";
                MailMessage objMsg = new MailMessage(Frommail, toId);//sender email, recipiant email

                objMsg.Subject = "Reference No.";
                objMsg.Body = "You Reference Number Is : " + value;
                objMsg.IsBodyHtml = true;
                SmtpClient smtp = new SmtpClient();
                NetworkCredential NetworkCred = new NetworkCredential();
                NetworkCred.UserName = ConfigurationManager.AppSettings["SmtpUserName"];
                NetworkCred.Password = ConfigurationManager.AppSettings["SmtpPassword"];
                smtp.UseDefaultCredentials = false;
                smtp.Credentials = NetworkCred;

                smtp.Send(objMsg);
                return "Ok"; 
                
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }


          /// <summary>
          /// Email and stored password of a non-deleted admin; an empty table when the email is
          /// unknown or marked deleted.
          /// </summary>
          public DataTable getPassword(string emailid)
         {
             string SqlStr = "select EmailId,Password from tblAdmin where IsDeleted=0 and EmailId=@emailid";
             SqlCommand cmd = new SqlCommand(SqlStr);
             cmd.Parameters.AddWithValue("@emailid", emailid ?? "");
             DataTable Result=da.FillDataSet(cmd).Tables[0];
             return Result;
         }

        /// <summary>
        /// Number of car-feature detail rows referencing feature id, as text; "0" means no detail
        /// row uses the feature. IsDeleted is not checked on either table.
        /// </summary>
        public string carfeaturecount(string id)
        {
            string SqlStr = "select Count(*) from tblFeature tf inner join tblCarFeatureDetail tcfd on tf.pkFeatureId=tcfd.fkFeatureId where tf.pkFeatureId=@id";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@id", id ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            return Result;
        }



        public DataTable getFeatureById(string pkid)
        {
            string SqlStr = "select pkFeatureId,Feature from tblFeature where IsDeleted=0 and pkFeatureId=@pkid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@pkid", pkid ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;

        }

        public DataTable featureCollection(string isdeleted)
        {

            string SqlStr = "select pkFeatureId,Feature from tblFeature where IsDeleted=@isdeleted";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }




        /// <summary>
        /// Counts only non-deleted cars of the given type, so "0" can be returned while deleted
        /// cars still reference it.
        /// </summary>
        public string CarTypeCount(string id)
        {
            string SqlStr = "select Count(*) from tblCarType tctype inner join tblCar tcar on tctype.pkCarTypeId=tcar.fkCarTypeId where tcar.IsDeleted=0  and tctype.pkCarTypeId=@id";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@id", id ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            return Result;
        }



        public DataTable getCarTypeById(string pkid)
        {
            string SqlStr = "select pkCarTypeId,CarType from tblCarType where IsDeleted=0 and pkCarTypeId=@pkid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@pkid", pkid ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;

        }

        public DataTable CarTypeCollection(string isdeleted)
        {

            string SqlStr = "select pkCarTypeId,CarType from tblCarType where IsDeleted=@isdeleted";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }


        /// <summary>
        /// Same pattern as CarTypeCount, counting non-deleted cars that use model id.
        /// </summary>
        public string CarModelCount(string id)
        {
            string SqlStr = "select Count(*) from tblCarModel tcmodel inner join tblCar tcar on tcmodel.pkModelId=tcar.fkModelId where tcar.IsDeleted=0  and tcmodel.pkModelId=@id";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@id", id ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            return Result;
        }

        public DataTable getModelById(string pkid)
        {
            string SqlStr = "select pkModelId,ModelName from tblCarModel where IsDeleted=0 and pkModelId=@pkid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@pkid", pkid ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }

        public DataTable modelCollection(string isdeleted)
        {

            string SqlStr = "select pkModelId,ModelName from tblCarModel where IsDeleted=@isdeleted";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }


        /// <summary>
        /// Non-deleted cars located in city id, as text.
        /// </summary>
        public string CarCount(string id)
        {
            string SqlStr = "select Count(*) from tblCity tc inner join tblCar tcar on tc.pkCityId=tcar.fkCityId where tcar.IsDeleted=0  and tc.pkCityId=@id";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@id", id ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            return Result;
        }

        /// <summary>
        /// Cities with the given IsDeleted flag together with their state; a city whose fkStateId
        /// has no tblState row is dropped by the inner join.
        /// </summary>
        public DataTable cityCollection(string isdeleted)
        {
            string SqlStr = "select CityName,pkCityId,StateName,pkStateId from tblCity "+
            "inner join tblState on fkStateId=pkStateId where tblCity.IsDeleted=@isdeleted";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }

        /// <summary>
        /// One non-deleted city with its state name and id; a city whose state row is missing is
        /// not returned.
        /// </summary>
        public DataTable getCityById(string id)
        {

            string SqlStr = "select CityName,pkCityId,StateName,pkStateId from tblCity " +
            "inner join tblState on fkStateId=pkStateId where tblCity.IsDeleted=0 and pkCityId=@id";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@id", id ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }


        public string checkStatedependency(string tblName, string pkColName, string colVal)
        {
            string SqlStr = "select Count(*) from " + tblName + " where IsDeleted=0 and " + pkColName + "=@colVal";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@colVal", colVal ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            return Result;
        }



        
        /// <summary>
        /// Non-deleted cities in state sid; the state's own IsDeleted flag is not checked.
        /// </summary>
        public string CityCount(string sid)
        {
            string SqlStr = "select Count(*) from tblCity tc inner join tblState ts on ts.pkStateId=tc.fkStateId " +
            "where tc.IsDeleted=0  and ts.pkStateId=@sid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@sid", sid ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            return Result;
        }




        /// <summary>
        /// One non-deleted state; an empty table otherwise.
        /// </summary>
        public DataTable getStateById(string pkid)
        {
            string SqlStr = "select StateName,pkStateId from tblState where IsDeleted=0 and pkStateId=@pkid";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@pkid", pkid ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }
        
        public DataTable stateCollection(string isdeleted)
        {
            
            string SqlStr = "select StateName,pkStateId from tblState where IsDeleted=@isdeleted";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@isdeleted", isdeleted ?? "");
            DataTable Result = da.FillDataSet(cmd).Tables[0];
            return Result;
        }



        /// <summary>
        /// True when an admin row has exactly this email and password, both bound as parameters;
        /// IsDeleted is not checked here, unlike getPassword.
        /// </summary>
        public bool checkLogin(string username, string password)
        {
            string SqlStr = "select count(*) from tblAdmin where EmailId=@username and Password=@password ";
            SqlCommand cmd = new SqlCommand(SqlStr);
            cmd.Parameters.AddWithValue("@username", username ?? "");
            cmd.Parameters.AddWithValue("@password", password ?? "");
            string Result = da.ExecuteScalar(cmd).ToString();
            if (Result.Equals("0"))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// True when any row of tablename satisfies condition. Both strings are placed into the SQL
        /// as given, so condition must be a complete predicate with its own quoting, such as
        /// StateName='X' and IsDeleted=0.
        /// </summary>
        public bool checkduplicate(string tablename, string condition)
        {
            String SqlStr = "select count(*) from " + tablename + " where " + condition;
            string Result = da.ExecuteScalar(SqlStr).ToString();
            if (Result.Equals("0"))
            {
                return false;
            }
            else
            {
                return true;
            }
            

        }

      /// <summary>
      /// Runs one insert, update or delete described by hs and returns the rows affected. OPTYPE is
      /// "I", "U" or "D"; TABLENAME names the table; COLNAME and COLVALUE give the comma-separated
      /// column list and matching SQL literals for insert; UPDATEVALUE is the SET list and
      /// CONDITION the WHERE predicate for update and delete.
      /// </summary>
      public int MultiOperation(Hashtable hs)
        {
            int Result = 0;
	    string Sqlstr=null;

            // A missing key makes hs[...] null and ToString throws NullReferenceException, so
            // every key the chosen branch reads must be present.
            if (hs["OPTYPE"].ToString().Equals("I"))
            {
                Sqlstr = "insert into " + hs["TABLENAME"].ToString() + "(" + hs["COLNAME"].ToString() + ") values(" + hs["COLVALUE"].ToString() + ")";
            }
            else if (hs["OPTYPE"].ToString().Equals("U"))
            {
                // An empty CONDITION updates every row. UPDATEVALUE "IsDeleted=1" with TABLENAME
                // "tblCar" and CONDITION "pkCarId=5" gives update tblCar set IsDeleted=1 where
                // pkCarId=5, while an empty CONDITION would mark all cars.
                if (hs["CONDITION"].ToString().Length == 0)
                {
                    Sqlstr = "update " + hs["TABLENAME"].ToString() + " set " + hs["UPDATEVALUE"].ToString();
                }
                else
                {
                    Sqlstr = "update " + hs["TABLENAME"].ToString() + " set " + hs["UPDATEVALUE"].ToString() + " where " + hs["CONDITION"].ToString();
                }
            }
            else if (hs["OPTYPE"].ToString().Equals("D"))
            {
                // As with update, an empty CONDITION deletes every row of the table.
                if (hs["CONDITION"].ToString().Length == 0)
                {
                    Sqlstr = "delete from " + hs["TABLENAME"].ToString();
                }
                else
                {
                    Sqlstr = "delete from " + hs["TABLENAME"].ToString() + " where " + hs["CONDITION"].ToString();
                }
            }

            // ExecuteNonquery runs the statement in its own transaction and rolls back on error.
            // An OPTYPE other than I, U or D leaves Sqlstr null, and this call then fails with an
            // exception.
            Result = da.ExecuteNonquery(Sqlstr);
            return Result;
        }
    }
