// Stand-in for the CommandLine help text: the heading, the lines before the options, and the options
// listed from their attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CommandLine.Text
{
    public class HelpText
    {
        private readonly List<string> preOptionsLines = new List<string>();
        private List<OptionAttribute> options = new List<OptionAttribute>();

        public string Heading { get; set; }
        public bool AdditionalNewLineAfterOption { get; set; }

        public void AddPreOptionsLine(string line)
        {
            preOptionsLines.Add(line);
        }

        /// <summary>
        /// Lists the options of the given object; when its last parse failed, onError is handed the text.
        /// </summary>
        public static HelpText AutoBuild(object options, Action<HelpText> onError)
        {
            var help = new HelpText { options = Parser.OptionsOf(options).ToList() };
            if (Parser.ErrorsOf(options).Count > 0)
                onError(help);
            return help;
        }

        /// <summary>
        /// Adds the errors of the last parse of options to the lines before the options.
        /// </summary>
        public static void DefaultParsingErrorsHandler(object options, HelpText current)
        {
            current.AddPreOptionsLine("ERROR(S):");
            foreach (string error in Parser.ErrorsOf(options))
                current.AddPreOptionsLine("  " + error);
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            if (Heading != null)
                text.AppendLine(Heading);
            foreach (string line in preOptionsLines)
                text.AppendLine(line);
            text.AppendLine();
            int width = options.Select(o => Names(o).Length).DefaultIfEmpty(0).Max() + 4;
            foreach (OptionAttribute option in options)
            {
                text.AppendLine(("  " + Names(option)).PadRight(width) + (option.Required ? "Required. " : "") + option.HelpText);
                if (AdditionalNewLineAfterOption)
                    text.AppendLine();
            }
            return text.ToString();
        }

        public static implicit operator string(HelpText help)
        {
            return help.ToString();
        }

        private static string Names(OptionAttribute option)
        {
            return option.Names + (option.MetaValue != null ? " " + option.MetaValue : "");
        }
    }
}
