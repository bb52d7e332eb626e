/*
 * Parses Visual Basic source into a Roslyn syntax tree for the base structure parser and supplies
 * a Visual Basic element description factory. Before parsing, it scans the text for #Const
 * directives and defines each named symbol, except DEBUG, as true.
 */
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.CodeAnalysis.VisualBasic;

namespace Devart.FileCompare
{
  internal sealed class VisualBasicStructureParser : RoslynStructureParser
  {
    public VisualBasicStructureParser(string line, FileCompareControl view, FileCompareUnit unit)
      : base(line, view, unit)
    {
    }

    /// <summary>
    /// Captures only the symbol name after "#Const" at any line start, ignoring case and whatever
    /// value follows.
    /// </summary>
    private static Regex _vbConstPropertyRegex = new Regex(@"^\s*\#\s*Const\s+(\w+)",
    RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace);

    protected override RoslynElementDescriptionFactoryBase CreateDescriptionFactory()
    {
      return new VisualBasicElementDescriptionFactory();
    }

    protected override SyntaxTree GetSyntaxTree()
    {
      // Distinct compares names case-sensitively, so "Foo" and "FOO" both pass; "Debug" in any
      // casing is dropped.
      var conditionalSymbols = _vbConstPropertyRegex.Matches(GetSourceText())
        .Cast<Match>()
        .Select(e => e.Groups[1].Value)
        .Distinct()
        .Where(e => !e.Equals("debug", StringComparison.InvariantCultureIgnoreCase))
        .Select(e => new KeyValuePair<string, object>(e, true));
      // The symbols come from one GetSourceText call and the parsed text from another.
      return VisualBasicSyntaxTree.ParseText(GetSourceText(), VisualBasicParseOptions.Default.WithPreprocessorSymbols(conditionalSymbols));
    }
  }
}
