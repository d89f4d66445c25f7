/*
 * Holds the WorkSite connector's configuration model: the connection and rule attribute names, the
 * rule settings, rule sets and the connection. Rule, RuleSet and Connection each read and write
 * their settings as string attributes by label, matched ignoring case. A Rule turns each label
 * into a typed property and back, so a saved value reads back as it was set. Each RuleSet carries
 * a Context whose CurrentNode the wrapper's rules move as they run. Connection keeps its values
 * decrypted in memory and forwards each one to the Wrapper it creates.
 */
using System;
using System.Collections.Generic;
using DrareNo.Base;

namespace DrareNo.WorkSite
{
  /// <summary>
  /// Configuration for the WorkSite connector: server, user and database of the connection, and
  /// per rule the object to create (Tab, Folder or a document), its class, where it goes (a path
  /// id or a workspace search), its name and description expressions and the overwrite mode.
  /// </summary>
  internal class Config : ConfigBase
  {
    private static readonly List<string> ConnectionAttrs = new List<string> { "server", "username", "password", "database" };
    private static readonly List<string> RuleAttrs = new List<string>
    {
      "type", "class", "location", "path", "name", "description", "overwrite", "searchfor1", "searchfor2"
    };

    /// <summary>
    /// The two label lists given to the base are the same labels that Rule.GetAttribute and
    /// SetAttribute switch on.
    /// </summary>
    public Config() : base("WorkSite", "WorkSite", ConnectionAttrs, RuleAttrs)
    {
    }

    protected override ConnectionBase CreateConnection(ConfigBase config)
    {
      return new Connection((Config)config);
    }

    /// <summary>
    /// One criterion of the workspace search: a workspace profile field (by caption) and the
    /// expression of its value. Written as "Caption=expression".
    /// </summary>
    public class SearchItem
    {
      public string Name { get; set; }
      public string Value { get; set; }

      public override string ToString() => $"{Name}={Value}";
    }

    public class Rule : RuleBase
    {
      internal string ObjectType { get; set; }
      internal string ObjectClass { get; set; }
      /// <summary>"path" (the Path id), "search" (Searchfor), or null to keep the current node.</summary>
      internal string Location { get; set; }
      internal string Path { get; set; }
      internal string Name { get; set; }
      internal string Description { get; set; }
      internal OverWrite Overwrite { get; set; }
      /// <summary>
      /// The list always holds exactly two items; the copy constructor and SearchForWorkspace both
      /// index 0 and 1 and rely on that count.
      /// </summary>
      internal List<SearchItem> Searchfor { get; } = new List<SearchItem> { new SearchItem(), new SearchItem() };

      public Rule(ConfigBase config) : base(config)
      {
        // New rules default to documents with overwrite No, so a rule without a type attribute
        // files documents.
        ObjectType = "Document";
        Overwrite = OverWrite.No;
      }

      public Rule(Rule rule) : base(rule)
      {
        ObjectType = rule.ObjectType;
        ObjectClass = rule.ObjectClass;
        Location = rule.Location;
        Path = rule.Path;
        Name = rule.Name;
        Description = rule.Description;
        Overwrite = rule.Overwrite;
        // Each SearchItem is copied into a new object, so editing a copied rule's criteria leaves
        // the source rule unchanged.
        for (var i = 0; i < Searchfor.Count; i++)
          Searchfor[i] = new SearchItem { Name = rule.Searchfor[i].Name, Value = rule.Searchfor[i].Value };
      }

      protected override string GetAttribute(string label)
      {
        switch (label.ToLowerInvariant())
        {
          case "type": return ObjectType;
          case "class": return ObjectClass;
          case "location": return Location;
          case "path": return Path;
          case "name": return Name;
          case "description": return Description;
          // Overwrite is written as its number, and Enum.TryParse in SetAttribute accepts either
          // that number or the member name, so the value reads back the same.
          case "overwrite": return ((int)Overwrite).ToString();
          // An item with a null Name counts as unset and is written as null, not as "=".
          case "searchfor1": return Searchfor[0].Name == null ? null : Searchfor[0].ToString();
          case "searchfor2": return Searchfor[1].Name == null ? null : Searchfor[1].ToString();
        }
        return null;
      }

      public override void SetAttribute(string label, string value)
      {
        switch (label.ToLowerInvariant())
        {
          case "type": ObjectType = value; break;
          case "class": ObjectClass = value; break;
          case "location": Location = value; break;
          case "path": Path = value; break;
          case "name": Name = value; break;
          case "description": Description = value; break;
          case "overwrite":
            // Text that does not parse falls back to No.
            Overwrite = Enum.TryParse(value, true, out OverWrite mode) ? mode : OverWrite.No;
            break;
          case "searchfor1": Searchfor[0] = ParseSearch(value); break;
          case "searchfor2": Searchfor[1] = ParseSearch(value); break;
        }
      }

      private static SearchItem ParseSearch(string value)
      {
        // Splits at the first '=' only, so "Client=a=b" gives Name "Client" and Value "a=b"; null
        // or text without '=' gives an empty, unset item.
        var pos = value?.IndexOf('=') ?? -1;
        return pos < 0 ? new SearchItem() : new SearchItem { Name = value.Substring(0, pos), Value = value.Substring(pos + 1) };
      }
    }

    public class RuleSet : RuleSetBase
    {
      internal Wrapper.Context Context;

      public RuleSet(ConfigBase config) : base(config)
      {
        Context = new Wrapper.Context();
      }

      public RuleSet(RuleSet ruleSet) : base(ruleSet)
      {
        // A copied rule set gets a fresh Context, so CurrentNode does not carry over from the
        // source.
        Context = new Wrapper.Context();
      }

      public override RuleBase CreateRule()
      {
        return new Rule(Config);
      }

      protected override RuleBase CopyRule(RuleBase rule)
      {
        return new Rule((Rule)rule);
      }
    }

    public class Connection : ConnectionBase
    {
      /// <summary>
      /// Keys ignore case, so "Password" and "password" share one entry.
      /// </summary>
      private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

      public Connection(Config config) : base(config)
      {
        Target = new Wrapper(config);
      }

      public Connection(Config config, Connection connection) : base(connection)
      {
        foreach (var value in connection._values)
          _values[value.Key] = value.Value;
        Target = new Wrapper(config);
      }

      public override RuleSetBase CreateRuleSet()
      {
        return new RuleSet(Config);
      }

      protected override RuleSetBase CopyRuleSet(RuleSetBase ruleSet)
      {
        return new RuleSet((RuleSet)ruleSet);
      }

      protected override string GetAttribute(string label)
      {
        if (!_values.TryGetValue(label, out var value))
          return null;
        // Kept decrypted in memory, written encrypted.
        return label.Equals("password", StringComparison.OrdinalIgnoreCase) ? Crypto.Encrypt(value) : value;
      }

      /// <summary>
      /// Every attribute goes on to the wrapper, the password decrypted.
      /// </summary>
      public override void SetAttribute(string label, string value)
      {
        if (label.Equals("password", StringComparison.OrdinalIgnoreCase) && value != null)
          value = Crypto.Decrypt(value);
        // The value is stored before it is forwarded, so GetAttribute returns it even if the
        // wrapper rejects the label.
        _values[label] = value;
        Target.SetParameter(label, value);
      }
    }
  }
}
