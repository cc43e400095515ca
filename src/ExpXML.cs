/*
 * Lists document numbers that have stored XML in table tempGMSAT, then writes each stored XML to
 * its own file in an "XMLs" subfolder of a folder the user picks. Load must run first, because it
 * creates callBack and the splash that the export path uses. Buscar fills dtComprobantes and comp.
 * Exportar stores the chosen folder in filePath and runs Exportacion on a background task.
 * Exportacion reports each step through callBack.FireEvent with a StepCustom string, and
 * CallBack_GralCallBack switches on that string to drive the splash, the log box and the message
 * boxes.
 */
using ExportXML.Properties;
using NASA.PROCNASA;
using NASA.PROCNASA.BackgroundTask;
using NASA.PROCNASA.Classes;
using NASA.PROCNASA.Controls;
using NASA.PROCNASA.DataAccess;
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ExportXML
{
    public partial class ExpXML : Form
    {
        /// <summary>
        /// Created in Load and subscribed to CallBack_GralCallBack; Exportacion fires every
        /// progress, error and end step through it.
        /// </summary>
        private CLS_BackgroundCallBack callBack;
        private CTRL_LoadingSplash LoadingSplash;
        /// <summary>
        /// Stays null until a search runs, and is set back to null on FINISHED, so a second export
        /// needs a new search first.
        /// </summary>
        private DataTable dtComprobantes = null;
        /// <summary>
        /// Set only when a search finds rows, and used as the total in progress text; when a search
        /// finds nothing it keeps its earlier value.
        /// </summary>
        private int comp = 0;
        /// <summary>
        /// Written by Exportar before the background task starts, and read by Exportacion to build
        /// the output folder.
        /// </summary>
        private string filePath = "";

        public ExpXML()
        {
            InitializeComponent();
        }

        private void ExpXML_Load(object sender, EventArgs e)
        {
            callBack = new CLS_BackgroundCallBack();
            callBack.GralCallBack += CallBack_GralCallBack;
            LoadingSplash = new CTRL_LoadingSplash(this, CTRL_LoadingSplash.eLoadingType.SpinningAndClock, DevExpress.Utils.HorzAlignment.Default);

            // Export stays off until a search has run; the search's finally enables it even when
            // the query fails or finds nothing, and Exportar then checks the table itself.
            ExportarToolStripMenuItem.Enabled = false;
        }

        private void buscarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                buscarToolStripMenuItem.Enabled = false;
                // Only num_doc is loaded here; Exportacion fetches the XML for each number with a
                // second query.
                dtComprobantes = SqlHelper.ExecuteDatatable(@"select num_doc from tempGMSAT where xmlsat is not null  ", GLOBAL.CONFIG.SystemConnectionString);
                if (dtComprobantes.Rows.Count > 0)
                {
                    comp = dtComprobantes.Rows.Count;
                    LOGrichTextBox.Text = string.Format(" se encontraron {0} comprobantes.", comp);
                } 
            }
            catch (Exception ex)
            {
                MessageBox.Show("buscarToolStripMenuItem_Click: " + ex.Message);
            }
            finally
            {
                buscarToolStripMenuItem.Enabled = true;
                ExportarToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Because it is async void and awaits the export, the finally runs only after Exportacion
        /// returns; cancelling the folder dialog returns early and also reaches the finally.
        /// </summary>
        private async void exportarToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            { 
                ExportarToolStripMenuItem.Enabled = false;
                if (dtComprobantes != null && dtComprobantes.Rows.Count > 0)
                {
                    using (FolderBrowserDialog fd = new FolderBrowserDialog())
                    {
                        if (fd.ShowDialog() == DialogResult.OK && !string.IsNullOrWhiteSpace(fd.SelectedPath))
                        {
                            filePath = fd.SelectedPath;
                        }
                        else return;
                    }

                    // Exportacion catches its own exceptions and reports them as ERROR, so this
                    // catch mostly sees failures from the dialog or from starting the task.
                    await Task.Factory.StartNew(() => Exportacion(dtComprobantes));

                    
                }
                else
                {
                    MessageBox.Show("No existen comprobantes para exportar.", "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

            }
            catch (Exception ex)
            {
                 MessageBox.Show("exportarToolStripMenuItem_Click:"+ ex.Message);
            }
            finally
            {
                ExportarToolStripMenuItem.Enabled = true;
            }
        }

        private void CallBack_GralCallBack(object sender, CLS_BackgroundResponse e)
        {
            try
            {
                // A StepCustom value not listed here is ignored.
                switch (e.Response.StepCustom)
                {
                    case "SHOWSPLASH":
                        LoadingSplash.Show();
                        break;
                    case "PROGRESS":
                        LoadingSplash.SetCaption(e.Response.MssgGral);
                        LoadingSplash.SetDescription(e.Response.MssgDet);
                        break;
                    case "ERROR":
                        MessageBox.Show(string.Format("El proceso termino con errores: {0}", e.Response.MssgError), "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        break;
                    case "FINISHED":
                        LOGrichTextBox.Text += "\n Proceso Finalizado."; //Message the user the process has finished
                        MessageBox.Show("Proceso Finalizado.", "Informacion", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        dtComprobantes = null;
                        // Only FINISHED clears the table and disables export; after ERROR the same
                        // results can be exported again.
                        ExportarToolStripMenuItem.Enabled = false;
                        break;
                    case "HIDESPLASH":
                        LoadingSplash.Hide();
                        break;
                    case "PROGRAMMESSAGE":
                        LOGrichTextBox.Text += e.Response.MssgDet;
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format("CallBack_GralCallBack: {0}", ex.Message), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void Exportacion(DataTable dt)
        { 
            try
            {

                callBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "SHOWSPLASH" });
                // A 1-based counter; with comp = 3, the second row reports "Exportando 2 de 3.".
                int i = 0;
                foreach (DataRow dr in dt.Rows)
                {
                    i++;
                    DataTable dtFolios = new DataTable();
                    // This returns every uuidsat/xmlsat row for the number, including rows whose
                    // xmlsat is empty, and those are filtered below.
                    using (SqlDataAdapter da = new SqlDataAdapter(@"select uuidsat, xmlsat from tempGMSAT where num_doc=@num_doc ", GLOBAL.CONFIG.SystemConnectionString))
                    {
                        da.SelectCommand.Parameters.AddWithValue("@num_doc", dr["num_doc"]);
                        da.Fill(dtFolios);
                    }
                    callBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRESS", IntValue = 100, MssgGral = "Espere...", MssgDet = string.Format("Exportando {0} de {1}.", i, comp) });

                    foreach (DataRow drr in dtFolios.Rows)
                    {
                        // A null column turns into an empty string through ToString, so null and
                        // blank XML both write no file.
                        if (!string.IsNullOrWhiteSpace(drr["xmlsat"].ToString()))
                        {
                            // With filePath "D:\out" the files go to "D:\out\XMLs", and the folder
                            // is created on first use.
                            string dirpath = Path.Combine(filePath, "XMLs");
                            string xml = drr["xmlsat"].ToString(); 

                            if (!Directory.Exists(dirpath))
                            {
                                try
                                {
                                    Directory.CreateDirectory(dirpath);
                                }
                                catch (Exception ex)
                                {
                                    throw ex;
                                }
                            }
                            // The file is named after uuidsat, so a repeated uuidsat, or a num_doc
                            // that appears twice in the search, overwrites the same file.
                            StreamWriter sw = new StreamWriter(Path.Combine(dirpath, string.Format("{0}.xml", drr["uuidsat"].ToString())));
                            sw.Write(xml);
                            sw.Close();
                        }


                    }

                    // Logs the first row's uuidsat; a num_doc whose second query returns no rows
                    // is skipped.
                    if (dtFolios.Rows.Count > 0)
                        callBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "PROGRAMMESSAGE", MssgGral = "Espere...", MssgDet = "\n Exportando " + dtFolios.Rows[0]["uuidsat"].ToString() + " " });

                }


                // Sent only when every row finished without an exception; HIDESPLASH follows in
                // either case.
                callBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "FINISHED" });

            }
            catch (Exception ex)
            {
                // The error text goes in MssgError, which the ERROR case in the handler reads.
                callBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "ERROR", MssgError = ex.Message });
            }
            finally
            {
                callBack.FireEvent(new CLS_BackgroundResponseInfo { StepCustom = "HIDESPLASH" });
            }
        }

    }
}
