// Stand-in for the statistics server (it can't be had here): a small HTTP server on loopback that takes the
// requests of MimeVo (<prefix>pchome/TallyPCHome/<action>) and of the uninstall survey
// (<prefix>survey/TallyPCHome/<action>). Each body is hex text of DES-encrypted JSON, with key and IV as in the
// client's DESEncrypt; the server decrypts it, checks that it is a JSON object with the keys the action needs,
// appends what it received to a file, and answers {"responseCode":"0000"} in the same encoding, or another code
// when the body does not decrypt or parse ("0001") or lacks a needed key ("0002").
// Start: mono StatServer.exe [prefix, default http://127.0.0.1:8088/] [received file, default received.jsonl]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace StatServer
{
    public class Program
    {
        static readonly Dictionary<string, string> Keys = new Dictionary<string, string>
        {
            { "pchome", "12345678" },
            { "survey", "CHANGEME" },
        };

        static readonly Dictionary<string, string[]> NeededKeys = new Dictionary<string, string[]>
        {
            { "saveTallyGalvaFenButtonMsg", new[] { "nhversion", "clicktime", "showtime", "closetime", "notshow", "isclickurl" } },
            { "saveTallyUninstallButtonMsg", new[] { "nhversion", "buttontype", "reasonbuttontype" } },
        };

        readonly HttpListener listener = new HttpListener();
        readonly string receivedFile;

        public Program(string prefix, string receivedFile)
        {
            this.receivedFile = receivedFile;
            listener.Prefixes.Add(prefix);
        }

        static void Main(string[] args)
        {
            var server = new Program(args.Length > 0 ? args[0] : "http://127.0.0.1:8088/", args.Length > 1 ? args[1] : "received.jsonl");
            server.Start();
            Console.WriteLine("listening; Enter ends");
            Console.ReadLine();
            server.Stop();
        }

        public void Start()
        {
            listener.Start();
            listener.BeginGetContext(OnContext, null);
        }

        public void Stop()
        {
            listener.Close();
        }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(ar);
                listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            var segments = context.Request.Url.AbsolutePath.Trim('/').Split('/');
            string key;
            if (context.Request.HttpMethod != "POST" || segments.Length < 3 || !Keys.TryGetValue(segments[segments.Length - 3], out key))
            {
                context.Response.StatusCode = 404;
                context.Response.Close();
                return;
            }
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.ASCII))
            {
                body = reader.ReadToEnd();
            }
            string action = segments[segments.Length - 1];
            string code = Check(action, body, key);
            byte[] answer = Encoding.ASCII.GetBytes(Encrypt(JsonConvert.SerializeObject(new { responseCode = code }), key));
            context.Response.OutputStream.Write(answer, 0, answer.Length);
            context.Response.Close();
        }

        string Check(string action, string body, string key)
        {
            string json;
            Dictionary<string, string> record;
            try
            {
                json = Decrypt(body, key);
                record = JsonConvert.DeserializeObject<Dictionary<string, string>>(json);
            }
            catch (Exception)
            {
                return "0001";
            }
            if (record == null)
            {
                return "0001";
            }
            string[] needed;
            if (NeededKeys.TryGetValue(action, out needed) && needed.Any(k => !record.ContainsKey(k)))
            {
                return "0002";
            }
            lock (this)
            {
                File.AppendAllText(receivedFile, action + " " + JsonConvert.SerializeObject(record) + Environment.NewLine);
            }
            Console.WriteLine(action + " " + JsonConvert.SerializeObject(record));
            return "0000";
        }

        static string Decrypt(string hex, string key)
        {
            hex = hex.Trim();
            byte[] cipher = new byte[hex.Length / 2];
            for (int i = 0; i < cipher.Length; i++)
            {
                cipher[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            byte[] keyBytes = Encoding.ASCII.GetBytes(key);
            using (var des = new DESCryptoServiceProvider())
            using (var reader = new StreamReader(new CryptoStream(new MemoryStream(cipher), des.CreateDecryptor(keyBytes, keyBytes), CryptoStreamMode.Read)))
            {
                return reader.ReadToEnd();
            }
        }

        static string Encrypt(string text, string key)
        {
            byte[] keyBytes = Encoding.ASCII.GetBytes(key);
            var stream = new MemoryStream();
            using (var des = new DESCryptoServiceProvider())
            using (var writer = new StreamWriter(new CryptoStream(stream, des.CreateEncryptor(keyBytes, keyBytes), CryptoStreamMode.Write)))
            {
                writer.WriteLine(text);
            }
            return string.Concat(stream.ToArray().Select(b => b.ToString("X2")));
        }
    }
}
