/*
 * Shared static state: the loaded configuration, the signed-in user and product details, each null
 * until assigned.
 */
using NASA.PROCNASA.BusinessLayer;
using NASA.PROCNASA.Classes;

namespace NASA.PROCNASA
{
    public static class GLOBAL
    {
        public static string SateliteProductName { get; set; }
        public static string SateliteProductVersion { get; set; }
        public static CLS_Config99 CONFIG { get; set; }
        public static CLS_USUARIO gUsuario { get; set; }
    }
}
