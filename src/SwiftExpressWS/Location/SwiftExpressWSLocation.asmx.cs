/*
 * Exposes warehouse locations as SOAP web methods over SQL Server. Two methods list rows from
 * SWIFT_VIEW_ALL_LOCATIONS, either all of them or those of one warehouse, and a third looks up a
 * single location in SWIFT_VIEW_LOCATIONS. The rest insert, update and delete a location through
 * stored procedures. Every method builds its own SqlConnection from the "connectionString" entry
 * in the application configuration, and the cn argument each method takes is never read.
 * GetAllLocation and GetLocation return a DataSet, or null with a HumanReadMessage text in pResult
 * on a DbException. Insert and update have no try block, so their failures reach the caller as
 * SOAP faults, while delete turns every failure into a returned string.
 */
using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Configuration;
using System.Data;
using System.Web;
using System.Web.Services;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Location
{
    /// <summary>
    /// Web Methods
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSLocation : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns every row of SWIFT_VIEW_ALL_LOCATIONS with no filter. pResult is left as the
        /// caller sent it on success and is written only by a DbException, which also makes the
        /// method return null. Other exception types are not caught and propagate to the caller.
        /// </summary>
        [WebMethod]
        public DataSet GetAllLocation(string cn, ref string pResult)
        {
            // Fill adds a table named "Table" to this DataSet, so callers read the rows from
            // Tables[0].
            DataSet dtsLocation = new DataSet();

            // The using declaration sits inside the try, so Conn is disposed when the try block is
            // left, on the return path and on the exception path, before the catch runs.
            try
            {
                // Cadena de Conexión
                using SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                // Abriendo la Conexión
                Conn.Open();

                // Definiendo Comando
                String strSQL = "SELECT * FROM SWIFT_VIEW_ALL_LOCATIONS";
                SqlCommand Command = new SqlCommand(strSQL, Conn);

                Command.CommandType = CommandType.Text;

                // Asignando el Adapter
                SqlDataAdapter dataAdapter = new SqlDataAdapter(Command);

                Command.ExecuteNonQuery();

                // Llenar el Dataset
                dataAdapter.Fill(dtsLocation);

                // Cerrando Conexión
                Conn.Close();
                return dtsLocation;

            }
            catch (System.Data.Common.DbException ex)
            {
                // The null return is how the caller knows to read pResult instead of a DataSet.
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }

        }

        [WebMethod]
        public DataSet GetLocation(string cn, string codeWarehouse, ref string pResult)
        {
            DataSet dtsLocation = new DataSet();

            try
            {
                // Cadena de Conexión
                using SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                // Abriendo la Conexión
                Conn.Open();

                SqlCommand Command = new SqlCommand();
                Command.Connection = Conn;
                // NChar is given no size, so the size is taken from the length of codeWarehouse. A
                // null codeWarehouse leaves the parameter without a value, which SqlClient does
                // not send. SQL Server then reports it as missing, and the catch returns null with
                // that message.
                Command.Parameters.Add("@CODE_WAREHOUSE", SqlDbType.NChar).Value = codeWarehouse;

                // Definiendo Comando
                String strSQL = "SELECT * FROM SWIFT_VIEW_ALL_LOCATIONS WHERE CODE_WAREHOUSE = @CODE_WAREHOUSE";
                Command.CommandText = strSQL;

                Command.CommandType = CommandType.Text;

                // Asignando el Adapter
                SqlDataAdapter dataAdapter = new SqlDataAdapter(Command);

                Command.ExecuteNonQuery();

                // Llenar el Dataset
                dataAdapter.Fill(dtsLocation);

                // Cerrando Conexión
                Conn.Close();
                return dtsLocation;
            }
            catch (DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Inserts one location by calling SWIFT_SP_INSERTLOCATION with seventeen named parameters,
        /// taken one-to-one from the arguments. There is no try block, so a connection or procedure
        /// error is thrown to the caller. Nothing is returned to signal success.
        /// </summary>
        [WebMethod]
        public void InsertLocation(string cn, string codeLocation, string codeWarehouse, string classificationLocation, string hallLocation
            , string allowPicking, string lastUpdate, string lastUpdateBy, string barcode, string descripcion, string rack, string columna
            , string nivel, double metrosCuadrados, string pizo, string almacenamiento, string permiteReubicacion, string estatusUbicacion)
        {
            using SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            SqlCommand Cmd = new SqlCommand("SWIFT_SP_INSERTLOCATION", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;

            // CreateParameter gives an untyped parameter whose SqlDbType is inferred from the
            // value assigned below. The string arguments therefore go as NVarChar and
            // metrosCuadrados goes as Float.
            SqlParameter pCODE_LOCATION = Cmd.CreateParameter();
            SqlParameter pCODE_WAREHOUSE = Cmd.CreateParameter();
            SqlParameter pCLASSIFICATION_LOCATION = Cmd.CreateParameter();
            SqlParameter pHALL_LOCATION = Cmd.CreateParameter();
            SqlParameter pALLOW_PICKING = Cmd.CreateParameter();
            SqlParameter pLAST_UPDATE = Cmd.CreateParameter();
            SqlParameter pLAST_UPDATE_BY = Cmd.CreateParameter();
            SqlParameter pBARCODE_LOCATION = Cmd.CreateParameter();
            SqlParameter pDESCRIPTION_LOCATION = Cmd.CreateParameter();
            SqlParameter pRACK_LOCATION = Cmd.CreateParameter();
            SqlParameter pCOLUMN_LOCATION = Cmd.CreateParameter();
            SqlParameter pLEVEL_LOCATION = Cmd.CreateParameter();
            SqlParameter pSQUARE_METER_LOCATION = Cmd.CreateParameter();
            SqlParameter pFLOOR_LOCATION = Cmd.CreateParameter();
            SqlParameter pALLOW_STORAGE = Cmd.CreateParameter();
            SqlParameter pALLOW_RELOCATION = Cmd.CreateParameter();
            SqlParameter pSTATUS_LOCATION = Cmd.CreateParameter();

            pCODE_LOCATION.ParameterName = "@CODE_LOCATION";
            pCODE_LOCATION.Value = codeLocation;
            pCODE_WAREHOUSE.ParameterName = "@CODE_WAREHOUSE";
            pCODE_WAREHOUSE.Value = codeWarehouse;
            pCLASSIFICATION_LOCATION.ParameterName = "@CLASSIFICATION_LOCATION";
            pCLASSIFICATION_LOCATION.Value = classificationLocation;
            pHALL_LOCATION.ParameterName = "@HALL_LOCATION";
            pHALL_LOCATION.Value = hallLocation;
            pALLOW_PICKING.ParameterName = "@ALLOW_PICKING";
            pALLOW_PICKING.Value = allowPicking;
            pLAST_UPDATE.ParameterName = "@LAST_UPDATE";
            pLAST_UPDATE.Value = lastUpdate;
            pLAST_UPDATE_BY.ParameterName = "@LAST_UPDATE_BY";
            pLAST_UPDATE_BY.Value = lastUpdateBy;
            pBARCODE_LOCATION.ParameterName = "@BARCODE_LOCATION";
            pBARCODE_LOCATION.Value = barcode;
            pDESCRIPTION_LOCATION.ParameterName = "@DESCRIPTION_LOCATION";
            pDESCRIPTION_LOCATION.Value = descripcion;
            pRACK_LOCATION.ParameterName = "@RACK_LOCATION";
            pRACK_LOCATION.Value = rack;
            pCOLUMN_LOCATION.ParameterName = "@COLUMN_LOCATION";
            pCOLUMN_LOCATION.Value = columna;
            pLEVEL_LOCATION.ParameterName = "@LEVEL_LOCATION";
            pLEVEL_LOCATION.Value = nivel;
            pSQUARE_METER_LOCATION.ParameterName = "@SQUARE_METER_LOCATION";
            pSQUARE_METER_LOCATION.Value = metrosCuadrados;
            pFLOOR_LOCATION.ParameterName = "@FLOOR_LOCATION";
            pFLOOR_LOCATION.Value = pizo;
            pALLOW_STORAGE.ParameterName = "@ALLOW_STORAGE";
            pALLOW_STORAGE.Value = almacenamiento;
            pALLOW_RELOCATION.ParameterName = "@ALLOW_RELOCATION";
            pALLOW_RELOCATION.Value = permiteReubicacion;
            pSTATUS_LOCATION.ParameterName = "@STATUS_LOCATION";
            pSTATUS_LOCATION.Value = estatusUbicacion;

            // Stored procedure parameters are matched by name, so this Add order does not have to
            // follow the order the procedure declares them in.
            Cmd.Parameters.Add(pCODE_LOCATION);
            Cmd.Parameters.Add(pCODE_WAREHOUSE);
            Cmd.Parameters.Add(pCLASSIFICATION_LOCATION);
            Cmd.Parameters.Add(pHALL_LOCATION);
            Cmd.Parameters.Add(pALLOW_PICKING);
            Cmd.Parameters.Add(pLAST_UPDATE);
            Cmd.Parameters.Add(pLAST_UPDATE_BY);
            Cmd.Parameters.Add(pBARCODE_LOCATION);
            Cmd.Parameters.Add(pDESCRIPTION_LOCATION);
            Cmd.Parameters.Add(pRACK_LOCATION);
            Cmd.Parameters.Add(pCOLUMN_LOCATION);
            Cmd.Parameters.Add(pLEVEL_LOCATION);
            Cmd.Parameters.Add(pSQUARE_METER_LOCATION);
            Cmd.Parameters.Add(pFLOOR_LOCATION);
            Cmd.Parameters.Add(pALLOW_STORAGE);
            Cmd.Parameters.Add(pALLOW_RELOCATION);
            Cmd.Parameters.Add(pSTATUS_LOCATION);

            // The connection is opened only once the command is fully built, so it stays open just
            // for the single ExecuteNonQuery. The using declaration still disposes it if that call
            // throws.
            Conn.Open();
            Cmd.ExecuteNonQuery();

            Conn.Close();
        }

        [WebMethod]
        public void UpdateLocation(string cn, string location, string codeWarehouse, string classificationLocation, string hallLocation
            , string allowPicking, string lastUpdate, string lastUpdateBy, string barcode, string descripcion, string rack, string columna
            , string nivel, double metrosCuadrados, string pizo, string almacenamiento, string permiteReubicacion, string estatusUbicacion)
        {
            using SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            SqlCommand Cmd = new SqlCommand("SWIFT_SP_UPDATELOCATION", Conn);
            Cmd.CommandType = CommandType.StoredProcedure;

            SqlParameter pCODE_LOCATION = Cmd.CreateParameter();
            SqlParameter pCODE_WAREHOUSE = Cmd.CreateParameter();
            SqlParameter pCLASSIFICATION_LOCATION = Cmd.CreateParameter();
            SqlParameter pHALL_LOCATION = Cmd.CreateParameter();
            SqlParameter pALLOW_PICKING = Cmd.CreateParameter();
            SqlParameter pLAST_UPDATE = Cmd.CreateParameter();
            SqlParameter pLAST_UPDATE_BY = Cmd.CreateParameter();
            SqlParameter pBARCODE_LOCATION = Cmd.CreateParameter();
            SqlParameter pDESCRIPTION_LOCATION = Cmd.CreateParameter();
            SqlParameter pRACK_LOCATION = Cmd.CreateParameter();
            SqlParameter pCOLUMN_LOCATION = Cmd.CreateParameter();
            SqlParameter pLEVEL_LOCATION = Cmd.CreateParameter();
            SqlParameter pSQUARE_METER_LOCATION = Cmd.CreateParameter();
            SqlParameter pFLOOR_LOCATION = Cmd.CreateParameter();
            SqlParameter pALLOW_STORAGE = Cmd.CreateParameter();
            SqlParameter pALLOW_RELOCATION = Cmd.CreateParameter();
            SqlParameter pSTATUS_LOCATION = Cmd.CreateParameter();

            pCODE_LOCATION.ParameterName = "@CODE_LOCATION";
            pCODE_LOCATION.Value = location;
            pCODE_WAREHOUSE.ParameterName = "@CODE_WAREHOUSE";
            pCODE_WAREHOUSE.Value = codeWarehouse;
            pCLASSIFICATION_LOCATION.ParameterName = "@CLASSIFICATION_LOCATION";
            pCLASSIFICATION_LOCATION.Value = classificationLocation;
            pHALL_LOCATION.ParameterName = "@HALL_LOCATION";
            pHALL_LOCATION.Value = hallLocation;
            pALLOW_PICKING.ParameterName = "@ALLOW_PICKING";
            pALLOW_PICKING.Value = allowPicking;
            pLAST_UPDATE.ParameterName = "@LAST_UPDATE";
            pLAST_UPDATE.Value = lastUpdate;
            pLAST_UPDATE_BY.ParameterName = "@LAST_UPDATE_BY";
            pLAST_UPDATE_BY.Value = lastUpdateBy;
            pBARCODE_LOCATION.ParameterName = "@BARCODE_LOCATION";
            pBARCODE_LOCATION.Value = barcode;
            pDESCRIPTION_LOCATION.ParameterName = "@DESCRIPTION_LOCATION";
            pDESCRIPTION_LOCATION.Value = descripcion;
            pRACK_LOCATION.ParameterName = "@RACK_LOCATION";
            pRACK_LOCATION.Value = rack;
            pCOLUMN_LOCATION.ParameterName = "@COLUMN_LOCATION";
            pCOLUMN_LOCATION.Value = columna;
            pLEVEL_LOCATION.ParameterName = "@LEVEL_LOCATION";
            pLEVEL_LOCATION.Value = nivel;
            pSQUARE_METER_LOCATION.ParameterName = "@SQUARE_METER_LOCATION";
            // metrosCuadrados is a double, so the inferred type is Float, and a value such as 12.5
            // is sent as a number rather than as text.
            pSQUARE_METER_LOCATION.Value = metrosCuadrados;
            pFLOOR_LOCATION.ParameterName = "@FLOOR_LOCATION";
            pFLOOR_LOCATION.Value = pizo;
            pALLOW_STORAGE.ParameterName = "@ALLOW_STORAGE";
            pALLOW_STORAGE.Value = almacenamiento;
            pALLOW_RELOCATION.ParameterName = "@ALLOW_RELOCATION";
            pALLOW_RELOCATION.Value = permiteReubicacion;
            pSTATUS_LOCATION.ParameterName = "@STATUS_LOCATION";
            pSTATUS_LOCATION.Value = estatusUbicacion;

            Cmd.Parameters.Add(pCODE_LOCATION);
            Cmd.Parameters.Add(pCODE_WAREHOUSE);
            Cmd.Parameters.Add(pCLASSIFICATION_LOCATION);
            Cmd.Parameters.Add(pHALL_LOCATION);
            Cmd.Parameters.Add(pALLOW_PICKING);
            Cmd.Parameters.Add(pLAST_UPDATE);
            Cmd.Parameters.Add(pLAST_UPDATE_BY);
            Cmd.Parameters.Add(pBARCODE_LOCATION);
            Cmd.Parameters.Add(pDESCRIPTION_LOCATION);
            Cmd.Parameters.Add(pRACK_LOCATION);
            Cmd.Parameters.Add(pCOLUMN_LOCATION);
            Cmd.Parameters.Add(pLEVEL_LOCATION);
            Cmd.Parameters.Add(pSQUARE_METER_LOCATION);
            Cmd.Parameters.Add(pFLOOR_LOCATION);
            Cmd.Parameters.Add(pALLOW_STORAGE);
            Cmd.Parameters.Add(pALLOW_RELOCATION);
            Cmd.Parameters.Add(pSTATUS_LOCATION);

            Conn.Open();
            Cmd.ExecuteNonQuery();

            Conn.Close();
        }

        /// <summary>
        /// Looks up one location by both location code and warehouse code in SWIFT_VIEW_LOCATIONS,
        /// a different view from the two list methods. The method has no pResult, so on a
        /// DbException the caller only sees null.
        /// </summary>
        [WebMethod]
        public DataSet GetIdentity(string cn, string param, string codeWarehouse)
        {
            DataSet dtsLocation = new DataSet();

            try
            {
                // Cadena de Conexión
                using SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                // Abriendo la Conexión
                Conn.Open();

                SqlCommand Command = new SqlCommand();
                Command.Connection = Conn;
                // Both keys are bound as NChar with sizes taken from their values. If no row
                // matches both, the DataSet holds one empty table.
                Command.Parameters.Add("@CODE_LOCATION", SqlDbType.NChar).Value = param;
                Command.Parameters.Add("@CODE_WAREHOUSE", SqlDbType.NChar).Value = codeWarehouse;

                // Definiendo Comando
                String strSQL = "SELECT * FROM SWIFT_VIEW_LOCATIONS WHERE CODE_LOCATION= @CODE_LOCATION AND CODE_WAREHOUSE = @CODE_WAREHOUSE ";
                Command.CommandText = strSQL;

                Command.CommandType = CommandType.Text;

                // Asignando el Adapter
                SqlDataAdapter dataAdapter = new SqlDataAdapter(Command);

                Command.ExecuteNonQuery();

                // Llenar el Dataset
                dataAdapter.Fill(dtsLocation);

                // Cerrando Conexión
                Conn.Close();
                return dtsLocation;
            }
            catch (System.Data.Common.DbException ex)
            {
                ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
        }

        /// <summary>
        /// Deletes a location through SWIFT_SP_DELETELOCATION and reports the procedure's own
        /// outcome text. That text is returned and also written to pResult, so callers can use
        /// either one. Database and non-database exceptions alike become a message in both places
        /// instead of being thrown.
        /// </summary>
        [WebMethod]
        public string DeleteLocation(string cn, string location, ref string pResult)
        {
            try
            {
                using SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

                SqlCommand Cmd = new SqlCommand("SWIFT_SP_DELETELOCATION", Conn)
                {
                    CommandType = CommandType.StoredProcedure
                };

                SqlParameter pCODE_LOCATION = Cmd.CreateParameter();
                SqlParameter pReturnValue = Cmd.CreateParameter();

                // Parámetros del código de ubicación
                pCODE_LOCATION.ParameterName = "@CODE_LOCATION";
                pCODE_LOCATION.Value = location;

                // Parámetros de retorno
                pReturnValue.ParameterName = "@pResult";
                // A variable-length output parameter needs an explicit Size, and 250 is the length
                // reserved for the text the procedure hands back.
                pReturnValue.Size = 250;
                pReturnValue.Direction = ParameterDirection.Output;
                // With no SqlDbType set, the empty string value makes SqlClient infer NVarChar for
                // this output parameter.
                pReturnValue.Value = "";

                Cmd.Parameters.Add(pCODE_LOCATION);
                Cmd.Parameters.Add(pReturnValue);

                Conn.Open();
                Cmd.ExecuteNonQuery();
                Conn.Close();

                // The output value can only be read after ExecuteNonQuery has completed. If the
                // procedure leaves it NULL, the value is DBNull, whose ToString gives "", so
                // pResult becomes an empty string rather than null.
                pResult = Cmd.Parameters["@pResult"].Value.ToString();
                return pResult;
            }
            catch (System.Data.Common.DbException ex)
            {
                string mensaje = ExceptionClassifier.HumanReadMessage(ex);
                pResult = mensaje;
                return mensaje;
            }
            catch (Exception ex)
            {
                // Non-database failures use the raw exception message. One example is a missing
                // "connectionString" entry, where calling ToString on the null lookup result
                // throws.
                string mensaje = ex.Message;
                pResult = mensaje;
                return mensaje;
            }
        }
    }
}
