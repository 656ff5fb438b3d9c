/*
 * Exposes a SOAP method that runs the SWIFT_SP_GET_ERP_SEND_STATUS stored procedure over a date
 * range and returns its result sets as a DataSet. The connection comes from the configured
 * connectionString entry. Database errors are turned into a readable message in the ref argument,
 * and the caller gets a null DataSet.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using MobilityScm.Verticial.Excepciones;

namespace SwiftExpressWS.Transaction
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class SwiftExpressWSTxn : System.Web.Services.WebService
    {
        [WebMethod]
        public DataSet GetErpSendStatus(string cn, DateTime dbegin, DateTime dend, ref string pResult)
        {
            DataSet ds = new DataSet();
            using SqlConnection cnx = new SqlConnection(ConfigurationManager.ConnectionStrings["connectionString"].ToString());

            try {
                cnx.Open();
                SqlCommand com = new SqlCommand(@"SWIFT_SP_GET_ERP_SEND_STATUS", cnx);
                com.CommandType = CommandType.StoredProcedure;
                SqlParameter paramBegin = com.CreateParameter();
                SqlParameter paramEnd = com.CreateParameter();
                paramBegin.ParameterName = @"@DTBEGIN";
                // The parameter type is inferred from the DateTime value, so both bounds are sent
                // as SQL DateTime values.
                paramBegin.Value = dbegin;
                paramEnd.ParameterName = @"@DTEND";
                paramEnd.Value = dend;
                com.Parameters.Add(paramBegin);
                com.Parameters.Add(paramEnd);
                SqlDataAdapter da = new SqlDataAdapter(com);
                com.ExecuteNonQuery();
                da.Fill(ds);
                cnx.Close();
            } catch (System.Data.Common.DbException ex)
            {
                // Only DbException is caught here. On success pResult keeps whatever the caller
                // sent, so callers should test the DataSet for null.
                pResult = ExceptionClassifier.HumanReadMessage(ex);
                ds = null;
            }
            return ds;
        }
    }
}
