/*
 * Holds one parsed command-line option: a name, an optional value and a list of attributes, each
 * attribute being a CommandLineOption built by the private constructor. CommandLine.Parse creates
 * one per option token and passes the plain tokens that follow to AddAttribute on the latest
 * option. Value falls back to a single unnamed attribute, and GetArgumentsLine writes the option
 * back out as text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.Shell;

namespace Devart.CodeCompare
{
    /// <summary>
    /// Represents command line option descriptor.
    /// </summary>
    public sealed class CommandLineOption : ICommandLineOption
    {
        char optionSign;
        char attributeSign;

        public string name;

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandLineOption"/> class.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="optionSign">The option sign.</param>
        /// <param name="attributeSign">The attribute sign.</param>
        public CommandLineOption(string parameter, char optionSign, char attributeSign)
        {
            this.optionSign = optionSign;
            this.attributeSign = attributeSign;
            // An empty or quoted parameter is kept whole as the name; Parse passes an empty string
            // for the holder of attributes that appear before any option.
            if (parameter.Length == 0 || parameter[0] == '"') // not an option
            {
                name = parameter;
                return;
            }

            // A sign inside quotes is skipped: with ':' as the sign, out:"a:b" gives name out and
            // value a:b.
            int split = GetDelimiterPos(parameter, attributeSign);
            if (split > -1)
            {
                name = parameter.Substring(0, split);
                this.value = CommandLine.ClearQuotes(parameter.Substring(split + 1)).Trim();
            }
            else
            {
                name = parameter;
            }
        }

        /// <summary>
        /// Builds an attribute entry directly, with no parsing.
        /// </summary>
        private CommandLineOption(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return this.name; }
        }

        string value;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public string Value
        {
            get
            {
                if (value != null)
                    return value;

                // With no own value, a lone unnamed attribute supplies it: option file followed by
                // the token x.txt returns x.txt, while two attributes give null.
                if ( (attributes.Count == 1) && String.IsNullOrEmpty(attributes[0].Name) )
					return attributes[0].Value;
				
				return null;
            }
        }

        IList<ICommandLineOption> attributes = new List<ICommandLineOption>();

        /// <summary>
        /// Gets the attributes.
        /// </summary>
        /// <value>The attributes.</value>
        public IList<ICommandLineOption> Attributes
        {
            get { return this.attributes; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the attribute.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        public void AddAttribute(string attribute)
        {
            string name = String.Empty;
            string value = CommandLine.ClearQuotes(attribute);
            // A quoted token becomes an unnamed attribute holding the unquoted text. Otherwise the
            // token splits at the first sign, even inside quotes, and a token without a sign
            // becomes an unnamed value. attribute[0] needs a non-empty token, which Parse ensures
            // by skipping empty ones.
            if (attribute[0] != '"')
            {
                int split = attribute.IndexOf(attributeSign);
                if (split > -1)
                {
                    name = attribute.Substring(0, split).Trim();
                    value = CommandLine.ClearQuotes(attribute.Substring(split + 1)).Trim();
                }
            }
            attributes.Add(new CommandLineOption(name, value));

        }

        public string GetArgumentsLine()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendFormat(optionSign.ToString() + Name);
            // Attributes take precedence over Value, each written as a space, name, sign and
            // quoted value. AddQuotes throws ArgumentException for a null or empty value, so each
            // value written must be non-empty.
            if (Attributes.Count > 0)
            {
                foreach (ICommandLineOption attribute in this.Attributes)
                {
                    builder.Append(' ').Append(attribute.Name);
                    builder.Append(attributeSign);
                    builder.Append(CommandLine.AddQuotes(attribute.Value));
                }
            }
            else if (!String.IsNullOrEmpty(this.Value))
            {
                builder.Append(attributeSign);
                builder.Append(CommandLine.AddQuotes(this.Value));
            }

            return builder.ToString();
        }

        private static int GetDelimiterPos(string parameter, char delimiter)
        {
            bool isQuoted = false;
            for (int i = 0; i < parameter.Length; i++)
            {
                char c = parameter[i];
                if (c == '"')
                {
                    // Each quote toggles the state, so the sign counts only outside quotes; -1
                    // means no sign was found.
                    isQuoted = !isQuoted;
                }
                else if (!isQuoted && c == delimiter)
                {
                    return i;
                }
            }
            return -1;
        }

        #endregion
    }
}
