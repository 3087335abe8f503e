/*
 * Request body for the group search, carrying a product id pid that defaults to null.
 */
namespace telmeren.API.IoT.Portal
{
    public class GroupListRequest
    {
        private string _pid;

        public GroupListRequest()
        {
        }

        public string pid { get { return _pid; } set { _pid = value; } } 
    }
}
