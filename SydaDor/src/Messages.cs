using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using System.Linq;
using System.ServiceModel;
using IPSxCore;

namespace SydaDor
{
    /// <summary>MTOM upload of one file into the repository: the relative path and the content.</summary>
    [MessageContract]
    public class UploadData : IDisposable
    {
        [MessageHeader(MustUnderstand = true)] public Guid token;
        [MessageHeader(MustUnderstand = true)] public string path;
        [MessageBodyMember(Order = 1)] public Stream stream;

        public UploadData()
        {
        }

        public UploadData(Guid token, string path, Stream stream)
        {
            this.token = token;
            this.path = path;
            this.stream = stream;
        }

        public void Dispose()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }
    }

    /// <summary>MTOM download request: the repository-relative path of the file.</summary>
    [MessageContract]
    public class DownloadParameters
    {
        [MessageHeader(MustUnderstand = true)] public Guid token;
        [MessageBodyMember(Order = 1)] public string path;

        public DownloadParameters()
        {
        }

        public DownloadParameters(Guid token, string path)
        {
            this.token = token;
            this.path = path;
        }
    }

    /// <summary>MTOM download answer: the file content and its length.</summary>
    [MessageContract]
    public class DownloadData : IDisposable
    {
        [MessageHeader(MustUnderstand = true)] public long size;
        [MessageBodyMember(Order = 1)] public Stream stream;

        public void Dispose()
        {
            if (stream != null)
            {
                stream.Close();
                stream = null;
            }
        }
    }

    /// <summary>
    /// The content of a ".lock" file of the repository (or its row in the locks table): either one
    /// owner (exclusive lock) or the users sharing the item. Users are named by their token.
    /// File format: the owner's id on the first line (empty when not owned), then one sharer a line.
    /// </summary>
    public class LockData
    {
        public Guid Owner { get; private set; } = Guid.Empty;

        public List<Guid> Shared { get; } = new List<Guid>();

        public bool IsOwned => Owner != Guid.Empty;

        /// <summary>Still holds the item: owned, or shared by someone.</summary>
        public bool IsOk => IsOwned || Shared.Count > 0;

        public bool IsOwnedBy(Guid token) => Owner == token;

        /// <summary>Nobody else shares the item (nobody at all, or only token).</summary>
        public bool IsSharedOnlyBy(Guid token) => Shared.All(s => s == token);

        public void SetMine(Guid token)
        {
            Owner = token;
            Shared.Clear();
        }

        public void Share(Guid token)
        {
            if (!Shared.Contains(token))
                Shared.Add(token);
        }

        public void UnShare(Guid token)
        {
            Shared.Remove(token);
        }

        /// <summary>Reads the lock at path; false when there is none.</summary>
        public bool Read(string path, ProjectManager config)
        {
            Owner = Guid.Empty;
            Shared.Clear();
            string[] lines;
            if (config != null && config.UseDb)
            {
                using (var connection = new OdbcConnection(config.ConnectionString))
                {
                    connection.Open();
                    var command = connection.CreateCommand();
                    command.CommandText = "select data from locks where guid=?";
                    command.Parameters.Add("@guid", OdbcType.Char, 36).Value = Path.GetFileNameWithoutExtension(path);
                    var data = command.ExecuteScalar() as string;
                    if (data == null)
                        return false;
                    lines = data.Split('|');
                }
            }
            else
            {
                if (!File.Exists(path))
                    return false;
                lines = File.ReadAllLines(path);
            }
            Guid g;
            if (lines.Length > 0 && Guid.TryParse(lines[0], out g))
                Owner = g;
            foreach (var line in lines.Skip(1))
            {
                if (Guid.TryParse(line, out g))
                    Share(g);
            }
            return true;
        }

        /// <summary>Writes the lock at path; false when it could not be written.</summary>
        public bool Write(string path, ProjectManager config)
        {
            var lines = new List<string> { IsOwned ? Owner.ToString() : string.Empty };
            lines.AddRange(Shared.Select(s => s.ToString()));
            try
            {
                if (config != null && config.UseDb)
                {
                    using (var connection = new OdbcConnection(config.ConnectionString))
                    {
                        connection.Open();
                        var command = connection.CreateCommand();
                        command.CommandText = "delete from locks where guid=?";
                        command.Parameters.Add("@guid", OdbcType.Char, 36).Value = Path.GetFileNameWithoutExtension(path);
                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        command.CommandText = "insert into locks(guid, data) values(?, ?)";
                        command.Parameters.Add("@guid", OdbcType.Char, 36).Value = Path.GetFileNameWithoutExtension(path);
                        command.Parameters.Add("@data", OdbcType.VarChar, 4000).Value = string.Join("|", lines);
                        command.ExecuteNonQuery();
                    }
                }
                else
                {
                    FileIO.PrepareWrite(path, CopyFlags.CreatePath | CopyFlags.Overwrite, 0);
                    File.WriteAllLines(path, lines);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.TraceException(ex);
                return false;
            }
        }
    }
}
