// Starts one of the SOAP stand-ins from the command line: SoapServers <service> [port].
using System;

namespace SoapServers
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = args.Length > 1 ? int.Parse(args[1]) : 0;
            SoapServer server;
            switch (args.Length > 0 ? args[0].ToLowerInvariant() : "")
            {
                case "easydocuments":
                    var documents = new DocumentsServer(port);
                    documents.AddUser("demo", "scanner", "secret");
                    documents.AddFileType("Invoice", "number:Number:string", "date:Date:date");
                    server = documents;
                    break;
                case "actanova":
                    var scan = new ScanProcessServer(port);
                    scan.AddUser("scanner", "secret", "post:Post office", "finance:Finance");
                    server = scan;
                    break;
                case "cmis":
                    var cmis = new CmisServer(port);
                    cmis.AddUser("scanner", "secret");
                    cmis.AddRepository("main", "Main repository").AddType("inv:invoice", "Invoice", "cmis:document", "inv:number:Number:integer:required", "inv:customer:Customer:string");
                    server = cmis;
                    break;
                case "contentserver":
                    var cs = new ContentServer(port);
                    cs.AddUser("scanner", "secret");
                    var invoice = cs.AddCategory("Invoice", "Number:Integer:required", "Customer:String", "Status:String:open|paid");
                    cs.AddFolder(cs.EnterpriseId, "Invoices", invoice.Id);
                    server = cs;
                    break;
                default:
                    Console.Error.WriteLine("usage: SoapServers easydocuments|actanova|cmis|contentserver [port]");
                    return 2;
            }
            // The server runs until a line, or the end of input, is read from standard input.
            Console.WriteLine(server.BaseUrl);
            Console.ReadLine();
            server.Dispose();
            return 0;
        }
    }
}
