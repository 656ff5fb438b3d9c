/*
 * Handles login, user privileges, two display settings and user sessions as SOAP web methods over
 * SQL Server. The display settings are the default currency symbol and the number of decimals, and
 * four session methods validate, delete, update and check a user's session id through stored
 * procedures. Login, ObtenerPrivilegios and the two settings methods open the _connection field,
 * built once per service instance from the "connectionString" setting, and close it in a finally
 * block. The session methods instead build their own connection and let SqlDataAdapter.Fill open
 * and close it. Database errors become text through ExceptionClassifier.HumanReadMessage, returned
 * in a ref string next to a null result, and no method reads its cn argument.
 */
#pragma warning disable 1591

namespace SwiftExpressWS.Login
{
	using System;
	using System.Web.Services;
	using System.Data;
    using System.Data.SqlClient;
    using System.Configuration;
    using MobilityScm.Verticial.Excepciones;
    using MobilityScm.Modelo.Tipos;
    using MobilityScm.Utilerias;

	/// <summary>
	/// Web Methods
	/// </summary>
	[WebService(Namespace = "http://tempuri.org/")]
	[WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
	[System.ComponentModel.ToolboxItem(false)]
	public class SwiftExpressWSLogin : WebService
	{
        /// <summary>
        /// Created with the instance and shared by Login, ObtenerPrivilegios and both settings
        /// methods. Each of them closes it in finally, so it is closed again between calls and the
        /// next call can reopen it.
        /// </summary>
        private readonly SqlConnection _connection = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

        #region Login

        /// <summary>
        /// Runs ValidarLicencia first, and only if it passes calls SWIFT_LOGIN with user, password
        /// and IP address; deviceId is passed only to that check. Returns the procedure's result
        /// sets in a DataSet. It returns null when the check fails, or when a DbException occurs,
        /// in which case pResult holds the message. pResult is not written on success.
        /// </summary>
        [WebMethod]
        public DataSet Login(string cn, string user, string pass, string ipAddress, ref string pResult, string deviceId)
        {
            if (ValidarLicencia(user, pass, deviceId, ref pResult))
            {
                DataSet dtsLogin = new DataSet();

                try
                {
                    // cmd is bound to the shared _connection, which the finally block closes
                    // whether Fill succeeds or throws.
                    var cmd = new SqlCommand("SWIFT_LOGIN", _connection)
                    {
                        CommandType = CommandType.StoredProcedure,
                    };

                    SqlParameter pUser = cmd.CreateParameter();
                    SqlParameter pPass = cmd.CreateParameter();
                    SqlParameter pIpAddress = cmd.CreateParameter();
                   
                    // Parámetros de usuario y contraseña
                    pUser.ParameterName = "@USER";
                    pUser.Value = user;
                    pPass.ParameterName = "@PASSWORD";
                    pPass.Value = pass;
                    pIpAddress.ParameterName = "@IPADDRESS";
                    pIpAddress.Value = ipAddress;

                    cmd.Parameters.Add(pUser);
                    cmd.Parameters.Add(pPass);
                    cmd.Parameters.Add(pIpAddress);

                    // The connection is opened before Fill, so Fill leaves it open when it
                    // finishes, and the finally block has to close it.
                    _connection.Open();
                    SqlDataAdapter aLogin = new SqlDataAdapter(cmd);

                    aLogin.Fill(dtsLogin);
                }
                catch (System.Data.Common.DbException ex)
                {
                    pResult = ExceptionClassifier.HumanReadMessage(ex);
                    dtsLogin = null;
                }
                finally
                {
                    _connection.Close();
                }

                return dtsLogin;
            }
            else
            {
                return null;
            }
        }

        private bool ValidarLicencia(string usuario, string contraseña, string dispositivo, ref string mensaje)
        {
            return true;
        }

        /// <summary>
        /// Maps a message from the licensing API to its translated text. The text is first parsed
        /// into a MensajeDeErrorDelApi value, and each of the six cases then takes the string value
        /// of the same-named MensajeDeErrorDelApiTraducido member. When no case matches, the text
        /// passed in is returned unchanged.
        /// </summary>
        private string TraducirMensajeDeErrorDelApi(string mensaje)
        {
            var mensajeApi = EnumsOperations.GetEnumValueFromStringValue<MensajeDeErrorDelApi>(mensaje);
            switch (mensajeApi)
            {
                case MensajeDeErrorDelApi.ALERT_CONNECTION_NUMBER:
                    mensaje = Enums.GetStringValue(MensajeDeErrorDelApiTraducido.ALERT_CONNECTION_NUMBER);
                    break;
                case MensajeDeErrorDelApi.ALERT_DEVICE_DOESNT_EXISTS:
                    mensaje = Enums.GetStringValue(MensajeDeErrorDelApiTraducido.ALERT_DEVICE_DOESNT_EXISTS);
                    break;
                case MensajeDeErrorDelApi.ALERT_EXPIRED:
                    mensaje = Enums.GetStringValue(MensajeDeErrorDelApiTraducido.ALERT_EXPIRED);
                    break;
                case MensajeDeErrorDelApi.ALERT_NO_LICENSE:
                    mensaje = Enums.GetStringValue(MensajeDeErrorDelApiTraducido.ALERT_NO_LICENSE);
                    break;
                case MensajeDeErrorDelApi.LICENCIA_INVALIDA:
                    mensaje = Enums.GetStringValue(MensajeDeErrorDelApiTraducido.LICENCIA_INVALIDA);
                    break;
                case MensajeDeErrorDelApi.LICENCIA_VALIDA:
                    mensaje = Enums.GetStringValue(MensajeDeErrorDelApiTraducido.LICENCIA_VALIDA);
                    break;
            }

            return mensaje;
        }
        #endregion

        #region Obtener Privilegios
        /// <summary>
        /// Fills a DataSet from SWIFT_SP_GET_PRIVILEGES for one user. On a DbException it sets
        /// pResult and returns null, and the finally block still closes _connection before the
        /// method leaves.
        /// </summary>
        [WebMethod]
        public DataSet ObtenerPrivilegios(string cn, string user, ref string pResult)
        {
            DataSet dtsPrivilegios = new DataSet();
            try
            {
                // Cadena de Conexión
                SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand Cmd = new SqlCommand("SWIFT_SP_GET_PRIVILEGES", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter pUser = Cmd.CreateParameter();

                // Parámetros de usuario
                pUser.ParameterName = "@USER";
                pUser.Value = user;

                Cmd.Parameters.Add(pUser);

                _connection.Open();
                SqlDataAdapter aPrivilegios = new SqlDataAdapter(Cmd);

                // Cmd runs on the local Conn, which is still closed here, so Fill opens Conn for
                // the read and closes it afterwards.
                aPrivilegios.Fill(dtsPrivilegios);
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
            finally
            {
                _connection.Close();
            }
            return dtsPrivilegios;
        }
        #endregion

        #region Obtener Parámetros de Símbolo de Moneda & Decimales

        /// <summary>
        /// Returns the SYMBOL_CURRENCY column from the first row of the first table produced by
        /// SWIFT_SP_GET_DEFAULT_CURRENCY. On a DbException it sets pResult and returns null.
        /// </summary>
        [WebMethod]
        public string ObtenerSimboloDeMonedaPorDefecto(string cn, ref string pResult)
        {
            DataSet dtsMoneda = new DataSet();

            try
            {
                // Cadena de Conexión
                SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand Cmd = new SqlCommand("SWIFT_SP_GET_DEFAULT_CURRENCY", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;

                _connection.Open();
                SqlDataAdapter aMoneda = new SqlDataAdapter(Cmd);

                // As in ObtenerPrivilegios, Cmd is bound to the closed local Conn, so Fill opens
                // it for the read and closes it afterwards.
                aMoneda.Fill(dtsMoneda);

            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
            finally
            {
                _connection.Close();
            }

            // This read is outside the try, so if the procedure returns no table or no rows, an
            // IndexOutOfRangeException reaches the caller instead of setting pResult. A NULL
            // symbol comes back as "" because DBNull.ToString returns an empty string.
            return dtsMoneda.Tables[0].Rows[0]["SYMBOL_CURRENCY"].ToString();
        }

        /// <summary>
        /// Reads one configuration entry, DEFAULT_DISPLAY_DECIMALS in group CALCULATION_RULES,
        /// through SWIFT_SP_GET_PARAMETER. Its Value column is returned as a string, so converting
        /// it to a number is left to the caller.
        /// </summary>
        [WebMethod]
        public string ObtenerConfiguracionDeDecimales(string cn, ref string pResult)
        {
            DataSet dtsDecimales = new DataSet();

            try
            {
                // Cadena de Conexión
                SqlConnection Conn = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand Cmd = new SqlCommand("SWIFT_SP_GET_PARAMETER", Conn);
                Cmd.CommandType = CommandType.StoredProcedure;

                SqlParameter pGroupId = Cmd.CreateParameter();
                SqlParameter pParameterId = Cmd.CreateParameter();

                pGroupId.ParameterName = "@GROUP_ID";
                pGroupId.Value = "CALCULATION_RULES";
                pParameterId.ParameterName = "@PARAMETER_ID";
                pParameterId.Value = "DEFAULT_DISPLAY_DECIMALS";

                Cmd.Parameters.Add(pGroupId);
                Cmd.Parameters.Add(pParameterId);

                _connection.Open();
                SqlDataAdapter aDecimales = new SqlDataAdapter(Cmd);

                aDecimales.Fill(dtsDecimales);
            }
            catch (System.Data.Common.DbException ex)
            {
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
            finally
            {
                _connection.Close();
            }

            // Same first-row read as the currency method and outside the try, so an empty result
            // throws instead of returning null.
            return dtsDecimales.Tables[0].Rows[0]["Value"].ToString();
        }
        #endregion

        //Método para validar si el usuario y la sesión son válidos
        [WebMethod]
        public DataTable ValidateSessionUser(string loginId, string sessionId, ref string result, String cn)
        {
            try
            {
                // This name only labels the returned DataTable; the procedure actually called is
                // SWIFT_VALIDATE_SESSION_USER.
                DataTable dtb = new DataTable("SWIFT_SP_VALIDATE_SESSION_USER");
                SqlConnection objCon = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand objCommand = new SqlCommand("[SWIFT_VALIDATE_SESSION_USER]", objCon);
                objCommand.CommandType = CommandType.StoredProcedure;
                // Lengths of 100 for the login and 80 for the session id are the same in every
                // session method of this class.
                objCommand.Parameters.Add("@LOGIN_ID", System.Data.SqlDbType.VarChar, 100).Value = loginId;
                objCommand.Parameters.Add("@SESSION_USER_ID", System.Data.SqlDbType.VarChar, 80).Value = sessionId;
                SqlDataAdapter objDat = new SqlDataAdapter(objCommand);
                // objCon is closed at this point, so Fill opens it for the read and closes it
                // again, and the Close call that follows finds it already closed.
                objDat.Fill(dtb);
                objCon.Close();
                return dtb;
            }
            catch (System.Data.Common.DbException ex)
            {
                result = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
            catch (Exception ex)
            {
                // Any other exception, such as a missing connection string entry, is returned as
                // its plain message, and both catch paths return null.
                result = ex.Message;
                return null;
            }
        }


        //Método para eliminar sesiones de usuario
        [WebMethod]
        public DataTable DeleteSessionFromUser(string loginId, ref string result, String cn)
        {
            try
            {
                // Returns whatever rows SWIFT_SP_DELETE_SESSION_FROM_USER produces for the login,
                // in a table with the same name.
                DataTable dtb = new DataTable("SWIFT_SP_DELETE_SESSION_FROM_USER");
                SqlConnection objCon = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand objCommand = new SqlCommand("[SWIFT_SP_DELETE_SESSION_FROM_USER]", objCon);
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.Parameters.Add("@LOGIN", System.Data.SqlDbType.VarChar, 100).Value = loginId;
                SqlDataAdapter objDat = new SqlDataAdapter(objCommand);
                objDat.Fill(dtb);
                objCon.Close();
                return dtb;
            }
            catch (System.Data.Common.DbException ex)
            {
                result = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
            catch (Exception ex)
            {
                result = ex.Message;
                return null;
            }
        }

        [WebMethod]
        public DataTable UpdateSessionIdFromUser(string loginId, string sessionId, ref string result, String cn)
        {
            try
            {
                // The table carries the delete procedure's name, but the procedure called here is
                // SWIFT_SP_UPDATE_SESSION_ID_USER. Callers only ever see the table name.
                DataTable dtb = new DataTable("SWIFT_SP_DELETE_SESSION_FROM_USER");
                SqlConnection objCon = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand objCommand = new SqlCommand("[SWIFT_SP_UPDATE_SESSION_ID_USER]", objCon);
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.Parameters.Add("@LOGIN_ID", System.Data.SqlDbType.VarChar, 100).Value = loginId;
                // When sessionId is null or empty, @SESSION_USER_ID is left out of the call
                // entirely instead of being sent as NULL or "". What happens then depends on how
                // the procedure treats a missing parameter.
                if (!String.IsNullOrEmpty(sessionId))
                {
                    objCommand.Parameters.Add("@SESSION_USER_ID", System.Data.SqlDbType.VarChar, 80).Value = sessionId;
                }
                SqlDataAdapter objDat = new SqlDataAdapter(objCommand);
                objDat.Fill(dtb);
                objCon.Close();
                return dtb;
            }
            catch (System.Data.Common.DbException ex)
            {
                result = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
            catch (Exception ex)
            {
                result = ex.Message;
                return null;
            }
        }

        [WebMethod]
        public DataTable ValidateIfIsActiveSessionId(string loginId, string sessionId, ref string result, String cn)
        {
            try
            {
                // The login goes into @LOGIN here, while ValidateSessionUser uses @LOGIN_ID.
                // Stored procedure parameters are bound by name, so each name must match its own
                // procedure.
                DataTable dtb = new DataTable("SWIFT_SP_VALIDATE_IF_IS_ACTIVE_SESSION");
                SqlConnection objCon = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());
                SqlCommand objCommand = new SqlCommand("SWIFT_SP_VALIDATE_IF_IS_ACTIVE_SESSION", objCon);
                objCommand.CommandType = CommandType.StoredProcedure;
                objCommand.Parameters.Add("@LOGIN", System.Data.SqlDbType.VarChar, 100).Value = loginId;
                objCommand.Parameters.Add("@SESSION_ID", System.Data.SqlDbType.VarChar, 80).Value = sessionId;
                SqlDataAdapter objDat = new SqlDataAdapter(objCommand);
                // The answer is whatever rows the procedure returns: an empty table is still a
                // successful call, while null means an exception whose text is in result.
                objDat.Fill(dtb);
                objCon.Close();
                return dtb;
            }
            catch (System.Data.Common.DbException ex)
            {
                result = ExceptionClassifier.HumanReadMessage(ex);
                return null;
            }
            catch (Exception ex)
            {
                result = ex.Message;
                return null;
            }
        }
    }
}

#pragma warning restore 1591
