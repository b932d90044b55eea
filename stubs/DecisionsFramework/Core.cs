// Stand-in for the DecisionsFramework platform library (no registry serves it): the root types the
// web application calls (logging, the service-client factory, encryption, known types), written from
// the application's calls only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using DecisionsFramework.ServiceLayer.Services.ServiceManagement;
using DecisionsFramework.Utilities.Encryption;
using DecisionsFramework.Utilities.Logging;

namespace DecisionsFramework
{
    public class Log
    {
        public static LogSeverity LoggingLevel = LogSeverity.Error | LogSeverity.Fatal;
        private readonly string category;

        public Log(string category) { this.category = category; }
        public Log(Type type) : this(type == null ? "" : type.FullName) { }

        private void Write(LogSeverity level, System.Exception ex, string format, object[] args)
        {
            if ((LoggingLevel & level) == 0) return;
            string text = format == null ? "" : (args == null || args.Length == 0 ? format : string.Format(format, args));
            Console.Error.WriteLine("{0:u} {1} [{2}] {3}{4}", DateTime.Now, level, category, text, ex == null ? "" : " " + ex);
        }

        public void Debug(string format, params object[] args) { Write(LogSeverity.Debug, null, format, args); }
        public void Info(string format, params object[] args) { Write(LogSeverity.Info, null, format, args); }
        public void Warn(string format, params object[] args) { Write(LogSeverity.Warning, null, format, args); }
        public void Error(string format, params object[] args) { Write(LogSeverity.Error, null, format, args); }
        public void Error(System.Exception ex) { Write(LogSeverity.Error, ex, null, null); }
        public void Error(System.Exception ex, string format, params object[] args) { Write(LogSeverity.Error, ex, format, args); }
        public void Exception(System.Exception ex) { Write(LogSeverity.Error, ex, null, null); }
        public void LogDebug(object source, string format, params object[] args) { Write(LogSeverity.Debug, source as System.Exception, format, args); }
        public void LogInfo(object source, string format, params object[] args) { Write(LogSeverity.Info, source as System.Exception, format, args); }
        public void LogError(object source, string format, params object[] args) { Write(LogSeverity.Error, source as System.Exception, format, args); }
        public void LogError(object source, System.Exception ex) { Write(LogSeverity.Error, ex, null, null); }
        public void LogError(object source, System.Exception ex, string format, params object[] args) { Write(LogSeverity.Error, ex, format, args); }
        public void LogException(object source, System.Exception ex) { Write(LogSeverity.Error, ex, null, null); }
        public void LogErrorFilteredForDuplicates(object source, string format, params object[] args) { Write(LogSeverity.Error, null, format, args); }
        public void LogInitialize(string name) { Write(LogSeverity.Info, null, name, null); }
    }

    public enum FactoryMode { HttpService }

    /// <summary>Where the service clients send their calls: the instance and the service-fetcher URL.</summary>
    public static class ServiceClientFactory
    {
        public static FactoryMode Mode { get; set; }
        public static string InstanceName { get; set; }
        public static string Scheme { get; set; }
        public static string Url { get; private set; }
        public static BindingType BindingType { get; private set; }
        public static bool Initialized { get { return Url != null; } }

        public static void Setup(string url, BindingType bindingType) { Url = url; BindingType = bindingType; }
        public static void Reset() { Url = null; }

        public static ServiceFactoryInstance GetInstance() { return new ServiceFactoryInstance(); }
    }

    public class ServiceFactoryInstance
    {
        public ServiceFetcherClient GetServiceFetcherClient() { return new ServiceFetcherClient(); }
    }

    public enum SymetricalCryptographyTypes { DES, AES }

    /// <summary>Symmetric string encryption with keys the caller hands in (the platform's default key
    /// is this stand-in's own).</summary>
    public class EncryptionHelper
    {
        private static readonly byte[] DefaultKey = Encoding.UTF8.GetBytes("stand-in default key");
        public Encoding Encoding { get; set; }

        public EncryptionHelper() { Encoding = Encoding.UTF8; }
        public EncryptionHelper(EncryptionScheme scheme) : this() { }

