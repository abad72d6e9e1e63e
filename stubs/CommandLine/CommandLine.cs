// Stand-in for the CommandLine attribute API: the attributes that describe a command's options and
// the parser that fills them, which hands the parsing itself to Mono.Options.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Mono.Options;

namespace CommandLine
{
    /// <summary>
    /// An option given as -ShortName or --LongName; a bool property is a switch, any other takes a value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class OptionAttribute : Attribute
    {
        public OptionAttribute(char shortName, string longName)
        {
            ShortName = shortName;
            LongName = longName;
        }

        public char ShortName { get; }
        public string LongName { get; }
        public bool Required { get; set; }
        public string HelpText { get; set; }
        public string MetaValue { get; set; }

        internal string Names => "-" + ShortName + ", --" + LongName;
    }

    /// <summary>
    /// The property that receives the arguments that are not options, as a list of the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ValueListAttribute : Attribute
    {
        public ValueListAttribute(Type listType)
        {
            ListType = listType;
        }

        public Type ListType { get; }
    }

    /// <summary>
    /// The method whose text --help prints.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class HelpOptionAttribute : Attribute
    {
    }

    public static class Parser
    {
        private static readonly ConditionalWeakTable<object, List<string>> errors = new ConditionalWeakTable<object, List<string>>();

        internal static IList<string> ErrorsOf(object options)
        {
            return errors.TryGetValue(options, out List<string> found) ? found : new List<string>();
        }

        /// <summary>
        /// Fills the [Option] and [ValueList] properties of options from args. An unknown option, a bad or
        /// missing value and a missing required option are parse errors: then it returns false and keeps
        /// the errors for HelpText.DefaultParsingErrorsHandler. help tells that --help was given.
        /// </summary>
        public static bool ParseArguments(string[] args, object options, out bool help)
        {
            var found = new List<string>();
            var given = new HashSet<OptionAttribute>();
            bool helpGiven = false;
            var set = new OptionSet();
            errors.AddOrUpdate(options, found);

            foreach (PropertyInfo property in options.GetType().GetProperties())
            {
                OptionAttribute option = property.GetCustomAttribute<OptionAttribute>();
                if (option == null)
                    continue;
                bool isSwitch = property.PropertyType == typeof(bool);
                set.Add(option.ShortName + "|" + option.LongName + (isSwitch ? "" : "="), option.HelpText, v =>
                {
                    given.Add(option);
                    try
                    {
                        property.SetValue(options, isSwitch ? v != null : Convert.ChangeType(v, property.PropertyType, CultureInfo.InvariantCulture));
                    }
                    catch (Exception e) when (e is FormatException || e is OverflowException)
                    {
                        throw new OptionException("'" + v + "' is not a valid value of option " + option.Names + ".", option.LongName);
                    }
                });
            }
            if (options.GetType().GetMethods().Any(m => m.GetCustomAttribute<HelpOptionAttribute>() != null))
                set.Add("help", null, v => helpGiven = true);

            List<string> values = new List<string>();
            try
            {
                values = set.Parse(args);
            }
            catch (OptionException e)
            {
                found.Add(e.Message);
            }
            List<string> unknown = values.Where(v => v.Length > 1 && v.StartsWith("-")).ToList();
            found.AddRange(unknown.Select(v => "Unknown option '" + v + "'."));
            found.AddRange(OptionsOf(options).Where(o => o.Required && !given.Contains(o)).Select(o => "Option " + o.Names + " is required."));

            foreach (PropertyInfo property in options.GetType().GetProperties())
            {
                ValueListAttribute valueList = property.GetCustomAttribute<ValueListAttribute>();
                if (valueList == null)
                    continue;
                var list = (IList)Activator.CreateInstance(valueList.ListType);
                foreach (string value in values.Where(v => !unknown.Contains(v)))
                    list.Add(value);
                property.SetValue(options, list);
            }

            help = helpGiven;
            return found.Count == 0;
        }

        internal static IEnumerable<OptionAttribute> OptionsOf(object options)
        {
            return options.GetType().GetProperties().Select(p => p.GetCustomAttribute<OptionAttribute>()).Where(o => o != null);
        }
    }
}
