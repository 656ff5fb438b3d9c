using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web;
using System.Web.Services;
using System.Xml.Serialization;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.PaymentMethod
{
    /// <summary>
    /// Summary description for SwiftExpressWSPaymentMethod
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSPaymentMethod : WebService
    {
        /// <summary>
        /// Retorna todos los metodos de pago
        /// </summary>
        /// <param name="pResult">Mensaje de error</param>
        /// <param name="pCn">Sin uso: la conexión es connectionString de Web.config</param> 
        /// <returns>Datatable con la información de los métodos de pago</returns>
        [WebMethod]
        public DataTable GetPaymentMethod(ref string pResult, string pCn)
        {
            // The table is named so it can be XML-serialized as the web method result. It is
            // returned even on failure, so only pResult, empty on success, tells an error apart
            // from an empty list.
            DataTable dt = new DataTable("GetPaymentMethod");
            try
            {
                // The connection is built inside the try, so a missing connectionString entry is
                // also returned as an "Error:" message instead of propagating.
                using (SqlConnection Conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    // This is fixed query text with no user input. Every column is selected, so a
                    // column added to the table changes the shape of the result.
                    SqlCommand com = new SqlCommand(@"SELECT * FROM SWIFT_CLASSIFICATION WHERE GROUP_CLASSIFICATION = 'PAYMENT_METHODS'", Conexion);
                    com.CommandType = CommandType.Text;
                    SqlDataAdapter Adapter = new SqlDataAdapter(com);
                    Conexion.Open();
                    Adapter.Fill(dt);
                    pResult = String.Empty;
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }
            return dt;
        }

        /// <summary>
        ///Inserta un cliente en un determinado metodo de pago
        /// </summary>
        /// <param name="pCodePayment">Codigo del metodo</param> 
        /// <param name="pCodeCustomer">Codigo del cliente</param> 
        /// <param name="pResult">Mensaje de error</param>
        /// <param name="pCn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <returns>bool true si  se creó correctamente false si no</returns>
        [WebMethod]
        public bool InsertCustomerPaymentMethod(string pCodePayment, string pCodeCustomer, ref string pResult, string pCn)
        {
            // Success here means an empty pResult. The delete methods instead require the
            // procedure to return exactly "OK", so each method's own rule must be used.
            try
            {
                using (SqlConnection Conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand com = new SqlCommand("SWIFT_SP_INSERT_CUSTOMER_BY_PAYMENT_METHOD", Conexion);
                    com.CommandType = CommandType.StoredProcedure;

                    com.Parameters.Add("@CODE_PAYMENT", SqlDbType.VarChar).Value = pCodePayment;
                    com.Parameters.Add("@CODE_CUSTOMER", SqlDbType.VarChar).Value = pCodeCustomer;
                    // The output text holds at most 250 characters. Its value is only available
                    // after ExecuteNonQuery has completed, which is why it is read afterwards.
                    com.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;

                    Conexion.Open();
                    com.ExecuteNonQuery();

                    // A NULL output arrives as DBNull, whose ToString is empty, so the method then
                    // returns true.
                    pResult = com.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }
            return String.IsNullOrEmpty(pResult);
        }

        /// <summary>
        ///Elimina un cliente de un determinado metodo de pago
        /// </summary>
        /// <param name="pCodePayment">Codigo del metodo</param> 
        /// <param name="pCodeCustomer">Codigo del cliente</param> 
        /// <param name="pResult">Mensaje de error</param>
        /// <param name="pCn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <returns>bool true si  se eliminó correctamente false si no</returns>
        [WebMethod]
        public bool DeleteCustomerPaymentMethod(string pCodePayment, string pCodeCustomer, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection Conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand com = new SqlCommand("SWIFT_SP_DELETE_CUSTOMER_BY_PAYMENT_METHOD", Conexion);
                    com.CommandType = CommandType.StoredProcedure;

                    // Parameters are bound by name, so their order here need not match the
                    // procedure's declaration.
                    com.Parameters.Add("@CODE_CUSTOMER", SqlDbType.VarChar).Value = pCodeCustomer;
                    com.Parameters.Add("@CODE_PAYMENT", SqlDbType.VarChar).Value = pCodePayment;
                    com.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;

                    Conexion.Open();
                    com.ExecuteNonQuery();

                    pResult = com.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }
            // Success requires an exact, case-sensitive "OK". An empty or NULL output, or any
            // error message, counts as failure.
            return pResult.Equals("OK");
        }

        /// <summary>
        ///Elimina todos los clientes de un metodo de pago
        /// </summary>
        /// <param name="pCodePayment">Codigo del metodo</param>  
        /// <param name="pResult">Mensaje de error</param>
        /// <param name="pCn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <returns>bool true si  se eliminó correctamente false si no</returns>
        [WebMethod]
        public bool DeleteAllPaymentMethodCustomer(string pCodePayment, ref string pResult, string pCn)
        {
            try
            {
                using (SqlConnection Conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand com = new SqlCommand("SWIFT_SP_DELETE_ALL_CUSTOMER_BY_PAYMENT_METHOD", Conexion);
                    com.CommandType = CommandType.StoredProcedure;

                    com.Parameters.Add("@CODE_PAYMENT", SqlDbType.VarChar).Value = pCodePayment;
                    com.Parameters.Add("@pResult", SqlDbType.VarChar, 250).Direction = ParameterDirection.Output;

                    Conexion.Open();
                    com.ExecuteNonQuery();

                    pResult = com.Parameters["@pResult"].Value.ToString();
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }
            // This uses the same rule as the single delete: only an exact "OK" from the procedure
            // is success.
            return pResult.Equals("OK");
        }

        /// <summary>
        /// Retorn todos  los clientes disponibles de un método de pago
        /// </summary>
        /// <param name="pCodePayment">Código del método de pago</param>
        /// <param name="pResult">Mensaje de salida</param>
        /// <param name="pCn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <returns>Tabla resultado en caso de error retorna una tabla sin ningun resultado</returns>
        [WebMethod]
        public DataTable GetPaymentMethodCustomerAvailable(string pCodePayment, ref string pResult, string pCn)
        {
            // The table is returned even when the call fails. An empty table with a non-empty
            // pResult means an error, not an absence of customers.
            DataTable dt = new DataTable("GetPaymentMethodCustomerAvailable");
            try
            {
                using (SqlConnection Conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand com = new SqlCommand("SWIFT_SP_GET_PAYMENT_METHOD_CUSTOMER_AVAILABLE", Conexion);
                    com.CommandType = CommandType.StoredProcedure;

                    // A null code leaves Value null, which SqlClient sends as no value. The
                    // procedure then uses its default or raises an error reported in pResult.
                    com.Parameters.Add("@CODE_PAYMENT", SqlDbType.VarChar).Value = pCodePayment;
                    SqlDataAdapter Adapter = new SqlDataAdapter(com);

                    Conexion.Open();
                    Adapter.Fill(dt);
                    pResult = String.Empty;
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }
            return dt;
        }

        /// <summary>
        /// Retorn todos  los clientes asignados de un método de pago
        /// </summary>
        /// <param name="pCodePayment">Código del método de pago</param>
        /// <param name="pResult">Mensaje de salida</param>
        /// <param name="pCn">Sin uso: la conexión es connectionString de Web.config</param>
        /// <returns>Tabla resultado en caso de error retorna una tabla sin ningun resultado</returns>
        [WebMethod]
        public DataTable GetPaymentMethodCustomerAssigned(string pCodePayment, ref string pResult, string pCn)
        {
            DataTable dt = new DataTable("GetPaymentMethodCustomerAssigned");
            try
            {
                using (SqlConnection Conexion = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString()))
                {
                    SqlCommand com = new SqlCommand("SWIFT_SP_GET_PAYMENT_METHOD_CUSTOMER_ASSIGNED", Conexion);
                    com.CommandType = CommandType.StoredProcedure;

                    // A null code is sent as no value, as in the available-customers method. Only
                    // pResult distinguishes a failure from an empty assignment list.
                    com.Parameters.Add("@CODE_PAYMENT", SqlDbType.VarChar).Value = pCodePayment;
                    SqlDataAdapter Adapter = new SqlDataAdapter(com);

                    Conexion.Open();
                    Adapter.Fill(dt);
                    pResult = String.Empty;
                }
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
            }
            catch (Exception ex)
            {
                pResult = string.Format("Error: " + ex.Message);
            }
            return dt;
        }
    }
}
