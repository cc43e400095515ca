/*
 * Looks up users in the USUARIOS table through SqlHelper on GLOBAL.CONFIG.CONN_STRING_PASS, which
 * must be set before either method runs. ExistUsuario_ is true only when a row matches both login
 * and password. GetUsuaurioByLogin_ builds a CLS_USUARIO from the first matching row, or returns
 * null when there is none.
 */
using NASA.PROCNASA.DataAccess;
using System.Data;
using System.Data.SqlClient;

namespace NASA.PROCNASA.BusinessLayer
{
    public class CLS_USUARIO
    {
        public string Usuario { get; set; }
        public string Nombre { get; set; }

        public static bool ExistUsuario_(string login, string password)
        {
            return SqlHelper.ExecuteDatatable("select usuario from USUARIOS where usuario=@usuario and clave=@clave", GLOBAL.CONFIG.CONN_STRING_PASS,
                new SqlParameter("@usuario", login), new SqlParameter("@clave", password)).Rows.Count > 0;
        }

        public static CLS_USUARIO GetUsuaurioByLogin_(string login)
        {
            DataTable dt = SqlHelper.ExecuteDatatable("select usuario, nombre from USUARIOS where usuario=@usuario", GLOBAL.CONFIG.CONN_STRING_PASS,
                new SqlParameter("@usuario", login));
            if (dt.Rows.Count == 0)
                return null;
            return new CLS_USUARIO { Usuario = dt.Rows[0]["usuario"].ToString(), Nombre = dt.Rows[0]["nombre"].ToString() };
        }
    }
}
