/*
 * Holds one tree-browser entry that is a path, a report or an instance. Assigning any of the three
 * properties also sets Type to match, so Type reflects whichever property was assigned last.
 */
using WebCore;

namespace WebPortal
{
    public class BrowseEntry
    {
        public enum EntryType
        {
            Unknown,
            Path,
            Report,
            Instance,
        }

        #region Public members

        /// <summary>
        /// Starts as Unknown, the enum's first value, until a property is assigned. Setting one
        /// property does not clear the fields behind the other two.
        /// </summary>
        public EntryType    Type;
        public string       Path
        {
            get { return m_Path; }
            set 
            {
                m_Path = value;
                Type = EntryType.Path;
            }
        }
        public SReport      Report
        {
            get { return m_Report; }
            set 
            {
                m_Report = value;
                Type = EntryType.Report;
            }
        }
        public SInstance    Instance
        {
            get { return m_Instance; }
            set 
            {
                m_Instance  = value;
                Type        = EntryType.Instance;
            }
        }

        #endregion

        #region Private members

        private string	    m_Path      = string.Empty;
        private SReport	    m_Report;
        private SInstance   m_Instance;		

        #endregion
    }
}
