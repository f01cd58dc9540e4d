/*
 * Reports an error code and message through one lazily created ApmSimpleLogger instance, setting
 * fixed identity fields before each report.
 */
namespace Plugins.Utils
{
    /// <summary>
    /// APM 错误日志记录器
    /// </summary>
    public class ApmSimpleLogger : ApmBaseLogger
    {
        private static ApmSimpleLogger _instance;

        private ApmSimpleLogger() { }
        public static ApmSimpleLogger instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ApmSimpleLogger();
                }
                return _instance;
            }
        }

        /// <summary>
        /// 头条的错误代码
        /// </summary>
        public static void Error(int _code, string _msg)
        {
            // These shared fields are overwritten on every call: server id 0, uid "0", and the
            // version code in parentheses, so 12 becomes "(12)".
            instance.server_id = 0;
            instance.uid = "0";
            instance.game_version = string.Format("({0})", SDKProxy.instance.getVersionCode());
            instance.ApmError(_code, _msg);
        }
    }
}
