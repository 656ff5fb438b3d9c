/*
 * Turns a database exception into a Spanish message for the user. An exception that is not a
 * SqlException keeps its own Message. A SqlException is matched on its Number, and any number not
 * listed also falls back to the exception's own message.
 */
using System.Data.Common;
using System.Data.SqlClient;

namespace MobilityScm.Verticial.Excepciones
{
    /// <summary>
    /// Convierte una excepción de base de datos en el mensaje que se muestra al usuario.
    /// </summary>
    public static class ExceptionClassifier
    {
        public static string HumanReadMessage(DbException ex)
        {
            SqlException sqlEx = ex as SqlException;
            if (sqlEx == null)
            {
                return ex.Message;
            }
            switch (sqlEx.Number)
            {
                case 2627:
                case 2601:
                    return "Ya existe un registro con el mismo código.";
                case 547:
                    return "No se puede completar la operación porque el registro está relacionado con otros registros.";
                case -1:
                case 2:
                case 53:
                    return "No se pudo establecer conexión con el servidor de base de datos.";
                case 18456:
                    return "No se pudo iniciar sesión en la base de datos: usuario o contraseña incorrectos.";
                // A Number of 0 gives the connection-failure message only when the severity Class
                // is 20. With any other class, the original message is returned.
                case 0:
                    if (sqlEx.Class == 20)
                    {
                        return "No se pudo establecer conexión con el servidor de base de datos.";
                    }
                    return ex.Message;
                default:
                    return ex.Message;
            }
        }
    }
}
