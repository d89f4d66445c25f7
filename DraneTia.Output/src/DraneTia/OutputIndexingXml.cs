/*
 * Collects the documents passing through the plugin and writes their index fields as one table, to
 * an XML, CSV or XLSX file. Begin creates a Context, Run calls Add for each image, and End calls
 * Flush to write whatever is still held. Add decides when a file is due: at a document's last
 * image or when a new document arrives in per-document mode, or when the batch changes in
 * per-batch mode. Flush turns the held documents into field names and aligned rows and hands them
 * to IndexFile.Write, which picks the writer by format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using IPSxCore;

namespace DraneTia
{
  /// <summary>
  /// Writes the index fields of the documents into an XML, CSV or XLSX file: one file per document,
  /// or one per batch with a row for each document.
  /// </summary>
  internal class OutputIndexingXml : Plugin
  {
    public override PluginFactory Factory => OutputIndexingXmlFactory.Instance;

    public override IPluginContext Begin(Settings settings)
    {
      return new Context(settings);
    }

    public override void Run(IPluginContext context)
    {
      ((Context)context).Add();
    }

    public override void End(IPluginContext context)
    {
      ((Context)context).Flush();
    }

    private class Context : IPluginContext
    {
      /// <summary>
      /// Documents held for the next file, in arrival order; each Flush empties it.
      /// </summary>
      private readonly List<Folder> _documents = new List<Folder>();
      /// <summary>
      /// Batch of the held documents, which Add compares against to notice a batch change when one
      /// file per batch is written.
      /// </summary>
      private Batch _batch;

      public Context(Settings settings) : base(settings)
      {
      }

      private OutputIndexingXmlSettings IndexSettings => (OutputIndexingXmlSettings)Settings;

      /// <summary>
      /// Notes the current document; the file is written at the document's last image (per
      /// batch, when the batch is left), and at the end.
      /// </summary>
      public void Add()
      {
        var document = Stream.Global.Document;
        if (document == null)
          return;

        // Add runs once per image, so a document is taken only on its first image; its later
        // images only reach the last-image check below.
        if (!_documents.Contains(document))
        {
          // Per batch, a file is written when a document from another batch arrives, but not for
          // the very first document, where _batch is still null; per document, any held document
          // is written before the new one is taken.
          if (IndexSettings.OneFilePerBatch ? _batch != null && _batch != Stream.Global.Batch : _documents.Count > 0)
            Flush();

          _batch = Stream.Global.Batch;
          _documents.Add(document);
        }

        // Per document, the file is written at the document's last image; when ImageTotalCount is
        // 0 this step is skipped, and the document is written by the next document's arrival or by
        // End.
        if (!IndexSettings.OneFilePerBatch && Stream.Global.ImageTotalCount > 0 && Stream.IsLastImage())
          Flush();
      }

      public void Flush()
      {
        if (_documents.Count == 0)
          return;

        // Column names are the union of all held documents' field names, in order of first
        // appearance; a document whose Fields is null adds none.
        var names = new List<string>();
        foreach (var document in _documents)
          foreach (var field in document.Fields ?? new FieldCollection())
            if (!names.Contains(field.Name))
              names.Add(field.Name);

        // One row per document, aligned to names: a field the document lacks gives an empty
        // string, and a repeated name takes the first match. Example: A with Name, Date and B with
        // Date, Amount give names Name, Date, Amount and rows [a, d, ""] and ["", d2, m].
        var rows = _documents.Select(d => (IList<string>)names.Select(n => d.Fields?.FirstOrDefault(f => f.Name == n)?.ValueAsString ?? string.Empty).ToList()).ToList();
        // The file is named after the batch in per-batch mode; otherwise it is named after the
        // first held document, which in per-document mode is the only one.
        var owner = IndexSettings.OneFilePerBatch && _batch != null ? (Folder)_batch : _documents[0];
        // A set External is used as the whole path; otherwise the owner's Guid plus the format's
        // extension is placed in the Output folder, or in the current directory when Output is
        // null.
        var path = string.IsNullOrEmpty(IndexSettings.External)
          ? Path.Combine(IndexSettings.Output ?? string.Empty, owner.Guid + IndexFile.GetExtension(IndexSettings.Format))
          : IndexSettings.External;

        IndexFile.Write(path, IndexSettings.Format, IndexSettings.Delimiter, owner.Name, names, rows);
        Stream.Global.AddOutputDocument(path);
        _documents.Clear();
      }
    }
  }

  /// <summary>
  /// The index file itself: field names and a row of values for each document.
  /// </summary>
  public static class IndexFile
  {
    /// <summary>
    /// Only the exact upper-case names CSV and XLSX get their own extensions; any other format,
    /// null included, gets .xml, matching the default branch of Write.
    /// </summary>
    public static string GetExtension(string format)
    {
      switch (format)
      {
        case "CSV":
          return ".csv";
        case "XLSX":
          return ".xlsx";
      }
      return ".xml";
    }

    public static void Write(string path, string format, string delimiter, string name, IList<string> fields, IList<IList<string>> rows)
    {
      var directory = Path.GetDirectoryName(path);
      if (!string.IsNullOrEmpty(directory))
        Directory.CreateDirectory(directory);

      switch (format)
      {
        case "CSV":
          // An empty or null delimiter falls back to a semicolon, so Quote never tests a value for
          // an empty delimiter.
          WriteCsv(path, string.IsNullOrEmpty(delimiter) ? ";" : delimiter, fields, rows);
          break;
        case "XLSX":
          WriteXlsx(path, name, fields, rows);
          break;
        default:
          WriteXml(path, name, fields, rows);
          break;
      }
    }

    private static void WriteXml(string path, string name, IList<string> fields, IList<IList<string>> rows)
    {
      // Indented UTF-8 without a byte order mark, with Indexing/Document/Field elements.
      using (var xml = XmlWriter.Create(path, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
      {
        xml.WriteStartElement("Indexing");
        xml.WriteAttributeString("name", name ?? string.Empty);
        foreach (var row in rows)
        {
          xml.WriteStartElement("Document");
          // When called from Flush, each row has exactly fields.Count values, because every row is
          // built from the same names list.
          for (var i = 0; i < fields.Count; i++)
          {
            xml.WriteStartElement("Field");
            xml.WriteAttributeString("name", fields[i]);
            xml.WriteString(row[i]);
            xml.WriteEndElement();
          }
          xml.WriteEndElement();
        }
        xml.WriteEndElement();
      }
    }

    private static string Quote(string value, string delimiter)
    {
      // A value is quoted when it holds the delimiter, a quote or a line break, and inner quotes
      // are doubled: a"b becomes "a""b". Plain values stay bare.
      if (value.Contains(delimiter) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
        return "\"" + value.Replace("\"", "\"\"") + "\"";
      return value;
    }

    private static void WriteCsv(string path, string delimiter, IList<string> fields, IList<IList<string>> rows)
    {
      var text = new StringBuilder();
      text.AppendLine(string.Join(delimiter, fields.Select(f => Quote(f, delimiter))));
      foreach (var row in rows)
        text.AppendLine(string.Join(delimiter, row.Select(v => Quote(v, delimiter))));
      // With Encoding.UTF8, File.WriteAllText starts the file with a byte order mark.
      File.WriteAllText(path, text.ToString(), Encoding.UTF8);
    }

    private static void WriteXlsx(string path, string name, IList<string> fields, IList<IList<string>> rows)
    {
      using (var workbook = new ClosedXML.Excel.XLWorkbook())
      {
        // Excel sheet names may not hold []*?/\: or exceed 31 characters, so those characters are
        // stripped and the rest is cut to 31; a null or empty name gives a sheet named Indexing.
        var sheet = workbook.Worksheets.Add(string.IsNullOrEmpty(name) ? "Indexing" : new string(name.Where(c => "[]*?/\\:".IndexOf(c) < 0).Take(31).ToArray()));
        // Cells are 1-based: row 1 holds the field names, and document r goes to row r + 2.
        for (var i = 0; i < fields.Count; i++)
          sheet.Cell(1, i + 1).Value = fields[i];
        for (var r = 0; r < rows.Count; r++)
          for (var i = 0; i < fields.Count; i++)
            sheet.Cell(r + 2, i + 1).Value = rows[r][i];
        workbook.SaveAs(path);
      }
    }
  }
}
