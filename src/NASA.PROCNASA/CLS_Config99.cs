/*
 * Holds the connection strings of one named configuration. The constructor stores the name, and
 * Read fills three of the strings from the element of that name in Config99.xml beside the
 * program. Callers assign the other settable strings themselves.
 */
using System;
using System.IO;
using System.Xml.Linq;

namespace NASA.PROCNASA.Classes
{
    public class CLS_Config99
    {
        public string ProjectName { get; private set; }
        public string SystemConnectionString { get; set; }
        public string EstuderConnectionString { get; set; }
        public string PassConnectionString { get; set; }
        public string CONN_STRING_SIST { get; set; }
        public string CONN_STRING_PASS { get; set; }
        public string CONN_STRING_BOOK { get; set; }
        public string CLAVE_SISTEMA { get; set; }

        public CLS_Config99(string name)
        {
            ProjectName = name;
        }

        /// <summary>
        /// Reads the connection strings of the configuration named ProjectName from Config99.xml,
        /// beside the program.
        /// </summary>
        public void Read()
        {
            // A missing element leaves config null, so the next line throws; a missing attribute
            // only yields a null string.
            XElement config = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config99.xml")).Root.Element(ProjectName);
            SystemConnectionString = (string)config.Attribute("SystemConnectionString");
            EstuderConnectionString = (string)config.Attribute("EstuderConnectionString");
            PassConnectionString = (string)config.Attribute("PassConnectionString");
        }
    }
}
