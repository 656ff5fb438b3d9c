/*
 * Exposes task queries and updates as ASMX web methods backed by stored procedures on the
 * "connectionString" database. Each method opens its own connection, and the query methods declare
 * it with using before the try, so it is disposed after the catch as well. Query methods return a
 * DataSet whose tables get the adapter's default names, or null with pResult holding
 * HumanReadMessage's text after a DbException. Update methods return "OK" on success and an error
 * message otherwise, so callers compare against "OK" and not against an empty string as in the tag
 * service.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using MobilityScm.Verticial.Excepciones;
using System.Data.SqlClient;
using System.Configuration;

namespace SwiftExpressWS.Task
{
    /// <summary>
    /// Summary description for SwiftExpressWSTask
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSTask : System.Web.Services.WebService
    {

        /// <summary>
        /// Returns the presale tasks for one date from SWIFT_SP_GET_TASK_PRESALE, or null with
        /// pResult set when a database error occurs.
        /// </summary>
        [WebMethod]
        public DataSet GetTasksByDate(string cn, DateTime dtBegin, ref string pResult)
        {
            DataSet ds = new DataSet();
            
            using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                // Opening here, outside any later step, means a connection failure is raised as a
                // DbException and reported through pResult like any query error.
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_SP_GET_TASK_PRESALE", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = cmd.CreateParameter();
                
                param.ParameterName = "@DATE";
                // The full DateTime is sent, time of day included; any reduction to a date is up
                // to the procedure.
                param.Value = dtBegin;

                cmd.Parameters.Add(param);
                
                SqlDataAdapter da = new SqlDataAdapter(cmd);

                cmd.ExecuteNonQuery();

                // Without a table name, Fill names the result tables "Table", "Table1" and so on,
                // so clients must look them up by those default names or by index.
                da.Fill(ds);
                
                sqlConexion.Close();

                return ds;
            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);
                return null;
            }
        }


        /// <summary>
        /// Returns tasks between dtBegin and dtEnd from SWIFT_GET_ALL_TASKS; both bounds go to the
        /// procedure unchanged, so whether the range is inclusive depends on it.
        /// </summary>
        [WebMethod]
        public DataSet GetAllTask(string cn, DateTime dtBegin, DateTime dtEnd, ref string pResult)
        {
            DataSet ds = new DataSet();

            using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ALL_TASKS", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;
               
                SqlParameter param = cmd.CreateParameter();
                SqlParameter param_ = cmd.CreateParameter();

                param.ParameterName = "@DTBEGIN";
                param.Value = dtBegin;

                param_.ParameterName = "@DTEND";
                param_.Value = dtEnd;

                cmd.Parameters.Add(param);
                cmd.Parameters.Add(param_);

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                cmd.ExecuteNonQuery();

                da.Fill(ds);

                sqlConexion.Close();

                return ds;
            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);
                return null;
            }
        }

        /// <summary>
        /// Same inputs and contract as GetAllTask, but reads from SWIFT_GET_ALL_TASKS_STATUS.
        /// </summary>
        [WebMethod]
        public DataSet GetAllTaskStatus(string cn, DateTime dtBegin, DateTime dtEnd, ref string pResult)
        {
            DataSet ds = new DataSet();

            using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ALL_TASKS_STATUS", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = cmd.CreateParameter();
                SqlParameter param_ = cmd.CreateParameter();

                param.ParameterName = "@DTBEGIN";
                param.Value = dtBegin;

                param_.ParameterName = "@DTEND";
                param_.Value = dtEnd;

                cmd.Parameters.Add(param);
                cmd.Parameters.Add(param_);

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                cmd.ExecuteNonQuery();

                da.Fill(ds);

                sqlConexion.Close();

                return ds;
            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);
                return null;
            }
        }




        /// <summary>
        /// Returns the current day's tasks from SWIFT_GET_ALL_TASKS_TODAY; no date is sent, so the
        /// database server's clock, not the web server's, decides which day counts as today.
        /// </summary>
        [WebMethod]
        public DataSet GetAllTaskToday(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();

            using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ALL_TASKS_TODAY", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;
                
                SqlDataAdapter da = new SqlDataAdapter(cmd);

                cmd.ExecuteNonQuery();

                da.Fill(ds);

                sqlConexion.Close();

                return ds;
            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);
                return null;
            }
        }


        /// <summary>
        /// Status counterpart of GetAllTaskToday, reading SWIFT_GET_ALL_TASKS_TODAY_STATUS with no
        /// parameters.
        /// </summary>
        [WebMethod]
        public DataSet GetAllTaskTodayStatus(string cn, ref string pResult)
        {
            DataSet ds = new DataSet();

            using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            try
            {
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_GET_ALL_TASKS_TODAY_STATUS", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                cmd.ExecuteNonQuery();

                da.Fill(ds);

                sqlConexion.Close();

                return ds;
            }
            catch (System.Data.Common.DbException err)
            {
                pResult = ExceptionClassifier.HumanReadMessage(err);
                return null;
            }
        }



        /// <summary>
        /// Sends an action string for a task to SWIFT_SP_UPDATE_ACTION_TASKS; the action is passed
        /// through as text with no check on this side.
        /// </summary>
        [WebMethod]
        public string UpdateActionTask(string cn, string taskId, string action)
        {

            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                // The connection is opened inside the try, so a failure to connect is returned as
                // a message instead of being thrown.
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_SP_UPDATE_ACTION_TASKS", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = cmd.CreateParameter();
                SqlParameter param_ = cmd.CreateParameter();

                param.ParameterName = "@TASK_ID";
                param.Value = taskId;

                param_.ParameterName = "@ACTION";
                param_.Value = action;

                cmd.Parameters.Add(param);
                cmd.Parameters.Add(param_);

                cmd.ExecuteNonQuery();

                sqlConexion.Close();
                // "OK" is returned only after ExecuteNonQuery completes without an exception; the
                // procedure reports nothing back.
                return "OK";
            }
            catch (System.Data.Common.DbException err)
            {
                return ExceptionClassifier.HumanReadMessage(err);
            }
            catch (Exception err)
            {
                return err.Message;
            }

        }

        /// <summary>
        /// Sets the task's allow-storage-on-difference value through
        /// SWIFT_SP_UPDATE_ALLOW_STORAGE_ON_DIFF; the value arrives as a string and any
        /// interpretation of it happens in the procedure.
        /// </summary>
        [WebMethod]
        public string UpdateAllowStorageOnDiff(string cn, string taskId, string value)
        {

            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_SP_UPDATE_ALLOW_STORAGE_ON_DIFF", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = cmd.CreateParameter();
                SqlParameter param_ = cmd.CreateParameter();

                param.ParameterName = "@TASK_ID";
                param.Value = taskId;

                param_.ParameterName = "@VALUE";
                param_.Value = value;

                cmd.Parameters.Add(param);
                cmd.Parameters.Add(param_);

                cmd.ExecuteNonQuery();

                sqlConexion.Close();
                return "OK";
            }
            catch (System.Data.Common.DbException err)
            {
                return ExceptionClassifier.HumanReadMessage(err);
            }
            catch (Exception err)
            {
                return err.Message;
            }
           
        }


        /// <summary>
        /// Deletes a task through SWIFT_SP_DELETE_TASK_AND_PICKING_AND_RECEPTION; returns "OK" or
        /// an error message.
        /// </summary>
        [WebMethod]
        public string DeleteTask(string cn, string taskId)
        {

            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_SP_DELETE_TASK_AND_PICKING_AND_RECEPTION", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = cmd.CreateParameter();

                param.ParameterName = "@TASK_ID";
                param.Value = taskId;

                cmd.Parameters.Add(param);

                cmd.ExecuteNonQuery();

                sqlConexion.Close();
                return "OK";
            }
            catch (System.Data.Common.DbException err)
            {
                return ExceptionClassifier.HumanReadMessage(err);
            }
            catch (Exception err)
            {
                return err.Message;
            }

        }




        /// <summary>
        /// Reassigns a task through SWIFT_SP_UPDATE_USER_TASKS; returns "OK" or an error message.
        /// </summary>
        [WebMethod]
        public string UpdateUserTask(string cn, string taskId, string user)
        {

            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_SP_UPDATE_USER_TASKS", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param = cmd.CreateParameter();
                SqlParameter param_ = cmd.CreateParameter();

                param.ParameterName = "@TASK_ID";
                param.Value = taskId;

                param_.ParameterName = "@CORRELATIVE";
                // The user argument is passed in the @CORRELATIVE parameter, so callers must
                // supply the value that procedure expects under that name.
                param_.Value = user;

                cmd.Parameters.Add(param);
                cmd.Parameters.Add(param_);

                cmd.ExecuteNonQuery();

                sqlConexion.Close();
                return "OK";
            }
            catch (System.Data.Common.DbException err)
            {
                return ExceptionClassifier.HumanReadMessage(err);
            }
            catch (Exception err)
            {
                return err.Message;
            }

        }

        /// <summary>
        /// Inserts or updates a presale task through SWIFT_UPDATE_INSERT_TASK_PRESALE. The return
        /// value tells whether the call ran ("OK" or an error text), while pResult carries the
        /// procedure's own output message.
        /// </summary>
        [WebMethod]
        public string UpdateInsertPresaleTasks(
            string cn,
            string codeCustomer,
            string nameCustomer,
            string assignedTo,
            string taskComments,
            DateTime visitHour,
            DateTime scheduleFor,
            int priority, ref string pResult)
        {
            try
            {
                using SqlConnection sqlConexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                sqlConexion.Open();
                SqlCommand cmd = new SqlCommand("SWIFT_UPDATE_INSERT_TASK_PRESALE", sqlConexion);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter param_1 = cmd.CreateParameter();
                SqlParameter param_2 = cmd.CreateParameter();
                SqlParameter param_3 = cmd.CreateParameter();
                SqlParameter param_4 = cmd.CreateParameter();
                SqlParameter param_5 = cmd.CreateParameter();
                SqlParameter param_6 = cmd.CreateParameter();
                SqlParameter param_7 = cmd.CreateParameter();
                SqlParameter param_8 = cmd.CreateParameter();


                param_1.ParameterName = "@CODE_CUSTOMER";
                param_1.Value = codeCustomer;

                param_2.ParameterName = "@NAME_CUSTOMER";
                param_2.Value = nameCustomer;

                param_3.ParameterName = "@ASSIGNED_TO";
                param_3.Value = assignedTo;

                param_4.ParameterName = "@TASK_COMMENTS";
                param_4.Value = taskComments;

                param_5.ParameterName = "@VISIT_HOUR";
                // Only the time of day is sent, as a 24-hour string; for example a visitHour of
                // 14:05:30 on any date becomes "14:05". The ':' in the format is the current
                // culture's time separator.
                param_5.Value = (visitHour.ToString("HH:mm"));

                param_6.ParameterName = "@SCHEDULE_FOR";
                // scheduleFor is sent as a full DateTime, unlike visitHour, which loses its date
                // part.
                param_6.Value = scheduleFor;

                param_7.ParameterName = "@PRIORITY";
                // Unlike the tag methods, a priority of 0 is sent as 0, not as NULL.
                param_7.Value = priority;

                param_8.ParameterName = "@pResult";
                param_8.Size = 250;
                param_8.Direction = ParameterDirection.Output;
                // Sized at 250 like the tag service's output parameters; longer messages come back
                // cut to that length.
                param_8.Value = "";

                cmd.Parameters.Add(param_1);
                cmd.Parameters.Add(param_2);
                cmd.Parameters.Add(param_3);
                cmd.Parameters.Add(param_4);
                cmd.Parameters.Add(param_5);
                cmd.Parameters.Add(param_6);
                cmd.Parameters.Add(param_7);
                cmd.Parameters.Add(param_8);


                cmd.ExecuteNonQuery();

                // Read before Close; a NULL output becomes an empty string. The method still
                // returns "OK" whatever text the procedure put here, so callers must check pResult
                // to learn the procedure's outcome.
                pResult = cmd.Parameters["@pResult"].Value.ToString();


                sqlConexion.Close();

                return "OK";
            }
            catch (System.Data.Common.DbException err)
            {
                // On a database error pResult keeps the caller's value, and the readable message
                // is returned in place of "OK".
                return ExceptionClassifier.HumanReadMessage(err);
            }
            catch (Exception err)
            {
                return err.Message;
            }

        }


    }
}
