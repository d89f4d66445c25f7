using System.Collections.Generic;

namespace DrareNo.Base
{
    /// <summary>
    /// One &lt;connection&gt;: its attributes go to the connector's Wrapper (Target), its
    /// rulesets say what to create for each object.
    /// </summary>
    public abstract class ConnectionBase
    {
        public ConfigBase Config { get; }
        public string Name { get; set; }
        public Wrapper Target { get; set; }
        public List<RuleSetBase> RuleSets { get; } = new List<RuleSetBase>();

        protected ConnectionBase(ConfigBase config)
        {
            Config = config;
            Name = "";
        }

        /// <summary>
        /// Copies the name and the rulesets; the derived copy sets its own Target.
        /// </summary>
        protected ConnectionBase(ConnectionBase connection)
        {
            Config = connection.Config;
            Name = connection.Name;
            foreach (var ruleSet in connection.RuleSets)
                RuleSets.Add(CopyRuleSet(ruleSet));
        }

        public abstract RuleSetBase CreateRuleSet();

        protected abstract RuleSetBase CopyRuleSet(RuleSetBase ruleSet);

        protected internal virtual string GetAttribute(string label)
        {
            return null;
        }

        public virtual void SetAttribute(string label, string value)
        {
            Target?.SetParameter(label, value);
        }
    }

    /// <summary>
    /// One &lt;ruleset&gt;: the rules run in order for each signal and object.
    /// </summary>
    public abstract class RuleSetBase
    {
        public ConfigBase Config { get; }
        public int Id { get; set; }
        public string Name { get; set; }

        /// <summary>
        /// Object type the ruleset is for; empty for every type.
        /// </summary>
        public string Type { get; set; }

        public List<RuleBase> Rules { get; } = new List<RuleBase>();

        protected RuleSetBase(ConfigBase config)
        {
            Config = config;
            Name = "";
            Type = "";
        }

        protected RuleSetBase(RuleSetBase ruleSet)
        {
            Config = ruleSet.Config;
            Id = ruleSet.Id;
            Name = ruleSet.Name;
            Type = ruleSet.Type;
            foreach (var rule in ruleSet.Rules)
                Rules.Add(CopyRule(rule));
        }

        public abstract RuleBase CreateRule();

        protected abstract RuleBase CopyRule(RuleBase rule);
    }

    /// <summary>
    /// One &lt;rule&gt;: its attributes are the connector's, its fields map target fields to
    /// expressions. Counter counts the objects the rule created.
    /// </summary>
    public abstract class RuleBase
    {
        public ConfigBase Config { get; }
        public int Id { get; set; }
        public int Counter { get; set; }
        public List<Field> Fields { get; } = new List<Field>();

        protected RuleBase(ConfigBase config)
        {
            Config = config;
        }

        protected RuleBase(RuleBase rule)
        {
            Config = rule.Config;
            Id = rule.Id;
            Counter = rule.Counter;
            foreach (var field in rule.Fields)
                Fields.Add(new Field(field.Label, field.Value));
        }

        protected internal virtual string GetAttribute(string label)
        {
            return null;
        }

        public virtual void SetAttribute(string label, string value)
        {
        }
    }

    /// <summary>
    /// A &lt;field label&gt; of a rule: Value is an expression over the fields and variables.
    /// </summary>
    public class Field
    {
        public string Label { get; set; }
        public string Value { get; set; }

        public Field()
        {
        }

        public Field(string label, string value)
        {
            Label = label;
            Value = value;
        }
    }
}
