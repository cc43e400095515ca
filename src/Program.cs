/*
 * Sets up the WinForms application, loads the shared configuration, optionally resolves a user
 * from the command line, and then opens the ExpXML form. The configuration is built only when
 * GLOBAL.CONFIG is missing or has no system connection string. The connection is checked before
 * any user lookup. A failed connection, an unknown user or any exception shows a message and ends
 * the process with code 1 before the form opens.
 */
using NASA.PROCNASA;
using NASA.PROCNASA.DataAccess;
using NASA.PROCNASA.BusinessLayer;
using NASA.PROCNASA.Classes;
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;

namespace ExportXML
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Both calls must come before any window is created, so they run ahead of
            // configuration and the form.
            Application.SetCompatibleTextRenderingDefault(false);

            LoadMainConfiguration();

            Application.Run(new ExpXML());
        }

        private static void LoadMainConfiguration()
        {
            try
            {
                // Stores the program name from the resources and the file version of the running
                // assembly in GLOBAL.
                GLOBAL.SateliteProductName = ExportXML.Properties.Resources.ProgramName;
                GLOBAL.SateliteProductVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                // An already loaded configuration with a connection string is reused as is, with
                // no reading or remapping.
                if (GLOBAL.CONFIG == null || string.IsNullOrEmpty(GLOBAL.CONFIG.SystemConnectionString))
                {
                    /* Creacion de la configuracion base */
                    GLOBAL.CONFIG = new CLS_Config99("Nasa");
                    GLOBAL.CONFIG.Read();
                    /* Propiedades a sustitir */
                    GLOBAL.CONFIG.CONN_STRING_SIST = GLOBAL.CONFIG.EstuderConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
                    GLOBAL.CONFIG.CONN_STRING_BOOK = GLOBAL.CONFIG.SystemConnectionString;
                    GLOBAL.CONFIG.CLAVE_SISTEMA = ExportXML.Properties.Resources.ProgramName;
                }
                // Index 0 is the executable path, so arguments[1] and arguments[2] are the first
                // two values passed in.
                string[] arguments = Environment.GetCommandLineArgs();

                if (SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString))
                {
                    // With fewer than two arguments no user is set, and the form still opens.
                    if (arguments.Length > 2)
                    {
                        // When the check passes, GLOBAL.gUsuario is loaded by arguments[1] alone.
                        if (CLS_USUARIO.ExistUsuario_(arguments[1], arguments[2]))
                            GLOBAL.gUsuario = CLS_USUARIO.GetUsuaurioByLogin_(arguments[1]); 
                        else
                        {
                            MessageBox.Show("El usuario especificado no existe, favor de verificar los datos.");
                            // Exit code 1, as for a failed connection, tells callers the start
                            // did not succeed.
                            Environment.Exit(1);
                        }
                    }
                }
                else
                {
                    // The message names the configuration's ProjectName, not the connection string
                    // that failed.
                    MessageBox.Show(string.Format("No fue posible conectarse con los datos de conexion: {0}", GLOBAL.CONFIG.ProjectName));
                    Environment.Exit(1);
                }
            }
            catch (Exception ex)
            {
                // A failure here is shown, then the program exits before Main opens the form.
                MessageBox.Show(string.Format("{0} ::: {1}", ex.TargetSite.Name, ex.Message));
                Environment.Exit(1);
            }
        }

    }
}
