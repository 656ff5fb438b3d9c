using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.Services;
using System.Data.SqlClient;
using System.Configuration;
using System.Data.Common;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Inventory
{
    /// <summary>
    /// Every method opens its connection from the connectionString entry in the configuration file.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [ToolboxItem(false)]
    public class SwiftExpressWSInventory : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns the result sets of the history procedure for the date range. On a DbException,
        /// pResult gets a readable message and the caller gets null. On success, pResult keeps
        /// whatever the caller sent. Other exception types are not caught and reach the caller as a
        /// SOAP fault.
        /// </summary>
        [WebMethod]
        public DataSet GetLocationInventory(string cn, DateTime dtBegin, DateTime dtEnd, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            // The using declaration disposes the connection on every exit, including the null
            // return from the catch block, not only after the explicit Close.
            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SWIFT_GET_HIST_INVENTORY", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //Se crean los parametros de entrada
                SqlParameter sqlParametroBeginDate = myCommand.CreateParameter();
                SqlParameter sqlParametroEndDate = myCommand.CreateParameter();

                // These names must match the procedure's declared parameters. SqlClient binds
                // stored procedure parameters by name, so the order of the Add calls does not
                // matter.
                sqlParametroBeginDate.ParameterName = "@DTBEGIN";
                // Both dates are sent as given, time of day included. Nothing here checks that
                // dtBegin comes before dtEnd.
                sqlParametroBeginDate.Value = dtBegin;

                sqlParametroEndDate.ParameterName = "@DTEND";
                sqlParametroEndDate.Value = dtEnd;

                myCommand.Parameters.Add(sqlParametroBeginDate);
                myCommand.Parameters.Add(sqlParametroEndDate);

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet);

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                // Fill was given no table name, so the tables are named Table, Table1 and so on,
                // one per result set the procedure returns. Clients must read them by position or
                // by those names.
                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Same contract as GetLocationInventory: null plus a message in pResult on a DbException,
        /// and unnamed tables starting at Table.
        /// </summary>
        [WebMethod]
        public DataSet GetInventory(string cn, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SWIFT_GET_INVENTORY", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet);

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// The view is read as plain text, and the table is named SWIFT_PROVIDER_INVENTORY rather
        /// than after the view. Clients look it up by this name.
        /// </summary>
        [WebMethod]
        public DataSet GetProviderInventory(string cn, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SELECT * FROM SWIFT_VIEW_PROVIDER_INVENTORY", myConnection);
                myCommand.CommandType = CommandType.Text;

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet, "SWIFT_PROVIDER_INVENTORY");

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// The result table is named SWIFT_CONSOLIDATED_INVENTORY. On a DbException the caller gets
        /// null and pResult gets the message.
        /// </summary>
        [WebMethod]
        public DataSet GetConsolidatedInventory(string cn, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SWIFT_GET_CONSOLIDATED_INVENTORY", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet, "SWIFT_CONSOLIDATED_INVENTORY");

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// The view is read as plain text into a table named SWIFT_VALORIZATION_INVENTORY. On a
        /// DbException the caller gets null and pResult gets the message.
        /// </summary>
        [WebMethod]
        public DataSet GetValorizationInventory(string cn, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SELECT * FROM SWIFT_VIEW_VALORIZATION_INVENTORY", myConnection);
                myCommand.CommandType = CommandType.Text;

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet, "SWIFT_VALORIZATION_INVENTORY");

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// The result table is named SWIFT_STATUS_INVENTORY. GetStatusInventoryForPicking and
        /// GetStockForPicking use the same name.
        /// </summary>
        [WebMethod]
        public DataSet GetStatusInventory(string cn, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SWIFT_GET_STATUS_INVENTORY", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet, "SWIFT_STATUS_INVENTORY");

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// This reuses the table name SWIFT_STATUS_INVENTORY, so clients can read this result with
        /// the same code they use for GetStatusInventory.
        /// </summary>
        [WebMethod]
        public DataSet GetStatusInventoryForPicking(string cn, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SWIFT_GET_STATUS_INVENTORY_FOR_PICKING", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet, "SWIFT_STATUS_INVENTORY");

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }
        /// <summary>
        /// The result tables are unnamed, as in GetLocationInventory. A null sku leaves the
        /// parameter Value null, which SqlClient does not send. The procedure then uses its default
        /// or raises an error.
        /// </summary>
        [WebMethod]
        public DataSet GetHistSku(string cn, string sku, DateTime dtBegin, DateTime dtEnd, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SWIFT_GET_HIST_SKU", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //Se crean los parametros de entrada
                SqlParameter sqlParametroSku = myCommand.CreateParameter();
                SqlParameter sqlParametroBeginDate = myCommand.CreateParameter();
                SqlParameter sqlParametroEndDate = myCommand.CreateParameter();

                sqlParametroSku.ParameterName = "@SKU";
                sqlParametroSku.Value = sku;

                sqlParametroBeginDate.ParameterName = "@DTBEGIN";
                sqlParametroBeginDate.Value = dtBegin;

                sqlParametroEndDate.ParameterName = "@DTEND";
                sqlParametroEndDate.Value = dtEnd;

                myCommand.Parameters.Add(sqlParametroSku);
                myCommand.Parameters.Add(sqlParametroBeginDate);
                myCommand.Parameters.Add(sqlParametroEndDate);

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet);

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Here the procedure is run only by Fill. Because the connection is already open, Fill
        /// leaves it open until Close or the using declaration releases it.
        /// </summary>
        [WebMethod]
        public DataSet GetInventoryMovement(string cn, DateTime startDate, DateTime endDate, ref string pResult)
        {
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            DataSet myDataSet = new DataSet();

            try
            {
                myConnection.Open();
                
                SqlCommand myCommand = new SqlCommand("SWIFT_SP_GET_INVENTORY_MOVEMENT", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;
                
                SqlParameter sqlParametroStartDate = myCommand.CreateParameter();
                SqlParameter sqlParametroEndDate = myCommand.CreateParameter();

                // These two names are bound by name and must stay spelled exactly as the procedure
                // declares them.
                sqlParametroStartDate.ParameterName = "@fechaIncio";
                sqlParametroStartDate.Value = startDate;

                sqlParametroEndDate.ParameterName = "@fechaFINAL";
                sqlParametroEndDate.Value = endDate;                

                myCommand.Parameters.Add(sqlParametroStartDate);
                myCommand.Parameters.Add(sqlParametroEndDate);
                
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                myDataAdapter.Fill(myDataSet, "SWIFT_INVENTORY_MOVEMENT");

                myConnection.Close();

                return myDataSet;

            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }
    //vista de inventario para cerrar picking
        [WebMethod]
        public DataSet GetInventoryPicking(string cn, ref string pResult)
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SWIFT_GET_INVENTORY_PICKING", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet, "SWIFT_INVENTORY_PICKING");

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// The warehouse code is the first argument here, while cn comes first in the other
        /// methods. Callers that pass arguments by position must keep this order.
        /// </summary>
        [WebMethod]
        public DataSet GetStockForPicking(string codigoBodega, string cn, ref string pResult) 
        {
            DataSet myDataSet = new DataSet();
            using SqlConnection myConnection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try
            {
                //Se abre la conexion
                myConnection.Open();

                //Se asignan los datos del comando
                SqlCommand myCommand = new SqlCommand("SWIFT_GET_STOCK_FOR_PICKING", myConnection);
                myCommand.CommandType = CommandType.StoredProcedure;

                // With no size given, SqlClient takes the VarChar length from the value. A null
                // codigoBodega leaves the parameter unsent.
                myCommand.Parameters.Add("@CODE_WAREHOUSE", SqlDbType.VarChar).Value = codigoBodega;

                //El dataAdapter nos da la habilidad de filtrar los valores y crear un dataset
                SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);

                //Se ejecuta el comando
                myCommand.ExecuteNonQuery();

                //Se llena el dataset con los datos del dataAdapter
                myDataAdapter.Fill(myDataSet, "SWIFT_STATUS_INVENTORY");

                //Se cierra la conexion a la base de datos
                myConnection.Close();

                return myDataSet;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }
    }
}
