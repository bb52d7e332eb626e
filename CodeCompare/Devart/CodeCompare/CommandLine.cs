using System;
using System.Collections.Generic;
using System.Text;
using Devart.Shell;

namespace Devart.CodeCompare
{
    /// <summary>
    /// Command line parser.
    /// </summary>
    public class CommandLine : ICommandLine
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLine"/> class.
        /// </summary>
        /// <param name="optionSign">The option sign.</param>
        /// <param name="attributeSign">The attribute sign.</param>
        public CommandLine(char optionSign, char attributeSign)
        {
            // '\0' matches no ordinary character. With the parameterless constructor no token
            // counts as an option, and every token becomes an attribute of the leading slot.
            this.optionSign = optionSign;
            this.attributeSign = attributeSign;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLine"/> class.
        /// </summary>
        /// <param name="optionSign">The option sign.</param>
        public CommandLine(char optionSign)
            : this(optionSign, '\0')
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLine"/> class.
        /// </summary>
        public CommandLine()
            : this('\0', '\0')
        {
        }

        #endregion

        #region Properties

        private char optionSign = '\0';

        /// <summary>
        /// Gets the option sign.
        /// </summary>
        /// <value>The option sign.</value>
        public char OptionSign
        {
            get { return optionSign; }
        }

        private char attributeSign = '\0';

        /// <summary>
        /// Gets the attribute sign.
        /// </summary>
        /// <value>The attribute sign.</value>
        public char AttributeSign
        {
            get { return attributeSign; }
        }

        private string outputRedirect;

        /// <summary>
        /// Gets the output redirect directive.
        /// </summary>
        /// <value>The output redirect.</value>
        public virtual string OutputRedirect
        {
            get { return this.outputRedirect; }
        }

        private string text;

        /// <summary>
        /// Gets the command line source text.
        /// </summary>
        /// <value>The command line string.</value>
        public virtual string Text
        {
            get { return this.text; }
        }

        private string executablePath;

        /// <summary>
        /// Gets path to the current executable.
        /// </summary>
        /// <value>The executable path.</value>
        public virtual string ExecutablePath
        {
            get { return this.executablePath; }
        }

        private string argument;

        private List<string> arguments = new List<string>();

        private List<CommandLineOption> options = new List<CommandLineOption>();

        /// <summary>
        /// Gets the argument.
        /// </summary>
        /// <value>The argument.</value>
        public virtual string Argument
        {
            get { return this.argument; }
        }

        /// <summary>
        /// Gets the argument line.
        /// </summary>
        /// <value>The argument line.</value>
        public virtual string ArgumentLine
        {
            get
            {
                // Joins the raw tokens with single spaces, quotes included, as Parse stored them.
                StringBuilder builder = new StringBuilder();
                foreach (string argument in this.arguments)
                {
                    if (builder.Length > 0)
                    {
                        builder.Append(' ');
                    }
                    builder.Append(argument);
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Gets the arguments.
        /// </summary>
        /// <value>The arguments.</value>
        public virtual IList<string> Arguments
        {
            get { return this.arguments; }
        }

        /// <summary>
        /// Gets the options.
        /// </summary>
        /// <value>The options.</value>
        public virtual IList<CommandLineOption> Options
        {
            get { return this.options; }
        }

        IList<ICommandLineOption> ICommandLine.Options
        {
            get
            {
                // Returns a read-only copy. Changes through the interface never reach the parser's
                // list.
                if (options != null)
                    return options.ConvertAll(new Converter<CommandLineOption, ICommandLineOption>((CommandLineOption cmdLineOption) => cmdLineOption)).AsReadOnly();
                return null;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears the quotes.
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <returns>The argument without quotes.</returns>
        public static string ClearQuotes(string argument)
        {
            // Changes only a string that both starts and ends with a quote. Inner doubled quotes
            // collapse, so "a ""b""" becomes a "b".
            if (String.IsNullOrEmpty(argument))
                return argument;

            if (argument[0] != '"')
                return argument;

            if (argument[argument.Length - 1] != '"')
                return argument;

            if (argument.Length == 2) // there is only quotes
                return String.Empty;

            StringBuilder sb = new StringBuilder(argument);
            sb.Remove(0, 1).Remove(sb.Length - 1, 1);
            sb.Replace("\"\"", "\"");
            return sb.ToString();
        }

        /// <summary>
        /// Adds the quotes.
        /// </summary>
        /// <param name="argument">The argument.</param>
        /// <returns>Argument with quotes.</returns>
        public static string AddQuotes(string argument)
        {
            if (String.IsNullOrEmpty(argument))
            {
                throw new ArgumentException("argument");
            }

            // Quotes only when a space or quote is present: abc stays abc, a b becomes "a b", a"b
            // becomes "a""b". Null or empty input throws.
            if (argument.IndexOf(' ') < 0 && argument.IndexOf('"') < 0)
            {
                return argument;
            }

            StringBuilder sb = new StringBuilder(argument, argument.Length + 10);
            sb.Replace("\"", "\"\"");
            sb.Insert(0, '"').Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Parses the specified command line.
        /// </summary>
        /// <param name="commandLine">The command line.</param>
        /// <returns>True if it was parsed successfully.</returns>
        public bool Parse(string commandLine)
        {
            this.Reset();
            // Slot zero collects attributes that come before any option. It is dropped at the end
            // if it stays empty.
            options.Add(new CommandLineOption(String.Empty, optionSign, attributeSign));
            this.text = commandLine;

            // get executable path
            int endIndex = (commandLine.StartsWith("\"", StringComparison.OrdinalIgnoreCase) ? commandLine.IndexOf('"', 1) : commandLine.IndexOf(' ')) + 1;
            // With no space and no closing quote, IndexOf gives -1 and -1 + 1 = 0, so the whole
            // line is the path.
            if (endIndex <= 0)
                endIndex = commandLine.Length;
            executablePath = commandLine.Substring(0, endIndex).Trim('"').TrimEnd(' ');

            // get options
            if (endIndex >= 0)
                while (endIndex < commandLine.Length)
                {
                    // skip whitespaces
                    while (endIndex < commandLine.Length && commandLine[endIndex] == ' ')
                        endIndex++;

                    if (endIndex >= commandLine.Length)
                        break;

                    int subStrEnd;
                    // A quoted token runs through its closing quote. Doubled quotes inside are
                    // literal.
                    if (commandLine[endIndex] == '"')
                    {
                        subStrEnd = GetClosingQuote(commandLine, endIndex);
                    }
                    else
                    {
                        subStrEnd = commandLine.IndexOf(' ', endIndex);
                        if (subStrEnd < 0)
                            subStrEnd = commandLine.Length;
                        else
                        {
                            // An unquoted token with a quote before the next space, such as /x="a
                            // b", is extended to the matching closing quote so the inner space
                            // stays in the token.
                            int quote = GetClosingQuote(commandLine, endIndex);
                            if (quote < subStrEnd)
                            {
                                quote = GetClosingQuote(commandLine, quote);
                                if (quote > subStrEnd)
                                {
                                    // If the closing quote search ran off the end without finding
                                    // one, the token still ends at the space. An unmatched quote
                                    // therefore does not swallow the rest of the line.
                                    if (quote != commandLine.Length || commandLine[quote - 1] == '"')
                                        subStrEnd = quote;
                                }
                            }
                        }
                    }
                    string option = commandLine.Substring(endIndex, subStrEnd - endIndex);
                    if (String.IsNullOrEmpty(option))
                    {
                        endIndex = subStrEnd + 1;
                        continue;
                    }
                    // The redirect token sets OutputRedirect and is still recorded in Arguments.
                    if (option[0] == '>')
                    {
                        outputRedirect = ClearQuotes(option.Substring(1).Trim());
                    }
                    else if (option[0] == optionSign)
                    {
                        // The first option-signed token becomes Argument and is not added to
                        // Options. Later ones become options.
                        if (String.IsNullOrEmpty(argument))
                        {
                            argument = option.Substring(1).Trim();
                        }
                        else
                        {
                            options.Add(new CommandLineOption(option.Substring(1), optionSign, attributeSign));
                        }
                    }
                    else
                    {
                        // A plain token attaches to the most recent option, or to slot zero before
                        // any option.
                        options[options.Count - 1].AddAttribute(option);
                    }
                    // No + 1 here: the whitespace loop consumes the separator on the next pass.
                    endIndex = subStrEnd;
                    arguments.Add(option);
                }

            // After this, Options holds only option-signed tokens unless leading attributes were
            // found.
            if (options[0].Attributes.Count == 0)
                options.RemoveAt(0);
            return true;
        }

        /// <summary>
        /// Resets this instance.
        /// </summary>
        public void Reset()
        {
            this.text = String.Empty;
            this.executablePath = String.Empty;
            this.argument = null;
            this.outputRedirect = null;
            this.arguments.Clear();
            this.options.Clear();
        }

        /// <summary>
        /// Determines whether the specified option name has option.
        /// </summary>
        /// <param name="optionName">Name of the option.</param>
        public virtual bool HasOption(string optionName)
        {
            foreach (CommandLineOption option in this.options)
            {
                if (String.Compare(option.Name, optionName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            // Also true when the name equals Argument, which GetOption does not find because it is
            // not stored in Options.
            return String.Compare(this.argument, optionName, StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Gets the option.
        /// </summary>
        /// <param name="optionName">Name of the option.</param>
        public virtual ICommandLineOption GetOption(string optionName)
        {
            foreach (ICommandLineOption option in this.options)
            {
                if (String.Compare(option.Name, optionName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return option;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the option attributes.
        /// </summary>
        /// <param name="optionName">Name of the option.</param>
        /// <returns>A list with atrributes of the specified option.</returns>
        public virtual IList<ICommandLineOption> GetOptionAttributes(string optionName)
        {
            ICommandLineOption option = GetOption(optionName);
            if (option == null)
            {
                return null;
            }

            return option.Attributes;
        }

        private static int GetClosingQuote(string commandLine, int quotePos)
        {
            // Returns -1 when no character follows quotePos.
            if (String.IsNullOrEmpty(commandLine) || quotePos < 0 || quotePos > commandLine.Length - 2)
            {
                return -1;
            }

            // Returns the index just past the closing quote, stepping over doubled quotes. From 0
            // in "a""b" c the result is 6. An unmatched quote gives commandLine.Length.
            do
            {
                quotePos = commandLine.IndexOf('"', quotePos + 1);
                if (quotePos < 0)
                {
                    quotePos = commandLine.Length;
                    break;
                }
                quotePos++;
            }
            while (quotePos != commandLine.Length && commandLine[quotePos] == '"');

            return quotePos;
        }

        #endregion
    }
}
