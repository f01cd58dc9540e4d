/*
 * Writes objects to files with BinaryFormatter and reads them back from byte arrays, logging
 * failures instead of throwing. Deserialization resolves type names through UBinder, which looks
 * them up only in the executing assembly.
 */
using System;
using System.IO;
using System.Reflection;


namespace Plugins.XG
{
    using Plugins.Utils;


    /// <summary>
    /// 序列化工具类
    /// </summary>
    public class SerializerUtils
    {
        /// <summary>
        /// Returns the deserialized object, or null after logging the exception when reading fails.
        /// </summary>
        public static object binaryDerialize(byte[] bytes) {
            try {
                MemoryStream stream = new MemoryStream(bytes);
                System.Runtime.Serialization.Formatters.Binary.BinaryFormatter fmt = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                fmt.Binder = new UBinder();
                object obj = fmt.Deserialize(stream);
                stream.Close();
                stream.Dispose();
                return obj;
            } catch (Exception e) {
                SimpleLogger.instance.Error("-binaryDeserialize() 基于二进制反序列化失败:{0}", e.ToString());
            }
            return null;
        }

        /// <summary>
        /// 序列化对象
        /// </summary>
        /// <param name="obj">指定要序列化的对象</param>
        /// <param name="savePath">序列化后对象的保存路径</param>
        public static void Serialize(object obj, string savePath) {
            // A null object is logged and nothing is written, so no file is created.
            if (obj == null) {
                SimpleLogger.instance.Error("空对象不可进行序列化，指定的保存路径为：{0}", savePath);
                return;
            }
            try {
                // FileMode.Create overwrites any existing file at savePath, and the using block
                // closes the stream before the success message is logged.
                using (FileStream fs = new FileStream(savePath, FileMode.Create)) {
                    System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                    formatter.Serialize(fs, obj);
                }

                SimpleLogger.instance.Info("序列化对象成功，保存路径：{0}", savePath);
            } catch (Exception ex) {
                SimpleLogger.instance.Error("序列化对象失败，指定的保存路径为：{0}；错误信息：{1}", savePath, ex.Message);
            }
        }
    }

    public class UBinder : System.Runtime.Serialization.SerializationBinder {
        public override Type BindToType(string assemblyName, string typeName) {
            // The assembly name is ignored; Assembly.GetType returns null when the type is not in
            // the executing assembly.
            return Assembly.GetExecutingAssembly().GetType(typeName);
        }
    }
}
