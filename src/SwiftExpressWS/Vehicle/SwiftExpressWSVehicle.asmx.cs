/*
 * Exposes vehicle records as ASMX web methods that read SWIFT_VIEW_VEHICLES and call insert,
 * update and delete stored procedures. Each method opens a fresh connection from the
 * "connectionString" configuration entry and disposes it on exit, so calls share no state. The
 * reads return a DataSet or null; the writes return a status string, which is "OK" on success, the
 * procedure's output message for the delete, or an error message.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.Common;
using MobilityScm.Verticial.Excepciones; 

namespace SwiftExpressWS.Vehicle
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSVehicle : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns every row of SWIFT_VIEW_VEHICLES as table "Table". A database error sets pResult
        /// and returns null; other exceptions propagate.
        /// </summary>
        [WebMethod]
        public DataSet GetVehicle(String cn, ref String pResult)
        {

            DataSet dataSet = new DataSet();
            try
            {
                using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                _cnx.Open();
                SqlCommand _cmd = new SqlCommand("SELECT * FROM SWIFT_VIEW_VEHICLES", _cnx);
                _cmd.CommandType = CommandType.Text;
                SqlDataAdapter dataAdapter1 = new SqlDataAdapter(_cmd);
                _cmd.ExecuteNonQuery();
                dataAdapter1.Fill(dataSet);
                _cnx.Close();
                return dataSet;
            }
            catch (DbException dbex)
            {

                pResult = ExceptionClassifier.HumanReadMessage(dbex);
                return null;
            }

        }
        /// <summary>
        /// Looks up one vehicle by code. Any exception yields null and no message.
        /// </summary>
        [WebMethod]
        public DataSet GetIdentity(String cn, String param)
        {

            DataSet dataSet = new DataSet();
            try
            {
                using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                _cnx.Open();
                SqlCommand _cmdGet = new SqlCommand("SELECT * FROM SWIFT_VIEW_VEHICLES WHERE CODE_VEHICLE= @CODE_VEHICLE"
                    , _cnx);
                // The code is bound as an NChar parameter sized from the value's length, for
                // example nchar(4) for "V001".
                _cmdGet.Parameters.Add("@CODE_VEHICLE", SqlDbType.NChar).Value = param;
                _cmdGet.CommandType = CommandType.Text;
                SqlDataAdapter dataAdapter = new SqlDataAdapter(_cmdGet);
                _cmdGet.ExecuteNonQuery();
                dataAdapter.Fill(dataSet);
                _cnx.Close();

                return dataSet;

            }
            catch (System.Exception ex)
            {
                return null;
            }

        }
        /// <summary>
        /// Updates a vehicle through SWIFT_SP_UPDATEVEHICLE and returns "OK" or an error text; the
        /// procedure's row count is not checked.
        /// </summary>
        [WebMethod]
        public String UpdateVehicle(String cn,String vehicle, String plateVehicle, String classificationVehicle, String maximumWeight, String brand, String unit, String lastUpdate, String lastUpdateBy)
        {
            try
            {
                using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand _cmd = new SqlCommand("SWIFT_SP_UPDATEVEHICLE", _cnx);
                _cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter prmVEHICLE = _cmd.CreateParameter();
                SqlParameter prmPLATE_VEHICLE = _cmd.CreateParameter();
                SqlParameter prmCLASSIFICATION_VEHICLE = _cmd.CreateParameter();
                SqlParameter prmMAXIMUM_WEIGHT = _cmd.CreateParameter();
                SqlParameter prmBRAND = _cmd.CreateParameter();
                SqlParameter prmUNIT = _cmd.CreateParameter();
                SqlParameter prmLAST_UPDATE  = _cmd.CreateParameter();
                SqlParameter prmLAST_UPDATE_BY = _cmd.CreateParameter();
                prmVEHICLE.ParameterName = "@VEHICLE";
                prmVEHICLE.Value = vehicle;
                prmPLATE_VEHICLE.ParameterName = "@PLATE_VEHICLE";
                prmPLATE_VEHICLE.Value = plateVehicle;
                prmCLASSIFICATION_VEHICLE.ParameterName = "@CLASSIFICATION_VEHICLE";
                prmCLASSIFICATION_VEHICLE.Value = classificationVehicle;
                prmMAXIMUM_WEIGHT.ParameterName = "@MAXIMUM_WEIGHT";
                // The maximum weight is passed as a string, so SQL Server converts it to the
                // procedure's parameter type, and a non-numeric value fails as a DbException.
                prmMAXIMUM_WEIGHT.Value = maximumWeight;
                prmBRAND.ParameterName = "@BRAND";
                prmBRAND.Value = brand;
                prmUNIT.ParameterName = "@UNIT";
                prmUNIT.Value = unit;
                prmLAST_UPDATE.ParameterName = "@LAST_UPDATE";
                prmLAST_UPDATE.Value = lastUpdate;
                prmLAST_UPDATE_BY.ParameterName = "@LAST_UPDATE_BY";
                prmLAST_UPDATE_BY.Value = lastUpdateBy;
                _cmd.Parameters.Add(prmVEHICLE);
                _cmd.Parameters.Add(prmPLATE_VEHICLE);
                _cmd.Parameters.Add(prmCLASSIFICATION_VEHICLE);
                _cmd.Parameters.Add(prmMAXIMUM_WEIGHT);
                _cmd.Parameters.Add(prmBRAND);
                _cmd.Parameters.Add(prmUNIT);
                _cmd.Parameters.Add(prmLAST_UPDATE );
                _cmd.Parameters.Add(prmLAST_UPDATE_BY);
                _cnx.Open();
                _cmd.ExecuteNonQuery();
                _cnx.Close();
                return "OK";
            }
            catch (DbException dbex) {

                // Database errors become a readable message; any other exception returns its raw
                // Message, so callers must compare the result with "OK".
                return ExceptionClassifier.HumanReadMessage(dbex);
            
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }

        }

        [WebMethod]
        public String InsertVehicle(String cn,String codeVehicle, String plateVehicle, String classificationVehicle, String maximumWeight, String brand, String unit, String lastUpdate, String lastUpdateBy)
        {
            try
            {
                using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand _cmd = new SqlCommand("SWIFT_SP_INSERTVEHICLE", _cnx);
                _cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter prmCODE_VEHICLE = _cmd.CreateParameter();
                SqlParameter prmPLATE_VEHICLE = _cmd.CreateParameter();
                SqlParameter prmCLASSIFICATION_VEHICLE = _cmd.CreateParameter();
                SqlParameter prmMAXIMUM_WEIGHT = _cmd.CreateParameter();
                SqlParameter prmBRAND = _cmd.CreateParameter();
                SqlParameter prmUNIT = _cmd.CreateParameter();
                SqlParameter prmLAST_UPDATE = _cmd.CreateParameter();
                SqlParameter prmLAST_UPDATE_BY = _cmd.CreateParameter();
                prmCODE_VEHICLE.ParameterName = "@CODE_VEHICLE";
                prmCODE_VEHICLE.Value = codeVehicle;
                prmPLATE_VEHICLE.ParameterName = "@PLATE_VEHICLE";
                prmPLATE_VEHICLE.Value = plateVehicle;
                prmCLASSIFICATION_VEHICLE.ParameterName = "@CLASSIFICATION_VEHICLE";
                prmCLASSIFICATION_VEHICLE.Value = classificationVehicle;
                prmMAXIMUM_WEIGHT.ParameterName = "@MAXIMUM_WEIGHT";
                prmMAXIMUM_WEIGHT.Value = maximumWeight;
                prmBRAND.ParameterName = "@BRAND";
                prmBRAND.Value = brand;
                prmUNIT.ParameterName = "@UNIT";
                prmUNIT.Value = unit;
                prmLAST_UPDATE.ParameterName = "@LAST_UPDATE";
                prmLAST_UPDATE.Value = lastUpdate;
                prmLAST_UPDATE_BY.ParameterName = "@LAST_UPDATE_BY";
                prmLAST_UPDATE_BY.Value = lastUpdateBy;
                _cmd.Parameters.Add(prmCODE_VEHICLE);
                _cmd.Parameters.Add(prmPLATE_VEHICLE);
                _cmd.Parameters.Add(prmCLASSIFICATION_VEHICLE);
                _cmd.Parameters.Add(prmMAXIMUM_WEIGHT);
                _cmd.Parameters.Add(prmBRAND);
                _cmd.Parameters.Add(prmUNIT);
                _cmd.Parameters.Add(prmLAST_UPDATE);
                _cmd.Parameters.Add(prmLAST_UPDATE_BY);
                _cnx.Open();
                _cmd.ExecuteNonQuery();
                _cnx.Close();
                return "OK";
            } catch (DbException dbex) {

                return ExceptionClassifier.HumanReadMessage(dbex);
            
            }
            catch (System.Exception ex)
            {
                return ex.Message;
            }
        }

        [WebMethod]
        public String DeleteVehicle(String cn,String vehicle, ref String pResult){

            try
            {
                using SqlConnection _cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand _cmd = new SqlCommand("SWIFT_SP_DELETEVEHICLE", _cnx);
                _cmd.CommandType = CommandType.StoredProcedure;
                SqlParameter prmVEHICLE = _cmd.CreateParameter();
                SqlParameter prmpResult = _cmd.CreateParameter();
                prmVEHICLE.ParameterName = "@VEHICLE";
                prmVEHICLE.Value = vehicle;
                prmpResult.ParameterName = "@pResult";
                // The string output parameter needs a nonzero Size; 250 is the most characters it
                // can bring back.
                prmpResult.Size = 250;
                prmpResult.Direction = ParameterDirection.Output;
                prmpResult.Value = "";
                _cmd.Parameters.Add(prmVEHICLE);
                _cmd.Parameters.Add(prmpResult);
                _cnx.Open();
                _cmd.ExecuteNonQuery();
                _cnx.Close();
                // A NULL output value arrives as DBNull, whose ToString is "", so this method
                // returns an empty string.
                pResult = _cmd.Parameters["@pResult"].Value.ToString();
                return pResult;

            
            
            }
            catch (DbException dbex) {


                // The assignment sets the ref parameter and returns the same message in one
                // expression.
                return pResult = ExceptionClassifier.HumanReadMessage(dbex);
            
            }
            catch (System.Exception ex)
            {
                // Non-database exceptions, such as a missing configuration entry, reach the caller
                // as their raw Message, both returned and in pResult.
                return pResult = ex.Message;
            }
        }
    }
}
