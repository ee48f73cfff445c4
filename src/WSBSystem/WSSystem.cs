/*
 * Provides the process-wide singleton that owns the card database, the event hub, the command
 * object, the display captions, the shared global objects and the current project. Other classes
 * reach these through GetSystem() followed by a getter, as WSCommand does for the event hub.
 * OpenProject is the only code shown here that sets the current project. WriteLog sends
 * timestamped lines to the trace listeners.
 */
using System;
using System.Diagnostics;

using WSBKernel;
using WSBUtility;
using WCSQLDB;

namespace WSBSystem
{
    public class WSSystem
    {
        /// <summary>
        /// Created when the class is first used, before any getter can run.
        /// </summary>
        private static WSSystem m_System = new WSSystem();

        private WSGlobalObj m_GlobalObj = new WSGlobalObj();
        private WSEvent m_Event = new WSEvent();
        private WSCommand m_Command = new WSCommand();
        private WSDisplayCard m_DisplayCard = new WSDisplayCard();
        private WCCardDB m_DB = new WCCardDB();
        /// <summary>
        /// Stays null until OpenProject completes, so GetCurrProject can return null.
        /// </summary>
        private WSProject m_CurrProject = null;

        public WCFieldID SortField = WCFieldID.WCFID_NULL;

        public static WSSystem GetSystem()
        {
            return m_System;
        }

        public WSGlobalObj GetGlobalObj()
        {
            return m_GlobalObj;
        }

        public WSEvent GetEvent()
        {
            return m_Event;
        }

        public WSCommand GetCommand()
        {
            return m_Command;
        }

        public WSDisplayCard GetDisplayCard()
        {
            return m_DisplayCard;
        }

        public WCCardDB GetDB()
        {
            return m_DB;
        }

        public WSProject GetCurrProject()
        {
            return m_CurrProject;
        }

        // creates or opens the project's database and makes it the current project
        public WSProject OpenProject(string dbID)
        {
            // The database opens before the project object is made, so if OpenDB throws, the
            // previous project stays current and no reload is announced.
            m_DB.OpenDB(dbID);
            m_CurrProject = new WSProject(dbID);
            // The reload is sent after m_CurrProject is assigned, so handlers that call
            // GetCurrProject see the new project.
            m_Event.NotifyListViewReload(this);
            return m_CurrProject;
        }

        public void WriteLog(string module, LOG_LEVEL level, string text)
        {
            // The "s" format gives a sortable local timestamp, followed by the level name, the
            // module and the text, separated by spaces.
            Trace.WriteLine(DateTime.Now.ToString("s") + " " + level + " " + module + ": " + text);
        }
    }
}
