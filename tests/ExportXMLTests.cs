/*
 * xUnit tests that drive the user lookups, SqlHelper and the ExpXML form through their real SQL
 * calls. Each test instance rereads the Nasa section of Config99.xml and copies its pass
 * connection string into CONN_STRING_PASS. Form tests first reset tempGMSAT to three rows with
 * Seed. RunForm then hands the form to one long-lived STA thread and blocks the test until the
 * form closes, rethrowing any failure from the steps. Private members of ExpXML are reached by
 * reflection through Field, so renaming them breaks these tests.
 */
using NASA.PROCNASA;
using NASA.PROCNASA.BackgroundTask;
using NASA.PROCNASA.BusinessLayer;
using NASA.PROCNASA.Classes;
using NASA.PROCNASA.DataAccess;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace ExportXML.Tests
{
    // Runs against the SQL Server stand-in that .ci/run starts, on the shipped Config99.xml.
    public class ExportXMLTests
    {
        /// <summary>
        /// This is 5012 characters, 10024 bytes in UTF-16, so reading it back takes more than one
        /// 4096-byte TDS packet, and B2.xml must still match it exactly.
        /// </summary>
        private static readonly string LongXml = "<cfdi>" + new string('x', 5000) + "</cfdi>";

        /// <summary>
        /// xUnit builds a new instance for every test, so this setup runs again before each one.
        /// </summary>
        public ExportXMLTests()
        {
            // As Program.LoadMainConfiguration does, without its command-line login.
            GLOBAL.CONFIG = new CLS_Config99("Nasa");
            GLOBAL.CONFIG.Read();
            // Read does not set CONN_STRING_PASS, yet CLS_USUARIO queries use it, so it is copied
            // here.
            GLOBAL.CONFIG.CONN_STRING_PASS = GLOBAL.CONFIG.PassConnectionString;
        }

        [Fact]
        public void StartVerifiesTheConfiguredConnection()
        {
            Assert.True(SqlHelper.VerifyDatabaseConnection(GLOBAL.CONFIG.SystemConnectionString));
            // Port 1 on loopback should refuse; Connect Timeout=2 keeps the failed open short, and
            // the helper turns the exception into false.
            Assert.False(SqlHelper.VerifyDatabaseConnection("Data Source=127.0.0.1,1;Connect Timeout=2"));
        }

        [Fact]
        public void LoginLoadsAKnownUserAndRefusesAWrongPassword()
        {
            // Deleting first leaves ana as the only user, so no row left over from other runs can
            // match.
            SqlHelper.ExecuteDatatable("delete from USUARIOS; insert into USUARIOS (usuario, clave, nombre) values (@usuario, @clave, @nombre)", GLOBAL.CONFIG.CONN_STRING_PASS,
                new SqlParameter("@usuario", "ana"), new SqlParameter("@clave", "secreta"), new SqlParameter("@nombre", "Ana Lopez"));

            Assert.True(CLS_USUARIO.ExistUsuario_("ana", "secreta"));
            Assert.Equal("Ana Lopez", CLS_USUARIO.GetUsuaurioByLogin_("ana").Nombre);
            // The same login with another password must find no row.
            Assert.False(CLS_USUARIO.ExistUsuario_("ana", "otra"));
        }

        [Fact]
        public void BuscarCountsTheRowsWithXml()
        {
            Seed();
            RunForm(form =>
            {
                Field<ToolStripMenuItem>(form, "buscarToolStripMenuItem").PerformClick();
                // The expected 2 matches the two seeded rows whose xmlsat is not null.
                Assert.Equal(" se encontraron 2 comprobantes.", Field<RichTextBox>(form, "LOGrichTextBox").Text);
                return Task.CompletedTask;
            });
        }

        [Fact]
        public void ExportarWritesEachXmlNamedAfterItsUuid()
        {
            Seed();
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            RunForm(async form =>
            {
                await Export(form, folder);
                Assert.EndsWith("Proceso Finalizado.", Field<RichTextBox>(form, "LOGrichTextBox").Text);
            });

            // Names are sorted because GetFiles gives no set order; C3, whose XML is null, is
            // expected to produce no file.
            Assert.Equal(new[] { "A1.xml", "B2.xml" }, Directory.GetFiles(Path.Combine(folder, "XMLs")).Select(Path.GetFileName).OrderBy(name => name));
            Assert.Equal(LongXml, File.ReadAllText(Path.Combine(folder, "XMLs", "B2.xml")));
        }

        [Fact]
        public void AFailedExportReportsTheExceptionMessage()
        {
            Seed();
            string error = null;
            RunForm(form =>
            {
                // The handler is attached before Export starts, so it sees the ERROR step when it
                // is raised back on the form thread.
                Field<CLS_BackgroundCallBack>(form, "callBack").GralCallBack += (sender, e) =>
                {
                    if (e.Response.StepCustom == "ERROR")
                        error = e.Response.MssgError;
                };
                // A file where the folder should be: its XMLs subfolder can't be created.
                return Export(form, Path.GetTempFileName());
            });

            // Only that some message arrived is checked, not its text.
            Assert.False(string.IsNullOrEmpty(error));
        }

        private static void Seed()
        {
            // Clearing the table first means each test sees exactly the three rows inserted below.
            SqlHelper.ExecuteDatatable("delete from tempGMSAT", GLOBAL.CONFIG.SystemConnectionString);
            // C3's null goes as DBNull.Value, because SqlClient treats a parameter whose value is
            // null as not supplied.
            foreach (var (numDoc, uuid, xml) in new[] { (1, "A1", "<cfdi/>"), (2, "B2", LongXml), (3, "C3", null) })
                SqlHelper.ExecuteDatatable("insert into tempGMSAT (num_doc, uuidsat, xmlsat) values (@num_doc, @uuidsat, @xmlsat)", GLOBAL.CONFIG.SystemConnectionString,
                    new SqlParameter("@num_doc", numDoc), new SqlParameter("@uuidsat", uuid), new SqlParameter("@xmlsat", (object)xml ?? DBNull.Value));
        }

        // Buscar, then what Exportar does once the folder is chosen.
        private static Task Export(ExpXML form, string folder)
        {
            Field<ToolStripMenuItem>(form, "buscarToolStripMenuItem").PerformClick();
            // The field is set by reflection in place of choosing a folder.
            typeof(ExpXML).GetField("filePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, folder);
            // Exportacion runs on a task off the form thread, and the returned task lets the Shown
            // handler await it while the message loop keeps running.
            return Task.Factory.StartNew(() => form.Exportacion(Field<DataTable>(form, "dtComprobantes")));
        }

        private static T Field<T>(ExpXML form, string name)
        {
            // GetField gives null for an unknown name, so a renamed field shows up here as a
            // NullReferenceException.
            return (T)typeof(ExpXML).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        // Mono's WindowsFormsSynchronizationContext posts to the first thread that used it, so
        // every form runs on this one thread.
        private static readonly BlockingCollection<Action> FormThread = StartFormThread();

        private static BlockingCollection<Action> StartFormThread()
        {
            BlockingCollection<Action> work = new BlockingCollection<Action>();
            Thread thread = new Thread(() =>
            {
                // Actions run one at a time in the order they were added, so forms from different
                // tests never overlap on this thread.
                foreach (Action action in work.GetConsumingEnumerable())
                    action();
            }) { IsBackground = true };
            // The apartment state must be set before Start; IsBackground lets the test process
            // exit while this loop still waits for work.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return work;
        }

        // Runs the steps on the form as Program runs it, closing each message box that it shows.
        private static void RunForm(Func<ExpXML, Task> steps)
        {
            Exception failure = null;
            ManualResetEventSlim finished = new ManualResetEventSlim();
            FormThread.Add(() =>
            {
                ExpXML form = new ExpXML();
                // Every 100 ms this timer closes any modal form then open, so a dialog the steps
                // raise cannot stall the message loop.
                System.Windows.Forms.Timer dismiss = new System.Windows.Forms.Timer { Interval = 100 };
                dismiss.Tick += (sender, e) =>
                {
                    foreach (Form open in Application.OpenForms.Cast<Form>().Where(open => open.Modal).ToList())
                        open.Close();
                };
                // The steps start on Shown, once the loop is running, so their awaits resume on
                // this thread; an exception is stored, and the form closes either way, which ends
                // Application.Run.
                form.Shown += async (sender, e) =>
                {
                    dismiss.Start();
                    try
                    {
                        await steps(form);
                    }
                    catch (Exception ex)
                    {
                        failure = ex;
                    }
                    form.Close();
                };
                Application.Run(form);
                dismiss.Dispose();
                // Setting finished only after Run returns releases the test thread once the form
                // is fully closed, and it also makes values written on this thread visible to the
                // test thread.
                finished.Set();
            });
            finished.Wait();
            // A failure is rethrown on the test thread, wrapped, so xUnit reports assertion
            // failures from inside the steps.
            if (failure != null)
                throw new TargetInvocationException(failure);
        }
    }
}
