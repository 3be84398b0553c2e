// Stand-in for the admin and directory web services of the server side, which is not part of this
// project. It listens on localhost port 8000, routes on the method name at the end of the path,
// answers the two calls that CDbCmd makes and prints each request it serves.
using System;
using System.Net;
using System.Text;

namespace WebServices
{
    class Program
    {
        static void Main(string[] args)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:8000/");
            listener.Start();
            Console.WriteLine("Services web à l'écoute sur http://localhost:8000/");
            while (true)
            {
                var context = listener.GetContext();
                var request = context.Request;
                var message = "";
                context.Response.StatusCode = 200;
                switch (request.Url.Segments[request.Url.Segments.Length - 1])
                {
                    case "SELDAREX_GetVersion":
                        break;
                    case "SELDAREX_IndexDirectory":
                        if (string.IsNullOrEmpty(request.QueryString["guidDirectory"]))
                        {
                            context.Response.StatusCode = 400;
                            message = "Le paramètre guidDirectory est vide.";
                        }
                        break;
                    default:
                        context.Response.StatusCode = 404;
                        message = "Méthode inconnue.";
                        break;
                }
                Console.WriteLine("{0} {1} : {2}", request.HttpMethod, request.Url.PathAndQuery, context.Response.StatusCode);
                var body = Encoding.UTF8.GetBytes(message);
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }
    }
}
