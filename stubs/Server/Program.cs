// Stand-in for the app's outside servers (licence check, bonus-code check, asset-bundle host),
// listening on 127.0.0.1 only. The engine stand-in reaches it through UNITY_WEB_BASE.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Server;

public static class Program
{
    private const string BundlePrefix = "/apps/viewer/abs/";

    public static void Main(string[] args)
    {
        string port = args.Length > 0 ? args[0] : "8765";
        string root = Path.Combine(AppContext.BaseDirectory, "abs");
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Console.WriteLine("server stand-in on http://127.0.0.1:" + port + "/");

        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            int status = 404;
            byte[] body = new byte[0];

            if (path == "/v0/check" && request.HttpMethod == "POST")
            {
                // 購入の確認はここではできないため、常に拒否する
                status = 400;
            }
            else if (path == "/cereal/api_cereal_check2.php")
            {
                // 特典コードはコンテンツを解放するため、常に「間違ったコード」と答える
                status = 200;
                body = Encoding.UTF8.GetBytes("0");
            }
            else if (path.StartsWith(BundlePrefix))
            {
                // <title>/<version>/<platform>/<bundle name> のうちバンドル名だけでファイルを探す
                string[] parts = path.Substring(BundlePrefix.Length).Split('/', 4);
                string file = parts.Length == 4 ? Path.Combine(root, parts[3]) : null;
                if (file != null && !parts[3].Contains("..") && File.Exists(file))
                {
                    status = 200;
                    body = File.ReadAllBytes(file);
                }
            }

            Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + status);
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentLength64 = body.Length;
                if (request.HttpMethod != "HEAD")
                {
                    context.Response.OutputStream.Write(body, 0, body.Length);
                }
                context.Response.Close();
            }
            catch (Exception e)
            {
                // 接続が先に閉じられた場合など: 次の要求を待つ
                Console.WriteLine(e.Message);
            }
        }
    }
}
