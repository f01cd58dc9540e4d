/*
 * Writes an error code and message as one SimpleLogger error line, tagged [APM] and carrying the
 * server_id, uid and game_version fields.
 */
namespace Plugins.Utils
{
    /// <summary>
    /// APM 错误日志的基类：APM服务不可用，报告写入SimpleLogger
    /// </summary>
    public class ApmBaseLogger
    {
        public int server_id;
        public string uid;
        public string game_version;

        public void ApmError(int code, string msg)
        {
            SimpleLogger.instance.Error("[APM] code: {0}, server_id: {1}, uid: {2}, game_version: {3}, msg: {4}",
                code, server_id, uid, game_version, msg);
        }
    }
}
