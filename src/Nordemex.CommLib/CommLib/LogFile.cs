/*
 * Appends text lines to connection_log.txt in the current working directory. Creating an instance
 * deletes any existing file, so each instance starts a fresh log. WriteLine opens the file, moves
 * to its end, writes one line and closes it again, ignoring any I/O error.
 */
using System;
using System.IO;

namespace Nordemex.CommLib
{
    class LogFile
    {
        private String m_strFilePath = "";

        public LogFile()
        {
            m_strFilePath = "connection_log.txt";
            if (File.Exists(m_strFilePath))
            {
                File.Delete(m_strFilePath);
            }
        }
                        
        public void WriteLine(String strLine)
        {
            if (m_strFilePath.Length == 0)
            {
                return;
            }
            try
            {
                Stream s = new FileStream(m_strFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
                s.Position = s.Length;
                StreamWriter sw = new StreamWriter(s);
                sw.WriteLine(strLine);
                sw.Close();
                s.Close();
            }
            catch
            {
            }
        }
    }
}
