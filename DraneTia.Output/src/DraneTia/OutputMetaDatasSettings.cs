/*
 * Keeps eleven document metadata strings and persists them as child elements of one XML element,
 * each value wrapped in CDATA. Unset values are held as null internally but appear as empty
 * strings through the properties, and Write skips any value that is null or empty. Read walks the
 * children of the matching element and routes each one through SetOption. Copy builds on that
 * round trip, while Clone copies the fields directly.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace DraneTia
{
  public class OutputMetaDatasSettings : ICloneable, INotifyPropertyChanged
  {
    private const string Name = "OutputMetaDatasSettings";

    /// <summary>
    /// Every field starts null, which the getters present as an empty string.
    /// </summary>
    public OutputMetaDatasSettings()
    {
      title = null;
      author = null;
      subject = null;
      keywords = null;
      creator = null;
      producer = null;
      company = null;
      manager = null;
      category = null;
      comment = null;
      description = null;
    }

    /// <summary>
    /// Each property below returns "" for a null field and raises PropertyChanged on set, while the
    /// field itself keeps null distinct from "".
    /// </summary>
    private string title;
    public string Title
    {
      get { return (title ?? ""); }
      set
      {
        title = value;
        OnPropertyChanged("Title");
      }
    }

    private string author;
    public string Author
    {
      get { return (author ?? ""); }
      set
      {
        author = value;
        OnPropertyChanged("Author");
      }
    }

    private string subject;
    public string Subject
    {
      get { return (subject ?? ""); }
      set
      {
        subject = value;
        OnPropertyChanged("Subject");
      }
    }

    private string keywords;
    public string Keywords
    {
      get { return (keywords ?? ""); }
      set
      {
        keywords = value;
        OnPropertyChanged("Keywords");
      }
    }

    private string creator;
    public string Creator
    {
      get { return (creator ?? ""); }
      set
      {
        creator = value;
        OnPropertyChanged("Creator");
      }
    }

    private string producer;
    public string Producer
    {
      get { return (producer ?? ""); }
      set
      {
        producer = value;
        OnPropertyChanged("Producer");
      }
    }

    private string company;
    public string Company
    {
      get { return (company ?? ""); }
      set
      {
        company = value;
        OnPropertyChanged("Company");
      }
    }

    private string manager;
    public string Manager
    {
      get { return (manager ?? ""); }
      set
      {
        manager = value;
        OnPropertyChanged("Manager");
      }
    }

    private string category;
    public string Category
    {
      get { return (category ?? ""); }
      set
      {
        category = value;
        OnPropertyChanged("Category");
      }
    }

    private string comment;
    public string Comment
    {
      get { return (comment ?? ""); }
      set
      {
        comment = value;
        OnPropertyChanged("Comment");
      }
    }

    private string description;
    public string Description
    {
      get { return (description ?? ""); }
      set
      {
        description = value;
        OnPropertyChanged("Description");
      }
    }

    /// <summary>
    /// Writes the value as the CDATA content of a child element, so characters such as &lt; and
    /// &amp; need no escaping.
    /// </summary>
    private void WriteCData(XmlWriter xml, string name, string value)
    {
      xml.WriteStartElement(name);
      xml.WriteCData(value);
      xml.WriteEndElement();
    }

    /// <summary>
    /// The child order is fixed here, but Read accepts children in any order.
    /// </summary>
    public void Write(XmlWriter xml)
    {
      xml.WriteStartElement(Name);

      // Null and empty values produce no child, so with nothing set the result is a bare element.
      if (!string.IsNullOrEmpty(title))
      {
        WriteCData(xml, "title", title);
      }
      if (!string.IsNullOrEmpty(author))
      {
        WriteCData(xml, "author", author);
      }
      if (!string.IsNullOrEmpty(subject))
      {
        WriteCData(xml, "subject", subject);
      }
      if (!string.IsNullOrEmpty(keywords))
      {
        WriteCData(xml, "keywords", keywords);
      }
      if (!string.IsNullOrEmpty(creator))
      {
        WriteCData(xml, "creator", creator);
      }
      if (!string.IsNullOrEmpty(producer))
      {
        WriteCData(xml, "producer", producer);
      }
      if (!string.IsNullOrEmpty(company))
      {
        WriteCData(xml, "company", company);
      }
      if (!string.IsNullOrEmpty(manager))
      {
        WriteCData(xml, "manager", manager);
      }
      if (!string.IsNullOrEmpty(category))
      {
        WriteCData(xml, "category", category);
      }
      if (!string.IsNullOrEmpty(comment))
      {
        WriteCData(xml, "comment", comment);
      }
      if (!string.IsNullOrEmpty(description))
      {
        WriteCData(xml, "description", description);
      }

      xml.WriteEndElement();
    }

    /// <summary>
    /// Matches names case-insensitively and assigns the field directly, so no PropertyChanged is
    /// raised. It returns false for a name matching none of the eleven, and Read ignores that
    /// result.
    /// </summary>
    public bool SetOption(string name, string value)
    {
      if (name.Equals("title", StringComparison.InvariantCultureIgnoreCase))
      {
        title = value;
      }
      else if (name.Equals("author", StringComparison.InvariantCultureIgnoreCase))
      {
        author = value;
      }
      else if (name.Equals("subject", StringComparison.InvariantCultureIgnoreCase))
      {
        subject = value;
      }
      else if (name.Equals("keywords", StringComparison.InvariantCultureIgnoreCase))
      {
        keywords = value;
      }
      else if (name.Equals("creator", StringComparison.InvariantCultureIgnoreCase))
      {
        creator = value;
      }
      else if (name.Equals("producer", StringComparison.InvariantCultureIgnoreCase))
      {
        producer = value;
      }
      else if (name.Equals("company", StringComparison.InvariantCultureIgnoreCase))
      {
        company = value;
      }
      else if (name.Equals("manager", StringComparison.InvariantCultureIgnoreCase))
      {
        manager = value;
      }
      else if (name.Equals("category", StringComparison.InvariantCultureIgnoreCase))
      {
        category = value;
      }
      else if (name.Equals("comment", StringComparison.InvariantCultureIgnoreCase))
      {
        comment = value;
      }
      else if (name.Equals("description", StringComparison.InvariantCultureIgnoreCase))
      {
        description = value;
      }
      else
      {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Skips leading non-element nodes, then reads only if the first element found is named
    /// OutputMetaDatasSettings in any letter case; otherwise it returns without changes.
    /// </summary>
    public void Read(XmlReader xml)
    {
      while (!xml.EOF && xml.NodeType != XmlNodeType.Element)
      {
        xml.Read();
      }

      if (xml.NodeType == XmlNodeType.Element
        && String.Equals(xml.Name, Name, StringComparison.InvariantCultureIgnoreCase))
      {
        // Children sit deeper than start. Reaching the end tag at the start depth, or EOF after an
        // empty element, ends the loop.
        var start = xml.Depth;

        xml.Read();
        while (!xml.EOF && xml.Depth > start)
        {
          if (xml.NodeType == XmlNodeType.Element)
          {
            // ReadElementContentAsString returns the child's text, CDATA included, and moves the
            // reader past the child, so this branch needs no extra Read.
            SetOption(xml.Name, xml.ReadElementContentAsString());
          }
          else
          {
            xml.Read();
          }
        }
      }
    }

    /// <summary>
    /// Round-trips other through an XML string with no wrapper. Absent children are simply not set,
    /// so a field that is empty in other keeps this instance's current value.
    /// </summary>
    public void Copy(OutputMetaDatasSettings other)
    {
      var s = new System.Text.StringBuilder(1024);
      using (var xw = XmlWriter.Create(s))
      {
        other.Write(xw);
        xw.Close();
      }
      using (var xr = XmlReader.Create(new System.IO.StringReader(s.ToString())))
      {
        // Moves past any XML declaration, leaving the reader on the settings element itself.
        xr.MoveToContent();
        Read(xr);
        xr.Close();
      }
    }

    /// <summary>
    /// Copies the raw fields rather than the properties, so null and "" stay distinct in the clone.
    /// </summary>
    public object Clone()
    {
      return new OutputMetaDatasSettings
      {
        Title = title,
        Author = author,
        Subject = subject,
        Keywords = keywords,
        Creator = creator,
        Producer = producer,
        Company = company,
        Manager = manager,
        Category = category,
        Comment = comment,
        Description = description,
      };
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged(string propertyName)
    {
      var handler = PropertyChanged;
      if (handler != null)
        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    protected void OnAllPropertyChanged()
    {
      OnPropertyChanged(null);
    }
  }
}
