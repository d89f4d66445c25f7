using System;
using System.IO;
using System.Linq;
using System.Text;
using DrareNo;
using SoapServers;
using Xunit;
using static Soap.Tests.Helpers;

namespace Soap.Tests
{
    public class CmisTests : IDisposable
    {
        private readonly CmisServer _server = new CmisServer();
        private readonly CmisServer.Repository _repository;

        public CmisTests()
        {
            _server.AddUser("scanner", "secret");
            _repository = _server.AddRepository("main", "Main repository");
            _repository.AddType("inv:invoice", "Invoice", "cmis:document", "inv:number:Number:integer:required", "inv:customer:Customer:string");
            _repository.AddType("inv:folder", "Invoice folder", "cmis:folder");
        }

        public void Dispose() => _server.Dispose();

        private DrareNo.Api.Config Connect(string password = "secret")
        {
            var config = Browse("drareno.CMIS.dll");
            config.SetParameter("server", _server.BaseUrl + "cmis");
            config.SetParameter("username", "scanner");
            config.SetParameter("password", password);
            config.SetParameter("encoding", "Text");
            config.SetParameter("database", "main");
            return config;
        }

        [Fact]
        public void BrowsesRepositoryTypesAndFields()
        {
            var config = Connect();
            Assert.True(config.Connect(), config.GetLastError().Message);
            Assert.Equal("Main repository", Assert.Single(config.GetDatabases()).Name);
            Assert.Equal(new[] { "cmis:document", "cmis:folder" }, config.GetObjectTypes("0").Select(t => t.Id).OrderBy(i => i));
            Assert.Equal(new[] { "cmis:document", "inv:invoice" }, config.GetObjectClasses("cmis:document").Select(c => c.Id));
            var fields = config.GetIndexFields("inv:invoice");
            // Read-only and id properties are not offered.
            Assert.Equal(new[] { "cmis:name", "inv:number", "inv:customer" }, fields.Select(f => f.Id));
            Assert.True(fields[1].Required);
            Assert.Equal("Integer", fields[1].Type);
        }
    }
}