        private static SymmetricAlgorithm Create(byte[] key, SymetricalCryptographyTypes type)
        {
            SymmetricAlgorithm alg = type == SymetricalCryptographyTypes.DES ? (SymmetricAlgorithm)DES.Create() : Aes.Create();
            using (var sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(key);
                byte[] k = new byte[alg.KeySize / 8], iv = new byte[alg.BlockSize / 8];
                Array.Copy(hash, k, k.Length);
                Array.Copy(hash, hash.Length - iv.Length, iv, 0, iv.Length);
                alg.Key = k; alg.IV = iv;
            }
            return alg;
        }

        public byte[] EncryptString(byte[] key, string text, SymetricalCryptographyTypes type)
        {
            using (var alg = Create(key, type))
            using (var enc = alg.CreateEncryptor())
            {
                byte[] data = Encoding.GetBytes(text ?? "");
                return enc.TransformFinalBlock(data, 0, data.Length);
            }
        }

        public string DecryptString(byte[] key, byte[] data, SymetricalCryptographyTypes type)
        {
            using (var alg = Create(key, type))
            using (var dec = alg.CreateDecryptor())
                return Encoding.GetString(dec.TransformFinalBlock(data, 0, data.Length));
        }

        public string DefaultDecryptString(byte[] data, SymetricalCryptographyTypes type) { return DecryptString(DefaultKey, data, type); }

        public static byte[] FromHexString(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }
    }

    /// <summary>Keeps the folder the platform loads its known data contract types from.</summary>
    public class DynamicKnownTypes
    {
        private static readonly DynamicKnownTypes instance = new DynamicKnownTypes();
        public string Folder { get; private set; }
        public static DynamicKnownTypes GetInstance() { return instance; }
        public void Initialize(string folder) { Folder = folder; }
    }

    public class BusinessRuleException : System.Exception
    {
        public BusinessRuleException(string message) : base(message) { }
    }
}

namespace DecisionsFramework.Utilities.Logging
{
    [Flags]
    public enum LogSeverity { None = 0, Debug = 1, Info = 2, Warning = 4, Error = 8, Fatal = 16 }

    public static class WindowsLogWriter
    {
        public static bool LogAll;
        public static bool LogErrors;
    }
}

namespace DecisionsFramework.Utilities.Encryption
{
    public enum EncryptionScheme { AESv2 }
}

namespace DecisionsFramework.Utilities
{
    public static class TypeUtilities
    {
        public static Type FindTypeByFullName(string fullName, bool throwIfNotFound)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(fullName, false);
                if (t != null) return t;
            }
            if (throwIfNotFound) throw new TypeLoadException("Type not found: " + fullName);
            return null;
        }

        public static Type[] FindAllPublicTypes(Type baseType)
        {
            var found = new List<Type>();
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try { types = asm.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { types = e.Types; }
                foreach (Type t in types)
                    if (t != null && t.IsPublic && t.IsClass && !t.IsAbstract && baseType.IsAssignableFrom(t)) found.Add(t);
            }
            return found.ToArray();
        }
    }

    public static class DateUtilities
    {
        public static DateTime Now() { return DateTime.Now; }
    }

    public static class StringUtils
    {
        public static string GetBodyInnerHtml(string html)
        {
            if (html == null) return null;
            int start = html.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
            if (start < 0) return html;
            start = html.IndexOf('>', start) + 1;
            int end = html.IndexOf("</body>", start, StringComparison.OrdinalIgnoreCase);
            return end < 0 ? html.Substring(start) : html.Substring(start, end - start);
        }
    }
}

namespace DecisionsFramework.Utilities.Data
{
    public class SyncDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();
        public TValue this[TKey key]
        {
            get { lock (items) return items[key]; }
            set { lock (items) items[key] = value; }
        }
        public void Add(TKey key, TValue value) { lock (items) items.Add(key, value); }
        public bool ContainsKey(TKey key) { lock (items) return items.ContainsKey(key); }
        public ICollection<TKey> Keys { get { lock (items) return new List<TKey>(items.Keys); } }
        public int Count { get { lock (items) return items.Count; } }
    }
}
