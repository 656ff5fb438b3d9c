/*
 * Exposes warehouse data as ASMX web methods, each reading or writing a SQL Server database
 * through ADO.NET. Every method builds its own connection from the "connectionString" entry in the
 * application configuration, runs one view query or stored procedure, and disposes the connection
 * when the method exits, so no state is shared between calls. The read methods return the rows as
 * a DataSet and report database errors by setting the ref string pResult and returning null. The
 * insert and update methods catch nothing, and the delete method returns the procedure's output
 * message as its result.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.Common;
using MobilityScm.Verticial.Excepciones;  

namespace SwiftExpressWS
{
    /// <summary>
    /// ASMX creates a new instance of this service for each request, and the class has no fields,
    /// so methods can be called in any order.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSWarehouse : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns every row of SWIFT_VIEW_WAREHOUSES; the cn argument is not read here, so every
        /// call uses the configured connection string.
        /// </summary>
        [WebMethod]
        public DataSet GetWarehouse(String cn, ref String pResult)
        {

            // Created before the try block but returned only on success; a caller must check for
            // null before reading Tables.
            DataSet dataSet = new DataSet();
            // The connection is a using declaration, so it is disposed when the method exits, even
            // when an exception is thrown. If the "connectionString" entry is missing, the indexer
            // yields null and ToString throws NullReferenceException, which the DbException
            // handler below does not catch.
            try
            {

                using SqlConnection cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                cnx.Open();
                SqlCommand sqlCommand = new SqlCommand("SELECT * FROM SWIFT_VIEW_WAREHOUSES", cnx);
                sqlCommand.CommandType = CommandType.Text;
                SqlDataAdapter dataAdapter1 = new SqlDataAdapter(sqlCommand);
                sqlCommand.ExecuteNonQuery();
                // The DataSet starts with no tables, so Fill adds one named "Table"; callers read
                // it as Tables[0].
                dataAdapter1.Fill(dataSet);
                cnx.Close();
                return dataSet;

            }
            catch (DbException dbex)
            {

                // Only DbException, which includes SqlException, is turned into a readable message
                // here. On success pResult keeps whatever value the caller sent, so a null return
                // is the signal of failure.
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }




        }
        /// <summary>
        /// Returns the classifications of the WAREHOUSE group by calling a stored procedure as
        /// plain text. Its error handling matches GetWarehouse.
        /// </summary>
        [WebMethod]
        public DataSet GetWarehouseClasification(String cn, ref String pResult)
        {

            DataSet dataSetClasification = new DataSet();
            try
            {
                using SqlConnection _cnxClasification = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                _cnxClasification.Open();
                // The group name is a literal inside the command text, so no SqlParameter is
                // needed and the caller cannot change it.
                SqlCommand _cmdClasification = new SqlCommand("EXECUTE [SWIFT_SP_GET_CLASSFICATION_BY_GROUP]'WAREHOUSE'", _cnxClasification);
                _cmdClasification.CommandType = CommandType.Text;
                SqlDataAdapter dataAdapterClasification = new SqlDataAdapter(_cmdClasification);
                _cmdClasification.ExecuteNonQuery();
                dataAdapterClasification.Fill(dataSetClasification);
                _cnxClasification.Close();
                return dataSetClasification;

            }
            catch (DbException dbex)
            {

                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }

        }

        /// <summary>
        /// Same as GetWarehouse, but filtered to warehouses whose status is the literal 'ACTIVA'.
        /// </summary>
        [WebMethod]
        public DataSet GetWarehouseActive(String cn, ref String pResult)
        {

            DataSet dataSetActive = new DataSet();
            try
            {

                using SqlConnection _cnxActive = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                _cnxActive.Open();
                // The status comparison is done by SQL Server, so case and trailing-space rules
                // follow the column's collation and type.
                SqlCommand _cmdActive = new SqlCommand("SELECT * FROM SWIFT_VIEW_WAREHOUSES WHERE STATUS_WAREHOUSE = 'ACTIVA'", _cnxActive);
                _cmdActive.CommandType = CommandType.Text;
                SqlDataAdapter dataAdapterActive = new SqlDataAdapter(_cmdActive);
                _cmdActive.ExecuteNonQuery();
                dataAdapterActive.Fill(dataSetActive);
                _cnxActive.Close();
                return dataSetActive;

            }
            catch (DbException dbex)
            {

                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }



        }

        /// <summary>
        /// Runs SWIFT_SP_GET_NOTASIGN_WAREHOUSES for one login and returns its rows. Failures are
        /// reported through pResult and a null return.
        /// </summary>
        [WebMethod]
        public DataSet GetWarehouseNotAsign(String cn, String login, ref String pResult)
        {

            DataSet dataSetNotAsign = new DataSet();
            try
            {
                using SqlConnection _cnxNotAsign = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand _cmdNotAsign = new SqlCommand("SWIFT_SP_GET_NOTASIGN_WAREHOUSES", _cnxNotAsign);
                _cmdNotAsign.CommandType = CommandType.StoredProcedure;
                SqlParameter prmLogin = _cmdNotAsign.CreateParameter();
                prmLogin.ParameterName = "@LOGIN";
                // A null login leaves Value null, which SqlClient sends as DEFAULT; if the
                // procedure gives @LOGIN no default, SQL Server raises an error that is caught
                // below as a DbException.
                prmLogin.Value = login;
                _cmdNotAsign.Parameters.Add(prmLogin);
                // The connection is opened after the parameter is attached; Fill then runs on the
                // already open connection and leaves it open until Close or disposal.
                _cnxNotAsign.Open();
                SqlDataAdapter dataAdapterNotAsign = new SqlDataAdapter(_cmdNotAsign);
                _cmdNotAsign.ExecuteNonQuery();
                dataAdapterNotAsign.Fill(dataSetNotAsign);
                _cnxNotAsign.Close();
                return dataSetNotAsign;

            }
            catch (DbException dbex)
            {

                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }

        }

        /// <summary>
        /// Returns the rows of SWIFT_SP_GET_PRESALE_WAREHOUSES, which takes no parameters.
        /// </summary>
        [WebMethod]
        public DataSet GetWarehousePreSale(String cn, ref String pResult)
        {

            DataSet dataSetPreSale = new DataSet();
            try
            {
                using SqlConnection _cnxPreSale = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand _cmdPreSale = new SqlCommand("SWIFT_SP_GET_PRESALE_WAREHOUSES", _cnxPreSale);
                _cmdPreSale.CommandType = CommandType.StoredProcedure;
                _cnxPreSale.Open();
                SqlDataAdapter dataAdapterPreSale = new SqlDataAdapter(_cmdPreSale);
                _cmdPreSale.ExecuteNonQuery();
                dataAdapterPreSale.Fill(dataSetPreSale);
                _cnxPreSale.Close();
                return dataSetPreSale;
            }
            catch (DbException dbex)
            {

                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }

        }

        /// <summary>
        /// Returns the rows of SWIFT_SP_GET_ERP_WAREHOUSE, which takes no parameters; errors are
        /// handled as in GetWarehouse.
        /// </summary>
        [WebMethod]
        public DataSet GetWarehouseErp(String cn, ref String pResult)
        {

            DataSet dataSetErp = new DataSet();
            try
            {
                using SqlConnection _cnxErp = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand _cmdErp = new SqlCommand("SWIFT_SP_GET_ERP_WAREHOUSE", _cnxErp);
                _cmdErp.CommandType = CommandType.StoredProcedure;
                _cnxErp.Open();
                SqlDataAdapter dataAdapterErp = new SqlDataAdapter(_cmdErp);
                _cmdErp.ExecuteNonQuery();
                dataAdapterErp.Fill(dataSetErp);
                _cnxErp.Close();
                return dataSetErp;
            }
            catch (DbException dbex)
            {

                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }

        }

        /// <summary>
        /// Looks up one warehouse by code. Unlike the other reads, it has no pResult, so the caller
        /// gets only a DataSet or null.
        /// </summary>
        [WebMethod]
        public DataSet GetIdentity(String cn, String param)
        {
            
            DataSet dataSet = new DataSet();
            try
            {
                using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                _cnx.Open();
                SqlCommand _cmdGet = new SqlCommand("SELECT * FROM SWIFT_VIEW_WAREHOUSES WHERE CODE_WAREHOUSE=@CODE_WAREHOUSE", _cnx);
                // NChar is set without a size, so SqlClient sizes the parameter from the value's
                // length; for "W01", it is sent as nchar(3). The value never becomes part of the
                // SQL text.
                _cmdGet.Parameters.Add("@CODE_WAREHOUSE", SqlDbType.NChar).Value = param;
                _cmdGet.CommandType = CommandType.Text;
                SqlDataAdapter dataAdapter = new SqlDataAdapter(_cmdGet);
                _cmdGet.ExecuteNonQuery();
                dataAdapter.Fill(dataSet);
                _cnx.Close();
                return dataSet;
            }
            catch (System.Exception ex)
            {
                // Every exception, including a missing configuration entry, ends here and yields
                // null with no message.
                return null;
            }

        }
        /// <summary>
        /// Inserts one warehouse through SWIFT_SP_INSERTWAREHOUSE, passing all fifteen values as
        /// named parameters. No exception is caught, so any failure reaches the ASMX runtime, which
        /// returns it to the caller as a SOAP fault.
        /// </summary>
        [WebMethod]
        public void InsertWarehouse(String cn, String codeWarehouse, String descriptionWarehouse, string weatherWarehouse, String statusWarehouse, String lastUpdate, String lastUpdateBy, int warehouseextern, String barcode, String sdescription, int type, string erp, string address, string gps, int distributionCenterId, string codeWarehouse3pl)
        {
            using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            SqlCommand _cmd = new SqlCommand("SWIFT_SP_INSERTWAREHOUSE", _cnx);
            _cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter prmCODE_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmDESCRIPTION_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmWEATHER_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmSTATUS_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmLAST_UPDATE = _cmd.CreateParameter();
            SqlParameter prmLAST_UPDATE_BY = _cmd.CreateParameter();
            SqlParameter prmIS_EXTERNAL_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmTYPE_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmADDRESS_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmBARCODE_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmSHORT_DESCRIPTION_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmGPS_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmERP_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmDISTRIBUTION_CENTER_ID = _cmd.CreateParameter();
            SqlParameter prmCODE_WAREHOUSE_3PL = _cmd.CreateParameter();

            // Each parameter is bound by name, so the order in which they are added does not
            // matter. A null string argument leaves Value null, and SqlClient then sends DEFAULT
            // for that parameter.
            prmCODE_WAREHOUSE.ParameterName = "@CODE_WAREHOUSE";
            prmCODE_WAREHOUSE.Value = codeWarehouse;
            prmDESCRIPTION_WAREHOUSE.ParameterName = "@DESCRIPTION_WAREHOUSE";
            prmDESCRIPTION_WAREHOUSE.Value = descriptionWarehouse;
            prmWEATHER_WAREHOUSE.ParameterName = "@WEATHER_WAREHOUSE";
            prmWEATHER_WAREHOUSE.Value = weatherWarehouse;
            prmSTATUS_WAREHOUSE.ParameterName = "@STATUS_WAREHOUSE";
            prmSTATUS_WAREHOUSE.Value = statusWarehouse;
            prmLAST_UPDATE.ParameterName = "@LAST_UPDATE";
            prmLAST_UPDATE.Value = lastUpdate;
            prmLAST_UPDATE_BY.ParameterName = "@LAST_UPDATE_BY";
            prmLAST_UPDATE_BY.Value = lastUpdateBy;
            prmIS_EXTERNAL_WAREHOUSE.ParameterName = "@IS_EXTERNAL";
            // The int arguments give this parameter and the type and distribution-center
            // parameters an inferred Int type. The date argument lastUpdate is sent as a string,
            // and SQL Server converts it.
            prmIS_EXTERNAL_WAREHOUSE.Value = warehouseextern;
            prmTYPE_WAREHOUSE.ParameterName = "@TYPE_WAREHOUSE";
            prmTYPE_WAREHOUSE.Value = type;
            prmADDRESS_WAREHOUSE.ParameterName = "@ADDRESS_WAREHOUSE";
            prmADDRESS_WAREHOUSE.Value = address;
            prmBARCODE_WAREHOUSE.ParameterName = "@BARCODE_WAREHOUSE";
            prmBARCODE_WAREHOUSE.Value = barcode;
            prmSHORT_DESCRIPTION_WAREHOUSE.ParameterName = "@SHORT_DESCRIPTION_WAREHOUSE";
            prmSHORT_DESCRIPTION_WAREHOUSE.Value = sdescription;
            prmGPS_WAREHOUSE.ParameterName = "@GPS_WAREHOUSE";
            prmGPS_WAREHOUSE.Value = gps;
            prmERP_WAREHOUSE.ParameterName = "@ERP_WAREHOUSE";
            prmERP_WAREHOUSE.Value = erp;
            prmDISTRIBUTION_CENTER_ID.ParameterName = "@DISTRIBUTION_CENTER_ID";
            prmDISTRIBUTION_CENTER_ID.Value = distributionCenterId;
            prmCODE_WAREHOUSE_3PL.ParameterName = "@CODE_WAREHOUSE_3PL";
            prmCODE_WAREHOUSE_3PL.Value = codeWarehouse3pl;
            _cmd.Parameters.Add(prmCODE_WAREHOUSE);
            _cmd.Parameters.Add(prmDESCRIPTION_WAREHOUSE);
            _cmd.Parameters.Add(prmWEATHER_WAREHOUSE);
            _cmd.Parameters.Add(prmSTATUS_WAREHOUSE);
            _cmd.Parameters.Add(prmLAST_UPDATE);
            _cmd.Parameters.Add(prmLAST_UPDATE_BY);
            _cmd.Parameters.Add(prmIS_EXTERNAL_WAREHOUSE);
            _cmd.Parameters.Add(prmTYPE_WAREHOUSE);
            _cmd.Parameters.Add(prmADDRESS_WAREHOUSE);
            _cmd.Parameters.Add(prmBARCODE_WAREHOUSE);
            _cmd.Parameters.Add(prmSHORT_DESCRIPTION_WAREHOUSE);
            _cmd.Parameters.Add(prmGPS_WAREHOUSE);
            _cmd.Parameters.Add(prmERP_WAREHOUSE);
            _cmd.Parameters.Add(prmDISTRIBUTION_CENTER_ID);
            _cmd.Parameters.Add(prmCODE_WAREHOUSE_3PL);
            // The connection opens only after every parameter is attached and is disposed by the
            // using declaration if the call throws.
            _cnx.Open();
            _cmd.ExecuteNonQuery();
            _cnx.Close();

        }

        /// <summary>
        /// Updates one warehouse through SWIFT_SP_UPDATEWAREHOUSE with the same fifteen values as
        /// InsertWarehouse. Errors propagate to the caller as SOAP faults.
        /// </summary>
        [WebMethod]
        public void UpdateWarehouse(String cn, String warehouse, String descriptionWarehouse, string weatherWarehouse, String statusWarehouse, String lastUpdate, String lastUpdateBy, int warehouseextern, String barcode, String sdescription, int type, string erp, string address, string gps, int distributionCenterId, string codeWarehouse3pl)
        {
            using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
            SqlCommand _cmd = new SqlCommand("SWIFT_SP_UPDATEWAREHOUSE", _cnx);
            _cmd.CommandType = CommandType.StoredProcedure;
            SqlParameter prmCODE_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmDESCRIPTION_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmWEATHER_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmSTATUS_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmLAST_UPDATE = _cmd.CreateParameter();
            SqlParameter prmLAST_UPDATE_BY = _cmd.CreateParameter();
            SqlParameter prmIS_EXTERNAL_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmTYPE_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmADDRESS_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmBARCODE_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmSHORT_DESCRIPTION_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmGPS_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmERP_WAREHOUSE = _cmd.CreateParameter();
            SqlParameter prmDISTRIBUTION_CENTER_ID = _cmd.CreateParameter();
            SqlParameter prmCODE_WAREHOUSE_3PL = _cmd.CreateParameter();

            // The key goes to @WAREHOUSE here, not to @CODE_WAREHOUSE as in the insert, even
            // though the local variable keeps the insert's name.
            prmCODE_WAREHOUSE.ParameterName = "@WAREHOUSE";
            prmCODE_WAREHOUSE.Value = warehouse;
            prmDESCRIPTION_WAREHOUSE.ParameterName = "@DESCRIPTION_WAREHOUSE";
            prmDESCRIPTION_WAREHOUSE.Value = descriptionWarehouse;
            prmWEATHER_WAREHOUSE.ParameterName = "@WEATHER_WAREHOUSE";
            prmWEATHER_WAREHOUSE.Value = weatherWarehouse;
            prmSTATUS_WAREHOUSE.ParameterName = "@STATUS_WAREHOUSE";
            prmSTATUS_WAREHOUSE.Value = statusWarehouse;
            prmLAST_UPDATE.ParameterName = "@LAST_UPDATE";
            prmLAST_UPDATE.Value = lastUpdate;
            prmLAST_UPDATE_BY.ParameterName = "@LAST_UPDATE_BY";
            prmLAST_UPDATE_BY.Value = lastUpdateBy;
            prmIS_EXTERNAL_WAREHOUSE.ParameterName = "@IS_EXTERNAL";
            prmIS_EXTERNAL_WAREHOUSE.Value = warehouseextern;
            prmTYPE_WAREHOUSE.ParameterName = "@TYPE_WAREHOUSE";
            prmTYPE_WAREHOUSE.Value = type;
            prmADDRESS_WAREHOUSE.ParameterName = "@ADDRESS_WAREHOUSE";
            prmADDRESS_WAREHOUSE.Value = address;
            prmBARCODE_WAREHOUSE.ParameterName = "@BARCODE_WAREHOUSE";
            prmBARCODE_WAREHOUSE.Value = barcode;
            prmSHORT_DESCRIPTION_WAREHOUSE.ParameterName = "@SHORT_DESCRIPTION_WAREHOUSE";
            prmSHORT_DESCRIPTION_WAREHOUSE.Value = sdescription;
            prmGPS_WAREHOUSE.ParameterName = "@GPS_WAREHOUSE";
            prmGPS_WAREHOUSE.Value = gps;
            prmERP_WAREHOUSE.ParameterName = "@ERP_WAREHOUSE";
            prmERP_WAREHOUSE.Value = erp;
            prmDISTRIBUTION_CENTER_ID.ParameterName = "@DISTRIBUTION_CENTER_ID";
            prmDISTRIBUTION_CENTER_ID.Value = distributionCenterId;
            prmCODE_WAREHOUSE_3PL.ParameterName = "@CODE_WAREHOUSE_3PL";
            prmCODE_WAREHOUSE_3PL.Value = codeWarehouse3pl;
            _cmd.Parameters.Add(prmCODE_WAREHOUSE);
            _cmd.Parameters.Add(prmDESCRIPTION_WAREHOUSE);
            _cmd.Parameters.Add(prmWEATHER_WAREHOUSE);
            _cmd.Parameters.Add(prmSTATUS_WAREHOUSE);
            _cmd.Parameters.Add(prmLAST_UPDATE);
            _cmd.Parameters.Add(prmLAST_UPDATE_BY);
            _cmd.Parameters.Add(prmIS_EXTERNAL_WAREHOUSE);
            _cmd.Parameters.Add(prmTYPE_WAREHOUSE);
            _cmd.Parameters.Add(prmADDRESS_WAREHOUSE);
            _cmd.Parameters.Add(prmBARCODE_WAREHOUSE);
            _cmd.Parameters.Add(prmSHORT_DESCRIPTION_WAREHOUSE);
            _cmd.Parameters.Add(prmGPS_WAREHOUSE);
            _cmd.Parameters.Add(prmERP_WAREHOUSE);
            _cmd.Parameters.Add(prmDISTRIBUTION_CENTER_ID);
            _cmd.Parameters.Add(prmCODE_WAREHOUSE_3PL);
            _cnx.Open();
            _cmd.ExecuteNonQuery();
            _cnx.Close();
        }

        [WebMethod]
        public String DeleteWarehouse(String cn, string warehouse, ref String pResult)
        {
            try
            {
                using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand _cmd = new SqlCommand("SWIFT_SP_DELETEWAREHOUSE", _cnx);
                _cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter prmWAREHOUSE = _cmd.CreateParameter();
                SqlParameter prmResult = _cmd.CreateParameter();
                prmWAREHOUSE.ParameterName = "@CODE_WAREHOUSE";
                prmWAREHOUSE.Value = warehouse;
                // Setting Size to 250 is needed because a string output parameter with size 0 is
                // rejected. A longer value from the procedure is cut to 250 characters.
                prmResult.ParameterName = "@pResult";
                prmResult.Size = 250;
                prmResult.Direction = ParameterDirection.Output;
                // The empty string sets the parameter's inferred type to NVarChar; with Output
                // direction, the value is not sent to the procedure.
                prmResult.Value = "";
                _cmd.Parameters.Add(prmWAREHOUSE);
                _cmd.Parameters.Add(prmResult);
                _cnx.Open();
                _cmd.ExecuteNonQuery();
                _cnx.Close();
                // Output values can be read after ExecuteNonQuery returns. If the procedure leaves
                // @pResult NULL, Value is DBNull and ToString gives "".
                pResult = _cmd.Parameters["@pResult"].Value.ToString() ;
                return pResult;

            }
            catch (DbException dbex) {

                // The message is returned, but pResult keeps the value the caller sent, so callers
                // should use the return value.
                return ExceptionClassifier.HumanReadMessage(dbex);
            
            
            }
            catch (System.Exception ex)
            {
                // Any other exception, such as a missing configuration entry, is returned as its
                // raw Message.
                return ex.Message;
            }

        }

        /// <summary>
        /// Returns the rows of SWIFT_SP_GET_3PL_WAREHOUSE, optionally for a single warehouse code.
        /// Errors are reported through pResult and a null return.
        /// </summary>
        [WebMethod]
        public DataSet Get3plWarehouses(String cn, ref String pResult, String codeWarehouse = null){

            DataSet dataSet = new DataSet();

            try
            {

                using SqlConnection cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand sqlCommand = new SqlCommand("SWIFT_SP_GET_3PL_WAREHOUSE", cnx);
                sqlCommand.CommandType = CommandType.StoredProcedure;

                SqlParameter prmWarehouse = sqlCommand.CreateParameter();

                prmWarehouse.ParameterName = "@CODE_WAREHOUSE";

                // When codeWarehouse is left at its null default, SqlClient sends DEFAULT, so the
                // procedure's own default for @CODE_WAREHOUSE applies. To send SQL NULL, a caller
                // would have to pass DBNull.Value.
                prmWarehouse.Value = codeWarehouse;

                sqlCommand.Parameters.Add(prmWarehouse);

                cnx.Open();

                SqlDataAdapter dataAdapter1 = new SqlDataAdapter(sqlCommand);

                sqlCommand.ExecuteNonQuery();

                dataAdapter1.Fill(dataSet);

                cnx.Close();

                return dataSet;

            }
            catch (DbException dbex)
            {

                // Only database errors are caught; any other exception propagates as a SOAP fault.
                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }

        }

    }
}
