/*
 * Represents an open project as its database identifier plus a settings object created along with
 * it.
 */
namespace WSBSystem
{
    public class WSProject
    {
        // names the project's database file
        public string DBID;

        private WSProjectSetting m_ProjectSetting = new WSProjectSetting();

        public WSProject(string dbID)
        {
            DBID = dbID;
        }

        public WSProjectSetting GetProjectSetting()
        {
            return m_ProjectSetting;
        }
    }
}
